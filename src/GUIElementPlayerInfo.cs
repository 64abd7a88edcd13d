/*
 * Drives one seat's player panel at a poker table: nickname, level, chip count, avatar, badge,
 * tier title and stripe, a status line, an action or hand line, and a turn timer. Init must run
 * first for each seated player, because it stores the tier record that SetStatus, StartTimer,
 * ResetTimer and the show and hide helpers read. StartTimer arms a countdown that Update turns
 * into a sliding clip offset on the time bar, and for the local player it escalates the outline
 * from blinking to a looping pulse. ResetTimer, or the countdown running out, undoes this through
 * MakeInactive. SetStatus keeps flags and the last persistent status, so a winner banner or
 * sitting-out notice can be shown over it and later restored. The local player's panel also
 * follows level and name changes raised by UserGameInfo.
 */
using UnityEngine;
using com.norvira.unity.assets;

public class GUIElementPlayerInfo : MonoBehaviour
{

    #region Properties

    public UIWidget backGround;
    public UILabel nickname;
    public UILabel chips;
    public UILabel level;

    /// <summary>
    /// Update slides this panel's clipOffset from startClip toward endClip as turn time runs out.
    /// </summary>
    public UIPanel timeBar;
    public UISprite timeBarSprite;
    /// <summary>
    /// Plain turn outline, used for players without a tier; tiered players get turnStatusOutline
    /// instead, in MakeActive and ShowFullInfo.
    /// </summary>
    public UISprite turnOutline;
    public UISprite overlay;

    public UITexture profilePicture;

    public UILabel status;
    public UILabel extraInfo;

    public GameObject infoCollider;
    public UITexture Badge;
    public UITexture BadgeShadow;

    /// <summary>
    /// The ray and vipTurnSparkels are shown only during the turn of vip, vip_plus and elite
    /// players.
    /// </summary>
    public GameObject ray;
    /// <summary>
    /// Besides marking a tiered player's turn, this is the outline that blinks and is recoloured in
    /// the local player's late turn; SetOutlineColor expects a UISprite on it.
    /// </summary>
    public GameObject turnStatusOutline;
    public GameObject statusOverlay;

    public GameObject sharkTitle;
    public GameObject highrollerTitle;
    public GameObject vipTitle;
    public GameObject vipplusTitle;
    public GameObject eliteTitle;
    public GameObject vipTurnSparkels;
    public UILabel handValueIndicator;
    public UISprite statusStripe;

    /// <summary>
    /// Stays -1 until Init. It builds the avatar cache key, goes to the context menu, and lets a
    /// late avatar callback detect that the seat changed hands.
    /// </summary>
    private int userId = -1;
    private int hatId = -1;

    /// <summary>
    /// Locally kept chip count; AddChips, SubtractChips and UpdateChips change it and then reformat
    /// the chips label.
    /// </summary>
    private long chipsAmount;

    private int timeLeft;
    /// <summary>
    /// Full length of a turn in seconds. It is the denominator of the time bar fraction, and time
    /// is reloaded from it when a countdown ends.
    /// </summary>
    private int turnTime;

    /// <summary>
    /// Awake turns these into difference = 175, so the bar offset x runs from 0 with the full turn
    /// left to -175 with none left.
    /// </summary>
    private Vector2 startClip = new Vector2(0, 0);
    private Vector2 endClip = new Vector2(-175, 0);

    private float difference;
    /// <summary>
    /// Seconds remaining in the running turn, counted down in Update by Time.deltaTime.
    /// </summary>
    private float time;
    private float showStatusTime;
    /// <summary>
    /// Counts up while showingWinner is set, until it reaches 4.3 seconds.
    /// </summary>
    private float showWinnerTime;
    private float showBustedTime;

    private Vector2 currentClip;

    /// <summary>
    /// Percent of the turn used at which the local player's outline starts blinking (50) and then
    /// switches to a red looping pulse (75).
    /// </summary>
    private int state2Percentage = 50;
    private int state3Percentage = 75;

    /// <summary>
    /// state1Color is put back on the outline by ResetTimer; state2Color is applied once the pulse
    /// starts.
    /// </summary>
    private Color32 state1Color = new Color32(255, 255, 255, 255);
    private Color32 state2Color = new Color32(200, 0, 0, 255);

