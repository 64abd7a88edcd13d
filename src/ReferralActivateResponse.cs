/*
 * Holds the server's answer to a referral activation: a result code and an optional reward type
 * and amount.
 */
using System;

public class ReferralActivateResponse
{
	public const string ACTIVATE = "ACTIVATED";

	public const string CANNOT_ACTIVATE = "CANNOT_ACTIVATE";

	public const string ALREADY_ACTIVATED = "ALREADY_ACTIVATED";

	public long Amount;

	public string Result = string.Empty;

	public string Type = string.Empty;

	public ReferralActivateResponse()
	{
	}

	/// <summary>
	/// Missing fields keep their defaults, and the reward value is truncated to a whole number.
	/// </summary>
	public ReferralActivateResponse(JSONObject _data)
	{
		if (_data.HasField("result"))
		{
			this.Result = _data["result"].str;
		}
		if (_data.HasField("reward"))
		{
			JSONObject jsonobject = _data["reward"];
			if (jsonobject.HasField("type"))
			{
				this.Type = jsonobject["type"].str;
			}
			if (jsonobject.HasField("value"))
			{
				this.Amount = (long)jsonobject["value"].n;
			}
		}
	}
}
