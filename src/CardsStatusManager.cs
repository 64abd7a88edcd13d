/*
 * Mirrors the card-value pool for per-hand status messages. Awake pre-creates eight hidden status
 * labels under this object. ShowStatus reuses the label already bound to a hand index or claims
 * the first free one, adding one if the pool is full. It then positions the label over the hand
 * through the game and UI cameras. HideStatus frees the slot, resetting its hand index to -1, and
 * a hand with no label only logs.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardsStatusManager : MonoBehaviour {

	public GameObject StatusInfo;

	Camera mGameCamera;
	Camera mUICamera;

	List<CardsStatus> mCardsStatusList = new List<CardsStatus>();

	void Awake() {
		mGameCamera = NGUITools.FindCameraForLayer(12);
		mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
		for(int i = 0; i < 8; i ++) {
			CardsStatus status = new CardsStatus();
			status.infoId = i;
			status.inUse = false;
			status.status = NGUITools.AddChild(gameObject, StatusInfo);
			status.component = status.status.GetComponent<GUIElementCardsStatusInfo>();
			mCardsStatusList.Add(status);
			NGUITools.SetActive(status.status, false);
		}
	}

	/// <summary>
	/// Showing again for the same hand updates the existing label in place instead of taking a
	/// second slot.
	/// </summary>
	public void ShowStatus(int _handIndex, string _message) {
		CardsStatus cardsStatus = GetCardsStataus(_handIndex);
		if(cardsStatus == null) {
			cardsStatus = GetCardsStataus();
		}
		cardsStatus.handIndex = _handIndex;
		cardsStatus.inUse = true;
		// Projects via viewport coordinates because the table and the UI are drawn by different
		// cameras.
		Vector3 relative = mGameCamera.WorldToViewportPoint(BlackjackPositionManager.Instance.GetCardsStatusPosition(_handIndex));
		cardsStatus.status.transform.position = mUICamera.ViewportToWorldPoint(relative);
		NGUITools.SetActive(cardsStatus.status, true);
		cardsStatus.component.Show(_message);
	}

	public void HideStatus(int _handIndex) {
		CardsStatus cardsStatus = GetCardsStataus(_handIndex);
		if(cardsStatus != null) {
			disableCardsStatus(cardsStatus);
		}
	}

	/// <summary>
	/// Returns the first slot not in use; if none is free, a new hidden one is created, stored, and
	/// returned.
	/// </summary>
	CardsStatus GetCardsStataus() {
		for(int i = 0; i < mCardsStatusList.Count; i ++) {
			if(!mCardsStatusList[i].inUse) {
				return mCardsStatusList[i];
			}
		}
		CardsStatus status = new CardsStatus();
		status.infoId = mCardsStatusList.Count;
		status.inUse = false;
		status.status = NGUITools.AddChild(gameObject, StatusInfo);
		status.component = status.status.GetComponent<GUIElementCardsStatusInfo>();
		mCardsStatusList.Add(status);
		NGUITools.SetActive(status.status, false);
		return status;
	}

	/// <summary>
	/// Matches on handIndex only, so a freed slot, whose index is reset to -1, is never returned
	/// for a real hand.
	/// </summary>
	CardsStatus GetCardsStataus(int _handIndex) {
		for(int i = 0; i < mCardsStatusList.Count; i ++) {
			if(mCardsStatusList[i].handIndex == _handIndex) {
				return mCardsStatusList[i];
			}
		}
		Debug.Log("No cardsStatus found with handIndex " + _handIndex);
		return null;
	}

	void disableCardsStatus(CardsStatus _cardsStatus) {
		_cardsStatus.inUse = false;
		_cardsStatus.handIndex = -1;
		NGUITools.SetActive(_cardsStatus.status, false);
	}
}
