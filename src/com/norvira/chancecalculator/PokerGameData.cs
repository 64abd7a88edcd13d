/*
 * Holds the state of one poker table, including seats, blinds, players, table cards and round
 * state, and builds the side pots from what players have committed. AddToPot rebuilds every pot
 * from scratch using each player's TotalBet. It makes one capped pot for each distinct all-in
 * total, sorted ascending, plus an uncapped pot when any player is not all-in. It then pours each
 * player's bet through those pots in order. CreateNewPot resets to a single pot, and SplitPot caps
 * the last pot and opens another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.norvira.chancecalculator
{
    [System.Serializable]
    public class PokerGameData
    {
        public int gameId;

        public int tableSize;
        public int playerAmount;

        public int RoundNumber;

        //Holdem properties
        public long buyinChips;
        public int buyinTickets;
        public int DealerIndex;
        public int BigBlindIndex;
        public int SmallBlindIndex;
        public long bigBlindAmount;
        public long smallBlindAmount;

        //Tournament holdem properties
        public int increaseBlindsInterval;
        public long increaseSmallBlindAmount;

        public int playersRaisedInRound;

        //turn timer
        public int decisionTimer;

        public List<PokerPotInfo> CurrentChipsPerPot = new List<PokerPotInfo>();

        public long MinimalBet;

        public long CurrentTotalChipsInPot
        {
            get
            {
                // The sum of PotAmount over all pots; this is 0 when there are no pots.
                long total = 0;
                for (int i = 0; i < CurrentChipsPerPot.Count; i++)
                {
                    total += CurrentChipsPerPot[i].PotAmount;
                }
                return total;
            }
        }

        public long CurrentHighestTotalBet;

        public long CurrentRoundHighestBet;

        public PokerPlayerInfo CurrentPlayersTurn;

        public List<PokerPlayerInfo> Players = new List<PokerPlayerInfo>();

        public List<PokerPlayerInfo> TotalPlayers = new List<PokerPlayerInfo>();

        public List<PokerPlayerInfo> OtherTablePlayers = new List<PokerPlayerInfo>();

        public List<CardInfo> TableCards = new List<CardInfo>();

        public PokerCardData CardData;

        public RoundState RoundState;

        public PokerType pokerType;

        public void CreateNewPot()
        {
            CurrentChipsPerPot.Clear();
            PokerPotInfo pot = new PokerPotInfo();
            CurrentChipsPerPot.Add(pot);
        }

        public void SplitPot(PokerPlayerInfo _playerToSplitAt)
        {
            // Needs at least one pot to exist, for example after CreateNewPot, because the last
            // index is -1 on an empty list.
            CurrentChipsPerPot[CurrentChipsPerPot.Count - 1].AmountToMatch = _playerToSplitAt.TotalBet;

            PokerPotInfo pot = new PokerPotInfo();
            CurrentChipsPerPot.Add(pot);
        }

        public void AddToPot(long _amount, PokerPlayerInfo _playerInfo)
        {
            DebugLog("+++++++++++++++++++++++++ AddToPot +++++++++++++++++++++++++");

            // Pots are rebuilt on every call, so the result depends only on the players' current
            // TotalBet, AllIn and Folded values.
            CurrentChipsPerPot.Clear();

            bool needNewPot = false;

            List<PokerPlayerInfo> clonedPlayersList = new List<PokerPlayerInfo>(Players);
            //find all the allins and create if required
            foreach (PokerPlayerInfo player in clonedPlayersList)
            {
                if (player.AllIn)
                {
                    bool exists = false;
                    foreach (PokerPotInfo ppi in CurrentChipsPerPot)
                    {
                        if (ppi.AmountToMatch == player.TotalBet)
                        {
                            exists = true;
                        }
                    }

                    if (!exists)
                    {
                        PokerPotInfo pot = new PokerPotInfo();
                        pot.AmountToMatch = player.TotalBet;
                        CurrentChipsPerPot.Add(pot);
                        DebugLog("CREATE ALLIN POT:" + pot.AmountToMatch);
                    }
                }
                else
                {
                    // A folded player who is not all-in also sets this flag, so their chips have
                    // an uncapped pot to go into.
                    needNewPot = true;
                }
            }

            DebugLog("+++++++++++++++++++++++++");

            // Ascending caps let each player fill the smaller side pots first. The uncapped pot
            // (AmountToMatch 0) is appended after the sort so it stays last.
            CurrentChipsPerPot = CurrentChipsPerPot.OrderBy(x => x.AmountToMatch).ToList();

            if (needNewPot)
            {
                CurrentChipsPerPot.Add(new PokerPotInfo());
                DebugLog("CREATE POT!");
            }

            // Example: A is all-in for 100, B is all-in for 300, and C bets 500 without going
            // all-in. The pots are cap 100, cap 300 and uncapped. A puts 100 into the first pot. B
            // puts 100 into the first pot and 200 into the second. C puts 100, 200 and 200 into
            // the three pots. The totals are 300, 400 and 200.
            foreach (PokerPlayerInfo player in clonedPlayersList)
            {
                if (player.TotalBet == 0)
                {
                    continue;
                }
                long totalAddedToPot = 0;
                long amountToDistribute = player.TotalBet;
                int potNumber = 0;
                DebugLog("------------------- " + player.SeatIndex + " -------------------");
                foreach (PokerPotInfo ppi in CurrentChipsPerPot)
                {
                    if (amountToDistribute <= 0)
                    {
                        break;
                    }

                    if (!ppi.EligiblePlayers.Contains(player))
                    {
                        DebugLog("     pot " + potNumber + " AmountToMatch:" + ppi.AmountToMatch + ", amountToDistribute:" + amountToDistribute);

                        // A zero cap marks the uncapped pot. A bet above a pot's cap pays only the
                        // slice between this cap and what the player already put into earlier
                        // pots.
                        if (ppi.AmountToMatch != 0 && player.TotalBet > ppi.AmountToMatch)
                        {
                            long amount = ppi.AmountToMatch - totalAddedToPot;
                            ppi.PotAmount += amount;
                            // A folded player's chips stay in the pot, but the player cannot win
                            // it.
                            if (!player.Folded)
                            {
                                ppi.EligiblePlayers.Add(player);
                            }
                            DebugLog("     ADD TO POT:" + amount);
                            totalAddedToPot += amount;
                            amountToDistribute -= amount;
                        }
                        else
                        {
                            DebugLog("     else amountToDistribute:" + amountToDistribute);
                            // The whole remainder goes into this pot: either the pot capped at the
                            // player's own all-in total, or the uncapped pot.
                            if (amountToDistribute != 0)
                            {
                                ppi.PotAmount += amountToDistribute;
                                amountToDistribute = 0;
                                if (!player.Folded)
                                {
                                    ppi.EligiblePlayers.Add(player);
                                }
                                break;
                            }
                        }
                    }
                    potNumber++;
                }
            }

            // Pots with no eligible player are removed along with their chips. Iterating backward
            // keeps RemoveAt from shifting indices that have not been visited yet.
            for (int i = CurrentChipsPerPot.Count -1; i >= 0; i--)
            {
                if (CurrentChipsPerPot[i].EligiblePlayers.Count == 0)
                {
                    CurrentChipsPerPot.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Has an empty body, so the trace messages above produce no output.
        /// </summary>
        private void DebugLog(string _message)
        {
        }
    }
}
