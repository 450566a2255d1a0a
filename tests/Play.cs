// Plays the game through the host as a player would: loads a scene with the host's builders, runs
// the host's commands and reads the log. All tests share one data folder, as one installation does.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameHost;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play {
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    static int errorsAtStart;

    /// <summary>Loads a scene; the saved game is deleted first unless keepGame.</summary>
    public static string Start(string scene, bool keepGame = false, string platform = "LinuxPlayer") {
        if (!keepGame) DeleteGame();
        foreach (string key in new[] { "w", "a", "s", "d", "space", "up", "down" }) Input.SetKey(key, false);
        for (int finger = 0; finger < 3; finger++) Input.LiftTouch(finger);
        errorsAtStart = Debug.errorCount;
        return Log(() => Host.Start(scene, DataDir, 1, platform));
    }

    public static void DeleteGame() {
        Directory.CreateDirectory(Path.Combine(DataDir, "data"));
        if (SaveLoad.gameFile != null) SaveLoad.DeleteGame();
        else File.Delete(Path.Combine(DataDir, "data", "game.dat"));
    }

    /// <summary>Runs host commands and returns what they printed.</summary>
    public static string Do(params string[] commands) {
        return Log(() => { foreach (string command in commands) Host.Execute(command); });
    }

    /// <summary>Runs code of a test and returns what the game logged meanwhile.</summary>
    public static string Log(Action action) {
        StringWriter log = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(log);
        try { action(); } finally { Console.SetOut(old); }
        return log.ToString();
    }

    public static GameObject Find(string path) { return Host.Find(path); }
    public static T Get<T>(string path) { return Find(path).GetComponent<T>(); }

    /// <summary>Whether a sound of that clip is playing now.</summary>
    public static bool Playing(string clip) { return UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip.name == clip); }

    /// <summary>The mesh that MultiLineRenderer built from the lines drawn up to the last frame.</summary>
    public static Mesh Drawn() { return (Mesh)typeof(MultiLineRenderer).GetField("mesh", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }

    public static void NoErrors() { Assert.Equal(errorsAtStart, Debug.errorCount); }
}
