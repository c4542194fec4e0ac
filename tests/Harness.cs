using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game the way the player does, in a fresh data folder, and drives it with the player's commands.</summary>
public static class Harness
{
    static readonly Assembly Game = Assembly.Load("Game");

    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A fresh engine and game state, then the player's start; runs frames until the start menu shows.</summary>
    public static string Boot(string dataFolder = null, string updateAddress = null, int frames = 120)
    {
        Engine.Reset();
        UnityEngine.SceneManagement.SceneManager.Reset();
        ResetSingletons();
        dataFolder = dataFolder ?? NewDataFolder();
        Program.Start(Program.FindRoot(), dataFolder, updateAddress);
        Frames(frames);
        return dataFolder;
    }

    /// <summary>Forgets every game singleton that is a plain class (the engine's Reset destroys the scene ones).</summary>
    static void ResetSingletons()
    {
        var singleton = Game.GetTypes().First(t => t.Name == "Singleton`1");
        foreach (var t in Game.GetTypes().Where(t => !t.IsGenericTypeDefinition))
        {
            if (t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == singleton)
                t.BaseType.GetField("s_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsLiteral && f.FieldType == t) f.SetValue(null, null);
        }
    }

    public static void Frames(int n) => Program.Frames(n);
    public static string Show() => Program.Show();
    public static object Call(string target, params string[] args) => Program.Call(target, args);
    public static void Tap(string name) { Program.TapUI(name); Frames(2); }
    public static T Active<T>() where T : UnityEngine.Object => (T)Engine.FindActive(typeof(T));

    /// <summary>Presses OK on an open news hint (the news and story news that stop the clock), unless a scripted sequence runs it.</summary>
    public static void CloseNewsHint()
    {
        if (Active<Assets.Script.UI.Panel_NewsHint>() != null && !Assets.Script.Manager.WorldManager.Instance.IsSequenceStart) Call("Panel_NewsHint.OnClickOk");
    }
}