    /// <summary>
    /// True only while a countdown runs; Update leaves the timer alone otherwise.
    /// </summary>
    private bool start;
    private bool showingWinner;
    /// <summary>
    /// onFire, chipLeader, needChips and busted record that their status is on even while it is
    /// hidden behind the winner banner or the away notice.
    /// </summary>
    private bool onFire;
    private bool chipLeader;
    private bool busted;
    private bool needChips;
    private bool away;
    private bool open;
    /// <summary>
    /// True for the local user's own panel. It gates the blink and pulse, the UserGameInfo handlers
    /// and the localized "you" nickname.
    /// </summary>
    private bool thisPlayer;

    /// <summary>
    /// Last persistent status type. "winner" and "away" never write it, so it is what gets
    /// reapplied after they end.
    /// </summary>
    private string currentStatus;

    /// <summary>
    /// World position captured in Init and restored by ShowFullInfo.
    /// </summary>
    private Vector3 orgPos;
    private Vector2 orgPicSize;

    private Color32 winnerColor;
    private Color32 winnerLineColor;
    private Color32 bustedColor;
    private Color32 bustedLineColor;
    private Color32 leaderColor;
    private Color32 leaderLineColor;
    private Color32 fireColor;
    private Color32 fireLineColor;
    private Color32 needColor;
    private Color32 needLineColor;
    private Color32 awayColor;
    private Color32 awayLineColor;
    private Color32 extraInfoColor;
    private Color32 extraInfoLineColor;

    /// <summary>
    /// Tier record assigned in Init. Its statusName chooses the stripe sprite, title, turn outline
    /// and nickname colour.
    /// </summary>
    private PlayerStatusInfo currentPlayerStatus;

    private string cachedFbId = string.Empty;

    #endregion

    #region MonoBehaviour
    private void Awake()
    {
        // With startClip.x at 0 and endClip.x at -175 this is 175, the full travel of the clip
        // offset.
        difference = Mathf.Abs(this.startClip.x - this.endClip.x);
        // The timer, status, turn outline and sparkles stay hidden until a player is seated and a
        // turn starts.
        NGUITools.SetActive(timeBar.gameObject, false);
        NGUITools.SetActive(status.gameObject, false);
        NGUITools.SetActive(turnOutline.gameObject, false);
        NGUITools.SetActive(vipTurnSparkels.gameObject, false);
        status.text = string.Empty;
        extraInfo.text = string.Empty;
        currentStatus = string.Empty;

        bustedColor = new Color32(0xCA, 0x5B, 0xED, 0xFF); // Purple font
        bustedLineColor = new Color32(0x48, 0x06, 0x60, 0xFF); // Purple outline

        winnerColor = new Color32(0xBE, 0xD3, 0x08, 0xFF); // Green font
        winnerLineColor = new Color32(0x42, 0x49, 0x01, 0xFF); // Green outline

        leaderColor = new Color32(0x67, 0xCD, 0xFD, 0xFF); // Blue font
        leaderLineColor = new Color32(0x00, 0x3E, 0x72, 0xFF); // Blue outline

        needColor = new Color32(0xFD, 0x75, 0x5F, 0xFF); // Redish font
        needLineColor = new Color32(0x86, 0x06, 0x06, 0xFF); // Redish outline

        fireColor = new Color32(0xFF, 0xAF, 0x11, 0xFF); // Orange font
        fireLineColor = new Color32(0x6C, 0x15, 0x00, 0xFF); // Orange outline

        awayColor = new Color32(0xFB, 0xF4, 0xD4, 0xFF); // Yellowish font
        awayLineColor = new Color32(0x51, 0x86, 0xBA, 0xFF); // Blueish outline

        // Paired with the removal in OnDestroy. Every panel subscribes, but the handlers ignore
        // events unless the panel belongs to the local player.
        UserGameInfo.Instance.OnLevelChanged += SetAmountLevel;
        UserGameInfo.Instance.OnNameChanged += HandleUpdateName;

        orgPicSize = new Vector2(profilePicture.width, profilePicture.height);
    }

