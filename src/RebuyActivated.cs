/// <summary>
/// Parses a rebuy notice with the player's name, seat and buy-in from JSON; an absent key leaves
/// name as "UNKNOWN" or the number at 0 after ParseError is called.
/// </summary>
public class RebuyActivated
{
    public string name = "UNKNOWN";
    public long buyin;
    public int seat;

	public RebuyActivated()
	{
	}

    public RebuyActivated(JSONObject _data)
	{
        ParseDict(_data);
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

        if (_data.HasField("seat"))
        {
            seat = (int)_data["seat"].n;
        }
        else
        {
            ParseError("seat");
        }

        if (_data.HasField("buyin"))
        {
            buyin = (long)_data["buyin"].n;
        }
        else
        {
            ParseError("buyin");
        }
    }

    private void ParseError(string _item)
    {
    }
}
