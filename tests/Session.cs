using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>One run of the player, driven by its typed commands, as a user drives it.</summary>
public sealed class Session : IDisposable
{
    public readonly Player Player = new Player { Print = null };

    public Session(string persistent = null, string scene = "Game", string server = null,
        NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork)
    {
        Player.PersistentDir = persistent ?? NewFolder();
        Player.Scene = scene;
        Player.ServerDir = server;
        Player.Network = network;
        Player.Start();
    }

    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "pintu-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>Runs the commands, one a line; returns what they print.</summary>
    public string Do(params string[] commands)
    {
        return string.Concat(commands.Select(Player.Execute));
    }

    public GameObject Find(string path) { return GameObject.Find(path); }

    public T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    public bool Logged(string text) { return Player.Log.Any(line => line.Contains(text)); }

    public void Dispose() { Player.Dispose(); }
}
