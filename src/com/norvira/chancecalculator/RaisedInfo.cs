/*
 * Two raise counters: raises within a turn and raises overall.
 */
namespace com.norvira.chancecalculator
{
    public class RaisedInfo
    {
        public int timesRaisedInTurn;
        public int timesRaised;
    }
}