    private void Update()
    {
        if (this.start)
        {
            if (time > 0f)
            {
                // Equals -difference * (1 - time / turnTime). Example: turnTime 20 and time 10
                // give 20/10 = 2, 175/2 = 87.5 and x = -87.5, so percent is 50. Time 5 gives x =
                // -131.25, so percent is 75.
                currentClip.x = -(difference - difference / (turnTime / time));
                int percent = Mathf.RoundToInt(100 * (Mathf.Abs(currentClip.x) / difference));

                // Only the local player's panel escalates. Each flag latches, so the blink and the
                // pulse each start once per turn until ResetTimer clears them.
                if (this.thisPlayer && percent >= this.state2Percentage && !this.mStartBlink)
                {
                    this.mBlinkTimer = 0f;
                    this.mStartBlink = true;
                }
                // At 75 percent the outline turns state2Color and is forced visible, and the whole
                // panel punch-scales in a loop under the tween name turnPunch. ResetTimer stops it
                // and restores the scale.
                if (this.thisPlayer && percent >= this.state3Percentage && !this.mStartPulse)
                {
                    SetOutlineColor(state2Color);
                    this.mStartPulse = true;
                    NGUITools.SetActive(this.turnStatusOutline.gameObject, true);
                    iTween.PunchScale(this.gameObject, iTween.Hash("name", "turnPunch", "amount", new Vector3(0.25f, 0.25f, 0f), "time", 0.75f, "looptype", "loop"));
                }

                timeBar.clipOffset = currentClip;
                time -= Time.deltaTime;
            }
            else
            {
                // Time ran out: ResetTimer hides the bar and clears the blink and pulse, then time
                // is reloaded to turnTime. Because start is false, nothing runs again until
                // StartTimer is called.
                ResetTimer();
                start = false;
                time = turnTime;
            }
        }

        // This runs outside the start check, but only the countdown sets mStartBlink and
        // ResetTimer clears it. Once the pulse starts, the blinking stops and the outline stays
        // on.
        if (this.mStartBlink && !this.mStartPulse) this.blinkOutline();

        if (showingWinner)
        {
            // The winner banner stays up about 4.3 seconds. Then the panel returns to its idle
            // look, and the persistent status saved in currentStatus is applied again.
            if (showWinnerTime >= 4.3f) // long show of the winner screen
            {
                NGUITools.SetActive(turnOutline.gameObject, false);
                MakeInactive();
                showingWinner = false;
                showWinnerTime = 0f;
                SetStatus(currentStatus, true);
            }
            else
            {
                showWinnerTime += Time.deltaTime;
            }
        }
    }
    float mBlinkInterval = 0.25f;
    /// <summary>
    /// Toggles turnStatusOutline whenever mBlinkTimer reaches mBlinkInterval (0.25 s), which is
    /// about two full on and off cycles a second; each toggle restarts the timer.
    /// </summary>
    void blinkOutline()
    {
        if (this.mBlinkTimer >= this.mBlinkInterval)
        {
            NGUITools.SetActive(turnStatusOutline.gameObject, !NGUITools.GetActive(turnStatusOutline.gameObject));
            this.mBlinkTimer = 0f;
        }
        this.mBlinkTimer += Time.deltaTime;
    }

