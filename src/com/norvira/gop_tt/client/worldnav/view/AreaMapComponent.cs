/*
 * Binds an Area model to the map prefab it sits on. Assigning the area property first runs a
 * one-time initialisation that loads the shared label prefabs. It then checks the area uid against
 * this component's uid. For each area location it finds the child AreaMapLocationComponent with
 * the same uid, attaches a locked marker to it and, depending on the location type, a label.
 * Selections from a location component or its label are forwarded through OnLocationSelected.
 * Lights for accessible locations are started through the lights manager, and removal destroys the
 * object after a short delay.
 */
using com.norvira.gop_tt.client.worldnav.model;
using System;
using System.Collections;
using System.Collections.Generic;
using com.norvira.utility;
using UnityEngine;
using Spine.Unity;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class AreaMapComponent : MonoBehaviour
    {
        public delegate void AreaMapEvent();
        public delegate void AreaMapLocationEvent(AreaLocation location);

        /// <summary>
        /// Marked serializable so Unity can store the nested fields through the public animations
        /// field.
        /// </summary>
        [System.Serializable()]
        public class AreaMapAnimationModel
        {
            public GameObject[] particles;
            public SkeletonAnimation spineLayer;

            // For area1, 3
            public GameObject miniCharacterManager;

            public GameObject animationParent;
            public AudioSource audioEffectSource;
        }

        public AreaMapAnimationModel animations;

        public AreaMapEvent OnBackPressed;
        public AreaMapLocationEvent OnLocationSelected;
        public string uid;
		
		public List<AreaMapLocationComponent> locations = new List<AreaMapLocationComponent>();

        /// <summary>
        /// Static, so every AreaMapComponent shares these four prefabs. Init loads each one from
        /// Resources only while it is still null.
        /// </summary>
        public static GameObject pokerLocationLabel;
        public static GameObject storeLocationLabel;
        public static GameObject blackjackLocationLabel;
        public static GameObject bigwinLocationLabel;

        public LightsManager mLightsManager;

        private Area mArea;
		/// <summary>
		/// Active children collected once by Init. SetArea matches area locations against this
		/// array by uid.
		/// </summary>
		private AreaMapLocationComponent[] locationComponents;
        private LocationLabel[] locationLabels;

        /// <summary>
        /// Guards Init so the resource loads and the scale and position change run only once, on
        /// the first SetArea. The position shift is relative, so running Init again would move the
        /// map up another 11.5 units.
        /// </summary>
        private bool mInited;

		public Area area
        {
			get { return mArea; }
			set { SetArea(value); }
		}

		/// <summary>
		/// Reads through mArea, so it throws if read before a matching area has been assigned.
		/// </summary>
		public int index
        {
			get { return mArea.index; }
		}

        public void Remove()
        {
            RemoveFromScene();
        }

        void Init()
        {
            if (pokerLocationLabel == null)
                pokerLocationLabel = Resources.Load("GUI Panels/Location Labels/Poker Location Label") as GameObject;

            if (storeLocationLabel == null)
                storeLocationLabel = Resources.Load("GUI Panels/Location Labels/Store Location Label") as GameObject;

            if (blackjackLocationLabel == null)
                blackjackLocationLabel = Resources.Load("GUI Panels/Location Labels/Blackjack Location Label") as GameObject;

            if (bigwinLocationLabel == null)
                bigwinLocationLabel = Resources.Load("GUI Panels/Location Labels/Big-win Location Label") as GameObject;

            locationComponents = this.gameObject.GetComponentsInChildren<AreaMapLocationComponent>();

            Hashtable tweenParams = new Hashtable();
            tweenParams.Add("from", 0.0f);
            tweenParams.Add("to", 1.0f);
            tweenParams.Add("time", 2.25f);
            tweenParams.Add("onupdate", "HandleTweenAlpha");
            tweenParams.Add("onupdatetarget", gameObject);
            tweenParams.Add("oncomplete", "HandleFadeInTweenComplete");
            tweenParams.Add("oncompletetarget", gameObject);

            // Stretches y by 2.2 percent and raises the map 11.5 local units above wherever it
            // currently is.
            this.transform.localScale = new UnityEngine.Vector3(1f, 1.022f, 1f);
            this.transform.localPosition = new UnityEngine.Vector3(this.transform.localPosition.x, this.transform.localPosition.y + 11.5f, this.transform.localPosition.z);

            mInited = true;
        }

        private void HandleFadeInTweenComplete()
        {
            Debug.Log("Fade-in complete.");
        }

        private void HandleClosePressed()
        {
            Debug.Log("Back pressed");
            if (OnBackPressed != null)
                OnBackPressed();
        }

        private void HandleShopPressed()
        {
            Debug.Log("Shop pressed");
            Singleton<ShopController>.Instance.OpenShop(Singleton<ShopController>.Instance.GetAreaShopCategories());
        }

        public void SetAnimations(bool state)
        {
            checkLights(state);
        }

        /// <summary>
        /// Only a true state does anything here. It plays the beams, the always_on light group, and
        /// one light group per accessible location, keyed by that location's uid. A false state, or
        /// a missing lights manager, makes the call a no-op.
        /// </summary>
        private void checkLights(bool _state)
        {
            // Light pointillism (indicates locked/unlocked locations)
            if (mLightsManager != null)
            {
                if (_state)
                {
                    mLightsManager.PlayBeams();
                    mLightsManager.PlayLights("always_on");

                    for (int i = 0; i < mArea.locations.Length; i++ )
                    {
                        if (mArea.locations[i].accessible)
                        {
                            mLightsManager.PlayLights(mArea.locations[i].uid);
                        }
                    }
                }
            }
        }

        private void RemoveFromScene()
        {
            Debug.Log("Removing from scene");
            // Unity cannot start a coroutine on an inactive object, so in that case removal is
            // skipped and the object stays in the scene.
            if (!gameObject.activeInHierarchy)
                return;

            StartCoroutine(HandleRemoveFromSceneTweenComplete());
        }

        private void HandleTweenAlpha(float value)
        {
            gameObject.GetComponent<UIPanel>().alpha = value;
        }

        private IEnumerator HandleRemoveFromSceneTweenComplete()
        {
            // Destroy happens 0.6 seconds after RemoveFromScene is called, not immediately.
            yield return new WaitForSeconds(0.6f);
            Destroy(gameObject);
        }

        private void HandleLocationSelected(AreaLocation location)
        {
            if (OnLocationSelected != null)
                OnLocationSelected(location);
        }

        /// <summary>
        /// Re-evaluates access for every location, then calls checkLights with true so that any
        /// newly accessible locations have their light groups played. This requires mArea to be
        /// set.
        /// </summary>
        public void UpdateArea()
        {
            foreach (AreaLocation al in mArea.locations)
			{
                al.checkLocationAccess();
			}

            checkLights(true);
        }

		private void SetArea(Area area)
        {
            // Init runs before the uid check, so even an area that is then rejected triggers
            // initialisation.
            if (!mInited)
                Init();

            // A mismatched area is logged and ignored. Any previously assigned mArea, markers and
            // labels stay as they were.
            if (area.uid != this.uid)
			{
				Debug.LogError("Unique ID does not match!");
				return;
			}

            // Both cameras are looked up by name on each call. If either is missing, Find returns
            // null and the GetComponent call throws.
            Camera navigationBGPlane = GameObject.Find("NavigationCamera").GetComponent<Camera>();
            Camera topBarCamera = GameObject.Find("TopBarCamera").GetComponent<Camera>();

            GameObject LocationLockedPrefab = Resources.Load("GUI Panels/LocationLocked") as GameObject;

            this.mArea = area;
            List<LocationLabel> labels = new List<LocationLabel>();

            foreach (AreaLocation al in mArea.locations)
            {
				AreaMapLocationComponent locationComponent = null;

				// The loop has no break, so if several children share a uid, the last one in the
				// array wins. A location with no matching child gets no marker or label.
				foreach(AreaMapLocationComponent alc in locationComponents)
                {
					if (alc.uid == al.uid )
					{
                        locationComponent = alc;
					}
				}

				if (locationComponent != null)
				{
                    locationComponent.location = al;

                    GameObject locationLocked = GameObject.Instantiate(LocationLockedPrefab) as GameObject;

                    // Maps the anchor's world position to viewport coordinates with the navigation
                    // camera, then back to world space with the top-bar camera. For example, an
                    // anchor at viewport (0.5, 0.5) is placed at the world point the top-bar
                    // camera shows at screen centre.
                    Vector3 locPos = navigationBGPlane.WorldToViewportPoint(locationComponent.lockedPosition.position);
                    Vector3 realPos = topBarCamera.ViewportToWorldPoint(locPos);
                    locationLocked.transform.position = realPos;

                    // Reparenting keeps the world position, but the next line resets local
                    // position to zero. The marker therefore ends up exactly on the anchor, with
                    // unit local scale.
                    locationLocked.transform.parent = locationComponent.lockedPosition;
                    locationLocked.transform.localPosition = Vector3.zero;
                    locationLocked.transform.localScale = Vector3.one;

                    locationComponent.locationLockedComponent = locationLocked.GetComponent<LocationLockedComponent>();
                    locationComponent.locationLockedComponent.location = al;

                    // Subscribed before the label exists, and removed again below if the label
                    // reports coming soon.
                    locationComponent.OnSelected += HandleLocationSelected;
                    
                    GameObject labelPrefab = null;
                    // BIG_WIN_SALOON is given the poker label prefab. Any type without a case
                    // leaves labelPrefab null and gets no label.
                    switch (al.type)
                    {
                        // Poker games
                        case Location.LocationType.CASHGAME_SALOON:
                        case Location.LocationType.HEADS_UP_SALOON:
                        case Location.LocationType.ROYAL_POKER_SALOON:
                        case Location.LocationType.PUSH_OR_FOLD_SALOON:
                        case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
                        case Location.LocationType.SPIN_AND_PLAY_SALOON:
                        case Location.LocationType.THREE_STRIKE_CHALLENGE_SALOON:
                            labelPrefab = pokerLocationLabel;
                        break;
                        case Location.LocationType.STORE:
                            labelPrefab = storeLocationLabel;
                        break;
                        case Location.LocationType.BLACKJACK_SALOON:
                            labelPrefab = blackjackLocationLabel;
                        break;
                        case Location.LocationType.BIG_WIN_SALOON:
                            labelPrefab = pokerLocationLabel;
                        break;
                    }

                    if (labelPrefab != null)
                    {
                        GameObject labelGameObject = GameObject.Instantiate(labelPrefab) as GameObject;

                        Vector3 pos = navigationBGPlane.WorldToViewportPoint(locationComponent.labelPosition.position);
                        // Same camera-to-camera conversion as for the locked marker, applied to
                        // the label anchor; reparenting then zeroes the local position again.
                        realPos = topBarCamera.ViewportToWorldPoint(pos);
                        labelGameObject.transform.position = realPos;

                        labelGameObject.transform.parent = locationComponent.labelPosition;
                        labelGameObject.transform.localPosition = Vector3.zero;
                        labelGameObject.transform.localScale = Vector3.one;

                        LocationLabel label = labelGameObject.GetComponent<LocationLabel>();
                        locationComponent.label = label;

                        labels.Add(label);
                        label.SetLocation(al);
                        label.OnSelected += HandleLocationSelected;

                        // A coming-soon location keeps its marker and label, but both selection
                        // handlers are removed, so pressing it raises no OnLocationSelected.
                        if ( label.ComingSoonCheck() )
                        {
                            locationComponent.OnSelected -= HandleLocationSelected;
                            label.OnSelected -= HandleLocationSelected;
                        }

                    }
                }
            }

            // Only locations that actually received a label appear in this array.
            this.locationLabels = labels.ToArray();
        }
	}
}
