using System.Collections.Generic;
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

            NetworkPlayer player = GameTools.Player;
            Assert.NotNull(player);
            Assert.Equal("Bob", player.Name);
            Assert.Equal(939, GameTools.GetPlayerID());
            Assert.Equal(1, player.Level);
            Assert.Equal(500, player.Elo);
            Assert.Equal(50, player.TutorialStep);
            Assert.Equal(3, player.ColorID);
            Assert.Equal(ColorTool.GetColorFromIndex(3), GameTools.PlayerColor);
            Assert.Equal(ColorTool.GetColorFromIndex(3), PlayerPrefsX.GetColor("PlayerColor"));
        }
        finally
        {
            GameTools.Player = null;
            OfflineVersion.IsOffline = false;
        }
    }

    [Fact]
    public void ColourWarCardsShowTheOfflineOpponentsButNotThePlayersOwnColour()
    {
        OfflineVersion.IsOffline = true;
        try
        {
            NetworkWrapper.Instance.OldCreateAccount("Bob", 5, (state, node) => { });
            NetworkWrapper.Instance.PullPlayer("Bob", OfflineVersion.Hash, (state, node) => GameTools.Player = new NetworkPlayer("Bob", node));
            ColorWarButton[] cards = new ColorWarButton[6];
            for (int i = 0; i < 6; i++)
            {
                cards[i] = MakeCard(i);
            }
            EngineLoop.Run(1);

            ColorWarScene.SearchPlayers();
            EngineLoop.Run(2);

            Assert.Null(cards[5].Player);
            Assert.Equal("Green", cards[1].NameLabel.text);
            Assert.Equal("500", cards[1].EloLabel.text);
            Assert.Equal("lvl : 13", cards[1].LevelLabel.text);
            Assert.Equal(1763, (int)cards[1].Player.Money);
            Assert.Equal("Blue", cards[0].NameLabel.text);
            Assert.Equal(0, cards[0].Player.ColorID);
            // A level 1 player meets the first three opponents (Pink, Orange, Yellow) at level 1.
            Assert.Equal("Pink", cards[3].NameLabel.text);
            Assert.Equal("lvl : 1", cards[3].LevelLabel.text);
            Assert.Equal("lvl : 1", cards[4].LevelLabel.text);
            Assert.True(cards[1].NameLabel.transform.parent.gameObject.activeSelf);
        }
        finally
        {
            GameTools.Player = null;
            OfflineVersion.IsOffline = false;
        }
    }

    /// <summary>
    /// A colour card of the Colour War screen, as the scene holds it ("Color0" + colour).
    /// </summary>
    internal static ColorWarButton MakeCard(int colorID)
    {
        GameObject go = new GameObject("Color0" + colorID);
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        ColorWarButton card = go.AddComponent<ColorWarButton>();
        card.ColorID = colorID;
        card.TintedSprites = new List<UISprite>();
        card.MyColorIndic = new GameObject("MyColor");
        card.Pastille = new GameObject("Pastille");
        card.Pastille.AddComponent<UISprite>();
        card.SpriteLeague = new GameObject("League").AddComponent<UISprite>();
        card.SpriteStars = new UISprite[0];
        GameObject plate = new GameObject("Plate");
        card.NameLabel = Label(plate, "Name");
        card.EloLabel = Label(plate, "Elo");
        card.LevelLabel = Label(plate, "Level");
        go.SetActive(true);
        return card;
    }

    private static UILabel Label(GameObject plate, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = plate.transform;
        return go.AddComponent<UILabel>();
    }
}
