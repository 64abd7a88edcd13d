/// <summary>
/// Parses a finished tournament result from JSON: place, prize and badge progression are expected
/// and reported to ParseError when absent. Each missing field keeps its default of 0 or false.
/// </summary>
public class SitNGoResultData
{
    public int place;
    public long prize;
    public bool badgeProgressionMade;
    public int tournamentDuration;

    public SitNGoResultData()
    {
    }

    public SitNGoResultData(JSONObject _sitNGoResultData)
	{
        ParseDict(_sitNGoResultData);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("place"))
        {
            place = (int)_data["place"].n;
        }
        else
        {
            ParseError("place");
        }

        if (_data.HasField("prize"))
        {
            prize = (long)_data["prize"].n;
        }
        else
        {
            ParseError("prize");
        }

        if (_data.HasField("badgeProgressionMade"))
        {
            badgeProgressionMade = _data["badgeProgressionMade"].b;
        }
        else
        {
            ParseError("badgeProgressionMade");
        }

        // Optional key with no error call; an absent duration stays 0.
        if (_data.HasField("tournamentDuration"))
        {
            tournamentDuration = (int)_data["tournamentDuration"].n;
        }
    }

    private void ParseError(string _item)
    {
    }
}
