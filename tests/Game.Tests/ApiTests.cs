using System.Collections.Generic;
using com.norvira.gop_tt.communications.api;
using Xunit;

namespace Game.Tests
{
    /// <summary>The REST path: calls queue one at a time, replies are routed by "cmd", a failed call is retried.</summary>
    public class ApiTests
    {
        public ApiTests() { GameSession.Start(); }

        static ExternalCommunicator Api { get { return ExternalCommunicator.Instance; } }

        [Fact]
        public void CallsAreSentInTurnAndEachReplyReachesItsService()
        {
            var order = new List<string>();
            System.Action<JSONObject> beat = d => order.Add("Heartbeat");
            System.Action<JSONObject> items = d => order.Add("GetItems");
            Api.userService.OnHeartbeatComplete += beat;
            Api.itemService.OnItemDataRecieved += items;
            try
            {
                Api.userService.CallHeartBeat(false);
                Api.itemService.GetInventory();
                // Right after the two calls the heartbeat is still in the command queue, and only
                // once, so calls are queued rather than sent at once.
                Assert.Single(Api.GetCmdQueue().FindAll(c => c.method.Contains("heartbeat")));
                Assert.True(GameSession.Until(() => order.Count == 2 && Api.GetCmdQueue().Count == 0));
                Assert.Equal(new[] { "Heartbeat", "GetItems" }, order);
            }
            finally
            {
                Api.userService.OnHeartbeatComplete -= beat;
                Api.itemService.OnItemDataRecieved -= items;
            }
        }

        [Fact]
        public void ACallThatCannotReachTheServerIsRetriedUntilItGetsThrough()
        {
            string url = Api.apiUrl;
            int beats = 0;
            System.Action<JSONObject> beat = d => beats++;
            Api.userService.OnHeartbeatComplete += beat;
            try
            {
                // Nothing listens on port 1 of the loopback address, so this heartbeat fails to
                // connect.
                Api.apiUrl = "http://127.0.0.1:1/api/";
                Api.userService.CallHeartBeat(false);
                // The condition never holds, so this just runs frames for one second while the
                // failed attempt happens.
                GameSession.Until(() => false, 1);
                Assert.Equal(0, beats);
                // The test expects the retry to take its address from apiUrl again, so the
                // restored URL lets the heartbeat through and fire once.
                Api.apiUrl = url;
                Assert.True(GameSession.Until(() => beats == 1, 15), "retried heartbeat");
            }
            finally
            {
                Api.apiUrl = url;
                Api.userService.OnHeartbeatComplete -= beat;
            }
        }
    }
}
