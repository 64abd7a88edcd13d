/*
 * Plain data holder pairing an integer achievement id with a scene GameObject.
 */
using UnityEngine;

public class AchievementInfo
{
    public int achievementId;
    public GameObject achievementObject;
}
