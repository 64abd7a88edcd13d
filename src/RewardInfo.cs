/*
 * Holds UI widget references for showing a reward's amount, XP, currency and item.
 */
using UnityEngine;

public class RewardInfo
{
	
	public UILabel AmountLabel;
	public UILabel XPLabel;				
	public UISprite RewardCurrency;
	public UITexture RewardItem;
}
