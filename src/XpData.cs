/// <summary>
/// Parses an experience points update for one player from JSON, using snake_case keys such as
/// player_index, user_id, added_xp and total_xp that differ from the field names. Each key is read
/// only if present; otherwise ParseError is called and the field keeps its default of 0, false or
/// an empty reason.
/// </summary>
public class XpData
{
    public int playerIndex;
    public int userId;
    public int xpAdded;
    public int xpTotal;
    public int multieply;
    public string reason = string.Empty;
    public bool doubler;

    public XpData()
	{
	}

	public XpData(JSONObject _xpData)
	{
        ParseDict(_xpData);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("player_index"))
        {
            playerIndex = (int)_data["player_index"].n;
        }
        else
        {
            ParseError("player_index");
        }

        if (_data.HasField("user_id"))
        {
            userId = (int)_data["user_id"].n;
        }
        else
        {
            ParseError("user_id");
        }

        if (_data.HasField("added_xp"))
        {
            xpAdded = (int)_data["added_xp"].n;
        }
        else
        {
            ParseError("added_xp");
        }

        if (_data.HasField("total_xp"))
        {
            xpTotal = (int)_data["total_xp"].n;
        }
        else
        {
            ParseError("total_xp");
        }

        // The key is spelled exactly like the field, "multieply", so the data must use that
        // spelling for the value to be read.
        if (_data.HasField("multieply"))
        {
            multieply = (int)_data["multieply"].n;
        }
        else
        {
            ParseError("multieply");
        }

        if (_data.HasField("reason"))
        {
            reason = _data["reason"].str;
        }
        else
        {
            ParseError("reason");
        }

        if (_data.HasField("doubler"))
        {
            doubler = _data["doubler"].b;
        }
        else
        {
            ParseError("doubler");
        }
    }

    private void ParseError(string _item)
    {
    }
}
