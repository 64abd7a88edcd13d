/*
 * Shows the final standings of a big-win contest from a notification and credits the local user's
 * prize once the claim reply arrives. SetResults fills the fixed winner rows by rank and adds a
 * separate self row when the user is not among the winners. It then shows Claim or OK depending on
 * whether a prize is due. The claimed-reward event is matched against the stored notification id.
 * The stored amounts are zeroed after crediting, so a repeated reply adds nothing more.
 */
using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using UnityEngine;

public class LbResultBigWin : MonoBehaviour {
    public List<LbPlayerInfoBW> Players;
    public LbPlayerInfoBW PlayerSelf;
    public UILabel Message;
    public GameObject ButtonOK;
    public GameObject ButtonClaim;

    private Notification mNotification;
    /// <summary>
    /// Prize amounts still to credit; set from the notification in SetResults and zeroed once
    /// credited.
    /// </summary>
    private long _chipsAmount;
    private int _goldAmount;


    private void Awake() {
        // Subscribed on Awake and unsubscribed on destroy.
        Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed += OnRewardClaimed;
    }

    private void OnDestroy() {
        if (Singleton<ExternalCommunicator>.HasInstance())
            Singleton<ExternalCommunicator>.Instance.notificationService.OnNotficationRewardClaimed -= OnRewardClaimed;
    }

    public void SetResults(Notification _notification) {
        mNotification = _notification;
        _chipsAmount = mNotification.bwChipsPrize;
        _goldAmount = mNotification.bwGoldPrize;

        NGUITools.SetActive(PlayerSelf.gameObject, false);

        bool setSelf = false;
        // Winners are placed by rank, so rank 1 goes to Players[0] and each rank must lie between
        // 1 and Players.Count. Backgrounds alternate by position in the winners list: the first,
        // third and later odd-numbered entries get one.
        for (int i = 0; i < mNotification.winners.Count; i++) {
            LbPlayerData player = mNotification.winners[i];
            bool isMine = false;
            bool showBackground = false;

            if (i % 2 == 0) {
                showBackground = true;
            }

            if (player.userId == Singleton<UserGameInfo>.Instance.userId) {
                isMine = true;
                setSelf = true;
            }

            // The prize shown in a winner row comes from that winner's own reward fields, not from
            // the notification totals.
            LbBigWinData bigWinData = new LbBigWinData();
            bigWinData.place = player.rank;
            bigWinData.prizeChips = player.bwChipReward;
            bigWinData.prizeGold = player.bwGoldReward;

            Players[player.rank - 1].SetupInfo(player, bigWinData, isMine, showBackground);
        }

        // A user who is not a winner gets the self row, showing their rank, score and trophy key
        // with the notification's prize amounts.
        if (!setSelf) {
            NGUITools.SetActive(PlayerSelf.gameObject, true);
            LbPlayerData ownPlayerData = new LbPlayerData();
            ownPlayerData.rank = mNotification.ownRank;
            ownPlayerData.trophyKey = mNotification.trophyKey;
            ownPlayerData.name = Singleton<UserGameInfo>.Instance.nickname;
            ownPlayerData.score = mNotification.ownScore;

            LbBigWinData bigWinData = new LbBigWinData();
            bigWinData.place = mNotification.ownRank;
            bigWinData.prizeChips = mNotification.bwChipsPrize;
            bigWinData.prizeGold = mNotification.bwGoldPrize;
            PlayerSelf.SetupInfo(ownPlayerData, bigWinData, true);
        }

        Message.text = Singleton<LocalizationController>.Instance.Localize(Message, mNotification.languageKeyMessage);

        // Any positive chips or gold shows Claim instead of OK; 0 chips and 5 gold still needs a
        // claim.
        bool hasDeserved = (_chipsAmount > 0 || _goldAmount > 0);
        NGUITools.SetActive(ButtonOK, !hasDeserved);
        NGUITools.SetActive(ButtonClaim, hasDeserved);
    }

    public void OnRewardClaimed(int _callId, JSONObject jsonObject) {
        // Only the reply for this popup's notification credits its prize.
        if (mNotification == null || !jsonObject.HasField("notificationId") || (int)jsonObject["notificationId"].n != mNotification.notificationId)
            return;
        // Analytics records each currency separately and only when it is positive; chips are cast
        // to int for that call.
        if (_goldAmount > 0)
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("PREMIUM_GRIND", "bigwin_prize", _goldAmount);
        if (_chipsAmount > 0)
            Singleton<AnalyticsHandler>.Instance.DeltaEconomyBalanceEvent("GRIND", "bigwin_prize", (int)_chipsAmount);

        // Credits both amounts in one call with no XP. The zeroing that follows means a second
        // matching reply adds 0.
        Singleton<UserGameInfo>.Instance.AddGolChipsXp(_goldAmount, _chipsAmount, 0, null, new Vector3(0.5f, 0.5f, 0f), string.Empty);
        _goldAmount = 0;
        _chipsAmount = 0;
    }
}
