/*
 * Central hub between the leaderboard UI and the leaderboard service. Init subscribes once to the
 * service's data callback. GetServerData starts a request and returns its call id, and the reply
 * replaces LbData and raises OnDataProcessed with that id. The lookup methods search LbData by
 * area and type id. The Open and Toggle methods only forward UI actions to whoever subscribed to
 * the matching Action.
 */
using System;
using System.Collections.Generic;

using com.norvira.gop_tt.client.worldnav.controller;
using com.norvira.gop_tt.communications.api;

public class LeaderboardController : Singleton<LeaderboardController>
{
    /// <summary>
    /// Public delegate fields: subscribers add and remove handlers with += and -=, and each raise
    /// method checks for null so that an empty field is skipped.
    /// </summary>
    public Action<int> OnOpenCategory = null;
    public Action<int> OnOpenType = null;
    public Action OnToggleFriendsList = null;
    public Action<bool> OnOwnScoreVisible = null;
    public Action<int> OnTimeUp = null;
    public Action OnResetCheckTimer = null;
    public Action<int> OnDataProcessed = null;

    public LeaderboardData LbData = null;
    public bool ResetTimerNow = false;

    private bool mInited = false;

    public void Init()
    {
        // The flag keeps repeated popup opens from adding the service handler more than once.
        if (mInited == false)
        {
            mInited = true;
            Singleton<ExternalCommunicator>.Instance.leaderboardService.OnLeaderboardDataReceived        += ProcessLeaderboardData;
        }
    }

    public int GetServerData()
    {
        // The returned id comes back with the reply and reaches OnDataProcessed.
        return Singleton<ExternalCommunicator>.Instance.leaderboardService.GetLeaderboardData();
    }

    void ProcessLeaderboardData(int _callId, JSONObject _data)
    {
        // Replaces the whole model, so lists taken earlier keep the old data.
        LbData = new LeaderboardData(_data);
        if (OnDataProcessed != null)
            OnDataProcessed(_callId);
    }

    public List<LbTypeData> GetTypeList(int _areaId)
    {
        // The lookup helpers assume LbData is set and has at least one category; on no match they
        // log an error and fall back to the first category.
        foreach (LbCatData catData in LbData.categoryList)
        {
            if (catData.areaId == _areaId)
                return catData.typeList;
        }
        // Return first entry
        UnityEngine.Debug.LogError("CatId: " + _areaId + " > No data found! Returning the first entry in the category list.");
        return LbData.categoryList[0].typeList;
    }

    public LbTypeData GetTypeData(int _areaId, int _typeId)
    {
        foreach (LbCatData catData in LbData.categoryList)
        {
            if (catData.areaId == _areaId)
            {
                foreach (LbTypeData typeData in catData.typeList)
                {
                    if (typeData.typeId == _typeId)
                        return typeData;
                }
            }
        }
        // Return first entry
        UnityEngine.Debug.LogError("CatId: " + _areaId + ", TypeId: " + _typeId + " > No data found! Returning the first entry in the lists.");
        return LbData.categoryList[0].typeList[0];
    }

    public List<LbPlayerData> GetPlayerList(int _catId, int _typeId)
    {
        // An unknown _catId already falls back inside GetTypeList, so the type is then searched in
        // the first category.
        foreach (LbTypeData typeData in GetTypeList(_catId))
        {
            if (typeData.typeId == _typeId)
                return typeData.playerList;
        }
        // Return first entry
        UnityEngine.Debug.LogError("CatId: " + _catId + ", TypeId: " + _typeId + " > No data found! Returning the first entry in the lists.");
        return LbData.categoryList[0].typeList[0].playerList;
    }

    public List<LbPlayerData> GetFriendsList(int _catId, int _typeId)
    {
        foreach (LbTypeData typeData in GetTypeList(_catId))
        {
            if (typeData.typeId == _typeId)
                return typeData.friendList;
        }
        // Return first entry
        UnityEngine.Debug.LogError("CatId: " + _catId + ", TypeId: " + _typeId + " > No data found! Returning the first entry in the lists.");
        return LbData.categoryList[0].typeList[0].friendList;
    }

    public List<LbBigWinData> GetBigWinList(int _catId, int _typeId)
    {
        List<LbBigWinData> retValue = null;
        foreach (LbTypeData typeData in GetTypeList(_catId))
        {
            if (typeData.typeId == _typeId)
            {
                retValue = typeData.bigWinList;
                break;
            }
        }
        // Unlike the other lookups, a miss here returns null, so callers must check the result.
        if (retValue == null)
            UnityEngine.Debug.LogError("CatId: " + _catId + ", TypeId: " + _typeId + " > No data found! Returning null.");
        return retValue;
    }
    
    public void OpenCategory(int _catId)
    {
        if (OnOpenCategory != null)
            OnOpenCategory(_catId);
    }

    public void OpenType(int _typeId)
    {
        if (OnOpenType != null)
            OnOpenType(_typeId);
    }

    public void ToggleFriendsList()
    {
        if (OnToggleFriendsList != null)
            OnToggleFriendsList();
    }

    public void OwnScoreVisible(bool _isVisible)
    {
        if (OnOwnScoreVisible != null)
            OnOwnScoreVisible(_isVisible);
    }

    public void TimeUp(int _typeId)
    {
        if (OnTimeUp != null)
            OnTimeUp(_typeId);
    }

    void OnDestroy()
    {
        if (Singleton<ExternalCommunicator>.HasInstance())
        {
            // Removes the handler only when the communicator still exists.
            Singleton<ExternalCommunicator>.Instance.leaderboardService.OnLeaderboardDataReceived -= ProcessLeaderboardData;
        }
    }
}
