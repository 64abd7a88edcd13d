/*
 * Shows a spinning loader in place of a UI object while a numbered call is pending, then either
 * restores that object or leaves a timeout message. Awake builds the indicator from a Resources
 * prefab and hooks the communicator's failure event. Each StartLoading overload funnels into
 * startLoading, which positions the indicator, records the call id and timeout, and hides
 * ObjectToEnable. Update spins the icon and cancels once the timeout elapses. FinishLoading and
 * cancelLoading end the session, but skip it when a given call id differs from the one being
 * tracked.
 */
using UnityEngine;
using System.Collections;
using System;
using com.norvira.gop_tt.communications.api;

public class LoadingIndicator : MonoBehaviour
{
	public Vector3 Offset;
	
	/// <summary>
	/// Timeout in seconds, where -1 means none. Overloads without a timeout argument pass this
	/// stored value back in, so a timeout set by an earlier start stays in effect.
	/// </summary>
	private float mTimeOut = -1.0f;

    /// <summary>
    /// Seconds between rotation steps. At 0.05 s per 45-degree step, a full turn takes about 8
    /// steps, or 0.4 s.
    /// </summary>
    private float mUpdateInterval = 0.05f;

    public Action OnLoadingTimedOut; 

    public GameObject ObjectToEnable;
	
	public bool TakeObjectPosition = false;

	public Vector3 Scale = Vector3.one;

    [HideInInspector]
    public bool IsLoading = false;


    private Transform mIndicator;

    private UISprite mIcon;

    private UILabel mMessageResult;
    private UILabel mMessageLoading;
    private float mMessageDelay;

    private float mRotateTimer = 0.0f;
    private float mTimeoutTimer = 0.0f;

    private bool mUseTimeout = false;
    private bool mRevertOnTimeout = false;

    private string mMessageTimeout;

    private Vector3 mRotation = Vector3.zero;

    private bool mIsActive = false;

    /// <summary>
    /// Id of the call being tracked, where -1 means none. FinishLoading and cancelLoading compare
    /// against it.
    /// </summary>
    private int mCallId = -1;

    /// <summary>
    /// Offset added by the previous setPosition, so the next call can subtract it before adding the
    /// current Offset.
    /// </summary>
    private Vector3 mAppliedOffset = Vector3.zero;

    void Awake()
    {
        // The prefab instance is parented to this object, and its layer is copied so it renders
        // alongside this object.
        mIndicator = Instantiate(Resources.Load<Transform>("LoadingIndicator"));
        mIndicator.parent = transform;
        mIndicator.localScale = Scale;

        // setPosition later adjusts the local position from here.
        mIndicator.position = Vector3.zero;

        mIndicator.gameObject.layer = gameObject.layer;
        mIcon = mIndicator.transform.FindChild("Sprite - Loader").GetComponent<UISprite>();
        mMessageResult = mIndicator.transform.FindChild("Label - Message Result").GetComponent<UILabel>();
        mMessageResult.gameObject.layer = gameObject.layer;
        mMessageLoading = mIndicator.transform.FindChild("Label - Message Loading").GetComponent<UILabel>();
        mMessageLoading.gameObject.layer = gameObject.layer;

        NGUITools.SetActive(mIcon.gameObject, false);
        NGUITools.SetActive(mMessageResult.gameObject, false);
        NGUITools.SetActive(mMessageLoading.gameObject, false);
        NGUITools.SetActive(mIndicator.gameObject, false);

        // Any failed call from the communicator routes into the id check in cancelLoading.
        // OnDestroy removes this handler.
        Singleton<ExternalCommunicator>.Instance.OnCallFailed += CancelLoading;
    }

    public void StartLoading(int _callId = -1)
    {
        startLoading(_callId, mTimeOut, string.Empty, 0.0f, string.Empty, false);
    }

    public void StartLoading(int _callId, bool _revertOnTimeOut)
    {
        startLoading(_callId, mTimeOut, string.Empty, 0.0f, string.Empty, _revertOnTimeOut);
    }

    public void StartLoading(int _callId, float _timeOut, bool _revertOnTimeOut = false)
    {
        startLoading(_callId, _timeOut, string.Empty, 0.0f, string.Empty, _revertOnTimeOut);
    }
    public void StartLoading(int _callId, string _message, float _delay = 0.0f, string _timeOutMessage = "")
    {
        startLoading(_callId, mTimeOut, _message, _delay, _timeOutMessage);
    }

    public void StartLoading(int _callId, string _message, float _delay, string _timeOutMessage, float _timeOut)
    {
        startLoading(_callId, _timeOut, _message, _delay, _timeOutMessage);
    }

    /// <summary>
    /// setPosition runs before the state is reset, so the indicator is placed before it becomes
    /// visible.
    /// </summary>
    private void startLoading(int _callId = -1, float _timeOut = -1.0f, string _message = "", float _delay = 0.0f, string _timeOutMessage = "", bool _revertOnTimeOut = false)
    {
        setPosition();

        mCallId = _callId;
        mTimeoutTimer = 0.0f;
        mRotateTimer = 0.0f;
        mTimeOut = _timeOut;
        mRevertOnTimeout = _revertOnTimeOut;
        mMessageTimeout = _timeOutMessage;
        mMessageDelay = _delay;

        // Any value above -1 enables the check, but Update also requires a value above 0. A
        // timeout of 0, or something like -0.5, therefore never fires.
        mUseTimeout = mTimeOut > -1.0f;

        // The loading message starts hidden. When one is given, the coroutine reveals it after
        // mMessageDelay; with a delay of 2, it appears 2 s after the start.
        NGUITools.SetActive(mMessageLoading.gameObject, false);
        if (!string.IsNullOrEmpty(_message))
        {
            mMessageLoading.text = _message;
            StartCoroutine(waitForMessage());
        }

        NGUITools.SetActive(ObjectToEnable, false);
        NGUITools.SetActive(mIcon.gameObject, true);
        NGUITools.SetActive(mMessageResult.gameObject, false);
        NGUITools.SetActive(mIndicator.gameObject, true);
        mIsActive = true;
        IsLoading = true;
    }

