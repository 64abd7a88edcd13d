/// <summary>
/// Parses the data for one player's turn from a JSON object: the call cost, raise limits and steps,
/// chip, pot and bet amounts, and the turn time. PokerRoomData builds one from its turnInfo field.
/// A missing key is logged as a warning by ParseError and its field keeps its default, so index
/// stays -1, name stays "UNKNOWN" and the numbers stay 0.
/// </summary>
public class PokerTurnStartData
{
    /// <summary>
    /// -1 shows that the index was absent from the data.
    /// </summary>
    public int index = -1;
    public string name = "UNKNOWN";
    public long minRaise;
    public long costCall;
    public long chipAmount;
    public long potAmount;
    public int turnTime;
    public long maxRaise;
    public long betAmount;
    public int raiseSteps;

    public PokerTurnStartData()
	{
	}

	public PokerTurnStartData(JSONObject _data)
	{
        ParseDict(_data);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("index"))
        {
            index = (int)_data["index"].n;
        }
        else
        {
            ParseError("index");
        }

        if (_data.HasField("minRaise"))
        {
            minRaise = (long)_data["minRaise"].n;
        }
        else
        {
            ParseError("minRaise");
        }

        if (_data.HasField("costCall"))
        {
            costCall = (long)_data["costCall"].n;
        }
        else
        {
            ParseError("costCall");
        }

        if (_data.HasField("chipAmount"))
        {
            chipAmount = (long)_data["chipAmount"].n;
        }
        else
        {
            ParseError("chipAmount");
        }

        if (_data.HasField("potAmount"))
        {
            potAmount = (long)_data["potAmount"].n;
        }
        else
        {
            ParseError("potAmount");
        }

        if (_data.HasField("name"))
        {
            name = _data["name"].str;
        }
        else
        {
            ParseError("name");
        }

        // The key is all lower case, "turntime", although the field is turnTime.
        if (_data.HasField("turntime"))
        {
            turnTime = (int)_data["turntime"].n;
        }
        else
        {
            ParseError("turntime");
        }

        if (_data.HasField("maxRaise"))
        {
            maxRaise = (long)_data["maxRaise"].n;
        }
        else
        {
            ParseError("maxRaise");
        }

        if (_data.HasField("betAmount"))
        {
            betAmount = (long)_data["betAmount"].n;
        }
        else
        {
            ParseError("betAmount");
        }

        if (_data.HasField("raiseSteps"))
        {
            raiseSteps = (int)_data["raiseSteps"].n;
        }
        else
        {
            ParseError("raiseSteps");
        }
    }

    /// <summary>
    /// Logs the missing key, for example "Parse Error: Missing maxRaise.", and changes no state.
    /// </summary>
    private void ParseError(string _item)
    {
        UnityEngine.Debug.LogWarning("Parse Error: Missing " + _item + ".");
    }
}
