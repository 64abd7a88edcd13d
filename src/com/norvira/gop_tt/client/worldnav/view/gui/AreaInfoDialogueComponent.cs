using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

namespace com.norvira.gop_tt.client.worldnav.view.gui {
	/// <summary>
	/// AreaInfoDialogue component, should be Attatched to the modal popup showing
	/// info about an area.
	/// Control buttons work on messaging, (OnClosePressed, OnTravelPressed)
	/// </summary>
	public class AreaInfoDialogueComponent : MonoBehaviour {

		public delegate void AreaDialogueEventDelegate();
		
		public AreaDialogueEventDelegate OnClosePressed;
		public AreaDialogueEventDelegate OnTravelPressed;
	
		public UILabel areaNameLabel;
		public UILabel levelReqLabel;
		public UILabel lowestBuyinLabel;
		public UILabel bigWinTimeLabel;
		public UILabel aboveButtonLabel;
		
		// T1.2
		public UITexture areaPreview;
		public UIButtonMessage travelButton;
		
		// referene to loaded area object 
		public Area mArea;
		
		public Area area {
			get { return mArea; }
			set { SetArea (value); }
		}
		
		public void Remove() {
			RemoveFromScene ();
		}
		
		/// <summary>
		/// Labels are filled before mArea is assigned. A null area throws here and leaves the
		/// previous area in place.
		/// </summary>
		protected virtual void SetArea(Area anArea) {
			// set name
			areaNameLabel.text = anArea.name;
			// set level
			levelReqLabel.text = anArea.level.ToString();
			// set buyin
			lowestBuyinLabel.text = "$" + UITools.ShortFormatNumber (anArea.minBuyIn, 1000000);
			
			// check for big wins
			bool bigWinStatus = Singleton<BigWinEventController>.Instance.GetBigWinActive(
				Singleton<BigWinEventController>.Instance.GetBigWinId(anArea.bigWinSaloonId)
				);

			bigWinTimeLabel.text = "Starting soon";
			
			if(bigWinStatus )
			{
				bigWinTimeLabel.text = "On going";
			}
			
			aboveButtonLabel.text = Singleton<UserGameInfo>.Instance.level >= anArea.level ? string.Empty : "No Access!";
			
			mArea = anArea;
		}
		
		// Use this for initialization
		void Start () {
			// The travel button's callback is wired through a message name, so TravelPressed must
			// keep this exact name even though it is private.
			travelButton.target = gameObject;
			travelButton.functionName = "TravelPressed";
		}
	
		// *** CONTROL BUTTONS ***
		/// <summary>
		/// Triggered when Close button is pressed. 
		/// </summary>
		public void ClosePressed() {
			// Broadcast message.
			if (OnClosePressed != null) {
				OnClosePressed ();
			}
		}
		
		/// <summary>
		/// Triggered when Travel button is pressed.
		/// </summary>
		private void TravelPressed() {
			if (OnTravelPressed != null) {
				OnTravelPressed ();
			}
		}
		
		/// <summary>
		/// Removes this view instance from display. 
		/// </summary>
		private void RemoveFromScene() {
			// The button's target is cleared before the object is destroyed, so a late click does
			// not message the destroyed object.
			travelButton.target = null;
			Destroy (gameObject);
		}
	}
}
