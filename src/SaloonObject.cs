/*
 * Pairs a pooled saloon entry's GameObject with its ListObjectSaloon and its current saloon id.
 */
using System;
using UnityEngine;

public class SaloonObject
{
	public int SaloonId;

	public GameObject Object;

	public ListObjectSaloon Script;
}
