/*
 * Keeps a badge count on the buddy button of friends and claimable referrals that have not been
 * counted yet. The referral and buddy controllers fire update events, which are subscribed in
 * Awake and removed in OnDestroy. Each handler counts the entries whose ids are not in its seen
 * list, records those ids, and adds that count to the shown total through addAmount. Pressing the
 * button clears the badge and queues the friends menu with the latest counts. It then reruns both
 * counters, so ids already in the seen lists add nothing.
 */
using UnityEngine;
using com.norvira.utility;
using System.Collections.Generic;

public class BuddyButtonComponent : MonoBehaviour
{
    public UILabel amountLabel;

    private int mAmount;

    private int mRefAmount;
    private int mFriendAmount;

    /// <summary>
    /// These hold ids that have already been counted. They are never cleared, so an id can add to
    /// the badge at most once while this component exists.
    /// </summary>
    private List<int> mHaveSeenRefList = new List<int>();
    private List<int> mHaveSeenFriendList = new List<int>();

    void Awake()
    {

        Singleton<ReferralController>.Instance.OnReferralUpdate += updateCounterReferral;
        Singleton<BuddyController>.Instance.OnUpdateFriendMenuCounter += updateCounterFriends;

    }

    private void addAmount(int _amount)
    {
        mAmount += _amount;
        setAmount(mAmount);
    }

    /// <summary>
    /// At zero or below the label is hidden, but its text is still updated.
    /// </summary>
    private void setAmount(int _amount)
    {
        mAmount = _amount;
        if (mAmount > 0)
        {
            NGUITools.SetActive(amountLabel.gameObject, true);
        }
        else
        {
            NGUITools.SetActive(amountLabel.gameObject, false);
        }

        amountLabel.text = mAmount.ToString();
    }

    /// <summary>
    /// A value other than -1 is added to the badge as it is, without touching the seen list. The
    /// default of -1 counts online friends not seen before instead.
    /// </summary>
    private void updateCounterFriends(int _amount = -1)
    {
        mFriendAmount = 0;
        
        if(_amount == -1)
        {
            List<UserData> dataList = Singleton<BuddyController>.Instance.GetOnlineFriendsData();

            for (int i = 0; i < dataList.Count; i++)
            {
                bool hasSeen = false;
                if (mHaveSeenFriendList.Count > 0)
                {
                    for (int j = 0; j < mHaveSeenFriendList.Count; j++)
                    {
                        if (dataList[i].userId == mHaveSeenFriendList[j])
                        {
                            hasSeen = true;
                        }
                    }
                }

                if (!hasSeen)
                {
                    mHaveSeenFriendList.Add(dataList[i].userId);
                    mFriendAmount += 1;
                }
            }
        }
        else
        {
            mFriendAmount = _amount;
        }

        

        addAmount(mFriendAmount);
    }

    private void updateCounterReferral()
    {
        mRefAmount = 0;

        List<ReferralFriendData> dataList = Singleton<ReferralController>.Instance.GetDataClaimableReferral();

        for (int i = 0; i < dataList.Count; i++)
        {
            bool hasSeen = false;
            if (mHaveSeenRefList.Count > 0)
            {
                for (int j = 0; j < mHaveSeenRefList.Count; j++)
                {
                    if (dataList[i].ReferralId == mHaveSeenRefList[j])
                    {
                        hasSeen = true;
                    }
                }
            }

            if (!hasSeen)
            {
                mHaveSeenRefList.Add(dataList[i].ReferralId);
                mRefAmount += 1;
            }
        }

        
        addAmount(mRefAmount);
    }

    /*
     * Buttons
    */
    public void ButtonPressed()
    {
        setAmount(0);

        // mFriendAmount and mRefAmount hold the counts from the most recent run of each counter,
        // not the badge total.
        object[] param = new object[] { "open_friends", false, mFriendAmount , mRefAmount};
        Singleton<PopupManager>.Instance.AddToQueue("FriendsMenu", param);

        updateCounterFriends();
        updateCounterReferral();
    }

    void OnDestroy()
    {
        if(Singleton<ReferralController>.HasInstance())
        {
            Singleton<ReferralController>.Instance.OnReferralUpdate -= updateCounterReferral;
        }

        if(Singleton<BuddyController>.HasInstance())
        {
            Singleton<BuddyController>.Instance.OnUpdateFriendMenuCounter -= updateCounterFriends;
        }
    }
}
