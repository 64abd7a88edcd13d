/*
 * One pot: its chips, the cap AmountToMatch (0 when uncapped), its winners, and the players
 * allowed to win it.
 */
using System;
using System.Collections.Generic;

namespace com.norvira.chancecalculator
{
    [System.Serializable]
    public class PokerPotInfo
    {
        public long PotAmount;

        public long AmountToMatch;

        public List<PokerHandInfo> Winners;

        public int winnersHandValue;

        public List<PokerPlayerInfo> EligiblePlayers = new List<PokerPlayerInfo>();
    }
}
