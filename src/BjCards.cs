/*
 * Holds one dealt card's owner, hand, stacking depth, use and face-up flags, and its start and
 * target pose.
 */
using UnityEngine;

public class BjCards {

	public int playerIndex;
	public int handId;
	public int depth;
	public bool isUsed = false;
	public bool isOpen = false;

	public Vector3 originPos;
	public Vector3 targetPos;
	public Quaternion originRot;
	public Quaternion targetRot;

	public Transform card;
	public CardComponent component;
}
