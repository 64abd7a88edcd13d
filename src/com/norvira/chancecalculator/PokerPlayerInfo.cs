/*
 * Serializable per-seat player state: identity, chips, bets for the last action, the round and the
 * hand, raise counters, fold and all-in flags, hole cards and allowed actions. PokerGameData reads
 * TotalBet, AllIn and Folded to build side pots. Reset clears the per-hand betting state between
 * hands.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.norvira.chancecalculator
{
    [System.Serializable]
    public class PokerPlayerInfo
    {
        public int PlayerId;
        public long TotalChips;
        public string Name;

        public Sprite avatar;

        public long Stack;

        public int SeatIndex;

        public PokerAction LastAction;

        public long LastBet;
        public long RoundBet;
        /// <summary>
        /// The player's total committed this hand. Pot building splits this amount across side
        /// pots.
        /// </summary>
        public long TotalBet;

        public PokerHandInfo LastHandResult;

        public int Level;
        public PlayerTypes PlayerType;
        public int LastRoundPlayed;

        //how many times the player has raised in a turn
        public int RoundTimesRaised;
        public int TotalTimesRaised;

        public bool Folded;

        public bool AllIn;

        public bool IsHuman;

        public HandValue HandValue;

        public List<CardInfo> HandCards = new List<CardInfo>();

        public List<PokerAction> AvailableActions = new List<PokerAction>();

        /// <summary>
        /// Keeps chips, Stack, identity, seat, AvailableActions and LastHandResult unchanged; only
        /// bets, the action, flags, raise counts and hole cards are cleared.
        /// </summary>
        public void Reset()
        {
            TotalBet = 0;
            RoundBet = 0;
            LastBet = 0;
            LastAction = PokerAction.NONE;
            Folded = false;
            AllIn = false;
            HandCards.Clear();
            RoundTimesRaised = 0;
            TotalTimesRaised = 0;
        }

        /// <summary>
        /// Used for log output.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PlayerId:{0}, SeatIndex:{1},Name:{2},Stack:{3},IsHuman:{4}, LastAction:{5}, LastBet:{6}", PlayerId, SeatIndex, Name, Stack, IsHuman, LastAction, LastBet);
        }
    }
}
