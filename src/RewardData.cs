/*
 * Holds one reward as a type name and amount, with optional minimum and maximum that default to
 * zero.
 */
using UnityEngine;

public class RewardData 
{
	public string type;
	public long value;
	public long minValue;
	public long maxValue;

	public RewardData(string type, long value, long minValue = 0, long maxValue = 0)
	{
		this.type = type;
		this.value = value;
		this.minValue = minValue;
		this.maxValue = maxValue;
	}
}
