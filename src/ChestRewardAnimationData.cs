/*
 * Plain settings for a chest reward animation: the reward items, chest type, scale and position,
 * prize origin, item id, drop flag and completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChestRewardAnimationData
{
    public List<RewardData> items = new List<RewardData>();

    public System.Action OnComplete = null;
    public string chestType = null;

    public Vector3 chestScale = new Vector3(150, 150, 150);
    public Vector3 chestPos = Vector3.zero;

    public string prizeOrigin = string.Empty;

    public int itemId = -1;

    public bool dropChest = true;
}
