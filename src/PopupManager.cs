using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues popups under unique keys and shows at most one new popup per check, choosing by priority
/// and by whether poker, blackjack, the shop or a tutorial is active.
/// </summary>
public class PopupManager : Singleton<PopupManager>
{
	private bool mInited;
	private bool mPopupOpen;
	private GameObject mBlocker;
	private int mLayer = 15;

	// Contains all popups that are ready to open
	private Dictionary<string, PopupBase> mQueueDict = new Dictionary<string, PopupBase> ();

	// Contains all popups that are currently open
	private List<PopupBase> mCurrentOpenPopups = new List<PopupBase> ();

	// Contains custom objects that are send from one popup to another
	Dictionary<string, System.Object> mCustomActionDict = new Dictionary<string, System.Object> ();

	// Contain a list of all available popups
	private List<PopupBase> mAvailablePopups = new List<PopupBase> ();


	void Update ()
	{
	}


	/// <summary>
	/// Runs once; later calls return at once. Until it has run, CheckForPopup does nothing, so
	/// popups queued earlier wait and the check at the end picks them up.
	/// </summary>
	public void Init ()
	{
		if (mInited) {
			return;
		}

		mInited = true;

		// Instantiate the blocker
		mBlocker = NGUITools.AddChild (gameObject, Resources.Load<GameObject> ("popupmanager/BackgroundBlocker"));
		NGUITools.SetActive (mBlocker, false);
		// The blocker is put on the same layer as the manager, 15.
		mBlocker.layer = mLayer;

		EventDelegate.Add (mBlocker.GetComponent<UIEventTrigger> ().onClick, CloseByBlocker);

		CheckForPopup ();
	}


	#region Public Functions

	public void AddPopups (List<PopupBase> _popupList)
	{
		
		mAvailablePopups.AddRange(_popupList);
	}



	public void AddPopups (List<GameObject> _popupList)
	{
		foreach (GameObject popup in _popupList) {
			PopupBase popupBase = popup.GetComponent<PopupBase> ();
			if (popupBase != null) {
				mAvailablePopups.Add (popupBase);

			}
		}

	}


