/*
 * Serializable data pairing an integer chip id with a long maximum amount.
 */
using UnityEngine;

[System.Serializable]
public class Chips
{
	public int chipId;
	public long maxAmount;
}
