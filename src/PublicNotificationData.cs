/// <summary>
/// Parses a public notification from JSON: message, nickname and messageType call ParseError when
/// absent, and type is never set by parsing, so it stays "UNKNOWN".
/// </summary>
public class PublicNotificationData
{
    public string type = "UNKNOWN";
    public string message;
    public string nickname;
    public string messageType;
    public int seatIndex = -1;
    public int userId;

    public PublicNotificationData() 
	{
	}

	public PublicNotificationData(JSONObject _data)
	{
        ParseDict(_data);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("message"))
        {
            message = _data["message"].str;
        }
        else
        {
            ParseError("message");
        }

        if (_data.HasField("nickname"))
        {
            nickname = _data["nickname"].str;
        }
        else
        {
            ParseError("nickname");
        }

        if (_data.HasField("messageType"))
        {
            messageType = _data["messageType"].str;
        }
        else
        {
            ParseError("messageType");
        }

        // Optional with no error call; a notification without these keys keeps seatIndex at -1 and
        // userId at 0.
        if (_data.HasField("seatIndex"))
        {
            seatIndex = (int)_data["seatIndex"].n;
        }

        if (_data.HasField("userId"))
        {
            userId = (int)_data["userId"].n;
        }
    }

    private void ParseError(string _item)
    {
    }
}
