namespace com.norvira.chancecalculator
{
    // Only NONE is read in src; the others are the moves PokerPlayerInfo keeps track of.
    public enum PokerAction
    {
        NONE,
        FOLD,
        CHECK,
        CALL,
        RAISE,
        ALLIN
    }

    // The two games PokerGameData has properties for.
    public enum PokerType
    {
        HOLDEM,
        TOURNAMENT_HOLDEM
    }

    // The rounds named in States.
    public enum RoundState
    {
        PREFLOP,
        FLOP,
        TURN,
        RIVER
    }

    // A seat is a person or a bot, as the server's isBot says.
    public enum PlayerTypes
    {
        HUMAN,
        BOT
    }
}
