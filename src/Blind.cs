/*
 * Holds one blind's kind (small 0 or big 1), its level and its amount.
 */
using UnityEngine;

public class Blind
{
	public const int TYPE_BIG_BLIND = 1;
	public const int TYPE_SMALL_BLIND = 0;
	
	public int type;
	public int level;
	public long amount;

	public Blind (int in_type, int in_level, long in_amount)
	{
		type = in_type;
		level = in_level;
		amount = in_amount;
	}
}
