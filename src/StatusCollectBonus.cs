/// <summary>
/// Parses a bonus status reply: start and end times are read as invariant-culture strings from
/// "bonusCollectList", and both stay 0 when that key is absent.
/// </summary>
public class StatusCollectBonus
{
	public double startTime;
	public double endTime;

	public StatusCollectBonus(JSONObject data)
	{
		if(data.HasField("bonusCollectList"))
		{
			JSONObject bonusCollectList = data["bonusCollectList"];
			startTime = System.Convert.ToDouble(bonusCollectList["startTime"].str, System.Globalization.CultureInfo.InvariantCulture);
			endTime = System.Convert.ToDouble(bonusCollectList["endTime"].str, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
