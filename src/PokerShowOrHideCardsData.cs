/// <summary>
/// Parses a show-or-hide-cards message: time, index and name are read from the JSON, and a missing
/// key logs a warning through ParseError while its field keeps the default of 0, -1 or "UNKNOWN".
/// winningPlayerGopId is never filled by parsing and stays -1.
/// </summary>
public class PokerShowOrHideCardsData
{
    public int index = -1;
    public string name = "UNKNOWN";
    public int time;
    public int winningPlayerGopId = -1;

    public PokerShowOrHideCardsData()
	{
	}

	public PokerShowOrHideCardsData(JSONObject _data)
	{
        ParseDict(_data);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("time"))
        {
            time = (int)_data["time"].n;
        }
        else
        {
            ParseError("time");
        }

        if (_data.HasField("index"))
        {
            index = (int)_data["index"].n;
        }
        else
        {
            ParseError("index");
        }

        if (_data.HasField("name"))
        {
            name = _data["name"].str;
        }
        else
        {
            ParseError("name");
        }
    }

    private void ParseError(string _item)
    {
        UnityEngine.Debug.LogWarning("Parse Error: Missing " + _item + ".");
    }
}
