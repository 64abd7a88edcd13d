/*
 * Fills one row of the normal leaderboard with rank, name, score and trophy icon, and opens that
 * player's profile when pressed. SetupInfo first applies the plain colours and sizes, then
 * overrides them with the larger highlighted style for the local user, so a pooled row carries no
 * highlight from its earlier use. SetScrollView connects the row's drag handler to the list it
 * sits in.
 */
using UnityEngine;

public class LbPlayerInfo : MonoBehaviour {
    public UILabel RankLabel;
    public UILabel NameLabel;
    public UILabel ScoreLabel;
    public UISprite RewardIcon;
    public GameObject Background;
    public GameObject BackgroundYou;
    /// <summary>
    /// Font size for other players' rows; bigFontSize is used for the local user's row.
    /// </summary>
    private int fontSize = 50;
    private int bigFontSize = 54;

    private Color32 playerOtherTextColor = new Color32(0x30, 0x2A, 0x2C, 0xFF);
    private Color32 playerYouTextColor = new Color32(0xFA, 0xF0, 0xCE, 0xFF);

    private UIWidget mWidget;
    private BoxCollider mBoxCollider;
    private UIDragScrollView mDragScrollView;

    private LbPlayerData mPlayerData;

    private bool mIsMine;
    private bool mIsVisible;

    /// <summary>
    /// Caches the components that SetScrollView and Update use; the striped background and trophy
    /// icon start hidden until SetupInfo sets them.
    /// </summary>
    private void Awake() {
        mWidget = GetComponent<UIWidget>();
        mBoxCollider = GetComponent<BoxCollider>();
        mDragScrollView = GetComponent<UIDragScrollView>();

        NGUITools.SetActive(Background, false);
        NGUITools.SetActive(RewardIcon.gameObject, false);
        mIsVisible = mWidget.isVisible;
    }

    private void Update() {
        if (mIsMine) {
            if (mIsVisible != mWidget.isVisible) {
                mIsVisible = mWidget.isVisible;
            }
        }
    }

    /// <summary>
    /// _showBackground selects the striped background. For the local user it is replaced by
    /// BackgroundYou, which is optional and therefore null-checked.
    /// </summary>
    public void SetupInfo(LbPlayerData _playerData, bool _isMine = false, bool _showBackground = false, bool _numberFormat = true) {
        mPlayerData = _playerData;

        mIsMine = _isMine;

        RankLabel.color = playerOtherTextColor;
        NameLabel.color = playerOtherTextColor;
        ScoreLabel.color = playerOtherTextColor;
        RankLabel.fontSize = fontSize;
        NameLabel.fontSize = fontSize;
        ScoreLabel.fontSize = fontSize;

        NGUITools.SetActive(Background, _showBackground);

        if(BackgroundYou != null) {
            NGUITools.SetActive(BackgroundYou, false);
        }
        
        if (mIsMine) {
            NGUITools.SetActive(Background, false);

            if(BackgroundYou != null) {
                NGUITools.SetActive(BackgroundYou, true);
            }

            RankLabel.color = playerYouTextColor;
            NameLabel.color = playerYouTextColor;
            ScoreLabel.color = playerYouTextColor;
            RankLabel.fontSize = bigFontSize;
            NameLabel.fontSize = bigFontSize;
            ScoreLabel.fontSize = bigFontSize;
        }

        // setIcon runs on every call so that a reused row hides its icon when the new entry has no
        // trophy key.
        setIcon(mPlayerData.trophyKey);
        // A zero score means no result yet, so both rank and score show "-".
        RankLabel.text = (mPlayerData.score != 0) ? mPlayerData.rank.ToString() : "-";
        NameLabel.text = mPlayerData.name;
        // Non-zero scores are currency-formatted when _numberFormat is true, otherwise printed as
        // plain integers.
        ScoreLabel.text = (mPlayerData.score != 0) ? (_numberFormat) ? UITools.StringFormatCurrency(mPlayerData.score) : mPlayerData.score.ToString() : "-";
        Singleton<LeaderboardController>.Instance.OwnScoreVisible(false);
    }

    /// <summary>
    /// An empty key hides the icon. A known tier name selects its sprite regardless of letter case,
    /// because the key goes through ToUpper; "gold" gives trophy03. An unknown non-empty key shows
    /// the icon with whatever sprite it already had.
    /// </summary>
    private void setIcon(string _type) {
        if(_type != string.Empty) {
            NGUITools.SetActive(RewardIcon.gameObject, true);

            switch (_type.ToUpper()) {
                case "BRONZE":
                    RewardIcon.spriteName = "trophy01";
                    break;
                case "SILVER":
                    RewardIcon.spriteName = "trophy02";
                    break;
                case "GOLD":
                    RewardIcon.spriteName = "trophy03";
                    break;
                case "PLATINUM":
                    RewardIcon.spriteName = "trophy04";
                    break;
                case "DIAMOND":
                    RewardIcon.spriteName = "trophy05";
                    break;
            }
        } else {
            NGUITools.SetActive(RewardIcon.gameObject, false);
        }
    }

    public void SetScrollView(UIScrollView _scrollView) {
        mDragScrollView.scrollView = _scrollView;
    }

    public void PlayerPressed() {
        // Only positive user ids reach the profile popup.
        if (mPlayerData.userId < 1) {
            return; // no clicking on empty holder
        }

        TopBarController topBarController = Singleton<TopBarController>.Instance;
        topBarController.OpenProfilePopup(mPlayerData.userId);
    }
}
