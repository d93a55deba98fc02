/*
 * Checks that, in offline mode, creating an account and pulling it back gives a local
 * NetworkPlayer with the chosen colour and the offline profile's starting values. The offline flag
 * and the player are reset in finally, so later tests run online.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's profile and the network calls, in the offline version (no server is reached).
/// </summary>
public class ProfileTests : EngineTest
{
    [Fact]
    public void OfflineAccountIsPulledBackAsTheLocalPlayerWithItsColour()
    {
        // Set before the first call, so NetworkWrapper.Instance is the offline wrapper asserted
        // below.
        OfflineVersion.IsOffline = true;
        try
        {
            JSONNode created = null;
            NetworkWrapper.Instance.OldCreateAccount("Bob", 3, (state, node) => created = node);
            Assert.IsType<NetworkWrapperOffline>(NetworkWrapper.Instance);
            Assert.Equal("Bob", GameTools.GetPlayerPseudo());
            Assert.Equal(created["security_hash"].Value, OfflineVersion.Hash);

            // What LevelCreation.PlayerReceived does with the pulled profile.
            NetworkWrapper.Instance.PullPlayer(GameTools.GetPlayerPseudo(), OfflineVersion.Hash, (state, node) =>
            {
                Assert.NotEqual(HttpServiceJSONCall.ConnectionStateStatus.Error, state.Status);
                GameTools.Player = new NetworkPlayer(GameTools.GetPlayerPseudo(), node);
            });

            // No frames run before GameTools.Player is read, so the test relies on the offline
            // wrapper answering within the PullPlayer call.
            NetworkPlayer player = GameTools.Player;
            Assert.NotNull(player);
            Assert.Equal("Bob", player.Name);
            Assert.Equal(939, GameTools.GetPlayerID());
            Assert.Equal(1, player.Level);
            Assert.Equal(500, player.Elo);
            Assert.Equal(50, player.TutorialStep);
            Assert.Equal(3, player.ColorID);
            Assert.Equal(ColorTool.GetColorFromIndex(3), GameTools.PlayerColor);
            // Colour index 3 must reach the profile, the live player colour and the saved
            // PlayerPrefs colour.
            Assert.Equal(ColorTool.GetColorFromIndex(3), PlayerPrefsX.GetColor("PlayerColor"));
        }
        finally
        {
            GameTools.Player = null;
            OfflineVersion.IsOffline = false;
        }
    }
}
