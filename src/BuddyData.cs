using System.Collections.Generic;
public class BuddyData
{
	/// <summary>
	/// This is the buddy list from game server
	/// the data includes friendSeated(bool), online(bool), registered(bool), gender(string),xp(int)
	/// level(int), chips(int). For buddies whom are online the data above plus following fields are sent, fullName(string),
	/// lastSeenTableGameId(int),chipsStatus(int),hatId(int),shirtId(int),pinId(int),eggId(int),
	/// petId(int)
	/// </summary>
	public List<UserData> friendsList = new List<UserData>();

	public BuddyData()
	{
	}

	/// <summary>
	/// A reply without "friendList" gives an empty list, not null.
	/// </summary>
	public BuddyData(JSONObject data)
	{
		List<JSONObject> friendList = new List<JSONObject>();

		if (data.HasField("friendList"))
			friendList = data["friendList"].list;

		Singleton<UserGameInfo>.Instance.TotalGiftsSent = 0;
		foreach (JSONObject o in friendList)
		{
			UserData friend = new UserData(o);
			friendsList.Add(friend);								
		}
	}
}
