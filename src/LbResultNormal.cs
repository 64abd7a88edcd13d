/*
 * Shows the final standings of a normal leaderboard from a notification and plays a trophy effect
 * when the user earned one. SetResults fills the fixed rows by rank, remembers where the user's
 * trophy icon sits, adds a self row for a non-winner and sets the message. showTrophy runs a
 * quarter second later to log the reward and send the trophy sprite toward the profile button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LbResultNormal : MonoBehaviour {
    public List<LbPlayerInfo> Players;
    public LbPlayerInfo PlayerSelf;
    public UILabel Message;

    private Notification mNotification;
    /// <summary>
    /// World position of the user's trophy icon among the winner rows; it is not set when the user
    /// is not among the winners.
    /// </summary>
    private Vector3 mTrophyPos;

    public void SetResults(Notification _notification) {
        mNotification = _notification;

        NGUITools.SetActive(PlayerSelf.gameObject, false);

        bool setSelf = false;
        // rank is a 1-based index, so rank 2 fills Players[1]. Alternate backgrounds follow
        // position in the winners list.
        for (int i = 0; i < mNotification.winners.Count; ++i) {
            LbPlayerData player = mNotification.winners[i];
            bool isMine = false;
            bool showBackground = false;

            if (i % 2 == 0) {
                showBackground = true;
            }

            if (player.userId == Singleton<UserGameInfo>.Instance.userId) {
                isMine = true;
                setSelf = true;
                mTrophyPos = Players[player.rank - 1].RewardIcon.transform.position;
            }

            Players[player.rank - 1].SetupInfo(player, isMine, showBackground);
        }

        // Non-winners get the separate self row, with rank, score and trophy key taken from the
        // notification.
        if (!setSelf) {
            NGUITools.SetActive(PlayerSelf.gameObject, true);
            LbPlayerData ownPlayerData = new LbPlayerData();
            ownPlayerData.rank = mNotification.ownRank;
            ownPlayerData.trophyKey = mNotification.trophyKey;
            ownPlayerData.name = Singleton<UserGameInfo>.Instance.nickname;
            ownPlayerData.score = mNotification.ownScore;
            PlayerSelf.SetupInfo(ownPlayerData, true);
        }


        // An empty trophy key gets the no-trophy text. Otherwise the "*" in the congratulation
        // text is replaced by the key and the trophy effect starts.
        if(mNotification.trophyKey == string.Empty) {
            Message.text = Localization.Get("lbresults_subcontent2");
        } else {
            string congratsMessage = Localization.Get("lbresults_subcontent1");
            congratsMessage = congratsMessage.Replace("*", mNotification.trophyKey);
            Message.text = congratsMessage;
            StartCoroutine(showTrophy());
        }
    }

    private IEnumerator showTrophy() {
        yield return new WaitForSeconds(0.25f);
        Singleton<AnalyticsHandler>.Instance.DeltaLeaderboardReward(mNotification.areaName, mNotification.trophyKey.ToUpper());

        // The key is upper-cased before lookup. An unknown key gives an empty name and no effect,
        // although the analytics call above has already run.
        string msg = getTrophySpriteName(mNotification.trophyKey.ToUpper());
        if (msg != string.Empty) {
            // The stored world position is converted to viewport coordinates with the camera that
            // renders this object's layer.
            Singleton<UserGameInfo>.Instance.ShowEffect(msg, NGUITools.FindCameraForLayer(gameObject.layer).WorldToViewportPoint(mTrophyPos), Singleton<TopBarController>.Instance.GetPositionProfileButton());
        }
    }

    /// <summary>
    /// Maps an upper-case tier name to its sprite name, so SILVER gives trophy02; any other value
    /// returns an empty string.
    /// </summary>
    private string getTrophySpriteName(string _trophyName) {
        string msg = string.Empty;
        switch (_trophyName) {
            case "BRONZE":
                msg = "trophy01";
                break;
            case "SILVER":
                msg = "trophy02";
                break;
            case "GOLD":
                msg = "trophy03";
                break;
            case "PLATINUM":
                msg = "trophy04";
                break;
            case "DIAMOND":
                msg = "trophy05";
                break;
        }

        return msg;
    }
}
