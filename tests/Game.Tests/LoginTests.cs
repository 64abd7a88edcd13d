/*
 * Checks that a started session ends on the world map, logged in with a user id and token, and
 * with area r0a1 and its location r0a1l1 loaded.
 */
using com.norvira.gop_tt.client.worldnav.controller;
using Xunit;

namespace Game.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test.
        /// </summary>
        public LoginTests() { GameSession.Start(); }

        [Fact]
        public void GuestLoginLoadsGameDataItemsAndWorldUpToTheWorldMap()
        {
            Assert.Equal(PlayerNavigationController.STATE.WORLD_MAP, PlayerNavigationController.GetState());
            Assert.True(Singleton<UserGameInfo>.Instance.userId > 0);
            Assert.True(ConnectionManager.Instance.tokenIsSet);
            Assert.NotNull(PlayerNavigationController.data.GetAreaByUID("r0a1"));
            Assert.NotNull(PlayerNavigationController.Instance.GetLocationByUid("r0a1l1"));
        }
    }
}
