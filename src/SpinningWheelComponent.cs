/*
 * Runs the bonus-wheel popup: CustomStart asks the bonus spin service for a spin, OnSpinStart
 * builds a column of value cells from the reply, and a flick of the column starts it. Update then
 * drives every frame: drag input, acceleration, a timed spin, a swap that puts the reward on a
 * cell a known distance away, deceleration over that distance, an elastic settle, and finally the
 * reward display, chip grant and close. handleMovementLimits keeps the cells in a ring by moving a
 * cell that leaves the view to the other end. Value objects are pooled in mValueObjects and parked
 * under InactiveHolder between openings.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using com.norvira.utility;
using com.norvira.gop_tt.communications.api;


public class SpinningWheelComponent : PopupBase
{
    [SerializeField]
    public GameObject ValueObject;
    [SerializeField]
    public GameObject ValuesHolder;
    [SerializeField]
    public GameObject ScrollHolder;
    [SerializeField]
    public UIWidget WheelHolder;
    [SerializeField]
    public UIWidget FlippersHolder;
    [SerializeField]
    public UIWidget RewardHolder;
    [SerializeField]
    public GameObject InactiveHolder;

    [SerializeField]
    public UISprite LoadingSprite;
    [SerializeField]
    public SpinningWheelFlippers WheelFlippers;
    [SerializeField]
    public SpinningWheelBlur WheelBlur;
    [SerializeField]
    public SpinningWheelRays WheelRays;
    [SerializeField]
    public SpinningWheelChips WheelChipsAnim;
    [SerializeField]
    public UILabel RewardLabel;

    [SerializeField]
    [Header("Coloring Stuff")]
    public UISprite Background;
    [SerializeField]
    public UISprite Wheel;
    [SerializeField]
    public UISprite WheelBorderLeft;
    [SerializeField]
    public UISprite WheelBorderRight;

    private SpinningWheelData mWheelData;
    private SpinningWheelController.Type mType;

    /// <summary>
    /// Spacing between cells in local units; createWheel and handleMovementLimits both place cells
    /// at multiples of it.
    /// </summary>
    private float mCellHeight = 240;
    private int mTargetIndex = 0;
    private long mTargetValue = 0;
    /// <summary>
    /// Server prize list, padded or trimmed in place by checkWheelLimits before cells are built.
    /// </summary>
    private List<long> mPrizePool;

    private bool mJackpotSpin;
    private bool mInited;
    private bool mOpen;
    private bool mLoading;
    /// <summary>
    /// Set once the server reply has built the wheel; Update ignores everything until then, and
    /// Close only proceeds while it is false or mDone is true.
    /// </summary>
    private bool mActivated;

    private Vector3 mStartDragPos;
    private Vector3 mPrevDragPos;
    private Vector3 mFinishDragPos;
    private Vector3 mCurrentPos;

    private int mTopIndex = 0;
    private int mBottomIndex = 0;
    /// <summary>
    /// mTopThreshold is the world y (8) past which the top cell is recycled when moving up, and its
    /// negation is the limit for the bottom cell when moving down.
    /// </summary>
    private float mTopThreshold = 0;
    private float mBottomThreshold = 0;

    private float mCurrentSpeed = 0;
    private float mSpinTimer = 0;
    private float mDistanceTraveled = 0;

    private float mStopDistance = 0;
    private float mCellDistance = 0;

    /// <summary>
    /// Set when the spin starts, so no later press or release can restart or redirect it.
    /// </summary>
    private bool mCancelDrag;
    private bool mStartDrag;
    private bool mSpinning;
    private bool mStopping;
    private bool mStoppped;
    private bool mDone;

    private float mStartSpeed = 0.4f;
    private float mTopSpeed = 0.7f;
    /// <summary>
    /// Speeds are world units per frame; mAcceleration is added or subtracted once per frame, so
    /// going from the minimum launch speed 0.2 to 0.7 takes 0.5 / 0.006, about 84 frames.
    /// </summary>
    private float mAcceleration = 0.006f;

    Ray mRay;
    RaycastHit mHit;
    Camera mCamera;

    private int mSpinDirection = 1;
    private float mDragSpeed;
    private int mSpinDuration = 2;

    private long mChipsReward = 0;

    private Vector3 mLoaderRotation = Vector3.zero;

    private List<GameObject> mValueObjects = new List<GameObject>();

    private Vector3 prevPos;
    private float leftOver;

    void Awake()
    {
        init();
    }

    /// <summary>
    /// Called from both Awake and CustomStart; the flag makes the camera lookup and the controller
    /// event subscription happen once, whichever runs first.
    /// </summary>
    void init()
    {
        if (mInited)
            return;

        mCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        mInited = true;

        Singleton<SpinningWheelController>.Instance.OnStartSpinningWheel += StartWheel;
    }

    /// <summary>
    /// mOpen blocks a second start while the popup is open; Close clears it.
    /// </summary>
    public override void CustomStart(object _object = null)
    {
        if (mOpen)
            return;

        init();

        // reset restores the orange skins and hides old cells before the jackpot check can switch
        // to purple.
        reset();

        mOpen = true;
        // The popup argument must be a boxed SpinningWheelController.Type, as queued by OpenWheel;
        // unboxing null or another type throws.
        mType = (SpinningWheelController.Type)_object;
        mJackpotSpin = Singleton<SpinningWheelController>.Instance.IsJackpotSpin();

        if (mJackpotSpin)
        {
            Background.spriteName = "spin_back_purple";
            Wheel.spriteName = "spin_wheel_purple";
            WheelBorderLeft.spriteName = "spin_wheelborder_purple";
            WheelBorderRight.spriteName = "spin_wheelborder_purple";
        }
        
        // The loader stays visible until OnSpinStart receives the server reply.
        toggleLoader(true);

        // Notification popups stay held until onGiveChips releases them, or until an empty prize
        // pool closes the popup.
        Singleton<NotificationsController>.Instance.HoldNotificationPopup(true);

        // Subscribed on each open and removed again in Close.
        Singleton<ExternalCommunicator>.Instance.bonusSpinService.OnSpinStart += OnSpinStart;
        Singleton<ExternalCommunicator>.Instance.bonusSpinService.DoSpin();
    }

    void OnSpinStart(JSONObject _data)
    {
        toggleLoader(false);

        mWheelData = new SpinningWheelData(_data);

        // Progress and start time are read before UpdateData replaces the controller's data, so
        // timeToSpin below is the gap between the old and new start times; reading them afterwards
        // would make it zero.
        int spinProgress = Singleton<SpinningWheelController>.Instance.GetBonusProgress();
        double prevCooldownTime = Singleton<SpinningWheelController>.Instance.GetStartTime();
        double previousJackpotTime = 0;

        // Seconds since the previous jackpot, used only for analytics; it stays 0 for normal
        // spins.
        if (mJackpotSpin)
            previousJackpotTime = Singleton<TimeManager>.Instance.getUnixTimeSeconds() - Singleton<SpinningWheelController>.Instance.GetPreviousJackpotTime();

        if (_data.HasField("nextInfo"))
            Singleton<SpinningWheelController>.Instance.UpdateData(new BonusSpinData(_data["nextInfo"]));

        double timeToSpin = Singleton<SpinningWheelController>.Instance.GetStartTime() - prevCooldownTime;
        mPrizePool = mWheelData.PrizePool;
        mTargetValue = mWheelData.Reward;

        Singleton<AnalyticsHandler>.Instance.DeltaSpinBonus(mTargetValue, mJackpotSpin, spinProgress, timeToSpin, previousJackpotTime);
        Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "spinningwheel_bonus", mTargetValue);

        // With no prizes there is nothing to spin: notifications are released here because
        // onGiveChips will not run, and Close goes through because mActivated is still false.
        if (mPrizePool.Count == 0)
        {
            Singleton<NotificationsController>.Instance.HoldNotificationPopup(false);
            Close(true);
            return;
        }

        mActivated = true;

        createWheel();
    }

    /// <summary>
    /// Builds the visible column: normalises the prize count, fills pooled cells top to bottom,
    /// records which cell holds the server reward, and sets the ring indices that
    /// handleMovementLimits needs.
    /// </summary>
    private void createWheel()
    {
        ValuesHolder.transform.position = Vector3.zero;
        
        checkWheelLimits();
        
        for (int i = 0; i < mPrizePool.Count; i++)
        {
            GameObject valueObject = getValueObject(ValuesHolder);
            // Jackpot cells show the prize times the controller's jackpot multiplier, taken from
            // the data that OnSpinStart may have just replaced.
            long value = !mJackpotSpin ? mPrizePool[i] : mPrizePool[i] * Singleton<SpinningWheelController>.Instance.GetJackpotMultiplier();

            valueObject.GetComponent<SpinningWheelValue>().SetValue(value);
            valueObject.GetComponent<UIDragObject>().target = ValuesHolder.transform;
            valueObject.GetComponent<UIDragObject>().dragMovement = Vector3.up;
            valueObject.GetComponent<UIDragObject>().dragEffect = UIDragObject.DragEffect.None;
            // Cells are centred on the holder with integer division: with 9 prizes, 9/2 = 4, so
            // cell 0 sits at 4 × 240 = 960, cell 4 at 0 and cell 8 at -960.
            valueObject.transform.localPosition = new Vector3(0.0f, ((mPrizePool.Count / 2) * mCellHeight) - (mCellHeight * i), 0.0f);

            // Compares unmultiplied values; if the reward appears more than once the last match
            // wins, and if it never appears mTargetIndex and mChipsReward keep their earlier
            // values.
            if (mPrizePool[i] == mTargetValue)
            {
                mTargetIndex = i;
                mChipsReward = !mJackpotSpin ? mTargetValue : mTargetValue * Singleton<SpinningWheelController>.Instance.GetJackpotMultiplier();
            }
        }

        // World-space cell spacing from the first two pooled cells; after checkWheelLimits a
        // non-empty pool has at least nine entries, so both cells exist.
        mCellDistance = Mathf.Abs(mValueObjects[0].transform.position.y - mValueObjects[1].transform.position.y);
        RewardLabel.text = !mJackpotSpin ? UITools.StringFormatCurrencyWithoutSymbol(mTargetValue) : UITools.StringFormatCurrencyWithoutSymbol(mTargetValue * Singleton<SpinningWheelController>.Instance.GetJackpotMultiplier());
        mTopThreshold = 8.0f;

        mTopIndex = 0;
        mBottomIndex = mValueObjects.Count - 1;

        // The blur stays parked outside the scroll holder until onDragFinished moves it in.
        WheelBlur.transform.parent = InactiveHolder.transform;

        // Only clears mSpinTimer; the wheel starts moving when the player releases a drag.
        StartWheel();
    }

    /// <summary>
    /// Normalises the prize count around 12 cells. Under 12, copies of the lowest prize are
    /// appended until the count reaches 9, so 5 prizes become 9, while 9 to 11 stay as they are
    /// because the loop count is zero or negative. Over 12, entries not equal to the reward are
    /// removed from the front until 12 remain, so 15 prizes lose their first three non-reward
    /// entries.
    /// </summary>
    void checkWheelLimits()
    {
        // not enough wheel cells, spread..

        if (mPrizePool.Count < 12)
        {
            long lowestValue = long.MaxValue;
            int lowestIndex = 0;

            for (int i = 0; i < mPrizePool.Count; i++)
            {
                if (mPrizePool[i] < lowestValue)
                {
                    lowestValue = mPrizePool[i];
                    lowestIndex = i;
                }
            }

            int leftOversToSpread = 9 - mPrizePool.Count;

            for (int i = 0; i < leftOversToSpread; i++)
            {
                mPrizePool.Add(mPrizePool[lowestIndex]);
            }
        }
        else if (mPrizePool.Count > 12)
        {
            // too many wheel cells, remove spread..

            int removedCount = mPrizePool.Count;

            List<int> removeIndex = new List<int>();

            for (int i = 0; i < mPrizePool.Count; i++)
            {
                if (mPrizePool[i] != mTargetValue)
                {
                    removeIndex.Add(i);
                    removedCount--;
                }

                if (removedCount == 12)
                    break;
            }

            // Removing from the highest index down keeps the stored lower indices valid.
            for (int i = removeIndex.Count - 1; i >= 0; i--)
            {
                mPrizePool.RemoveAt(removeIndex[i]);
            }
        }
    }

    /// <summary>
    /// Also the handler for the controller's OnStartSpinningWheel event; it only restarts the
    /// top-speed timer and does nothing before activation.
    /// </summary>
    public void StartWheel()
    {
        if (!mActivated)
            return;

        mSpinTimer = 0;
    }

    void toggleLoader(bool _toggle)
    {
        mLoading = _toggle;
        NGUITools.SetActive(LoadingSprite.gameObject, mLoading);
    }

    /// <summary>
    /// The order within a frame matters: input may start a spin, the spin may hand over to stopping
    /// in the same frame, and handleMovementLimits runs last so cells moved this frame are recycled
    /// before rendering.
    /// </summary>
    void Update()
    {
        if (!mActivated)
            return;

        if (!mCancelDrag)
        {
            if (Input.GetMouseButtonDown(0))
            {
                mRay = mCamera.ScreenPointToRay(Input.mousePosition);

                if (Physics.Raycast(mRay, out mHit))
                {
                    if (mHit.collider != null)
                    {
                        if (UICamera.selectedObject != null)
                        {
                            if (UICamera.selectedObject.CompareTag("ListObject"))
                                onDragStarted();
                        }
                    }
                }
            }

            if (mStartDrag)
                onDrag();

            // Any release while input is still open ends the drag, so a release without a drag
            // still launches a spin at whatever mDragSpeed holds, or at 0.2 when it is zero.
            if (Input.GetMouseButtonUp(0))
                onDragFinished();
        }

        if (mSpinning)
        {
            spinWheel();

            // Speed rises once per frame until top speed; mSpinTimer only counts unscaled seconds
            // spent at top speed, so the full-speed phase lasts mSpinDuration (2) seconds however
            // long acceleration took.
            if (mSpinTimer < mSpinDuration)
            {
                if (mCurrentSpeed < mTopSpeed)
                {
                    mCurrentSpeed += mAcceleration;
                }

                if (mCurrentSpeed >= mTopSpeed)
                {
                    mSpinTimer += Time.unscaledDeltaTime;
                }
            }
            else
            {
                // After the timer, the wheel waits until the target cell has just passed the
                // centre line in the direction of travel: below zero when moving up, above zero
                // when moving down.
                if (mSpinDirection > 0)
                {
                    Vector3 pos = mValueObjects[mTargetIndex].transform.position;

                    if (pos.y < 0.0f)
                    {
                        swapWithBottomOrTop();
                        // The reward is moved to the trailing cell, then the stop distance is that
                        // cell's distance to y = 0 plus mValueObjects.Count cell distances twice
                        // over, so the stopping travel ends with the reward on the centre line
                        // after whole laps.
                        mStopDistance = prevDistance = Mathf.Abs(mValueObjects[mTargetIndex].transform.position.y) + (mCellDistance * (mValueObjects.Count * 2.0f));
                        mSpinning = false;
                        mStopping = true;
                    }
                }
                else
                {
                    Vector3 pos = mValueObjects[mTargetIndex].transform.position;

                    if (pos.y > 0.0f)
                    {
                        swapWithBottomOrTop();
                        mStopDistance = prevDistance = mValueObjects[mTargetIndex].transform.position.y + (mCellDistance * (mValueObjects.Count * 2.0f));
                        mSpinning = false;
                        mStopping = true;
                    }
                }
            }
        }

        if (mStopping)
            stoppingWheel();

        if (mStoppped)
            mStoppped = false;

        handleMovementLimits();
    }

    /// <summary>
    /// Moves every cell by the current speed and drives the effects from speedMult, the fraction of
    /// top speed: cell text fades out as the blur fades in, and at half speed the chips animation
    /// gets round(30 × 0.5) = 15.
    /// </summary>
    void spinWheel()
    {
        float speedMult = mCurrentSpeed / mTopSpeed;

        for (int i = 0; i < mValueObjects.Count; i++)
        {
            Vector3 pos = mValueObjects[i].transform.position;
            pos.y += mCurrentSpeed * mSpinDirection;
            mValueObjects[i].transform.position = pos;
            mValueObjects[i].GetComponent<SpinningWheelValue>().SetColor(new Color(1, 1, 1, 1.0f - speedMult));
        }

        WheelFlippers.SetSpeed(mCurrentSpeed, mSpinDirection, false);
        WheelBlur.Move(mCurrentSpeed * mSpinDirection);
        WheelBlur.SetColor(new Color(1, 1, 1, speedMult));
        WheelChipsAnim.Play(Mathf.RoundToInt(30 * speedMult));
        WheelRays.Rotate(mCurrentSpeed * mSpinDirection);
    }

    /// <summary>
    /// Decelerates over mStopDistance. mDistanceTraveled grows before the check, so on the frame it
    /// reaches the target the cells are not moved by speed; instead they tween by leftOver, the
    /// distance still left after the previous frame, which makes the total movement equal
    /// mStopDistance.
    /// </summary>
    void stoppingWheel()
    {
        mDistanceTraveled += mCurrentSpeed;

        if (mDistanceTraveled < mStopDistance)
        {
            float leftDistance = mStopDistance - mDistanceTraveled;
            leftOver = leftDistance;
            
            float speedMult = mDistanceTraveled / mStopDistance;

            for (int i = 0; i < mValueObjects.Count; i++)
            {
                Vector3 pos = mValueObjects[i].transform.position;
                pos.y += mCurrentSpeed * mSpinDirection;
                mValueObjects[i].transform.position = pos;
                mValueObjects[i].GetComponent<SpinningWheelValue>().SetColor(new Color(1, 1, 1, speedMult));
            }

            // Speed drops by the same per-frame step used for acceleration.
            mCurrentSpeed -= mAcceleration;

            WheelFlippers.SetSpeed(mCurrentSpeed, mSpinDirection, false);
            WheelBlur.Move(mCurrentSpeed * mSpinDirection);
            WheelBlur.SetColor(new Color(1, 1, 1, 1.0f - speedMult));
        }
        else
        {
            for (int i = 0; i < mValueObjects.Count; i++)
            {
                Vector3 pos = mValueObjects[i].transform.position;
                pos.y += (leftOver * mSpinDirection);

                mValueObjects[i].GetComponent<SpinningWheelValue>().SetColor(new Color(1, 1, 1, 1.0f));
                // Each cell gets its own one-second elastic tween, and all of them share the
                // update and completion callbacks below.
                HOTween.To(mValueObjects[i].transform, 1.0f, new TweenParms().Prop("position", pos).Ease(EaseType.EaseOutElastic).OnUpdate(onStopTweenUpdate).OnComplete(onStopTweenComplete));
            }

            WheelBlur.SetColor(new Color(1, 1, 1, 0));
            WheelChipsAnim.Play(30);

            Singleton<SoundEngine>.Instance.StopAudio("spinning_wheel");
            Singleton<SoundEngine>.Instance.PlayAudioFromResource("pling", 1.0f, 0.0f);

            mStopping = false;
            // Update clears mStoppped again in the same frame, so it only holds within this frame.
            mStoppped = true;
        }
    }

    /// <summary>
    /// Feeds the flippers the target cell's y change since the previous call, so they follow the
    /// elastic bounce; prevPos holds that earlier position.
    /// </summary>
    void onStopTweenUpdate()
    {
        mCurrentSpeed = mValueObjects[mTargetIndex].transform.position.y - prevPos.y;
        WheelFlippers.SetSpeed(mCurrentSpeed, mSpinDirection, false);
        prevPos = mValueObjects[mTargetIndex].transform.position;
    }

    /// <summary>
    /// Runs once per cell tween; only the first completion passes the IsTweening check, because it
    /// starts a 0.25 s tween on WheelHolder that the later calls then see.
    /// </summary>
    void onStopTweenComplete()
    {
        if (!HOTween.IsTweening(WheelHolder))
        {
            HOTween.To(WheelHolder, 0.25f, new TweenParms().Prop("alpha", 0).Ease(EaseType.Linear));
            HOTween.To(FlippersHolder, 0.25f, new TweenParms().Prop("alpha", 0).Ease(EaseType.Linear));

            WheelFlippers.SetVolume(0.0f);

            Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1.0f, 0.0f);

            RewardHolder.alpha = 1.0f;

            mValueObjects[mTargetIndex].GetComponent<SpinningWheelValue>().ResetValue();

            // Timeline: the reward grows for 2 s, chips are granted at 3 s and the popup closes at
            // 4 s.
            Sequence seq = new Sequence();
            seq.Append(HOTween.To(RewardHolder.transform, 2.0f, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1)).Ease(EaseType.EaseOutElastic)));
            seq.AppendInterval(1.0f);
            seq.AppendCallback(onGiveChips);
            seq.AppendInterval(1.0f);
            seq.AppendCallback(onClose);
            seq.Play();

            WheelChipsAnim.ExplodeChips();
        }
    }

    /// <summary>
    /// Releases the notification hold taken in CustomStart before the chip reward is shown.
    /// </summary>
    void onGiveChips()
    {
        Singleton<NotificationsController>.Instance.HoldNotificationPopup(false);
        Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, mChipsReward, 0, null, new Vector3(0.5f, 0.5f, 0.0f), string.Empty, string.Empty, string.Empty, true, false);
    }

    void onClose()
    {
        // mDone must be set before Close, which refuses to close an activated wheel until then.
        mDone = true;
        Singleton<SpinningWheelController>.Instance.WheelFinished();

        // spinning bonus won't be triggered by the server, check if this was a normal one
        if (!mJackpotSpin)
            Singleton<PopupManager>.Instance.AddToQueue("SpinningBonus", true, true, "default");

        Close(true);
    }

    /// <summary>
    /// Recycles cells so the column looks endless. Moving up, once the top cell rises past
    /// mTopThreshold it is placed one mCellHeight below the cell before it in the list, which is
    /// the current bottom, and mTopIndex advances with wrap-around; moving down mirrors this with
    /// the bottom cell and -mTopThreshold.
    /// </summary>
    void handleMovementLimits()
    {
        if (mSpinDirection == 1)
        {
            Vector3 topPos = mValueObjects[mTopIndex].transform.position;

            if (topPos.y > mTopThreshold)
            {
                mBottomIndex = mTopIndex;

                int prevIndex = mTopIndex - 1 >= 0 ? mTopIndex - 1 : mValueObjects.Count - 1;

                // mCurrentPos only ever has its y set, so recycled cells keep x and z at zero.
                mCurrentPos.y = mValueObjects[prevIndex].transform.localPosition.y - mCellHeight;
                mValueObjects[mTopIndex].transform.localPosition = mCurrentPos;

                mTopIndex = mTopIndex != mValueObjects.Count - 1 ? mTopIndex + 1 : 0;
            }
        }

        if (mSpinDirection == -1)
        {
            Vector3 bottomPos = mValueObjects[mBottomIndex].transform.position;

            if (bottomPos.y < -mTopThreshold)
            {
                mTopIndex = mBottomIndex;

                int nextIndex = mBottomIndex != mValueObjects.Count - 1 ? mBottomIndex + 1 : 0;

                mCurrentPos.y = mValueObjects[nextIndex].transform.localPosition.y + mCellHeight;
                mValueObjects[mTopIndex].transform.localPosition = mCurrentPos;

                mBottomIndex = mBottomIndex != 0 ? mBottomIndex - 1 : mValueObjects.Count - 1;
            }
        }
    }

    /// <summary>
    /// Moves the reward value onto the trailing cell (bottom when moving up, top when moving down),
    /// gives that cell's old value to the former target, and retargets mTargetIndex so the stop
    /// distance is measured from the trailing cell.
    /// </summary>
    void swapWithBottomOrTop()
    {
        if (mSpinDirection == 1)
        {
            long lowestValue = mValueObjects[mBottomIndex].GetComponent<SpinningWheelValue>().GetValue();

            mValueObjects[mBottomIndex].GetComponent<SpinningWheelValue>().SetValue(mValueObjects[mTargetIndex].GetComponent<SpinningWheelValue>().GetValue());
            mValueObjects[mTargetIndex].GetComponent<SpinningWheelValue>().SetValue(lowestValue);

            mTargetIndex = mBottomIndex;
        }

        if (mSpinDirection == -1)
        {
            long lowestValue = mValueObjects[mTopIndex].GetComponent<SpinningWheelValue>().GetValue();

            mValueObjects[mTopIndex].GetComponent<SpinningWheelValue>().SetValue(mValueObjects[mTargetIndex].GetComponent<SpinningWheelValue>().GetValue());
            mValueObjects[mTargetIndex].GetComponent<SpinningWheelValue>().SetValue(lowestValue);

            mTargetIndex = mTopIndex;
        }
    }

    private float prevDistance;

    /// <summary>
    /// Start and previous positions both begin at the press point, so the first onDrag measures
    /// movement from there.
    /// </summary>
    void onDragStarted()
    {
        mStartDrag = true;
        mStartDragPos = mPrevDragPos = UICamera.lastWorldPosition;
    }

    void onDrag()
    {
        // The absolute y movement since the last frame in world units; it becomes the launch speed
        // on release.
        mDragSpeed = Mathf.Abs(UICamera.lastWorldPosition.y - mPrevDragPos.y);

        setSpinDirection(UICamera.lastWorldPosition, mPrevDragPos);

        if (mDragSpeed > 0.0f)
        {
            WheelFlippers.SetSpeed(mDragSpeed, mSpinDirection, false);
        }

        mPrevDragPos = UICamera.lastWorldPosition;

        #region UNITY IPHONE TOUCH FIX

        // UNITY WEBGL DOES NOT SEEM TO CANCEL DRAG STATE WHEN TOUCH RELEASES
        // UNITY W8 SEEM NOT TO CANCEL DRAG WHEN TOUCH SCREEN EDGE  

        if (Input.mousePosition.x == 0.0f ||
            Input.mousePosition.y == 0.0f ||
            Input.mousePosition.x >= Screen.width - 1 ||
            Input.mousePosition.y >= Screen.height - 1)
            onDragFinished();

        #endregion
    }

    /// <summary>
    /// Launches the spin: a release with no movement gets speed 0.2 upward, and faster drags are
    /// capped at mTopSpeed, so a drag of 1.0 per frame starts at 0.7.
    /// </summary>
    void onDragFinished()
    {
        mStartDrag = false;

        if (mDragSpeed == 0.0f) // if not moving, give some minimal speed
        {
            mDragSpeed = 0.2f;
            mSpinDirection = 1;
        }

        if (mDragSpeed > 0.0f)
        {
            for (int i = 0; i < mValueObjects.Count; i++)
            {
                // Cell dragging is turned off for the spin and turned back on by reset.
                mValueObjects[i].GetComponent<SpinningWheelValue>().ToggleDrag(false);
            }

            mCurrentSpeed = mDragSpeed < mTopSpeed ? mDragSpeed : mTopSpeed;

            // Moving the blur under the scroll holder brings it into the spinning view;
            // createWheel parked it under InactiveHolder.
            WheelBlur.transform.parent = ScrollHolder.transform;

            mCancelDrag = true;
            mSpinning = true;

            Singleton<SoundEngine>.Instance.PlayAudioFromResource("spinning_wheel", 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// When the y values are equal the direction stays 1, upward.
    /// </summary>
    void setSpinDirection(Vector3 _currentPos, Vector3 _prevPos)
    {
        int dir = 1;

        if (_currentPos.y < _prevPos.y)
            dir = -1;

        if (_currentPos.y > _prevPos.y)
            dir = 1;

        mSpinDirection = dir;
    }

    void OnMouseExit()
    {
    }

    /// <summary>
    /// Returns the first inactive pooled cell, reparented and activated, or instantiates a new one
    /// and adds it to the pool; the pool only grows.
    /// </summary>
    GameObject getValueObject(GameObject _parent)
    {
        for (int i = 0; i < mValueObjects.Count; i++)
        {
            if (!NGUITools.GetActive(mValueObjects[i]))
            {
                mValueObjects[i].transform.parent = _parent.transform;
                NGUITools.SetActive(mValueObjects[i], true);
                return mValueObjects[i];
            }
        }

        GameObject valueObject = NGUITools.AddChild(_parent, ValueObject);
        mValueObjects.Add(valueObject);

        return valueObject;
    }

    /// <summary>
    /// Returns the popup to its pre-spin state for reuse: flags cleared, cells deactivated and
    /// parked with dragging re-enabled, effects and holders reset, orange skins restored, and
    /// mActivated cleared so Update idles until the next server reply.
    /// </summary>
    private void reset()
    {
        mStartDrag = false;
        mSpinning = false;
        mCancelDrag = false;
        mDone = false;

        for (int i = 0; i < mValueObjects.Count; i++)
        {
            NGUITools.SetActive(mValueObjects[i], false);
            mValueObjects[i].GetComponent<SpinningWheelValue>().ToggleDrag(true);
            mValueObjects[i].transform.parent = InactiveHolder.transform;
        }

        WheelBlur.SetColor(new Color(1, 1, 1, 0));
        WheelChipsAnim.Reset();
        WheelFlippers.Reset();
        RewardHolder.transform.localScale = Vector3.one;
        RewardHolder.alpha = 0;
        WheelHolder.alpha = 1;
        FlippersHolder.alpha = 1;

        Background.spriteName = "spin_back_orange";
        Wheel.spriteName = "spin_wheel_orange";
        WheelBorderLeft.spriteName = "spin_wheelborder_orange";
        WheelBorderRight.spriteName = "spin_wheelborder_orange";

        mDistanceTraveled = 0.0f;
        mActivated = false;
    }

    /// <summary>
    /// Ignored while a spin is active and unfinished, so the wheel cannot be dismissed mid-spin;
    /// otherwise it unsubscribes from the spin service and closes the popup.
    /// </summary>
    public override void Close(bool _checkForNextPopup = true, bool _forceClosed = false)
    {
        if (mDone || !mActivated)
        {
            mOpen = false;
            mStartDrag = false;

            if (Singleton<ExternalCommunicator>.HasInstance())
            {
                Singleton<ExternalCommunicator>.Instance.bonusSpinService.OnSpinStart -= OnSpinStart;
            }

            base.Close(_checkForNextPopup, _forceClosed);
        }
    }

    /// <summary>
    /// Removes the controller subscription made in init, checking HasInstance first.
    /// </summary>
    void OnDestroy()
    {
        if(Singleton<SpinningWheelController>.HasInstance())
        {
            Singleton<SpinningWheelController>.Instance.OnStartSpinningWheel -= StartWheel;
        }
    }
}
