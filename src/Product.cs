/*
 * Serializable pairing of a string key with a float value.
 */
using UnityEngine;


[System.Serializable]
public class Product
{
	public string Key;
	public float Value;
}
