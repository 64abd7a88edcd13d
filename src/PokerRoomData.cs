/*
 * Builds a table snapshot from a JSON room message. The JSONObject constructor reads name and
 * seatIndex from the top level, then everything else from the nested initRoomData object,
 * including the current turn, table cards, blinds and two player lists. Each field is read only if
 * its key is present; otherwise ParseError is called and the field keeps its initial value, such
 * as -1 for seats, dealer and blinds or "v2" for dealVersion. The parameterless constructor parses
 * nothing and leaves every list null.
 */
using System.Collections.Generic;

public class PokerRoomData
{
    public int seatIndex = -1;
    /// <summary>
    /// Not null after JSON parsing, even when initRoomData or this key is missing, because it is
    /// created before either of those paths returns.
    /// </summary>
    public List<PokerPlayer> playersToSetOnTable;
    public int seats = -1;
    public long handBetAmount;
    public long potSize;
    /// <summary>
    /// Stays null when tableCards is absent, as playerData does when its own key is absent.
    /// </summary>
    public List<PokerCard> tableCards;
    public string name = "UNKNOWN";
    public int dealer = -1;
    public List<PokerPlayer> playerData;
    /// <summary>
    /// Overwritten by each parsed player in turn, so it ends up with the last entry's value in
    /// playerData; stays false for an empty or missing list.
    /// </summary>
    public bool hasCards;
    public int setPlayerInTurnIndex;
    public int setPlayerInTurnTime;
    public long smallBlind = -1L;
    public long bigBlind = -1L;
    public int roundsStarted;
    public string dealVersion = "v2";
    public bool isTutorialGame;
    public int rematchCost;
    public PokerTurnStartData turnData;
    /// <summary>
    /// The nested initRoomData object, kept after parsing; every field from the turn data onward is
    /// read from it.
    /// </summary>
    private JSONObject roomData;
    public bool tourneyStarted;
    public long spinAndPlayPrize;

    public PokerRoomData()
	{
	}

	public PokerRoomData(JSONObject _roomData)
	{
        ParseDict(_roomData);
	}

    private void ParseDict(JSONObject _data)
    {
        if (_data.HasField("name"))
        {
            name = _data["name"].str;
        }
        else
        {
            ParseError("name");
        }

        if (_data.HasField("seatIndex"))
        {
            seatIndex = (int)_data["seatIndex"].n;
        }
        else
        {
            ParseError("seatIndex");
        }

        // If initRoomData is absent, everything past this point keeps its initial value, so
        // nothing past this point can be parsed without it.
        if (_data.HasField("initRoomData"))
        {
            roomData = _data["initRoomData"];
        }
        else
        {
            ParseError("initRoomData");
            // Created before returning so callers can iterate it without a null check; all the
            // remaining fields keep their defaults.
            playersToSetOnTable = new List<PokerPlayer>();
            return;
        }

        if (roomData.HasField("setPlayerInTurnIndex"))
        {
            setPlayerInTurnIndex = (int)roomData["setPlayerInTurnIndex"].n;
        }
        else
        {
            ParseError("setPlayerInTurnIndex");
        }

        if (roomData.HasField("setPlayerInTurnTime"))
        {
            setPlayerInTurnTime = (int)roomData["setPlayerInTurnTime"].n;
        }
        else
        {
            ParseError("setPlayerInTurnTime");
        }

        if (roomData.HasField("rematchCost"))
        {
            rematchCost = (int)roomData["rematchCost"].n;
        }
        else
        {
            ParseError("rematchCost");
        }

        if (roomData.HasField("turnInfo"))
        {
            // The turnInfo object is handed to PokerTurnStartData, which logs its own missing
            // keys.
            turnData = new PokerTurnStartData(roomData["turnInfo"]);
        }
        else
        {
            ParseError("turnInfo");
        }

        if (roomData.HasField("dealVersion"))
        {
            dealVersion = roomData["dealVersion"].str;
        }
        else
        {
            ParseError("dealVersion");
        }

        // Created before the key check, so a missing key gives an empty list instead of null.
        playersToSetOnTable = new List<PokerPlayer>();
        if (roomData.HasField("playersToSetOnTable"))
        {
            List<JSONObject> list1 = roomData["playersToSetOnTable"].list;
            for (int index = 0; index < list1.Count; ++index)
            {
                PokerPlayer pokerPlayer = new PokerPlayer(list1[index]);
                playersToSetOnTable.Add(pokerPlayer);
            }
        }
        else
        {
            ParseError("playersToSetOnTable");
        }

        if (roomData.HasField("seats"))
        {
            seats = (int)roomData["seats"].n;
        }
        else
        {
            ParseError("seats");
        }

        if (roomData.HasField("tableCards"))
        {
            tableCards = new List<PokerCard>();
            List<JSONObject> list1 = roomData["tableCards"].list;
            for (int index = 0; index < list1.Count; ++index)
            {
                JSONObject jsonObject = list1[index];
                // Each card object must contain suit and value, since these two are indexed
                // without a HasField check.
                PokerCard pokerCard = new PokerCard((int)jsonObject["suit"].n, (int)jsonObject["value"].n);
                tableCards.Add(pokerCard);
            }
        }
        else
        {
            ParseError("tableCards");
        }

        if (roomData.HasField("dealer"))
        {
            dealer = (int)roomData["dealer"].n;
        }
        else
        {
            ParseError("dealer");
        }

        // These three keys are all lower case (smallblind, bigblind, handbetamount), unlike the
        // camelCase keys around them.
        if (roomData.HasField("smallblind"))
        {
            smallBlind = (long)roomData["smallblind"].n;
        }
        else
        {
            ParseError("smallblind");
        }

        if (roomData.HasField("bigblind"))
        {
            bigBlind = (long)roomData["bigblind"].n;
        }
        else
        {
            ParseError("bigblind");
        }

        if (roomData.HasField("handbetamount"))
        {
            handBetAmount = (long)roomData["handbetamount"].n;
        }
        else
        {
            ParseError("handbetamount");
        }

        if (roomData.HasField("potSize"))
        {
            potSize = (long)roomData["potSize"].n;
        }
        else
        {
            ParseError("potSize");
        }

        if (roomData.HasField("isTutorial"))
        {
            isTutorialGame = roomData["isTutorial"].b;
        }
        else
        {
            ParseError("isTutorial");
        }

        if (roomData.HasField("roundsStarted"))
        {
            roundsStarted = (int)roomData["roundsStarted"].n;
        }
        else
        {
            ParseError("roundsStarted");
        }

        if (roomData.HasField("tourneyStarted"))
        {
            tourneyStarted = roomData["tourneyStarted"].b;
        }
        else
        {
            ParseError("tourneyStarted");
        }

        if (roomData.HasField("spinAndPlayPrize"))
        {
            spinAndPlayPrize = (long)roomData["spinAndPlayPrize"].n;
        }
        else
        {
            ParseError("spinAndPlayPrize");
        }

        if (roomData.HasField("playerData"))
        {
            playerData = new List<PokerPlayer>();
            List<JSONObject> list1 = roomData["playerData"].list;
            for (int index = 0; index < list1.Count; ++index)
            {
                PokerPlayer pokerPlayer = new PokerPlayer(list1[index]);
                hasCards = pokerPlayer.hasCards;
                playerData.Add(pokerPlayer);
            }
        }
        else
        {
            ParseError("playerData");
        }
    }

    private void ParseError(string _item)
    {
    }
}
