/*
 * Drives one building on an area map from its AreaLocation. A location is accepted only when the
 * uids match, and the object is then renamed after it. The component listens to the location's own
 * updates and to user-info events about unlocks and maintenance. Start sets the accessible,
 * non-accessible and locked visuals from the access flag without animation. Later changes go
 * through UpdateAccessWithAnimation, which fades out the old sprite when a building opens. Presses
 * are forwarded through OnSelected with a click sound, and OnDestroy removes the subscriptions.
 */
using com.norvira.gop_tt.client.model;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.utility;
using UnityEngine;

namespace com.norvira.gop_tt.client.worldnav.view
{
    public class AreaMapLocationComponent : MonoBehaviour {

		public delegate void AreaMapLocationEvent(AreaLocation location);

		public AreaMapLocationEvent OnSelected;
		public string uid;

		public SpriteRenderer accessibleSprite;
		public SpriteRenderer nonAccessibleSprite;

        public Transform labelPosition;
        public Transform lockedPosition;

        public LocationLabel label;
        public LocationLockedComponent locationLockedComponent;

		private AreaLocation mLocation;

		public AreaLocation location
        {
			get { return mLocation; }
			set { SetLocation(value); }
		}

		public int index
        {
			get { return mLocation.index; }
		}

        void Awake()
        {
            // Subscribing in Awake means these events can fire before a location is assigned,
            // which CheckBuildingStatus guards against.
            Singleton<UserGameInfo>.Instance.OnUnlockedLocationsUpdated += this.CheckBuildingStatus;
            Singleton<UserGameInfo>.Instance.OnSaloonMaintenance += this.CheckBuildingStatus;

            // Flattens the label anchor to z 0, first in world space and then in local space. The
            // second assignment decides the final position.
            labelPosition.transform.position = new Vector3(labelPosition.transform.position.x, labelPosition.transform.position.y, 0.0f);
            labelPosition.transform.localPosition = new Vector3(labelPosition.transform.localPosition.x, labelPosition.transform.localPosition.y, 0.0f);
        }

		private void SetLocation(AreaLocation al)
        {
            // A mismatched location is logged and ignored, leaving the current one and its
            // subscription untouched.
            if (al.uid != this.uid)
			{
				Debug.LogError("Unique ID does not match!");
				return;
			}

            this.mLocation = al;
            name = al.name;
            // Routes later changes reported by the model to HandleAreaLocationUpdated.
            this.mLocation.ObjectUpdated += HandleAreaLocationUpdated;
		}

		// Use this for initialization
		void Start ()
		{
			// Without a location the component disables itself, so AreaPressed returns early from
			// then on.
			if (mLocation == null)
			{
				Debug.LogWarning("Location not set!");
				enabled = false;
				return;
			}

			UpdateAccess();
		}

		public void AreaPressed()
		{
			if (!enabled)
				return;

			// The click sound plays only when a listener is subscribed.
			if (OnSelected != null)
            {
				OnSelected(location);
                Singleton<com.norvira.utility.SoundEngine>.Instance.PlayAudioFromResource("click", 1.0f, 0.0f);
            }
		}

        private void CheckBuildingStatus()
        {
            // First check the status
            if ( mLocation != null )
            {
                // The value returned by checkLocationAccess decides what happens. When it is
                // false, this handler changes nothing visually.
                bool unlocked = mLocation.checkLocationAccess();

			    // If the building will be accessible - animate the un-lock
			    if (unlocked)           
			    {
                    UpdateAccessWithAnimation();
			    }
            } else
            {
                Debug.LogWarning("mLocation is Null: " + gameObject.name);
            }
        }

		private void UpdateAccess()
        {
            // Full or advance access shows the accessible sprite with no lock. Maintenance and
            // coming-soon show the non-accessible sprite without the lock and keep the label
            // visible. Any other flag shows the non-accessible sprite plus the lock. This expects
            // label and locationLockedComponent to have been assigned by AreaMapComponent.
            switch (mLocation.accessFlag)
            {
                case Location.ACCESS_FLAG.FULL_ACCESS:
                case Location.ACCESS_FLAG.ADVANCE_ACCESS:

                    accessibleSprite.gameObject.SetActive(true);
                    nonAccessibleSprite.gameObject.SetActive(false);
                    locationLockedComponent.gameObject.SetActive(false);

                break;
                case Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE:
                case Location.ACCESS_FLAG.NO_ACCES_COMINGSOON:

                    locationLockedComponent.gameObject.SetActive(false);
                    accessibleSprite.gameObject.SetActive(false);
                    nonAccessibleSprite.gameObject.SetActive(true);

                    // Dont lock the whole building
                    label.gameObject.SetActive(true);

                break;
                default:
                    nonAccessibleSprite.gameObject.SetActive(true);
                    accessibleSprite.gameObject.SetActive(false);
                    locationLockedComponent.gameObject.SetActive(true);
                break;
            }
		}

        private void UpdateAccessWithAnimation()
        {
            // There is no default case, so flags other than those listed leave the visuals
            // unchanged.
            switch (mLocation.accessFlag)
            {
                case Location.ACCESS_FLAG.FULL_ACCESS:
                case Location.ACCESS_FLAG.ADVANCE_ACCESS:

                    // If the building already shows as accessible, it is skipped, so no second
                    // fade is stacked on it.
                    if (accessibleSprite.gameObject.activeSelf)
                        break;

                    locationLockedComponent.gameObject.SetActive(false);
                    accessibleSprite.gameObject.SetActive(true);

                    // Puts the old sprite one sorting step above the accessible one. The
                    // one-second fade from 1 to 0 then reveals the open building underneath.
                    nonAccessibleSprite.sortingOrder = accessibleSprite.sortingOrder + 1;
                    // A new TweenAlpha is added only when the building changes to unlocked.
                    TweenAlpha alpha = nonAccessibleSprite.gameObject.AddComponent<TweenAlpha>();

                    alpha.from = 1f;
                    alpha.to = 0f;
                    alpha.duration = 1f;

                    label.UpdateAcces();

                break;
                case Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE:
                case Location.ACCESS_FLAG.NO_ACCES_COMINGSOON:

                    locationLockedComponent.gameObject.SetActive(false);
                    accessibleSprite.gameObject.SetActive(false);
                    nonAccessibleSprite.gameObject.SetActive(true);

                    label.gameObject.SetActive(true);
                    label.UpdateAcces();

                break;
            }
        }

		private void HandleAreaLocationUpdated(INotifyWhenUpdated sender , string flag)
		{
			// Only the "access" flag is handled. Any other flag is logged as a warning and
			// ignored.
			switch (flag)
            {
				case "access":
                    UpdateAccessWithAnimation();
					break;
				default:
					Debug.LogWarning("Unhandled update flag: " + flag);
					break;
			}
		}

        private void OnDestroy()
        {
            if ( mLocation != null )
                mLocation.ObjectUpdated -= HandleAreaLocationUpdated;

            // The UserGameInfo handlers are removed only when that singleton reports an existing
            // instance.
            if ( Singleton<UserGameInfo>.HasInstance() )
            {
                Singleton<UserGameInfo>.Instance.OnUnlockedLocationsUpdated -= this.CheckBuildingStatus;
                Singleton<UserGameInfo>.Instance.OnSaloonMaintenance -= this.CheckBuildingStatus;
            }
        }
	}
}