    /// <summary>
    /// Punches the indicator only when a non-empty hand type differs from the shown text, so
    /// repeating the same hand does not animate again. An empty string clears the label without
    /// animating.
    /// </summary>
    public void UpdateHandValueIndicator(string _handType, int _value)
    {
        if (_handType != string.Empty && handValueIndicator.text != _handType)
            iTween.PunchScale(handValueIndicator.gameObject, iTween.Hash("name", "indicatorPunch", "amount", new Vector3(0.25f, 0.25f, 0f), "time", 0.75f));

        handValueIndicator.text = _handType;
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Resets the panel for a newly seated player. Order matters: currentPlayerStatus is assigned
    /// before ResetTimer and SetStatus, which both read its statusName.
    /// </summary>
    public void Init(PokerPlayer _playerData, bool _thisPlayer)
    {
        this.thisPlayer = _thisPlayer;
        orgPos = this.transform.position;

        bool isElite = _playerData.isElite;
        // The tier is looked up from the player's chipsBank and elite flag, not from the chips
        // shown at the table.
        currentPlayerStatus = PlayerStatusController.Instance.GetPlayerStatus(_playerData.chipsBank, isElite);

        this.handValueIndicator.text = string.Empty;
        this.cachedFbId = _playerData.facebookId;

        userId = _playerData.playerGopId;
        hatId = _playerData.playerHatId;

        // All tier titles and outlines start hidden; the switch at the end turns on only the ones
        // for this tier.
        NGUITools.SetActive(this.ray, false);
        NGUITools.SetActive(this.turnStatusOutline, false);
        NGUITools.SetActive(turnOutline.gameObject, false);
        NGUITools.SetActive(statusOverlay, false);
        NGUITools.SetActive(sharkTitle, false);
        NGUITools.SetActive(highrollerTitle, false);
        NGUITools.SetActive(vipTitle, false);
        NGUITools.SetActive(vipplusTitle, false);
        NGUITools.SetActive(eliteTitle, false);

        // Handle You-localisation for this player
        if (thisPlayer && HintsController.Instance.FirstTimePoker)
            nickname.text = LocalizationController.Instance.Localize(nickname, "poker_you");
        else
            this.nickname.text = _playerData.playerNickname;
        this.level.text = _playerData.playerLevel.ToString();
        this.chipsAmount = _playerData.chips;
        this.chips.text = UITools.StringFormatCurrency(chipsAmount);
        this.currentStatus = string.Empty;
        this.start = false;
        this.showingWinner = false;
        this.onFire = false;
        this.chipLeader = false;
        this.needChips = false;
        this.busted = false;
        this.away = false;
        this.open = false;

        // ResetTimer also calls MakeInactive, which shows the stripe and blackens a tier player's
        // nickname. SetStatus with an empty type clears the texts and shows the tier title again.
        ResetTimer();
        SetStatus(string.Empty, true);
        NGUITools.SetActive(this.timeBar.gameObject, false);
        NGUITools.SetActive(this.status.gameObject, false);
        NGUITools.SetActive(this.turnOutline.gameObject, false);

        // Without an avatar URL the texture is cleared at full alpha, leaving no picture.
        if (!string.IsNullOrEmpty(_playerData.avatarUrl))
        {
            SetAvatarFromUrl(_playerData.avatarUrl);
        }
        else
        {
            this.profilePicture.alpha = 1.0f;
            this.profilePicture.mainTexture = null;
        }

        // The badge texture is looked up with the badge image id as its asset name under
        // ex_assets/Badges/, and the shadow reuses the same texture. With no badge both are
        // cleared.
        BadgeLevel highestBadge = BadgeController.Instance.getHighestBadgeTypeAndLevel(_playerData.badgeData);

        if (highestBadge != null)
        {
            Texture tex = AssetBundleController.GetAsset<Texture>(highestBadge.badgeImageId + "", new string[] { "ex_assets/Badges/" });
            Badge.mainTexture = tex;
            BadgeShadow.mainTexture = tex;
        }
        else
        {
            Badge.mainTexture = null;
            BadgeShadow.mainTexture = null;
        }

        // White is the default. Each tier handled below overrides it with black.
        this.nickname.color = new Color32(0xFF, 0xFF, 0xFF, 0xFF);

        // The tiers handled are shark, highroler, vip, vip_plus and elite, and any other name
        // leaves an empty stripe sprite and no title. vip_plus and elite also recolour the chips
        // label.
        switch (currentPlayerStatus.statusName)
        {
            case "shark":
                NGUITools.SetActive(statusOverlay, true);
                NGUITools.SetActive(sharkTitle, true);
                statusStripe.spriteName = "status_playerinfo_bar_shark";

                this.nickname.color = new Color32(0, 00, 00, 0xFF);

                break;
            case "highroler":
                NGUITools.SetActive(statusOverlay, true);
                statusStripe.spriteName = "status_playerinfo_bar_highroller";

                NGUITools.SetActive(highrollerTitle, true);

                this.nickname.color = new Color32(0, 0, 0, 0xFF);
                break;
            case "vip":
                NGUITools.SetActive(statusOverlay, true);
                statusStripe.spriteName = "status_playerinfo_bar_vip";

                NGUITools.SetActive(vipTitle, true);
                this.nickname.color = new Color32(0, 0, 00, 0xFF);
                break;
            case "vip_plus":
                NGUITools.SetActive(statusOverlay, true);
                statusStripe.spriteName = "status_playerinfo_bar04_vipplus";

                NGUITools.SetActive(vipplusTitle, true);
                this.nickname.color = new Color32(0, 0, 0, 0xFF);
                this.chips.color = new Color(253f, 129f, 255f, 255f);
                break;
            case "elite":
                NGUITools.SetActive(statusOverlay, true);
                statusStripe.spriteName = "status_playerinfo_bar05_elite";

                NGUITools.SetActive(eliteTitle, true);
                this.nickname.color = new Color32(0, 0, 0, 0xFF);
                this.chips.color = new Color(255f, 246f, 0f, 255f);
                break;
            default:
                statusStripe.spriteName = string.Empty;
                break;
        }
    }

    public void SetColliderToPosition(Vector3 _pos)
    {
        infoCollider.transform.position = _pos;
    }

    /// <summary>
    /// The label is reformatted with UITools.StringFormatCurrency after every change.
    /// </summary>
    public void AddChips(long _chips)
    {
        this.chipsAmount += _chips;
        this.chips.text = UITools.StringFormatCurrency(chipsAmount);
    }

    /// <summary>
    /// Clamps at zero and logs an error, so subtracting 500 from 300 shows 0 rather than -200.
    /// </summary>
    public void SubtractChips(long _chips)
    {
        this.chipsAmount -= _chips;

        if (this.chipsAmount < 0)
        {
            this.chipsAmount = 0;
            Debug.LogError("Player chips is below 0");
        }

        this.chips.text = UITools.StringFormatCurrency(chipsAmount);
    }

    /// <summary>
    /// Overwrites the local count with the given total rather than adjusting it.
    /// </summary>
    public void UpdateChips(long _chips)
    {
        this.chipsAmount = _chips;
        this.chips.text = UITools.StringFormatCurrency(chipsAmount);
    }

    /// <summary>
    /// Clears only the text. The colours, alignment and anchor from the last SetActionInfo or
    /// SetHandInfo call stay in place.
    /// </summary>
    public void ResetExtraInfo()
    {
        this.extraInfo.text = string.Empty;
    }

    /// <summary>
    /// Called whenever a status message is shown, so the message takes the place of the tier title;
    /// the empty and action cases turn the matching title back on.
    /// </summary>
    private void DisableTitles()
    {
        NGUITools.SetActive(sharkTitle, false);
        NGUITools.SetActive(highrollerTitle, false);
        NGUITools.SetActive(vipTitle, false);
        NGUITools.SetActive(vipplusTitle, false);
        NGUITools.SetActive(eliteTitle, false);
    }

    /// <summary>
    /// Shows the status label and applies one status type. isBigstackbully, onFire, needChips and
    /// busted set their flag and currentStatus when turned on. Turning off one of the first three
    /// does nothing unless its flag was set, and otherwise falls back to the empty status; busted
    /// always falls back. Unrecognised types only activate the label.
    /// </summary>
    public void SetStatus(string _type, bool _on, string _extraInfo = "")
    {
        NGUITools.SetActive(status.gameObject, true);

        switch (_type)
        {
            case "isBigstackbully":
                if (_on)
                {
                    chipLeader = true;
                    currentStatus = _type;

                    // The flag and currentStatus are recorded before this check, so the winner
                    // timeout in Update, or leaving away, shows this status later.
                    if (showingWinner || away) return;

                    status.text = LocalizationController.Instance.Localize(status, "poker_statusbigstackbully");
                    status.color = leaderColor;
                    status.effectColor = leaderLineColor;

                    DisableTitles();
                }
                else
                {
                    if (!chipLeader) return;

                    chipLeader = false;
                    SetStatus(string.Empty, true);
                }
                break;
            case "onFire":
                if (_on)
                {
                    onFire = true;
                    currentStatus = _type;

                    if (showingWinner || away) return;

                    status.text = LocalizationController.Instance.Localize(status, "poker_statusonfire");
                    status.color = fireColor;
                    status.effectColor = fireLineColor;

                    DisableTitles();
                }
                else
                {
                    if (!onFire) return;

                    onFire = false;
                    SetStatus(string.Empty, true);
                }
                break;
            case "needChips":
                if (_on)
                {
                    needChips = true;
                    currentStatus = _type;

                    if (showingWinner || away) return;

                    status.text = LocalizationController.Instance.Localize(status, "poker_statusneedchips");
                    status.color = needColor;
                    status.effectColor = needLineColor;

                    DisableTitles();
                }
                else
                {
                    if (!needChips) return;

                    needChips = false;
                    SetStatus(string.Empty, true);
                }
                break;
            case "busted":
                if (_on)
                {
                    busted = true;
                    currentStatus = _type;

                    // Busted is shown even over a winner banner; only away hides it.
                    if (away) return;

                    status.text = LocalizationController.Instance.Localize(status, "poker_statusbusted");
                    status.color = bustedColor;
                    status.effectColor = bustedLineColor;

                    DisableTitles();
                }
                else
                {
                    busted = false;
                    SetStatus(string.Empty, true);
                }
                break;
            case "winner":
                // Winner is transient. It never touches currentStatus, turning it off does
                // nothing, and Update ends it after 4.3 seconds.
                if (_on)
                {
                    if (away) return;

                    status.text = LocalizationController.Instance.Localize(status, "poker_statuswinner");
                    status.color = winnerColor;
                    status.effectColor = winnerLineColor;

                    // extraInfo shows the winning hand, and ShowFullInfo moves the panel back to
                    // orgPos and lights the outline.
                    SetHandInfo(_extraInfo);
                    NGUITools.SetActive(turnOutline.gameObject, true);
                    ShowFullInfo();
                    showingWinner = true;
                    DisableTitles();
                }
                break;
            case "away":
                if (_on)
                {
                    // Away does not change currentStatus.
                    away = true;

                    status.text = LocalizationController.Instance.Localize(status, "poker_sitout");
                    status.color = awayColor;
                    status.effectColor = awayLineColor;

                    DisableTitles();
                }
                else
                {
                    if (!away) return;

                    away = false;
                    // Reapplies the saved status. If that status is empty, this clears the texts.
                    SetStatus(currentStatus, true);
                }
                break;
            case "action":

                // Shows the player's action in extraInfo and the tier title again, without
                // changing the status text or currentStatus.
                SetActionInfo(_extraInfo);

                switch (currentPlayerStatus.statusName)
                    {
                        case "shark":
                            NGUITools.SetActive(sharkTitle, true);
                        break;
                        case "highroler":
                            NGUITools.SetActive(highrollerTitle, true);
                        break;
                        case "vip":
                            NGUITools.SetActive(vipTitle, true);
                        break;
                        case "vip_plus":
                            NGUITools.SetActive(vipplusTitle, true);
                        break;
                        case "elite":
                            NGUITools.SetActive(eliteTitle, true);
                        break;
                    }
            break;
            case "":

                // Clears the status and extra texts, records an empty current status, and shows
                // the tier title again.
                status.text = LocalizationController.Instance.Localize(status, string.Empty);
                extraInfo.text = string.Empty;
                currentStatus = _type;

                switch (currentPlayerStatus.statusName)
                    {
                        case "shark":
                            NGUITools.SetActive(sharkTitle, true);
                        break;
                        case "highroler":
                            NGUITools.SetActive(highrollerTitle, true);
                        break;
                        case "vip":
                            NGUITools.SetActive(vipTitle, true);
                        break;
                        case "vip_plus":
                            NGUITools.SetActive(vipplusTitle, true);
                        break;
                        case "elite":
                            NGUITools.SetActive(eliteTitle, true);
                        break;
                    }
                break;
        }
    }

    /// <summary>
    /// Left-aligns extraInfo with an anchor offset of 20, unlike SetHandInfo's centred -40, so
    /// whichever ran last decides the layout. Each known action sets its own fill colour, outline
    /// colour and localization key; any other value keeps the old text and colours.
    /// </summary>
    private void SetActionInfo(string _actionType)
    {
        extraInfo.alignment = NGUIText.Alignment.Left;
        extraInfo.leftAnchor.absolute = 20;
        switch (_actionType)
        {
            case "check":
                extraInfoColor = new Color32(121, 172, 219, 255);
                extraInfoLineColor = new Color32(20, 65, 106, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_check");
                break;

            case "call":
                extraInfoColor = new Color32(255, 234, 109, 255);
                extraInfoLineColor = new Color32(80, 49, 31, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_call");
                break;

            case "fold":
                extraInfoColor = new Color32(180, 160, 171, 255);
                extraInfoLineColor = new Color32(54, 49, 53, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_fold");
                break;

            case "raise":
                extraInfoColor = new Color32(189, 210, 7, 255);
                extraInfoLineColor = new Color32(56, 62, 0, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_raise");
                break;

            case "bet":
                extraInfoColor = new Color32(254, 234, 111, 255);
                extraInfoLineColor = new Color32(78, 50, 29, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_bet");
                break;

            case "allin":
                extraInfoColor = new Color32(255, 129, 110, 255);
                extraInfoLineColor = new Color32(80, 49, 31, 255);
                extraInfo.color = extraInfoColor;
                extraInfo.effectColor = extraInfoLineColor;
                extraInfo.text = LocalizationController.Instance.Localize(extraInfo, "poker_allin");
                break;
        }
    }

    /// <summary>
    /// UITools.handTypeToReadFormatKeys maps the hand type to a localization key, and the colours
    /// reuse the winner palette.
    /// </summary>
    private void SetHandInfo(string _handType)
    {
        this.extraInfo.alignment = NGUIText.Alignment.Center;
        this.extraInfo.leftAnchor.absolute = -40;
        this.extraInfo.color = winnerColor;
        this.extraInfo.effectColor = winnerLineColor;

        this.extraInfo.text = LocalizationController.Instance.Localize(extraInfo, UITools.handTypeToReadFormatKeys(_handType));
    }

    /// <summary>
    /// time starts at the seconds remaining and turnTime at the full turn, so joining a turn midway
    /// shows the bar partly used. With 8 of 20 seconds left, x = -105, which is 60 percent.
    /// MakeActive hides the stripe, which is why the nickname is set to white here.
    /// </summary>
    public void StartTimer(int _timeLeft, int _turnTime)
    {
        this.time = _timeLeft;
        this.turnTime = _turnTime;
        this.currentClip = timeBar.clipOffset;
        MakeActive();
        this.start = true;
        this.nickname.color = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
    }

    public void UpdatePicture(int _hatId)
    {
        this.hatId = _hatId;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Tier players get turnStatusOutline and all others get turnOutline; the nickname and picture
    /// are switched back on.
    /// </summary>
    private void ShowFullInfo()
    {
        this.transform.position = orgPos;

        switch (currentPlayerStatus.statusName)
        {
            case "highroler":
            case "shark":
            case "vip":
            case "vip_plus":
            case "elite":
                NGUITools.SetActive(turnStatusOutline.gameObject, true);
                break;
            default:
                NGUITools.SetActive(turnOutline.gameObject, true);
                break;
        }

        NGUITools.SetActive(nickname.gameObject, true);
        NGUITools.SetActive(profilePicture.gameObject, true);
    }

    /// <summary>
    /// The turn highlight depends on tier: highroler and shark get turnStatusOutline, vip, vip_plus
    /// and elite also get the ray and sparkles, and everyone else gets turnOutline. The stripe is
    /// hidden for the turn.
    /// </summary>
    private void MakeActive()
    {
        NGUITools.SetActive(timeBar.gameObject, true);
        NGUITools.SetActive(statusStripe.gameObject, false);

        switch (currentPlayerStatus.statusName)
        {
            case "highroler":
            case "shark":
                NGUITools.SetActive(turnStatusOutline, true);
                break;
            case "vip":
            case "vip_plus":
            case "elite":
                NGUITools.SetActive(ray, true);
                NGUITools.SetActive(turnStatusOutline, true);
                NGUITools.SetActive(vipTurnSparkels.gameObject, true);
                break;
            default:
                NGUITools.SetActive(turnOutline.gameObject, true);
                break;
        }

        this.open = true;
    }

    /// <summary>
    /// Called by Update on timeout and by Init. Because it is public, it can also end a turn from
    /// outside. Only when a pulse had started does it stop every iTween on this object and reset
    /// the scale to one.
    /// </summary>
    public void ResetTimer()
    {
        this.start = false;
        this.time = 0f;
        SetOutlineColor(state1Color);
        this.timeBar.clipOffset = Vector2.zero;
        MakeInactive();

        this.mStartBlink = false;
        if (this.mStartPulse)
        {
            this.mStartPulse = false;
            iTween.Stop(this.gameObject);
            this.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Undoes MakeActive: it hides the bar and both outlines, shows the stripe, and blackens tier
    /// nicknames. For every tier but shark it also hides the ray and sparkles.
    /// </summary>
    private void MakeInactive()
    {
        NGUITools.SetActive(timeBar.gameObject, false);
        NGUITools.SetActive(turnOutline.gameObject, false);
        NGUITools.SetActive(turnStatusOutline.gameObject, false);
        NGUITools.SetActive(statusStripe.gameObject, true);

        switch (currentPlayerStatus.statusName)
        {
            case "shark":
                this.nickname.color = new Color32(0, 0, 0, 0xFF);
                break;
            case "highroler":
            case "vip":
            case "vip_plus":
            case "elite":
                this.nickname.color = new Color32(0, 0, 0, 0xFF);
                NGUITools.SetActive(ray, false);
                NGUITools.SetActive(vipTurnSparkels.gameObject, false);
                break;
        }
        this.open = false;
    }

    /// <summary>
    /// The poker event set is found by the instance id of this panel's root transform. The context
    /// menu gets the seat's userId, the shown nickname (possibly the localized "you") and the world
    /// point of the last UI hit.
    /// </summary>
    public void ButtonPressed()
    {
        Debug.Log("<color=orange> Away: " + away + " </color>");
        Debug.Log("<color=orange> GUI: Show Player Info</color>");
        PokerEventHandler.Instance
            .GetPokerEvents(this.transform.root.GetInstanceID())
            .ShowContextMenu(this.userId, this.nickname.text, UICamera.lastHit.point);
    }

    /// <summary>
    /// Handler for UserGameInfo.OnLevelChanged; only the local player's panel updates.
    /// </summary>
    private void SetAmountLevel(int _level)
    {
        if (!thisPlayer)
            return;

        this.level.text = _level.ToString();
    }

    private void SetOutlineColor(Color32 _color)
    {
        turnStatusOutline.GetComponent<UISprite>().color = _color;
    }

    /// <summary>
    /// The key built from userId is passed to the loader as its cache key and is also captured for
    /// the comparison in the callback.
    /// </summary>
    private void SetAvatarFromUrl(string url)
    {
        string cacheKey = "avatar_" + userId;

        ExternalImageLoader.Instance.LoadImageFromWWWOrCache(url, delegate(Texture tex)
        {
            // The callback can fire after this component is destroyed. Unity's overloaded null
            // check catches that case; a seat taken by another player since the call is left alone.
            if (this == null || cacheKey != "avatar_" + userId)
                return;

            if (tex == null)
            {
                // No texture found. Use default image.
                this.profilePicture.alpha = 1.0f;
                this.profilePicture.mainTexture = null;
            }
            else
            {
                profilePicture.GetComponent<UITexture>().alpha = 1.0f;
                profilePicture.GetComponent<UITexture>().mainTexture = tex;
            }
        }, cacheKey);
    }

    /// <summary>
    /// Reads the new name from UserGameInfo rather than from the callback argument, and is ignored
    /// on other players' panels.
    /// </summary>
    private void HandleUpdateName(int _callId)
    {
        if (!thisPlayer)
            return;
        
        this.nickname.text = UserGameInfo.Instance.nickname;
    }

    #region blink
    /// <summary>
    /// mStartBlink and mStartPulse latch the 50 and 75 percent stages of a turn; mBlinkTimer counts
    /// the seconds since the last toggle.
    /// </summary>
    private bool mStartBlink = false;
    private bool mStartPulse = false;
    private float mBlinkTimer = 0.0f;

    #endregion
    #endregion
    #region OnDestroy
    /// <summary>
    /// Removes both subscriptions, skipping this when the UserGameInfo singleton no longer exists.
    /// </summary>
    void OnDestroy()
    {
        if (UserGameInfo.HasInstance())
        {
            UserGameInfo.Instance.OnLevelChanged -= SetAmountLevel;
            UserGameInfo.Instance.OnNameChanged -= HandleUpdateName;
        }
    }
    #endregion
}
