/*
 * Bet marker for a seat: SetAmount stores and formats the amount and sizes the background to the
 * text, SetColor picks the background sprite by bet state, and FollowObject attaches the marker to
 * a target transform.
 */
using UnityEngine;

public class GUIElementBetInfo : MonoBehaviour
{
	public UILabel amountLabel;
	public UISprite background;
	
	private Transform mTarget;
	private Transform mTrans;
	private Camera mGameCamera;
	private Camera mUICamera;

	[HideInInspector]
	public bool isFold = false;
	[HideInInspector]
	public bool allIn = false;
	[HideInInspector]
	public long amount = 0;

	private Vector2 offSet;

	void Awake()
	{
		mTrans = transform;
		mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);
	}

	public void SetAmount(long _amount)
	{
		amount = _amount;
		if(_amount >= 1000000) {
			amountLabel.text = "$" + UITools.ShortFormatNumber(_amount, 1000000);
		} else {
			amountLabel.text = UITools.StringFormatCurrency(_amount);
		}


		// Background width is label width plus 28, raised to 58 when that falls under 50; a
		// 20-wide label gives 48, so 58.
		int bgWidth = (int)amountLabel.localSize.x + 28;

		if( bgWidth < 50 ) {
			bgWidth = 58;
		}
		background.GetComponent<UIWidget>().SetDimensions( bgWidth, 42 );
	}

	public void SetColor(string _type)
	{
		// Once marked all-in, colour changes are ignored until Disable clears the flag; an unknown
		// type keeps the sprite but still redraws the amount.
		if (allIn) return;
			
		switch( _type )
		{
		case "bet":
			background.spriteName = "Bet_background_bet";
			break;
		case "fold":
			isFold = true;
			background.spriteName = "Bet_background_fold";
			break;
		case "allin":
			allIn = true;
			background.spriteName = "Bet_background_all_in";
			break;
		case "placedbet":
			background.spriteName = "Bet_background_placed_bet";
			break;
		}
		
		SetAmount(amount);
	}
	
	public void FollowObject(Transform _followObject, bool _isBlackJack)
	{
		GetComponent<UIFollowTarget>().target = _followObject;
	}

	public void Disable()
	{
		isFold = false;
		allIn = false;
	}
}
