/*
 * One row of the infinite friend list. Init fills in the name and check mark from
 * InviteFriendColumData, then loads the profile picture asynchronously. Any image that arrives
 * after the row has been reused for other data is ignored.
 */
using UnityEngine;

public class InviteFriendColumData
{
	public string firstName;
	public string lastName;
	public string facebookId;
	public bool isSelected;
	public int subIndex;
	public string imageUrl;
}

public class InviteFriendsColumComponent : InfiniteItemBehavior 
{
    public InviteFriendsCheckMarkComponent checkMark;
    public UITexture profilePicture;
    public UILabel userName;
    
    private InviteFriendColumData data;

	public bool GetStatus()
	{
		return checkMark.GetStatus();
	}

	void Awake()
	{
	}

	public void Init(InviteFriendColumData _data)
    {
        data = _data;

        // First and last name are joined with one space.
        userName.text = data.firstName + " " + data.lastName;
        
        checkMark.status = data.isSelected;

        // ASYNC

        profilePicture.mainTexture = null;

        // lambda calling.
        Singleton<ExternalImageLoader>.Instance.LoadImageFromWWWOrCache(_data.imageUrl.Replace("\\", string.Empty), (Texture tex) => 
                                                                        {
			// this == null is Unity's check for a destroyed object. data != _data means the row
			// was initialised with another friend before the image arrived.
			if (this == null || data != _data)
				return;
			
            // A failed load leaves the picture cleared rather than showing the previous row's
            // image.
            if (tex != null)
            {
                profilePicture.mainTexture = tex;
            }
        }, _data.facebookId);
    }

    /// <summary>
    /// Applies the texture only when the passed string equals this row's imageUrl, and ignores the
    /// call when no data has been set.
    /// </summary>
    public void OnImageLoadedComplete(Texture2D t, string fbId)
    {
        if (data == null)
        {
            return;
        }

        if (fbId == data.imageUrl)
        {
            profilePicture.mainTexture = t;
        }
    }
}
