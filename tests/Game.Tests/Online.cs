using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The server stand-in (stubs/GameServer) on a free loopback port, reached through GAME_SERVER, for a test's
/// duration; and the player an earlier scene would have left: created, connected and pulled through the game's classes.
/// </summary>
public sealed class Online : IDisposable
{
    public readonly GameServerStandIn.GameServer Server = new GameServerStandIn.GameServer();
    private readonly string m_previous = Environment.GetEnvironmentVariable("GAME_SERVER");

    public Online()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server.Start(port);
        Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
        // News that an earlier test's connection queued are not this player's.
        ((System.Collections.IList)typeof(NewsPopup).GetField("s_news", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    /// <summary>
    /// Creates the account (as the creation screen does, keeping its name and hash), makes its earlier state through the
    /// game's own calls (earlier; the server answers them in order, before the pull), connects and pulls it into
    /// GameTools.Player.
    /// </summary>
    public NetworkPlayer Player(string name, int color, Action earlier = null)
    {
        GameTools.SetPlayerID(0);
        bool created = false;
        NetworkWrapper.Instance.OldCreateAccount(name, color, (state, node) =>
        {
            PlayerPrefs.SetString("Login", name);
            PlayerPrefs.SetString("Hash", (string)node["security_hash"]);
            created = true;
        });
        RunUntil(() => created);
        earlier?.Invoke();
        NetworkWrapper.Instance.ConnectPlayer(name, GameTools.GetPlayerHash());
        NetworkPlayer player = null;
        NetworkWrapper.Instance.PullPlayer(name, GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(name, node));
        RunUntil(() => player != null);
        GameTools.Player = player;
        return player;
    }

    /// <summary>The game's Player/Update call (NetworkWrapper.UpdatePlayer) for the logged-in player, with these fields.</summary>
    public static void Update(params (string name, object value)[] fields)
    {
        NetworkWrapper.Instance.UpdatePlayer(null, Array.ConvertAll(fields, f => new KeyValuePair<string, object>(f.name, f.value)));
    }

    /// <summary>The game's Player/SetData call (NetworkWrapper.SetPlayerData) for the logged-in player.</summary>
    public static void SetData(string key, object value)
    {
        NetworkWrapper.Instance.SetPlayerData(GameTools.GetPlayerPseudo(), GameTools.GetPlayerHash(), key, value);
    }

    /// <summary>A node of the game's calls, named as the game names the field it sends (the node's name is its key).</summary>
    public static JSONNode Node(string name, string json)
    {
        JSONNode node = JSON.Parse(json);
        node.Name = name;
        return node;
    }

    /// <summary>
    /// A game of the stored player attacker against the stored player defender, stored by the game's own call
    /// (Game/Store) as the attacker's game stores it, logged in as the attacker through the debug tools' hash look-up
    /// (Debug/GetHash); the login is given back after.
    /// </summary>
    public static void StoreGame(string attacker, string defender, bool won, int eloAttacker, int eloDefender, string informations, string destructions, Action<Func<bool>> runUntil)
    {
        string hash = GameTools.GetPlayerHash();
        int attackerId = 0, defenderId = 0;
        string attackerHash = null;
        NetworkWrapper.Instance.GetPlayer(attacker, (state, node) => attackerId = node["id"].AsInt);
        NetworkWrapper.Instance.GetPlayer(defender, (state, node) => defenderId = node["id"].AsInt);
        NetworkWrapper.Instance.GetHash(attacker, (state, node) => attackerHash = node["value"]);
        runUntil(() => attackerHash != null && attackerId != 0 && defenderId != 0);
        PlayerPrefs.SetString("Hash", attackerHash);
        bool stored = false;
        NetworkWrapper.Instance.StoreGame(new GameStoreDatas(won, attackerId, defenderId, Node("informations", informations), destructions, eloAttacker, eloDefender, Node("stats", "{}")), (state, node) => stored = true);
        PlayerPrefs.SetString("Hash", hash);
        runUntil(() => stored);
    }

    /// <summary>The player as the server stores it.</summary>
    public JsonObject Stored(string name)
    {
        return Server.Players.Find(name);
    }

    /// <summary>Runs frames, paced to the wall clock, until done (10 s at most).</summary>
    public void RunUntil(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < 10)
        {
            EngineLoop.Step();
            System.Threading.Thread.Sleep(5);
        }
        Assert.True(done());
    }

    public void Dispose()
    {
        GameTools.Player = null;
        Environment.SetEnvironmentVariable("GAME_SERVER", m_previous);
        Server.Stop();
    }
}
