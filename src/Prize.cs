/*
 * Pairs a long prize value with a place number.
 */
using UnityEngine;

public class Prize
{
	public long prize;
	public int place;
	public Prize (long _prize,int _place)
	{
		this.prize = _prize;
		this.place = _place;
	}
}
