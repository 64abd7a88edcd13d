/*
 * Fills one row of the big-win leaderboard with rank, name, score and the chips and gold prize for
 * that place, highlighted when it is the local user. SetupInfo first sets all five labels to the
 * plain colour and size, then overrides them for the local user, so a pooled row carries no
 * highlight from its earlier use. SetScrollView connects the row's drag handler to its list.
 */
using UnityEngine;

public class LbPlayerInfoBW : MonoBehaviour {
    public UILabel RankLabel;
    public UILabel NameLabel;
    public UILabel ScoreLabel;
    public UILabel PrizeChipsLabel;
    public UILabel PrizeGoldLabel;
    public UISprite RewardIcon;
    public GameObject Background;
    public GameObject BackgroundYou;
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
    /// Caches the components used by SetScrollView and Update; the striped background starts hidden
    /// until SetupInfo sets it.
    /// </summary>
    private void Awake() {
        mWidget = GetComponent<UIWidget>();
        mBoxCollider = GetComponent<BoxCollider>();
        mDragScrollView = GetComponent<UIDragScrollView>();

        NGUITools.SetActive(Background, false);
        mIsVisible = mWidget.isVisible;
    }

    private void Update() {
        if (mIsMine && mIsVisible != mWidget.isVisible) {
            mIsVisible = mWidget.isVisible;
        }
    }

    /// <summary>
    /// _bigWinData may be null when the rank has no prize entry. _showBackground selects the
    /// striped background, which BackgroundYou replaces for the local user.
    /// </summary>
    public void SetupInfo(LbPlayerData _playerData, LbBigWinData _bigWinData, bool _isMine = false, bool _showBackground = false) {
        mPlayerData = _playerData;

        mIsMine = _isMine;

        RankLabel.color = playerOtherTextColor;
        NameLabel.color = playerOtherTextColor;
        ScoreLabel.color = playerOtherTextColor;
        PrizeChipsLabel.color = playerOtherTextColor;
        PrizeGoldLabel.color = playerOtherTextColor;
        RankLabel.fontSize = fontSize;
        NameLabel.fontSize = fontSize;
        ScoreLabel.fontSize = fontSize;
        PrizeChipsLabel.fontSize = fontSize;
        PrizeGoldLabel.fontSize = fontSize;

        NGUITools.SetActive(Background, _showBackground);

        if (BackgroundYou != null) {
            NGUITools.SetActive(BackgroundYou, false);
        }

        if (mIsMine) {
            NGUITools.SetActive(Background, false);

            if (BackgroundYou != null) {
                NGUITools.SetActive(BackgroundYou, true);
            }

            RankLabel.color = playerYouTextColor;
            NameLabel.color = playerYouTextColor;
            ScoreLabel.color = playerYouTextColor;
            PrizeChipsLabel.color = playerYouTextColor;
            PrizeGoldLabel.color = playerYouTextColor;
            RankLabel.fontSize = bigFontSize;
            NameLabel.fontSize = bigFontSize;
            ScoreLabel.fontSize = bigFontSize;
            PrizeChipsLabel.fontSize = bigFontSize;
            PrizeGoldLabel.fontSize = bigFontSize;
        }

        string strPlayerRank = (mPlayerData.score != 0) ? mPlayerData.rank.ToString() : "-";
        // Rank and score are written as numbers here, with the score always currency-formatted,
        // whatever the score is.
        RankLabel.text = mPlayerData.rank.ToString();
        NameLabel.text = mPlayerData.name;
        ScoreLabel.text = UITools.StringFormatCurrency(mPlayerData.score);

        // Prize labels are written only when a prize entry exists; with null they keep their
        // current text.
        if (_bigWinData != null) {
            PrizeChipsLabel.text = UITools.StringFormatCurrency(_bigWinData.prizeChips);
            PrizeGoldLabel.text = UITools.StringFormatCurrency(_bigWinData.prizeGold);
        }

        Singleton<LeaderboardController>.Instance.OwnScoreVisible(false);
    }

    /// <summary>
    /// Lets drags that start on this row scroll the given list.
    /// </summary>
    public void SetScrollView(UIScrollView _scrollView) {
        mDragScrollView.scrollView = _scrollView;
    }

    public void PlayerPressed() {
        // Opens the profile popup for the user id stored by the last SetupInfo.
        TopBarController topBarController = Singleton<TopBarController>.Instance;
        topBarController.OpenProfilePopup(mPlayerData.userId);
    }
}
