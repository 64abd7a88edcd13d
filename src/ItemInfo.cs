using UnityEngine;

/// <summary>
/// One owned item shown in the outfit popup: its item id (-1 for the "no pin" entry) and the
/// grid entry made for it.
/// </summary>
public class ItemInfo
{
	public int itemId = -1;
	public GameObject itemObject;
}
