/*
 * Shows the player's chip count on a button, pulses its icon when chips are added, and shows a
 * free-chips badge and hint once the bonus timer has run out. Start fills the label from
 * UserGameInfo, scales it to the screen's aspect ratio, hides badge and hint, and subscribes to
 * special-offer events; OnDestroy removes that subscription. Update polls every frame. While no
 * tutorial runs and the shop has not yet been opened, an expired bonus timer turns on the badge
 * and, until the hint is clicked, the hint. Reserves lower only the displayed number, never
 * _amount.
 */
using UnityEngine;
using System.Collections;

public class ChipsButtonComponent : MonoBehaviour
{
    public UILabel amountLabel;
    public Transform icon;
    /// <summary>
    /// Full chip total last passed to SetAmount; the label shows this minus reserveValue.
    /// </summary>
    public long _amount=0;
    /// <summary>
    /// Running sum of AddReserve calls, subtracted only when the label is rendered.
    /// </summary>
    private long reserveValue = 0;
    /// <summary>
    /// True while the icon scale tween runs, so AddAmount does not start a second pulse on top of
    /// it.
    /// </summary>
    private bool tweening=false;

    public GameObject plus;
    public GameObject freeChipsBadge;
    public GameObject freeChipsMsg;

    /// <summary>
    /// Set by OnHintClicked; once true, Update no longer shows the hint again.
    /// </summary>
    private bool mHintSeen = false;
    /// <summary>
    /// Latches true on the first frame the shop is open and is never cleared here, so badge and
    /// hint stay hidden from then on.
    /// </summary>
    private bool mShopOpened = false;
    private float mTimer = 0.0f;
    private float mInterval = 10.0f;

    void Start()
    {
        SetAmount(Singleton<UserGameInfo>.Instance.chips);

        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Scales the label against a 16:9 reference: 1920x1080 gives 1.0, and a 4:3 screen such as
        // 1024x768 gives 0.75.
        float _value = (screenWidth / screenHeight) / (1.7777778f);
        amountLabel.transform.localScale = new Vector3(_value, _value, 1.0f);

        toggleBadge(false);
        toggleHint(false);
       
        mTimer = mInterval - 3.0f;

        Singleton<ShopController>.Instance.OnSpecialOfferTriggered += SpecialOfferTriggerd;
    }

    void SpecialOfferTriggerd(SpecialOfferData data, bool startUp)
    {
        // A triggered offer hides the hint, and toggleHint also refuses to show it again while
        // specialOfferData is set.
        NGUITools.SetActive(freeChipsMsg, false);
    }

    void Update()
    {
        // A running tutorial skips everything below, including the shop-open check.
        if (Singleton<HintsController>.Instance.IsTutorialActive())
        {
            return;
        }

        if (!mShopOpened)
        {
            bool onCooldown = this.onCooldown();

            if (!onCooldown)
            {
                toggleBadge(true);
                if (!mHintSeen)
                {
                    toggleHint(true);
                }
            }
        }

        // This check runs after the show branch, so on a frame where both apply the shop state
        // wins and badge and hint end hidden.
        if (Singleton<ShopController>.Instance.isOpen)
        {
            mShopOpened = true;
            toggleBadge(false);
            toggleHint(false);
        }
    }

    /// <summary>
    /// Returns true while the bonus is not collectable, meaning bonusEndTime is -1 or still ahead.
    /// With end 1000: now 999.5 gives delta 0.5 and true; now 1000 gives delta 0 and false.
    /// </summary>
    private bool onCooldown()
    {
        // Divided by 1000 so it is on the same scale as bonusEndTime.
        double n = Singleton<TimeManager>.Instance.serverTime / 1000.0;
        double bonusEndTime = Singleton<UserGameInfo>.Instance.bonusEndTime;

        if (bonusEndTime == -1)
            return true;

        double delta = bonusEndTime - n;
        if (delta <= 0)
        {
            return false;
        }

        return true;
    }

    private void toggleBadge(bool _toggle)
    {
        // Plus sign and badge are shown one at a time: the plus appears whenever the badge is
        // hidden.
        NGUITools.SetActive(plus, !_toggle);
        NGUITools.SetActive(freeChipsBadge, _toggle);
    }

    private void toggleHint(bool _toggle)
    {

        // Only showing is blocked while a special offer exists; hiding always goes through.
        if (_toggle && Singleton<ShopController>.Instance.specialOfferData != null)
        {
            return;
        }

        NGUITools.SetActive(freeChipsMsg, _toggle);
    }

    public void SetAmount(long amount)
    {
        _amount = amount;
        // Clamped at zero: amount 500 with reserve 800 shows 0 rather than -300.
        amountLabel.text = UITools.StringFormatCurrency(_amount - reserveValue <= 0 ? 0 : _amount - reserveValue);
    }

    public void AddAmount(long amount)
    {
        // The label updates even while a tween runs; only the icon pulse is skipped.
        SetAmount(_amount + amount);

        if (tweening)
            return;

        // The icon pops to 1.2, then ScaleDown brings it back to 1 in 0.1 s.
        icon.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        ScaleDown();
    }

    public void AddReserve(long value)
    {
        // Reserves add up across calls; SetAmount(_amount) re-renders the label without changing
        // the total.
        reserveValue += value;
        SetAmount(_amount);
    }

    private void ScaleDown()
    {
        tweening = true;
        Hashtable param2 = new Hashtable();
        param2.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
        param2.Add("time", 0.1f);
        param2.Add("easetype", iTween.EaseType.easeOutQuad);
        // iTween calls ScaleComplete by name on this gameObject; if that method is renamed,
        // tweening stays true and later pulses never play.
        param2.Add("oncomplete", "ScaleComplete");
        param2.Add("oncompletetarget", gameObject);
        iTween.ScaleTo(icon.gameObject, param2);
    }

    private void ScaleComplete()
    {
        tweening = false;
    }

    public void OnHintClicked()
    {
        toggleHint(false);
        mHintSeen = true;
    }

    void OnDestroy()
    {
        // The controller may already be gone during shutdown, so the handler is removed only when
        // it still exists.
        if (Singleton<ShopController>.HasInstance())
            Singleton<ShopController>.Instance.OnSpecialOfferTriggered -= SpecialOfferTriggerd;
    }
}
