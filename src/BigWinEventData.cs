/// <summary>
/// Immutable snapshot of one big win event, parsed from its JSON object when constructed. Every key
/// must be present except languageKeyDressCode and currentStack, which default to an empty string
/// and 0. Numbers arrive as floats and are truncated by the casts. startTime and duration are
/// seconds, compared by the controller against server seconds.
/// </summary>
public class BigWinEventData
{
	public readonly int bigwinEventId;
	public readonly int locationId;
	public readonly string name;
	public readonly string dressCode;
	public readonly int allowedHats;
	public readonly int duration;
	public readonly int startTime;
	public readonly int image;
	public readonly int cooldownTime;
	public readonly int cooldownSkipPrice;
	public readonly int goldPrize;
	public readonly string processingStatus;

	public long currentStack;
	public string languageKeyDressCode = string.Empty;

	public BigWinEventData(JSONObject data)
	{
		bigwinEventId = (int)data["bigwinEventId"].n;
		locationId = (int)data["locationId"].n;
		name = data["name"].str;
		dressCode = data["dressCode"].str;
		allowedHats = (int)data["allowedHats"].n;
		duration = (int)data["duration"].n;
		startTime = (int)data["startTime"].n;
		image = (int)data["image"].n;
		cooldownTime = (int)data["cooldownTime"].n;
		cooldownSkipPrice = (int)data["cooldownSkipPrice"].n;
		goldPrize = (int)data["goldPrize"].n;
		processingStatus = data["processingStatus"].str;

		if(data.HasField("languageKeyDressCode"))
		{
			languageKeyDressCode = data["languageKeyDressCode"].str;
		}
		
		if(data.HasField("currentStack"))
		{
			currentStack = (long)data["currentStack"].n;
		}
	}
}
