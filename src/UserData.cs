/*
 * Holds one user's profile as parsed from a server JSON object. Fields the object lacks keep their
 * defaults: -1 for numbers, "UNKNOWN" for names, and empty strings for the platform ids and
 * avatar. Parsing also derives the online, inGame and inPrivateGame flags from the status string,
 * and adds the gift count to the shared total on UserGameInfo.
 */
using com.norvira.gop_tt.communications.api;

public class UserData
{

	public int userId = -1;
	public string nickName = "UNKNOWN";
	public string email = "UNKNOWN";
	public string firstName = "UNKNOWN";
	public string lastName = "UNKNOWN";
	public string gender = "UNKNOWN";
	public int xp = -1;
	public long chips = -1;
	public int gold = -1;
	public int level = -1;
	public int hatId = -1;
    public int shirtId = -1;
    public int pinId = -1;
	public string facebookId = string.Empty;
	public string steamId = string.Empty;

	public string onlineStatus = "offline";
	public int freeGiftSent;
    public bool online;
    public bool inGame;
    public bool inPrivateGame;
    public string friendRelation;
    public string avatar = string.Empty;
	public bool isElite;

	public UserData()
	{

	}
	
	public UserData(JSONObject data)
	{
		if (data.HasField("userId"))
			userId = (int)data["userId"].n;
	
		if (data.HasField("nickname"))
			nickName = data["nickname"].str;
		
		if (data.HasField("email"))
			email = data["email"].str;
		
		if (data.HasField("firstName"))
			firstName = data["firstName"].str;

		if (data.HasField("lastName"))
			lastName = data["lastName"].str;

		if (data.HasField("gender"))
			gender = data["gender"].str;

		if (data.HasField("avatar"))
			avatar = data["avatar"].str;

		if (data.HasField("xp"))
			xp = (int)data["xp"].n;
		
		if (data.HasField("chips"))
			chips = (long)data["chips"].n;
			
		if (data.HasField("gold"))
			gold = (int)data["gold"].n;

		if (data.HasField("level"))
			level = (int)data["level"].n;

		if (data.HasField("facebookId"))
			facebookId = data["facebookId"].str;

		if (data.HasField("friendRelation"))
			friendRelation = data["friendRelation"].str;
				
		if (data.HasField("steamId"))
			steamId = data["steamId"].str;

		if (data.HasField("freeGiftSent"))
		{
			freeGiftSent = (int)data["freeGiftSent"].n;	
			// Each parsed friend adds to the daily total on UserGameInfo, which BuddyData sets back
			// to 0 before it parses the friend list.
			Singleton<UserGameInfo>.Instance.TotalGiftsSent += freeGiftSent;
		}	
			
		if(data.HasField("onlineStatus"))
		{
			onlineStatus = data["onlineStatus"].str;

			// Example: "online_private_poker" sets all three flags, while an unlisted status keeps
			// the string but leaves all three flags false.
			switch(onlineStatus)
			{
				case "offline":
					online = false;
					inGame = false;
					inPrivateGame = false;
					break;
				case "online":
					online = true;
					inGame = false;
					inPrivateGame = false;
					break;
				case "online_public_poker":
					online = true;
					inGame = true;
					inPrivateGame = false;
					break;
				case "online_private_poker":
					online = true;
					inGame = true;
					inPrivateGame = true;
					break;				
			}
		}
		// Any positive number marks the user as elite; an absent or non-positive value means not
		// elite.
		isElite = data.HasField("isElite") && data["isElite"].n > 0;
		
		JSONObject looksData = new JSONObject();
		// Appearance ids sit in a nested "looks" object; without it they stay -1.
		if(data.HasField("looks"))
		{		
			looksData = data["looks"];
			
			if (looksData.HasField("hatId"))
				hatId = (int)looksData["hatId"].n;

			if (looksData.HasField("shirtId"))
				shirtId = (int)looksData["shirtId"].n;

			if (looksData.HasField("pinId"))
				pinId = (int)looksData["pinId"].n;
		}
	}
}