    private IEnumerator waitForMessage()
    {
        yield return new WaitForSeconds(mMessageDelay);
        NGUITools.SetActive(mMessageLoading.gameObject, true);
    }

    /// <summary>
    /// Cancel loading 
    /// </summary>
    /// <param name="_wwwRequest">WWW request, if request is given, only end the loading if the request that has failed is the one currently loading</param>
    public void CancelLoading(WWWRequest _wwwRequest)
    {
        cancelLoading(_wwwRequest);
    }

    public void CancelLoading()
    {
        cancelLoading(null);
    }

    /// <summary>
    /// Does nothing when idle. A null request, or one with cmdId -1, cancels whatever is loading.
    /// For example, while call 7 loads, a failure of command 3 is ignored.
    /// </summary>
    public void cancelLoading(WWWRequest _wwwRequest)
    {
        if (!IsLoading)
        {
            return;
        }

        if (_wwwRequest != null &&
            _wwwRequest.cmdId != -1 &&
            mCallId != _wwwRequest.cmdId)
        {
            return;
        }

        mIsActive = false;
        IsLoading = false;

        NGUITools.SetActive(mIcon.gameObject, false);
        NGUITools.SetActive(mMessageLoading.gameObject, false);

        // A revert restores the original object. Otherwise a timeout message, if one was set,
        // stays visible on the indicator. With neither, the indicator is simply hidden and
        // ObjectToEnable stays hidden.
        if (mRevertOnTimeout)
        {
            if (ObjectToEnable != null)
            {
                NGUITools.SetActive(ObjectToEnable, true);
            }

            NGUITools.SetActive(mIndicator.gameObject, false);
        }
        else if (!string.IsNullOrEmpty(mMessageTimeout))
        {
            NGUITools.SetActive(mMessageResult.gameObject, true);
            mMessageResult.text = mMessageTimeout;
        }
        else
        {
            NGUITools.SetActive(mIndicator.gameObject, false);
        }
    }

    public void FinishLoading(int _callId = -1)
    {
        // Passing -1 finishes any load, while FinishLoading(5) during call 7 does nothing. There
        // is no IsLoading check, so it also re-hides the indicator and re-enables the object when
        // idle.
        if (_callId != -1 && mCallId != _callId)
        {
            return;
        }

        mIsActive = false;
        IsLoading = false;

        NGUITools.SetActive(mIcon.gameObject, false);
        NGUITools.SetActive(mMessageResult.gameObject, false);
        NGUITools.SetActive(mMessageLoading.gameObject, false);
        if (ObjectToEnable != null)
        {
            NGUITools.SetActive(ObjectToEnable, true);
        }
        NGUITools.SetActive(mIndicator.gameObject, false);
    }

    private void setPosition()
    {
        // Places the indicator on the object it replaces. It also resets the applied offset,
        // because the world position was just overwritten.
        if (ObjectToEnable != null && TakeObjectPosition)
        {
            mIndicator.position = ObjectToEnable.transform.position;
            mAppliedOffset = Vector3.zero;

            // Because it is possible the 'icon' is levaing behind an element in the loader scene, we must determine and set an appropriate depth
            if (ObjectToEnable.GetComponent<UIWidget>() != null)
            {
                // One above the object's depth, so the icon and labels draw over it.
                int depth = ObjectToEnable.GetComponent<UIWidget>().depth;
                depth++;
                
                mIcon.depth = depth;
                mMessageResult.depth = depth;
                mMessageLoading.depth = depth;
            }
            else
            {
                Debug.LogError("The object this indicator should replace has no widget (depth cannot be set).");
            }
        }
        // Offset replaces the one applied by the previous start, so repeated starts without
        // TakeObjectPosition do not accumulate it.
        mIndicator.localPosition = mIndicator.localPosition - mAppliedOffset + Offset;
        mAppliedOffset = Offset;
    }

    private void Update()
    {
        if (!mIsActive)
        {
            return;
        }
        // Resetting and cancelling first means OnLoadingTimedOut handlers already see IsLoading
        // false. Cancelling clears mIsActive, so later frames return early.
        if (mUseTimeout &&
            mTimeOut > 0.0f &&
            mTimeoutTimer >= mTimeOut)
        {
            mTimeoutTimer = 0.0f;
            mRotateTimer = 0.0f;
            // This passes no request, so the id check in cancelLoading is skipped and the current
            // load always ends.
            CancelLoading();

            if (OnLoadingTimedOut != null)
            {
                OnLoadingTimedOut();
            }
        }
        if (mRotateTimer >= mUpdateInterval)
        {
            // Applies the stored angle, then steps it by -45 degrees for the next interval,
            // turning the icon in fixed ticks rather than smoothly.
            mIcon.transform.localEulerAngles = mRotation;
            mRotation.z -= 45.0f;
            mRotateTimer = 0.0f;
        }

        // Unscaled time keeps the spinner and the timeout running even when Time.timeScale is 0.
        mRotateTimer += Time.unscaledDeltaTime;
        mTimeoutTimer += Time.unscaledDeltaTime;
    }

    private void OnDestroy()
    {
        // The handler is removed only when HasInstance reports a communicator.
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            Singleton<ExternalCommunicator>.Instance.OnCallFailed -= CancelLoading;
        }
    }
}
