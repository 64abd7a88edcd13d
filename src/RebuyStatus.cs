/// <summary>
/// Carries whether a rebuy is available and what it costs, either parsed from JSON, where an absent
/// key keeps its default after ParseError, or set directly by the two-argument constructor.
/// </summary>
public class RebuyStatus
{
    public string name = "UNKNOWN";
    public bool available;
    public int rematchCost;

	public RebuyStatus()
	{
	}

    public RebuyStatus(JSONObject _data)
	{
        ParseDict(_data);
	}

    /// <summary>
    /// Leaves name at "UNKNOWN", since only availability and cost are given.
    /// </summary>
    public RebuyStatus(bool _available, int _rematchCost)
    {
        available = _available;
        rematchCost = _rematchCost;
    }

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("name"))
        {
            name = _data["name"].str;
        }
        else
        {
            ParseError("name");
        }

        if (_data.HasField("available"))
        {
            available = _data["available"].b;
        }
        else
        {
            ParseError("available");
        }

        if (_data.HasField("rematchCost"))
        {
            rematchCost = (int)_data["rematchCost"].n;
        }
        else
        {
            ParseError("rematchCost");
        }
    }

    private void ParseError(string _item)
    {
    }
}
