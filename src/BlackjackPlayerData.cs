/*
 * Parses one seated player from a JSON object: seat index, user id, optional chip count and bet
 * config, profile level, gender, nickname and outfit ids, plus any hands found under initData.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlackjackPlayerData
{

    public int index;
    public int userId;
    /// <summary>
    /// Stays -1 when the message has no currentChips field.
    /// </summary>
    public double currentChips = -1;
    public int playerGopId = -1;
    public int playerLevel = -1;

    public int playerHatId = -1;
    public int playerShirtId = -1;
    public int playerPinId = -1;
    /// <summary>
    /// The constructor doesn't set email, first name or last name, so they keep UNKNOWN;
    /// playerGopId likewise stays -1.
    /// </summary>
    public string playerNickname = "UNKNOWN";
    public string playerEmail = "UNKNOWN";
    public string playerGender = "UNKNOWN";
    public string playerFirstName = "UNKNOWN";
    public string playerLastName = "UNKNOWN";

    public int chosenBetConfig = -1;
   
    public List<BlackjackHandData> bjHands = new List<BlackjackHandData>();

    public BlackjackPlayerData(JSONObject data){

        if (data.HasField("currentChips"))
        {
            currentChips = data["currentChips"].n;
        }

        JSONObject pData = data["playerData"];
        index = (int)data["index"].n;
        userId = (int)data["userId"].n;

        playerLevel = (int)pData["level"].n;
        playerGender = pData["gender"].str;
        playerNickname = pData["nickname"].str;

        JSONObject looks = pData["looks"];
        playerShirtId = (int)looks["shirtId"].n;
        playerHatId = (int)looks["hatId"].n;
        playerPinId = (int)looks["pinId"].n;

        // A missing chosenBetConfig yields -1, the same as the field's default.
        chosenBetConfig = data.HasField("chosenBetConfig") ? (int)data["chosenBetConfig"].n : -1;

        if(data.HasField("initData")){
            // Hands come from the nested initData.hands array.
            List<JSONObject> jshands = data["initData"]["hands"].list;
            for (int i = 0; i < jshands.Count; i++)
            {
                bjHands.Add(new BlackjackHandData(jshands[i]));
            }
        }
    }

    public enum Gender{
        UNKNOWN,
        MALE,
        FEMALE
    }
}
