/*
 * Parses a coupon service reply into a result flag, a message key and a list of item ids; fields
 * missing from the JSON keep their defaults of false, an empty string and an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CouponData 
{
	public bool Result = false;
	public string MessageKey = string.Empty;
	public List<int> ItemIds = new List<int>();
	
	public CouponData(JSONObject _data)
	{
		if (_data.HasField("result"))
		{
			Result = _data["result"].b;
		}
		if (_data.HasField("message"))
		{
			MessageKey = _data["message"].str;
		}
		if (_data.HasField("itemIds") && _data["itemIds"] != null)
		{
			List<JSONObject> temItems = new List<JSONObject>(_data["itemIds"].list);
			if (temItems.Count > 0)
			{
				for (int i = 0; i < temItems.Count; i++)
				{
					// The cast truncates toward zero, so 7.9 becomes 7.
					int intValue = (int)temItems[i].n;
					ItemIds.Add(intValue);
				}
			}
		}
	}
}
