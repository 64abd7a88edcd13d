/*
 * Plain data holder for one card, pairing its state flags with origin and target poses and scene
 * references.
 */
using UnityEngine;

public class Cards {
    public int playerIndex;
    public int cardId;
    public bool isUsed;
    public bool isOpen;
    public Vector3 originPos;
    public Vector3 targetPos;
    public Quaternion originRot;
    public Quaternion targetRot;
    public Transform card;
    public CardComponent component;
}
