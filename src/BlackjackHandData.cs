/*
 * Builds one hand from a JSON object: its scalar results, the handValues list and, when present,
 * the cards and the per-card value lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackjackHandData {

    public int id;
    public bool blackjack;
    public double amountWon;
    public double amountBet;
    public bool busted;
    public int xpWon;

    public List<int> handValues = new List<int>();
    public List<List<int>> handValuesPerIndex = new List<List<int>>();

	public List<PokerCard> cards = new List<PokerCard>();

    public BlackjackHandData(JSONObject data)
    {
        id = (int)data["id"].n;
        blackjack = data["blackjack"].b;
        amountWon = data["amountWon"].n;
        amountBet = data["amountBet"].n;
        busted = data["busted"].b;
        xpWon = (int)data["xpWon"].n;
		
		// handValues is read unconditionally, whereas cards and handValuesPerCard below are
		// optional.
		List<JSONObject> jsvalues = data["handValues"].list;
		for(int i=0; i<jsvalues.Count; i++){
			int hValue = (int)jsvalues[i].n;
			handValues.Add(hValue);
		}

        if (data.HasField("cards"))
        {
			// Without a cards field the list stays empty rather than null.
			cards = new List<PokerCard>();
            List<JSONObject> jscards = data["cards"].list;
            for (int i = 0; i < jscards.Count; i++)
            {
				JSONObject jscard = jscards [i];
				// Each card takes its suit and value from numeric fields, truncated to int.
				PokerCard gcard = new PokerCard((int)jscard ["suit"].n,(int)jscard["value"].n);
				cards.Add(gcard);
            }
        }
        if (data.HasField("handValuesPerCard"))
        {
            // Each inner array becomes its own list, so [[2],[5,15]] gives handValuesPerIndex two
            // lists holding one and two values.
            List<JSONObject> jsvaluesPerIndex = data["handValuesPerCard"].list;
            for (int i = 0; i < jsvaluesPerIndex.Count; i++)
            {
                List<int> valuesPerHand = new List<int>();

                List<JSONObject> jsvalues2 = jsvaluesPerIndex[i].list;
                for (int j = 0; j < jsvalues2.Count; j++)
                {
                    int hValue = (int)jsvalues2[j].n;
                    valuesPerHand.Add(hValue);
                }

                handValuesPerIndex.Add(valuesPerHand);
            }
        }
	}

}
