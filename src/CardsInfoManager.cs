/*
 * Keeps a reusable pool of card-value labels, one per hand, projected from the 3D table onto the
 * UI. Awake pre-creates eight hidden labels. ShowInfo reuses the label already bound to a hand
 * index, or takes the first free one, growing the pool when none is free. HideInfo unbinds and
 * hides it, resetting handIndex to -1 so the slot can be reused.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardsInfoManager : MonoBehaviour {

	public GameObject CardsInfoObject;

	Camera mGameCamera;
	Camera mUICamera;

	List<CardsInfo> mCardsInfoList = new List<CardsInfo>();

	void Awake() {
		// Layer 12 is the layer whose camera renders the table; it is used to turn world card
		// positions into viewport coordinates.
		mGameCamera = NGUITools.FindCameraForLayer(12);
		mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
		for(int i = 0; i < 8; i ++) {
			CardsInfo info = new CardsInfo();
			info.infoId = i;
			info.inUse = false;
			info.info = NGUITools.AddChild(gameObject, CardsInfoObject);
			info.component = info.info.GetComponent<GUIElementCardsInfo>();
			mCardsInfoList.Add(info);
			NGUITools.SetActive(info.info, false);
		}
	}
		
	public void ShowInfo(int _handIndex, string _value) {
		CardsInfo cardsInfo = GetCardsInfo(_handIndex);
		if(cardsInfo == null) {
			cardsInfo = GetCardsInfo();
		}
		cardsInfo.handIndex = _handIndex;
		cardsInfo.inUse = true;
		// The hand's world position becomes a 0 to 1 viewport point under the game camera, then a
		// world point under the UI camera, so the label sits over the cards on screen.
		Vector3 relative = mGameCamera.WorldToViewportPoint(BlackjackPositionManager.Instance.GetCardInfoPosition(_handIndex));
		cardsInfo.info.transform.position = mUICamera.ViewportToWorldPoint(relative);
		NGUITools.SetActive(cardsInfo.info, true);
		cardsInfo.component.Show(_value);
	}

	public void HideInfo(int _handIndex) {
		CardsInfo cardsInfo = GetCardsInfo(_handIndex);
		if(cardsInfo == null) {
			return;
		}
		disableCardsInfo(cardsInfo);
	}

	/// <summary>
	/// When all slots are in use, a new hidden slot is appended with infoId equal to the old count,
	/// so eight busy slots give infoId 8.
	/// </summary>
	CardsInfo GetCardsInfo() {
		for(int i = 0; i < mCardsInfoList.Count; i ++) {
			if(!mCardsInfoList[i].inUse) {
				return mCardsInfoList[i];
			}
		}
		CardsInfo info = new CardsInfo();
		info.infoId = mCardsInfoList.Count;
		info.inUse = false;
		info.info = NGUITools.AddChild(gameObject, CardsInfoObject);
		info.component = info.info.GetComponent<GUIElementCardsInfo>();
		mCardsInfoList.Add(info);
		NGUITools.SetActive(info.info, false);
		return info;
	}

	CardsInfo GetCardsInfo(int _handIndex) {
		for(int i = 0; i < mCardsInfoList.Count; i ++) {
			if(mCardsInfoList[i].handIndex == _handIndex) {
				return mCardsInfoList[i];
			}
		}
		Debug.Log("No cardsInfo found with handIndex " + _handIndex);
		return null;
	}

	void disableCardsInfo(CardsInfo _cardsInfo) {
		_cardsInfo.inUse = false;
		_cardsInfo.handIndex = -1;
		NGUITools.SetActive(_cardsInfo.info, false);
	}
}
