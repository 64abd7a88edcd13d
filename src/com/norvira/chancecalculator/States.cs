/*
 * String names for the four betting rounds, from preflop through river.
 */
namespace com.norvira.chancecalculator
{
    public class States
    {
        public const string PREFLOP = "preflop";
        public const string FLOP = "flop";
        public const string TURN = "turn";
        public const string RIVER = "river";
    }
}
