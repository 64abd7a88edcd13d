/*
 * Holds one pooled chip stack: its player slot, in-use flag, amount, origin pose, Transform and
 * chips component.
 */
using UnityEngine;

public class BjChipStack {

	public int chipsId;
	public int playerIndex;
	public bool isUsed;
	public long amount;
	public Vector3 originPos;
	public Quaternion originRot;
	public Transform chips;
	public BjChipsComponent component;
}