	/// <summary>
	/// With a key, that queued popup is shown even when another is open, and the poker, shop,
	/// tutorial and custom checks are skipped. Without a key, nothing is shown while a popup is
	/// open, and the highest priority popup that passes every check wins.
	/// </summary>
	public void CheckForPopup (string _key = "")
	{
		// Check for static popups, current pattern:
		// Minigame open? No popups, queued popup of minogame is played when returning from minigame
		// Minilobby open? No popups, queued my minilobby popups will be played when returning

		if (!mInited) {
			return;
		}
		clean ();

		bool minigameOpen = (Singleton<PokerGamesController>.Instance.playingPoker) || Singleton<BlackjackGamesController>.Instance.playingBlackjack;
		bool miniLobbyOpen = Singleton<ShopController>.Instance.isOpen;
		bool isInTutorial = Singleton<HintsController>.Instance.IsTutorialActive ();

		string removeKey = string.Empty;
		PopupBase popupToPlay = null;

		// If the check is from given key, check if the popup is still queued and play that popup
		// This is primarily for inmediate (non daily prio) popups
		if (_key != string.Empty) {

			// Iterate through all popups in queue
			foreach (KeyValuePair<string, PopupBase> queueItem in mQueueDict) {
				
				if (queueItem.Key.Equals (_key)) {
					removeKey = queueItem.Key;
					popupToPlay = queueItem.Value;
					break;
				}

			}

		} else {
			if (mPopupOpen) {
				return;
			}

			// Based on priority
			int prio = int.MinValue;

			// Iterate through all popups in queue
			foreach (KeyValuePair<string, PopupBase> queueItem in mQueueDict) {
				// Strict greater-than means that among equal priorities the first one met in
				// dictionary order wins, and that order is not the order of queueing.
				if (queueItem.Value.Priority > prio) {

					// Check if this popup can play in shop or minilobby
					if (!queueItem.Value.ShowInPoker && minigameOpen) {
						continue;
					}
						
					if (!queueItem.Value.ShowInShop && miniLobbyOpen) {
						continue;
					}

					if (!queueItem.Value.ShowInTutorial && isInTutorial) {
						continue;
					}

					// Perform the custom condition check
					if (!queueItem.Value.CustomCheck (getCustomObject (queueItem.Key))) {
						continue;
					}


					prio = queueItem.Value.Priority;
					removeKey = queueItem.Key;
					popupToPlay = queueItem.Value;
				}
			}

		}

		if (popupToPlay == null) {
			if (Debug.isDebugBuild) {
				Debug.Log ("No popup to show at the moment.");
			}

			return;
		}

		// Iterate to select popup to remove
		mQueueDict.Remove (removeKey);

		// Iterate through opened popups to see if this popup can live beside eachother
		int listIterator = mCurrentOpenPopups.Count;
		// Walks backwards so that a Close which removes the popup from the list does not skip
		// entries.
		while (listIterator-- > 0) {

			// Check if popup is no force close? then don't set CheckForPopup again, because there is alreay an open popup
			if (mCurrentOpenPopups [listIterator].NoForceClose) {
				// Popups marked NoForceClose stay open even when the new popup asks to close the
				// others.
				continue;
			}

			// Check if this popup has to close other ones
			if (popupToPlay.CloseOther && mCurrentOpenPopups [listIterator] != popupToPlay) {
				mCurrentOpenPopups [listIterator].Close (false, true);

			} else {
				if (mCurrentOpenPopups [listIterator].ForceCloseWhenOtherOpens) {
					mCurrentOpenPopups [listIterator].Close (false, true);
				}
			}
		}

		// Add looks/custom object data to popup
		mCurrentOpenPopups.Add (popupToPlay);

		// Play the popup now
		popupToPlay.transform.localScale = Vector3.one;
		NGUITools.SetActive (popupToPlay.gameObject, true);

		// Check for blocker
		if (popupToPlay.UseBlocker) {

			// Lifts the popup panel one depth above the blocker so the blocker does not cover it
			// and swallow its clicks.
			if (popupToPlay.gameObject.GetComponent<UIPanel> () != null && popupToPlay.gameObject.GetComponent<UIPanel> ().depth <= mBlocker.GetComponent<UIPanel> ().depth) {
				popupToPlay.gameObject.GetComponent<UIPanel> ().depth = mBlocker.GetComponent<UIPanel> ().depth + 1;
			}

			NGUITools.SetActive (mBlocker, true);
		}

		// Check for animation
		if (popupToPlay.Animated) {
			// Scales in from nearly zero over half a second. The scale is reset to one first, so a
			// popup that was shown before starts from its full size.
			iTween.ScaleFrom (popupToPlay.gameObject, new Vector3 (0.01f, 0.01f, 1), 0.5f);
		}

		// Get key-value custom object from queue
		object customObject = getCustomObject (removeKey);
		// The custom object is read before it is removed, so CustomStart gets it. It is null when
		// none was queued.
		popupToPlay.CustomStart (customObject);

		// Clear custom key-value object
		mCustomActionDict.Remove (removeKey);

		mPopupOpen = true;
	}


	#region Add to queue

	public void AddToQueue (GameObject _go, System.Object _object = null, bool _instantShow = false, string _tagName = "default")
	{
		addToQueue (_go, _object, _instantShow, _tagName);
	}


	public void AddToQueue (string _popupName, System.Object _object = null, bool _instantShow = false, string _tagName = "default")
	{
		GameObject popup = getPopupByName (_popupName);
		if (popup != null) {
			addToQueue (popup, _object, _instantShow, _tagName);

		} else {
			Debug.LogError ("A popup with the name " + _popupName + " can not be found.");
		}
	}


