/// <summary>
/// Parses new small and big blind amounts and the blind level from a JSON object; each key is read
/// only if present, so a missing one leaves its field at 0 after ParseError is called.
/// </summary>
public class RaiseBlindsData
{
    public long smallBlind;
    public long bigBlind;
    public long blindLevel;

    public RaiseBlindsData()
	{
	}

	public RaiseBlindsData(JSONObject _raiseBlindsData)
	{
        ParseDict(_raiseBlindsData);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("smallBlind"))
        {
            smallBlind = (long)_data["smallBlind"].n;
        }
        else
        {
            ParseError("smallBlind");
        }

        if (_data.HasField("bigBlind"))
        {
            bigBlind = (long)_data["bigBlind"].n;
        }
        else
        {
            ParseError("bigBlind");
        }

        if (_data.HasField("blindLevel"))
        {
            blindLevel = (long)_data["blindLevel"].n;
        }
        else
        {
            ParseError("blindLevel");
        }
    }

    private void ParseError(string _item)
    {
    }
}
