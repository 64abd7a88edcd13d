/*
 * Holds the Steam stat name keys for poker progress: counters for rebuys, sit-n-go and bigwin
 * play, badges, unlocked locations, hands won and wins by each hand rank, plus the player level.
 * The class is a Singleton and declares a Steamworks stats-received callback field next to an
 * initiated flag.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievementManager : Singleton<SteamAchievementManager>
{
    //stats
    public const string REBUY = "rebuy";
    public const string PLAY_SIT_N_GO = "play_sit_n_go";
    public const string PLAY_BIGWIN = "play_bigwin";
    public const string BADGES_WON = "badges_won";
    public const string UNLOCK_LOCATION = "unlock_location";
    public const string HANDS_WON = "hands_won";
    public const string WON_WITH_HIGHCARD = "won_with_highcard";
    public const string WON_WITH_PAIR = "won_with_pair";
    public const string WON_WITH_TWO_PAIR = "won_with_twopairs";
    public const string WON_WITH_TRIPS = "won_with_trips";
    public const string WON_WITH_FLUSH = "won_with_flush";
    public const string WON_WITH_STRAIGHT = "won_with_straight";
    public const string WON_WITH_FULL_HOUSE = "won_with_fullhouse";
    public const string WON_WITH_FOUR_OF_A_KIND = "won_with_quads";
    public const string WON_WITH_STRAIHT_FLUSH = "won_with_straightflush";
    public const string WON_WITH_ROYAL_FLUSH = "won_with_royalflush";

    /// <summary>
    /// Shared start of every WON_WITH_ stat name, e.g. WON_WITH_PREFIX plus "pair" equals
    /// WON_WITH_PAIR; the suffixes "twopairs" and "quads" differ from their constant names.
    /// </summary>
    public const string WON_WITH_PREFIX = "won_with_";
    public const string LEVEL = "level";

    private bool initiated = false;

    protected Callback<UserStatsReceived_t> m_UserStatsReceived;

    public SteamAchievementManager()
    {
    }
    public void Init()
    {
    }

    public void incrementStat(string statName, int inc)
    {
    }

    public void setStat(string statName, int value)
    {
    }


    void Update()
    {
    }
}
