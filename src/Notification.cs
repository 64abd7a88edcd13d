/*
 * Builds a notification record from a server JSON object. Any field whose key is absent keeps its
 * default of -1, "UNKNOWN" or empty. Values come from three places: the top level, a nested params
 * object and a nested request object. Params are read before the message so that its [user_name],
 * [item_name], [area_name] and [trophy_key] placeholders can be filled from them. The
 * parameterless constructor keeps every default.
 */
using System.Collections.Generic;

public class Notification
{
	public int notificationId = -1;

	public int senderUserId = -1;

	public int receiverUserId = -1;

	public string message = "UNKNOWN";

	public string userName = "UNKNOWN";

	public string itemName = "UNKNOWN";

	public int gameId = -1;

	/// <summary>
	/// Read from request.privacyLevel. The info row treats 1 as a friends table and any other
	/// value, including -1 when absent, as a normal table.
	/// </summary>
	public int gamePrivacyLevel = -1;

	public int itemId = -1;

	public int locationId = -1;

	/// <summary>
	/// Top-level type, which selects the row's buttons. It is separate from notificationType, which
	/// comes from request.type.
	/// </summary>
	public string type = "UNKNOWN";

	public string notificationType = "UNKNOWN";

	/// <summary>
	/// Server timestamp parsed from a string. The info row subtracts it from the server time and
	/// divides by 1000 to get seconds.
	/// </summary>
	public double time = -1.0;

	public string status = "UNKNOWN";

	public string title = string.Empty;

	public string key = string.Empty;

	public string languageKeyTitle = string.Empty;

	public string languageKeyMessage = string.Empty;

	public long ownScore = -1L;

	public int ownRank = -1;

	public string areaName = "UNKNOWN";

	public string trophyKey = string.Empty;

	public string gameType = "UNKNOWN";

	public List<string> paramValues;

	/// <summary>
	/// Filled from params.top3 with one LbPlayerData per entry, in order. It stays empty when top3
	/// is missing.
	/// </summary>
	public List<LbPlayerData> winners = new List<LbPlayerData>();

	public string bwLocationName = "UNKNOWN";

	public int bwGoldPrize;

	public long bwChipsPrize;

	public string languageKeyLocationName = string.Empty;

	public string languageKeyGameType = string.Empty;

	public string languageKeyAreaName = string.Empty;

	public Notification()
	{
	}

	public Notification(JSONObject data)
	{
		if (data.HasField("notificationId"))
		{
			notificationId = (int)data["notificationId"].n;
		}
		if (data.HasField("senderUserId"))
		{
			senderUserId = (int)data["senderUserId"].n;
		}
		if (data.HasField("receiverUserId"))
		{
			receiverUserId = (int)data["receiverUserId"].n;
		}
		JSONObject jSONObject = new JSONObject();
		if (data.HasField("params"))
		{
			jSONObject = data["params"];
			if (jSONObject.HasField("user_name"))
			{
				userName = jSONObject["user_name"].str;
			}
			if (jSONObject.HasField("item_name"))
			{
				itemName = jSONObject["item_name"].str;
			}
			if (jSONObject.HasField("score"))
			{
				ownScore = (long)jSONObject["score"].n;
			}
			if (jSONObject.HasField("rank"))
			{
				ownRank = (int)jSONObject["rank"].n;
			}
			if (jSONObject.HasField("area_name"))
			{
				areaName = jSONObject["area_name"].str;
			}
			if (jSONObject.HasField("area_name_language_key"))
			{
				languageKeyAreaName = jSONObject["area_name_language_key"].str;
			}
			if (jSONObject.HasField("trophy_key"))
			{
				trophyKey = jSONObject["trophy_key"].str;
			}
			if (jSONObject.HasField("game_type"))
			{
				gameType = jSONObject["game_type"].str;
			}
			if (jSONObject.HasField("game_type_language_key"))
			{
				languageKeyGameType = jSONObject["game_type_language_key"].str;
			}
			if (jSONObject.HasField("locationName"))
			{
				bwLocationName = jSONObject["locationName"].str;
			}
			if (jSONObject.HasField("chipsPrize"))
			{
				bwChipsPrize = (long)jSONObject["chipsPrize"].n;
			}
			if (jSONObject.HasField("goldPrize"))
			{
				bwGoldPrize = (int)jSONObject["goldPrize"].n;
			}
			// Position is read after rank, so when both are present position wins. For example,
			// rank 5 and position 2 leave ownRank at 2.
			if (jSONObject.HasField("position"))
			{
				ownRank = (int)jSONObject["position"].n;
			}
			if (jSONObject.HasField("languageKeyLocationName"))
			{
				languageKeyLocationName = jSONObject["languageKeyLocationName"].str;
			}
			if (jSONObject.HasField("top3"))
			{
				List<JSONObject> list = jSONObject["top3"].list;
				using (List<JSONObject>.Enumerator enumerator = list.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						JSONObject current = enumerator.Current;
						LbPlayerData item = new LbPlayerData(current);
						winners.Add(item);
					}
				}
			}
		}
		JSONObject jSONObject2 = new JSONObject();
		if (data.HasField("request"))
		{
			jSONObject2 = data["request"];
			if (jSONObject2.HasField("itemId"))
			{
				itemId = (int)jSONObject2["itemId"].n;
			}
			if (jSONObject2.HasField("gameId"))
			{
				gameId = (int)jSONObject2["gameId"].n;
			}
			if (jSONObject2.HasField("privacyLevel"))
			{
				gamePrivacyLevel = (int)jSONObject2["privacyLevel"].n;
			}
			if (jSONObject2.HasField("locationId"))
			{
				locationId = (int)jSONObject2["locationId"].n;
			}
			if (jSONObject2.HasField("type"))
			{
				notificationType = jSONObject2["type"].str;
			}
		}
		if (data.HasField("type"))
		{
			type = data["type"].str;
		}
		if (data.HasField("time"))
		{
			string value = data["time"].str;
			// Parsed with the invariant culture, so a decimal point reads the same under any
			// device locale. A non-numeric string throws FormatException and stops the
			// constructor.
			time = System.Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (data.HasField("status"))
		{
			status = data["status"].str;
		}
		if (data.HasField("title"))
		{
			title = data["title"].str;
		}
		if (data.HasField("message"))
		{
			message = data["message"].str;
			// Placeholders take the values read from params above, or "UNKNOWN" when params lacked
			// them. For example, "[user_name] sent you a gift" with user_name "player1" becomes
			// "player1 sent you a gift".
			if (message.Contains("[user_name]"))
			{
				message = message.Replace("[user_name]", userName);
			}
			if (message.Contains("[item_name]"))
			{
				message = message.Replace("[item_name]", itemName);
			}
			if (message.Contains("[area_name]"))
			{
				message = message.Replace("[area_name]", areaName);
			}
			if (message.Contains("[trophy_key]"))
			{
				message = message.Replace("[trophy_key]", trophyKey);
			}
		}
		if (data.HasField("key"))
		{
			key = data["key"].str;
		}
		if (data.HasField("languageKeyTitle"))
		{
			languageKeyTitle = data["languageKeyTitle"].str;
		}
		if (data.HasField("languageKeyMessage"))
		{
			languageKeyMessage = data["languageKeyMessage"].str;
		}
	}
}
