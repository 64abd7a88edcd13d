/// <summary>
/// Holds bonus-spin timing and jackpot progress read from a JSONObject. Each field is set only when
/// its key is present, so missing keys keep the defaults: zero, or one for JackpotMultiplier.
/// Progress, required spins and the multiplier are truncated to int from the numeric value.
/// </summary>
public class BonusSpinData
{
	public double StartTime;
	public double EndTime;
    public int SpinProgress;
    public int SpinsRequired;
    public int JackpotMultiplier = 1;
    public double JackpotPreviousTime;
	public BonusSpinData()
	{}

	public BonusSpinData(JSONObject _data)
	{
		if(_data.HasField("startTime"))
			StartTime = _data ["startTime"].n;
			
		if(_data.HasField("endTime"))
			EndTime = _data ["endTime"].n;
			
		if(_data.HasField("jackpotSpinProgress"))
			SpinProgress = (int)_data ["jackpotSpinProgress"].n;

        if (_data.HasField("jackpotSpinsRequired"))
            SpinsRequired = (int)_data["jackpotSpinsRequired"].n;

        if (_data.HasField("jackpotMultiplier"))
            JackpotMultiplier = (int)_data["jackpotMultiplier"].n;

        if (_data.HasField("jackpotPreviousTime"))
            JackpotPreviousTime = _data ["jackpotPreviousTime"].n;
	}
}
