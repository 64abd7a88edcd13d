/*
 * Runs the game's social features as a singleton. It sends Facebook invites, keeping a one-day
 * cooldown per friend in the user's saved data. It fetches and caches friend lists and profile
 * pictures, runs a two-click screenshot-sharing flow, and sends achievement updates to one of two
 * game services depending on the device provider. An invite goes from OpenFriendsSelector to
 * ShowInviteFriendsDialog, then to the app request and its callback, which stamps the recipients
 * with SaveFriendsInvitedTimeStamps. GetUsersInvited reads those stamps back to leave out recent
 * invitees. Textures, friend lists and invitable friends are kept in fields for the session, so
 * repeat requests skip the network.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using Facebook.MiniJSON;
using System.Collections.Generic;
using System;
using com.norvira.gop_tt.communications.api;

public class SocialManager : Singleton<SocialManager>
{

    /// <summary>
    /// Durations in seconds: 86400 is one day and is the cooldown passed to GetUsersInvited; MIN_15
    /// below works out to 900.
    /// </summary>
    public const int ONE_DAY = 86400;
    public const int MIN_15 = 15 * 60;

    /// <summary>
    /// Raised with OPEN_SHARING and the screenshot once a capture finishes, and with CLOSE_SHARING
    /// and null when the share dialog opens; it is invoked with no null check, so a handler must be
    /// attached before CameraFeatureClicked runs.
    /// </summary>
    public Action<string, Texture2D> OnSocialManagerCameraResponse;
    /// <summary>
    /// Holds the captured screenshot between the two clicks of CameraFeatureClicked, while
    /// IsImageSharingShowing marks that the first click has happened.
    /// </summary>
    public Texture2D ImageSharing = null;
    
    public bool IsImageSharingShowing = false;
    private string presetMessageSharingImage;
    private int lastImageShareRequestShown = 0;

    public string shareFlow = "";

    public bool UserClickedCamera = false;

	/// <summary>
	/// imageDic caches finished textures by URL for the session; loadingDic marks URLs whose
	/// download is still running, so a second coroutine for the same URL stops at once.
	/// </summary>
	Hashtable imageDic = new Hashtable();
    Hashtable loadingDic = new Hashtable();
    /// <summary>
    /// Keeps the invite text between OpenFriendsSelector and the delayed dialog call, which falls
    /// back to a default text when it is empty.
    /// </summary>
    string mMessage ="";
    List<string> friendsInviting = null;
    /// <summary>
    /// Both caches are set only from replies that carry a data field and are never cleared here.
    /// </summary>
    JSONObject friendData = null;
    JSONObject inviteAbleFriends = null;
    public const string CLOSE_SHARING = "closeSharing";
    public const string OPEN_SHARING = "openSharing";
    public delegate void ImageLoaded(Texture tex, string url);
    public delegate void JSONDelegate(JSONObject data);
    /// <summary>
    /// Shows the dialog only when the Facebook provider is connected and initiated; if it is
    /// connected but not initiated, it only starts initialisation and returns, so the caller has to
    /// try again. The dialog opens 0.1 s later through Invoke by method name, so the string must
    /// match ShowInviteFriendsDialog if that method is renamed.
    /// </summary>
    public void OpenFriendsSelector(string _message = "")
    {
        mMessage = _message;

        if (Singleton<ConnectProviderController>.Instance.IsProviderProviderConnected("facebook"))
        {
            if (!Singleton<ConnectProviderController>.Instance.IsProviderProviderConnectedAndInitiated("facebook"))
            {
                Singleton<UserFacebookAuthentication>.Instance.JustInit();
                return;
            }
        }
        else
        {
            Debug.LogError("SHOULD NOT HAPPEN");
            return;
        }
        Invoke("ShowInviteFriendsDialog", 0.1f);
    }
   
    void ShowInviteFriendsDialog()
    {
        if (Singleton<YConfig>.Instance.Config.buildPlatform == "facebook")
        {
            Singleton<TopBarController>.Instance.ShowBlocker(true);
            // Friends invited within the last day are gathered so the request dialog excludes
            // them.
            string usersInvited =  GetUsersInvited(ONE_DAY);
            string[] arrayOfInvited = usersInvited.Split(',');

            if (mMessage == string.Empty)
                mMessage = "Come and play Governor of poker with me!";

            // Splitting an empty string yields one empty entry, so with no recent invitees null is
            // passed as the exclusion list instead; the reply goes to appRequestCallback.
            Facebook.Unity.FB.AppRequest(mMessage, null, null, (usersInvited == string.Empty) ? null : arrayOfInvited, null, "{}", "Invite friends!", appRequestCallback);
        }
        else
        {
            // Other platforms hand the comma-joined ids of recent invitees to the in-game popup.
            Singleton<TopBarController>.Instance.OpenInviteFriendsPopup(GetUsersInvited(ONE_DAY));
        }

	}
    void appRequestCallback(Facebook.Unity.IAppRequestResult result)
    {
        // The blocker comes down before any check, so it clears even for a null or cancelled
        // result.
        Singleton<TopBarController>.Instance.ShowBlocker(false);
        if (result != null)
        {
            JSONObject responseObject = new JSONObject(result.RawResult, -2, false, false, true);

            // A reply without a cancelled field counts as sent; every id in its to list is stamped
            // and the list size is added to the achievement and analytics counts.
            if (responseObject["cancelled"] == null)
            {
                System.Collections.Generic.List<JSONObject> _friendsList = responseObject["to"].list;
                List<String> arrayOfInvited = new List<string>();
                foreach (JSONObject _s in _friendsList)
                {
                    arrayOfInvited.Add(_s.str);
                }
                SaveFriendsInvitedTimeStamps(arrayOfInvited);
                Singleton<ExternalCommunicator>.Instance.achievementService.SetSocialAchievement("inviteFriends", _friendsList.Count);
                
                Singleton<AnalyticsHandler>.Instance.DeltaInviteFriendsEvent(_friendsList.Count);
            }
        }
    }
    /// <summary>
    /// Sends invites in batches and consumes the caller's list: each pass moves ids out of friends
    /// until the batch holds 49 (the break comes only once the count exceeds 48). When the reply
    /// arrives, it recurses on what is left, so 100 ids go out as 49, 49 and 2. A cancelled reply
    /// returns before the recursion and leaves the rest unsent.
    /// </summary>
    public void SendInviteToFriends(List<string> friends)
    {
        if (friends.Count <= 0)
            return;

        friendsInviting = friends;


        List<string> friendsToSend = new List<string>();
        while (friends.Count > 0)
        {
            friendsToSend.Add(friends[0]);
            friends.RemoveAt(0);
            if (friendsToSend.Count > 48) break; //max friends
        }
        Singleton<FacebookManager>.Instance.CallAppRequestAsDirectRequest("Governor of poker 3!", "Come and play poker with me!", friendsToSend.ToArray(), delegate(Facebook.Unity.IAppRequestResult result)
        {
            JSONObject responseObject = new JSONObject(result.RawResult, -2, false, false, false);
            Debug.Log("CallAppRequestAsDirectRequest result.Text:" + result.RawResult);
            if (responseObject.HasField("cancelled"))
                if(responseObject["cancelled"].b==true)
                    return;

            List<string> reciepientUID = new List<string>();
            // Recipients are counted only when to is a comma-separated string; any other shape
            // leaves the count at zero, which skips the achievement and analytics updates.
            if (responseObject.HasField("to") && responseObject["to"].IsString)
            {
                reciepientUID = responseObject["to"].str.Split(',').ToList<string>();
            }
            Debug.Log("Send to :" + reciepientUID.Count);
            if (reciepientUID != null && reciepientUID.Count > 0)
            {
                Singleton<ExternalCommunicator>.Instance.achievementService.SetSocialAchievement("inviteFriends", reciepientUID.Count);
                Singleton<AnalyticsHandler>.Instance.DeltaInviteFriendsEvent(reciepientUID.Count);
            }
            
            // The whole batch is stamped, whether or not the reply listed its recipients.
            SaveFriendsInvitedTimeStamps(friendsToSend);
            SendInviteToFriends(friends);
        }
        );
    }
    /// <summary>
    /// Writes the current Unix time in seconds under each id in the user's inviteFriendsTimeStamps
    /// object, creating that object on first use; GetUsersInvited reads these stamps back.
    /// </summary>
    void SaveFriendsInvitedTimeStamps(List<string> uids)
    {
        for (int n = 0; n < uids.Count; n++)
        {
            Debug.Log("SaveFriendsInvitedTimeStamps - SAVE:" + uids[n]);
            if (Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField("inviteFriendsTimeStamps"))
            {
                Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())["inviteFriendsTimeStamps"].AddField(uids[n], (int)Singleton<TimeManager>.Instance.getUnixTimeSeconds());
            }
            else
            {
                Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).AddField("inviteFriendsTimeStamps", new JSONObject());

                Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())["inviteFriendsTimeStamps"].AddField(uids[n], (int)Singleton<TimeManager>.Instance.getUnixTimeSeconds());
            }
           
        }
    }

    /// <summary>
    /// Returns the comma-joined ids whose stamp is younger than cooldownTime seconds, or an empty
    /// string when no stamps exist. With now at 1,000,000 and a cooldown of 86400, a stamp of
    /// 950,000 (50,000 s old) is included and one of 900,000 (100,000 s old) is left out.
    /// </summary>
    string GetUsersInvited(int cooldownTime)
    {

        string usersInvited = string.Empty;
        if (!Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString()).HasField("inviteFriendsTimeStamps"))
            return usersInvited;
        JSONObject usersData = Singleton<UserGameInfo>.Instance.getUserData(Singleton<UserGameInfo>.Instance.userId.ToString())["inviteFriendsTimeStamps"];

        for (int n = 0; n < usersData.keys.Count; n++)
        {
            string key = usersData.keys[n];
            int friendAddTimeStamp = (int)usersData[key].n;

            Debug.Log("GetUsersInvited:key:" + key);

            if (Singleton<TimeManager>.Instance.getUnixTimeSeconds() - friendAddTimeStamp < cooldownTime) //cooldown time for user invite
                usersInvited = usersInvited + ((usersInvited == string.Empty) ? "" : ",") + key;
        }
        Debug.Log("l:" + usersInvited);
        return usersInvited;
    }

    public void LoadFbImage(string fbId,ImageLoaded onComplete)
    {
        // A bare id becomes a Graph API picture request for a 100 by 100 image; a value already
        // containing http is used as the URL with every backslash removed.
        string imageUrl = (!fbId.Contains("http")) ?
            "https://graph.facebook.com/" + fbId + "/picture?redirect=1&height=100&type=normal&width=100"
            : fbId.Replace(@"\", "");

        LoadImage(imageUrl, onComplete);
    }

    /// <summary>
    /// A cached texture is handed back at once; otherwise a download coroutine starts and the
    /// callback runs later, or never if the download fails.
    /// </summary>
    internal void LoadImage(string url,ImageLoaded onComplete)
    {
        if(imageDic.ContainsKey(url))
        {
            if (onComplete != null)
                onComplete(imageDic[url] as Texture2D, url);
            return;
        }

        StartCoroutine(LoadImageEnum(url, onComplete));
    }

    IEnumerator LoadImageEnum(string url,ImageLoaded onComplete)
    {
        // While the same URL is downloading, this call ends without calling its callback; only the
        // first requester is called back.
        if(loadingDic.ContainsKey(url))
        {
            yield break;
        }
        WWW www = new WWW(url);
        loadingDic.Add(url, true);
        yield return www;
        loadingDic.Remove(url);
        // Only a successful download is cached, so after an error a later call for the URL tries
        // again.
        if(www.error == null)
        {
            imageDic.Add(url, www.texture);
            if (onComplete != null)
                onComplete(www.texture, url);
        }
    }



    /// <summary>
    /// Searches the cached friend list by id; it returns false until GetFriendsList has stored a
    /// reply with data.
    /// </summary>
    public bool IsFriendAFbFriend(string id)
    {
        if (friendData == null) return false;
        List<JSONObject> list = friendData["data"].list;
        for (int n = 0; n < list.Count; n++)
        {
            var item = list[n];

            if (item["id"].str == id) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first reply with data is cached in friendData and reused for the rest of the session.
    /// </summary>
    public void GetFriendsList(JSONDelegate onComplete)
    {
        if (friendData != null)
        {
            onComplete(friendData);
            return;
        }


        WWWForm wwwForm = new WWWForm();
        wwwForm.headers["Content-Type"] = "application/json; charset=utf-8";
        Singleton<FacebookManager>.Instance.CallFBAPI(FacebookManager.FQL_GET_FRIENDLIST, delegate(Facebook.Unity.IGraphResult result)
        {
            Debug.Log("result:" + result.RawResult);
            string r = result.RawResult;
            // Escaped non-ASCII characters in the raw reply are decoded before parsing, and the
            // callback gets the parsed reply even when it is an error.
            r = SpecialChar.DecodeEncodedNonAsciiCharacters(r);
            Debug.Log("r:" + r);
            JSONObject friends = new JSONObject(r, -2, false, false, true);
            // An error reply has no data and is not kept, so a later call asks again.
            if (friends.HasField("data")) friendData = friends;
            onComplete(friends);
        }
                );



    }
    public void GetFBFriendsListStandalone(JSONDelegate onComplete)
    {
        StartCoroutine(getFBFriendsListStandalone(onComplete));
    }
    /// <summary>
    /// Asks the Graph API over plain HTTP, with the stored user token appended; a network error
    /// gives the callback null, and unlike GetFriendsList nothing is cached.
    /// </summary>
    IEnumerator getFBFriendsListStandalone(JSONDelegate onComplete)
    {
        string standAloneFbToken = Singleton<UserGameInfo>.Instance.fbUserToken;
        string graphUrl =  "https://graph.facebook.com/" + FacebookManager.FQL_GET_FRIENDLIST+"&access_token="+ standAloneFbToken;
        WWW www = new WWW(graphUrl);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("getFBFriendsListStandalone www.error:" + www.error);
            onComplete(null);
            yield break;
        }
        // parse the JSON response
        JSONObject response = new JSONObject(www.text, -2, false, false, false);
        Debug.Log("response:" + response.ToString());
        onComplete(response);
    }


    /// <summary>
    /// Cached after the first reply with data, like GetFriendsList.
    /// </summary>
    public void GetInvitableFriendsList(JSONDelegate onComplete)
    {

        if (inviteAbleFriends != null)
        {
            onComplete(inviteAbleFriends);
            return;
        }

        WWWForm wwwForm = new WWWForm();
        wwwForm.headers["Content-Type"] = "application/json; charset=utf-8";
        Singleton<FacebookManager>.Instance.CallFBAPI(FacebookManager.FQL_GET_INVITABLE_FRIENDS, delegate(Facebook.Unity.IGraphResult result)
        {
            string r = result.RawResult;
            r = SpecialChar.DecodeEncodedNonAsciiCharacters(r);
            // Same decode and parse steps as GetFriendsList, feeding the separate
            // inviteAbleFriends cache.
            JSONObject friends = new JSONObject(r, -2, false, false, true);
            if (friends.HasField("data")) inviteAbleFriends = friends;
            onComplete(friends);
        }
                );
    }

	public void CameraFeatureClicked(string presetMessage = "") {
        UserClickedCamera = true;
		// Second click: nothing happens until the screenshot has arrived; then the overlay closes,
		// the share dialog opens with the stored image and message, and the image is cleared so
		// the next click starts over.
		if (IsImageSharingShowing) {
			if(ImageSharing == null)
			{
				return;
			}
			IsImageSharingShowing = false;
			OnSocialManagerCameraResponse(CLOSE_SHARING, null);
            Singleton<TopBarController>.Instance.OpenShareImageDialog(ImageSharing, presetMessageSharingImage);

            ImageSharing = null;
		} else {
            // First click: the flag is set before the capture returns, so a click in between takes
            // the branch above and returns.
            presetMessageSharingImage = presetMessage;
            IsImageSharingShowing = true;
            Singleton<ApplicationManager>.Instance.TakeScreenShot(delegate(Texture2D _tex)
            {
                OnSocialManagerCameraResponse(OPEN_SHARING, _tex);
                ImageSharing = _tex;
            });
		}
	}
    public void PlayerWonHand(WinningPlayer wp)
    {
    }


    #region ACHIEVEMENTS
    /// <summary>
    /// On amazon_kindle devices the key goes to GameCircle and inc is not passed on; on all others
    /// Play Game Services receives both the key and the increment.
    /// </summary>
    public void IncrementAchievement(string key, int inc)
    {
        if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
        {
            Singleton<AmazonGameCircle>.Instance.IncrementAchievement(key);
        }
        else
        {
            Prime31.PlayGameServices.incrementAchievement(key, inc);
        }
    }
    public void IncrementEvent(string key, int inc)
    {
        if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
        {
            Singleton<AmazonGameCircle>.Instance.IncrementAchievement(key);
        }
        else
        {
            Prime31.PlayGameServices.incrementAchievement(key, inc);
        }
    }
    public void UnlockAchievement(string key)
    {
        if (Singleton<YConfig>.Instance.Config.deviceProvider == "amazon_kindle")
        {
            Singleton<AmazonGameCircle>.Instance.IncrementAchievement(key);
        }
        else
        {
            Prime31.PlayGameServices.unlockAchievement(key, true);
        }
    }
    #endregion
}
