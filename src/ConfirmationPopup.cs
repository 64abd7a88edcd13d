/*
 * Asks the player to confirm buying one unit of an item. The confirm button sends the purchase and
 * starts a loading indicator keyed by the returned call id. The shop's purchase-complete event
 * then stops that loading and closes the popup.
 */
using UnityEngine;

using com.norvira.gop_tt.communications.api;

public class ConfirmationPopup : PopupBase 
{

	public UILabel ContentLabel;

	private LoadingIndicator mLoadingIndicator;

	private int mItemId;
	private int mPrice;
	private string mTitleKey;

	void Awake()
	{
		mLoadingIndicator = GetComponent<LoadingIndicator>();
	}

	void OnEnable(){
		ShopController.Instance.OnBuyItemCompleteEvent += BuyItemComplete;
	}

	void OnDisable(){
		if(ShopController.HasInstance()){
			ShopController.Instance.OnBuyItemCompleteEvent -= BuyItemComplete;
		}
	}

	void BuyItemComplete(int _callId, int _itemId){
		mLoadingIndicator.FinishLoading(_callId);
		Close(true, false);
	}

	public override void CustomStart(object _object = null) 
	{
		// Expects an object array holding the item id (int), the price (int) and the title's
		// localization key (string), in that order.
		object[] data = (object[])_object;
		mItemId = (int) data[0];
		mPrice = (int) data[1];
		mTitleKey = (string) data[2];
			
	

		string content = Localization.Get("itembought_confirm_content");
		// Each "*" in the localized template becomes a line break followed by the localized item
		// title.
		content = content.Replace("*", "\n" + Localization.Get(mTitleKey));
		ContentLabel.text = content;

	}

	public void ButtonConfirmPressed()
	{
		int callId = ExternalCommunicator.Instance.itemService.BuyItem(mItemId, 1, mPrice);
		mLoadingIndicator.StartLoading(callId, true);
	}

	public void ButtonClosePressed()
	{
		mLoadingIndicator.CancelLoading();
		Close(true, false);
	}
}
