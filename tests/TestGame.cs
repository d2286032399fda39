using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, each test with its own PlayerPrefs file, and reads the screen.
/// </summary>
public static class TestGame
{
    public static string NewPrefs()
    {
        string file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS", file);
        return file;
    }

    /// <summary>
    /// A fresh start of the app on the current PlayerPrefs file (a new one unless keepPrefs).
    /// </summary>
    public static void Start(bool keepPrefs = false)
    {
        if (!keepPrefs)
        {
            NewPrefs();
        }
        Scene.Load();
        Player.Frames(1);
    }

    public static void Run(float seconds)
    {
        Player.Wait(seconds);
    }

    public static string Tap(string path)
    {
        string answer = Player.Tap(path);
        Assert.StartsWith("tapped", answer);
        return answer;
    }

    static GameObject Object(string path)
    {
        return Engine.Objects.FirstOrDefault(go => go.activeInHierarchy && ("/" + Player.PathOf(go)).EndsWith("/" + path));
    }

    /// <summary>
    /// The text an active object shows, or null when none is shown.
    /// </summary>
    public static string Text(string path)
    {
        var go = Object(path);
        return go == null ? null : go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
    }

    public static bool Shown(string path)
    {
        return Object(path) != null;
    }

    public static bool CanPress(string path)
    {
        var button = Object(path)?.GetComponent<Button>();
        return button != null && button.interactable;
    }

    public static PlayerDataManager Data
    {
        get { return PlayerDataManager.instance; }
    }

    public static double Balance
    {
        get { return Value(Data.balance); }
    }

    public static double Value(BigDouble value)
    {
        return value.mantis * Math.Pow(10, value.exponent);
    }
}
