using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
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
    }

    /// <summary>
    /// Creates the account (as the creation screen does, keeping its name and hash), lets the test set its stored values,
    /// connects and pulls it into GameTools.Player.
    /// </summary>
    public NetworkPlayer Player(string name, int color, Action<JsonObject> stored = null)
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
        stored?.Invoke(Stored(name));
        NetworkWrapper.Instance.ConnectPlayer(name, GameTools.GetPlayerHash());
        NetworkPlayer player = null;
        NetworkWrapper.Instance.PullPlayer(name, GameTools.GetPlayerHash(), (state, node) => player = new NetworkPlayer(name, node));
        RunUntil(() => player != null);
        GameTools.Player = player;
        return player;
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
