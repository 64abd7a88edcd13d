/*
 * A popup that sends the code entered by the user through CouponController.RedeemCoupon and shows
 * a loading indicator keyed by the returned call id. On success it finishes that call's loading
 * and clears the input. On failure it cancels loading and shows the localized message from the
 * reply.
 */
using UnityEngine;

public class ClaimCouponPopup : PopupBase 
{
	public UIInput	CodeInput;
	public UILabel	WarningLabel;
	
	private LoadingIndicator mLoadingIndicor;

	#region Unity_Lifecycle
	
	private void Awake()
	{
		mLoadingIndicor = GetComponent<LoadingIndicator>();
		// The handlers are added in Awake and removed in OnDestroy, so they do not stay on the
		// controller after this popup is destroyed.
		Singleton<CouponController>.Instance.OnRedeemSucces += OnRedeemSucces;
		Singleton<CouponController>.Instance.OnRedeemFailed += OnRedeemFailed;
	}
	
	private void OnDestroy()
	{
		// HasInstance is checked first, so unsubscribing does not go through Instance when no
		// controller exists.
		if (Singleton<CouponController>.HasInstance())
		{
			Singleton<CouponController>.Instance.OnRedeemSucces -= OnRedeemSucces;
			Singleton<CouponController>.Instance.OnRedeemFailed -= OnRedeemFailed;
		}
	}

	#endregion
	#region PUBLIC_METHODS
	
	public override void CustomStart(object _object = null)
	{
		if (_object != null)
		{
			// Any non-null argument must be a string; any other type makes this cast throw
			// InvalidCastException.
			CodeInput.value = (string)_object;
		}
		NGUITools.SetActive(WarningLabel.gameObject, false);
	}
	
	#endregion
	#region DELEGATES
	
	private void OnRedeemSucces(int _callId, CouponData _data)
	{
		mLoadingIndicor.FinishLoading(_callId);
		CodeInput.value = string.Empty;
	}
	
	private void OnRedeemFailed(CouponData _data)
	{
		mLoadingIndicor.CancelLoading();
		
		WarningLabel.text = Localization.Get(_data.MessageKey);
		NGUITools.SetActive(WarningLabel.gameObject, true);
	}
	
	#endregion
	#region UI_CALLBACKS
	
	public void ButtonClosePressed()
	{
		Close(true, false);
	}
	
	public void ButtonClaimPressed()
	{
		NGUITools.SetActive(WarningLabel.gameObject, false);
		
		// Empty or null input sends no request and starts no loading indicator.
		if (string.IsNullOrEmpty(CodeInput.value))
		{
			return;
		}
		
		int callId = Singleton<CouponController>.Instance.RedeemCoupon(CodeInput.value);
		// The call id ties the indicator to this request; OnRedeemSucces finishes the loading with
		// the id that comes back in the reply.
		mLoadingIndicor.StartLoading(callId, true);
	}
	
	#endregion
}
