/*
 * Shows a banner that slides in by tweening its holder's top anchor from 50 to -500 over one
 * second. It stays until a six-second timer, started at the same moment, runs out, then tweens
 * back to 50 and closes. Clicking it opens the chips or gold currency shop, chosen by the data's
 * type, and closes at once.
 */
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

public class TopScreenNotificationData
{
	public enum TopScreenNType
	{
		SHOP_UPDATE_CHIPS,
		SHOP_UPDATE_GOLD
	}

	public string topLine;

	public string bottomLine;

	public bool sparkles;

	public TopScreenNType type;
}

public class TopScreenNotification : PopupBase
{
	public UILabel topText;

	public UILabel bottomText;

	public GameObject sparkles;

	public UIWidget holder;

	private TopScreenNotificationData data;

	private float messageShowTime;

	private bool showMessage;

	private void Start()
	{
	}

	private void Update()
	{
		// The timer counts from CustomStart, so the slide-in second is part of the six.
		if (showMessage && messageShowTime > 0f)
		{
			messageShowTime -= Time.deltaTime;
			if (messageShowTime <= 0f)
			{
				showMessage = false;
				HOTween.To(holder.topAnchor, 1f, new TweenParms().Prop("absolute", 50).OnComplete(CloseComplete));
			}
		}
	}

	private void CloseComplete()
	{
		showMessage = false;
		Close();
	}

	public override void CustomStart(object _object = null)
	{
		// _object must be a TopScreenNotificationData; topLine and bottomLine are localization
		// keys.
		data = (TopScreenNotificationData)_object;
		topText.text = Localization.Get(data.topLine);
		bottomText.text = Localization.Get(data.bottomLine);
		if (data.sparkles)
		{
			NGUITools.SetActive(sparkles, true);
		}
		else
		{
			NGUITools.SetActive(sparkles, false);
		}
		holder.topAnchor.absolute = 50;
		HOTween.To(holder.topAnchor, 1f, "absolute", -500);
		base.CustomStart(_object);
		messageShowTime = 6f;
		showMessage = true;
	}

	public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
	{
		// Resets the anchor so the next showing starts its slide from the same point, even after a
		// close in the middle of a tween.
		holder.topAnchor.absolute = 50;
		base.Close(_checkForNextPopup, _forceClosed);
	}

	public void MessageClicked()
	{
		switch (data.type)
		{
		case TopScreenNotificationData.TopScreenNType.SHOP_UPDATE_CHIPS:
			Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", CURRENCY_SHOP_PATH.CHIPS_SHOP, true);
			Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "ChipsShop", "ShopUpdateNotification");
			break;
		case TopScreenNotificationData.TopScreenNType.SHOP_UPDATE_GOLD:
			Singleton<PopupManager>.Instance.AddToQueue("CurrencyShop", CURRENCY_SHOP_PATH.GOLD_SHOP, true);
			Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("OpenShop", "OpenShopClick", "GoldShop", "ShopUpdateNotification");
			break;
		}
		// Closes immediately and skips the slide-out tween; clearing showMessage means Update
		// starts no tween later.
		CloseComplete();
	}
}
