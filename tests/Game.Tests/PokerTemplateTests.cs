/*
 * Checks that a poker template built from server JSON expands each blind level into a small then
 * big blind, and reads its prizes.
 */
using Xunit;

namespace Game.Tests
{
    public class PokerTemplateTests
    {
        [Fact]
        public void BlindLevelsFromServerJsonGiveSmallThenBigPerLevel()
        {
            var t = new PokerTemplate(new JSONObject("{\"prizeDistribution\":[500,200],\"blindLevels\":[{\"smallBlind\":5,\"bigBlind\":10},{\"smallBlind\":10,\"bigBlind\":20}]}"));
            Assert.Equal(4, t.blindLevels.Count);
            Assert.Equal(new[] { Blind.TYPE_SMALL_BLIND, Blind.TYPE_BIG_BLIND, Blind.TYPE_SMALL_BLIND, Blind.TYPE_BIG_BLIND }, t.blindLevels.ConvertAll(b => b.type).ToArray());
            Assert.Equal(new long[] { 5, 10, 10, 20 }, t.blindLevels.ConvertAll(b => b.amount).ToArray());
            // Entry 3 is the second level's big blind, so its level reads 1.
            Assert.Equal(1, t.blindLevels[3].level);
            // The JSON has no locationIcon field, which reads as -1.
            Assert.Equal(-1, t.locationIcon);
            Assert.Equal(200, t.prizeDistribution[1].prize);
        }
    }
}
