/*
 * Holds a buy-in amount together with a maximum prize amount.
 */
using UnityEngine;

public class SpinAndPlayConfig
{
	public long buyin;
	public long maxPrize;

	public SpinAndPlayConfig (long _buyin,long _maxPrize)
	{
		this.buyin = _buyin;
		this.maxPrize = _maxPrize;
	}

}