	/// <summary>
	/// The same PopupBase can be queued more than once. Each entry gets its own GUID key, and each
	/// entry overwrites tagName and IsInstant on the shared component.
	/// </summary>
	private void addToQueue (GameObject _go, System.Object _object = null, bool _instantShow = false, string _tagName = "default")
	{
		clean ();
		// Perform a safety check
		PopupBase pb = _go.GetComponent<PopupBase> ();
		if (pb == null) {
			Debug.LogError ("There is no PopupComponent on " + _go);
			return;
		}

		pb.tagName = _tagName;
		pb.IsInstant = _instantShow;

		// Create an unique key to store the custom object
		Guid guid = Guid.NewGuid ();
		string key = guid.ToString ();

		// Add to popups queue
		mQueueDict.Add (key, pb);


		// Add the custom object with unique key, if this is given
		if (_object != null) {
			mCustomActionDict.Add (key, _object);
		}

		// Check if we should immediately start the popup or need to wait (some higher priority popup might be playing
		if (_instantShow) {
			CheckForPopup (key);

		} else {
			CheckForPopup ();
		}
	}
	#endregion

	/// Removes queued popups from the queue with a certain tag name
	public void RemoveFromQByTag (string _tagName)
	{
		List<string> popupKeyToRemove = new List<string> ();

		foreach (KeyValuePair<string, PopupBase> queueItem in mQueueDict) {
			if (queueItem.Value.tagName == _tagName) {
				popupKeyToRemove.Add (queueItem.Key);
			}
		}

		// Remove all found popups
		for (int i = 0; i < popupKeyToRemove.Count; i++) {
			mQueueDict.Remove (popupKeyToRemove [i]);
		}
	}


	public void TriggerAction (string _popupName, System.Object _object = null)
	{
		GameObject popup = getPopupByName (_popupName);
		if (popup != null) {
			popup.GetComponent<PopupBase> ().TriggeredAction (_object);
		}
	}


	public void CloseByBlocker ()
	{
		Debug.Log ("CloseByBackground");

		// Do not close popup anymore
	}


	// Callback function from the current popup to allow a new popup to open
	public void ClosedPopup (PopupBase _closedPopup)
	{
		// Any close clears the open flag and hides the blocker, even when other popups are still
		// open.
		mPopupOpen = false;
		NGUITools.SetActive (mBlocker, false);

		// Remove the current open popup from the list
		if (mCurrentOpenPopups.Contains (_closedPopup)) {
			mCurrentOpenPopups.Remove (_closedPopup);
		}

	}

	#region Close popup functions

	public void ClosePopup (PopupBase _popupBase)
	{
		_popupBase.Close (true, false);
	}


	public void ClosePopup (string _popupName)
	{
		GameObject popup = getPopupByName (_popupName);

		// GetActive is called before the null test, so the null test does not guard that call.
		if (NGUITools.GetActive (popup) && popup != null) {
			popup.GetComponent<PopupBase> ().Close (true);
		}
	}


	/// Closes the latest popup
	public void CloseLatestPopup ()
	{
		if (mCurrentOpenPopups.Count > 0) {
			mCurrentOpenPopups [mCurrentOpenPopups.Count - 1].Close (false, true);
		}
	}


	/// Closes all popups
	public void CloseAllPopups ()
	{
		// fixed concurrentModificationException
		List<PopupBase> popups = new List<PopupBase> (mCurrentOpenPopups);
		for (int i = popups.Count - 1; i >= 0; i--) {
			popups [i].Close (false, true);
		}

		// Cleared after the loop, so popups that stay open are dropped from the list as well.
		mCurrentOpenPopups.Clear ();
	}
	#endregion

	/// Checks if any popup is open
	public bool CheckForPopupOpen ()
	{
		if (mCurrentOpenPopups.Count > 0) {
			return true;
		}

		return false;
	}

	#endregion


	private GameObject getPopupByName (string _popupName)
	{
		for (int i = 0; i < mAvailablePopups.Count; i++) {
			if (mAvailablePopups [i].PopupName == _popupName) {
				return mAvailablePopups [i].gameObject;
			}
		}

		return null;
	}


	/// Returns a object
	private System.Object getCustomObject (string _key)
	{
		System.Object resultObject = null;
		foreach (KeyValuePair<string, System.Object> item in mCustomActionDict) {
			if (item.Key == _key) {
				resultObject = item.Value;
				break;
			}
		}
		return resultObject;
	}


	private void clean ()
	{
		// Remove every popup that is no longer active
		mCurrentOpenPopups.RemoveAll (x => !NGUITools.GetActive (x.gameObject));
	}
}
