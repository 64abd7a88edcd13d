/*
 * Parses the result of a spin from JSON into the prize won, a place and the list of possible prize
 * entries, each entry parsed by SpinPrizeData from the prizeConfig array. Both types read each key
 * only if present and otherwise call ParseError, which leaves the field at its default.
 */
using System.Collections.Generic;

/// <summary>
/// One prize option with its amount, multiplier and chance; missing keys leave them at 0.
/// </summary>
public class SpinPrizeData
{
    public long prize;
    public int multi;
    public int chance;

    public SpinPrizeData()
    {
    }

    public SpinPrizeData(JSONObject _spinPrizeData)
    {
        ParseDict(_spinPrizeData);
    }

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("multi"))
        {
            multi = (int)_data["multi"].n;
        }
        else
        {
            ParseError("multi");
        }

        if (_data.HasField("prize"))
        {
            prize = (long)_data["prize"].n;
        }
        else
        {
            ParseError("prize");
        }

        if (_data.HasField("chance"))
        {
            chance = (int)_data["chance"].n;
        }
        else
        {
            ParseError("chance");
        }
    }

    private void ParseError(string _item)
    {
    }
}

public class SpinAndPlaySpinData
{
    public double prize;
    public int place;
    /// <summary>
    /// Created at declaration, so it is empty rather than null when prizeConfig is absent; entries
    /// are added in array order.
    /// </summary>
    public List<SpinPrizeData> prizes = new List<SpinPrizeData>();

    public SpinAndPlaySpinData()
	{
	}

	public SpinAndPlaySpinData(JSONObject _spinAndPlaySpinData)
	{
        ParseDict(_spinAndPlaySpinData);
	}

    private void ParseDict(JSONObject _data)
    {
        // Read directly into the double field, so a fractional prize keeps its fractional
        // part and a value beyond the int range is not cut down.
        if (_data.HasField("prize"))
        {
            prize = _data["prize"].n;
        }
        else
        {
            ParseError("prize");
        }

        if (_data.HasField("place"))
        {
            place = (int)_data["place"].n;
        }
        else
        {
            ParseError("place");
        }

        // prizeConfig is optional and has no error call when missing.
        if (_data.HasField("prizeConfig"))
        {
            List<JSONObject> list = _data["prizeConfig"].list;
            for (int i = 0; i < list.Count; ++i)
            {
                prizes.Add(new SpinPrizeData(list[i]));
            }
        }
    }

    private void ParseError(string _item)
    {
    }
}
