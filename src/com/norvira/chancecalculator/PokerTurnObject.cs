/*
 * A serializable holder for a count of players who raised.
 */
using System;

namespace com.norvira.chancecalculator
{
    [System.Serializable]
    public class PokerTurnObject
    {
        public int playersRaised;
    }
}
