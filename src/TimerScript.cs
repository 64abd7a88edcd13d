/// <summary>
/// Countdown on a UILabel (the big win cooldown): a LocationTimer started through SetTimeLeft,
/// firing OnTimeZero when it runs out.
/// </summary>
public class TimerScript : LocationTimer
{
	public void SetTimeLeft(double _timeLeft)
	{
		StarTimer(_timeLeft);
	}
}
