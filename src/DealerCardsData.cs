/*
 * Wraps the dealer's updated hand parsed from the newHand field.
 */
using UnityEngine;

public class DealerCardsData {

    public BlackjackHandData newHand;

    public DealerCardsData(JSONObject data)
    {
        newHand = new BlackjackHandData(data["newHand"]);
    }
}
