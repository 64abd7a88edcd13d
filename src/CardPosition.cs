/*
 * Holds one world-space position and rotation for a single card slot.
 */
using UnityEngine;

public class CardPosition
{
    public Vector3 position = Vector3.zero;
    public Quaternion rotation = Quaternion.identity;
}
