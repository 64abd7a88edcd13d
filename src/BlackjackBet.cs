using UnityEngine;

/// <summary>
/// One stake of a blackjack template: the chips it bets, the name of its bet button texture and
/// of its chip stack on the table, both under ex_assets/Blackjack/ (a null image keeps the
/// button's texture; the stack falls back to "0"). The world data sends a bet either as a plain
/// number or as an object with value, image and tableChipsImage.
/// </summary>
public class BlackjackBet
{
	public int value;
	public string image;
	public string tableChipsImage = "0";

	public BlackjackBet(JSONObject _data)
	{
		if (_data.IsNumber)
		{
			value = (int)_data.n;
			return;
		}
		if (_data.HasField("value"))
			value = (int)_data["value"].n;
		else
			Debug.LogWarning("Parse Error: Missing value.");
		if (_data.HasField("image"))
			image = Name(_data["image"]);
		if (_data.HasField("tableChipsImage"))
			tableChipsImage = Name(_data["tableChipsImage"]);
	}

	// Image names come as text or as a number.
	private static string Name(JSONObject _field)
	{
		return _field.IsNumber ? ((long)_field.n).ToString() : _field.str;
	}
}
