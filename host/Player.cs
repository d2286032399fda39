// The start's commands: what a player does on the phone (taps, swipes, the back key, leaving and coming
// back, quitting) and what the screen shows, turned into calls on the engine stand-in.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using DigitalRubyShared;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    /// <summary>
    /// Returns the text to print, or an empty string for no output. "help" and any unknown word
    /// fall through to the usage line. "quit" never reaches here, because Program's input loop
    /// stops on it first.
    /// </summary>
    public static string Run(string line)
    {
        // Splitting into at most two pieces keeps the whole argument, spaces included: "tap
        // Canvas/Play #2" gives "tap" and "Canvas/Play #2".
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "tap":
                return Tap(argument);
            case "swipe":
                return Swipe(argument);
            case "wait":
                // The invariant culture makes "0.5" parse the same in any locale. The host always
                // waits in real time.
                Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture), true);
                return "";
            case "show":
                return Show();
            case "back":
                Input.PressKey(KeyCode.Escape);
                // Each state-changing command steps one frame, so its effects have run before the
                // next command or "show".
                Frames(1);
                return "";
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                Frames(1);
                return "";
            case "":
                return "";
            default:
                return "commands: tap PATH, swipe left|right, wait SECONDS, show, back, pause, resume, quit";
        }
    }

    /// <summary>
    /// Clicks the first active button whose object path ends with the given path, or with " #N" after
    /// the path the Nth.
    /// </summary>
    public static string Tap(string path)
    {
        string[] parts = path.Split(" #");
        // "Canvas/Play #2" gives the path "Canvas/Play" and index 1. With no " #" the index is 0,
        // the first match.
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        // Putting "/" in front of both sides makes the match end on whole names: "Play" matches
        // "Root/Play" but not "Root/AutoPlay". Matches keep Engine.Objects' order.
        var matches = Engine.Objects.Where(go => go.activeInHierarchy && go.GetComponent<Button>() != null && ("/" + PathOf(go)).EndsWith("/" + parts[0])).ToList();
        if (matches.Count <= index)
        {
            return "no active button " + path;
        }
        var button = matches[index].GetComponent<Button>();
        // An inactive-for-input button is reported rather than clicked, so a tap cannot press what
        // a player's finger could not.
        if (!button.interactable)
        {
            return PathOf(button.gameObject) + " cannot be pressed now";
        }
        button.onClick.Invoke();
        Frames(1);
        return "tapped " + PathOf(button.gameObject);
    }

    public static string Swipe(string direction)
    {
        if (direction != "left" && direction != "right")
        {
            return "swipe left|right";
        }
        // The drag runs from the origin through a midpoint to 300 units left or right, drifting up
        // 10 units in y.
        float end = direction == "right" ? 300 : -300;
        FingersScript.Instance.FeedTouches(GroceryStoreManager.instance.Image, new Vector2(0, 0), new Vector2(end / 2, 5), new Vector2(end, 10));
        Frames(1);
        return "swiped " + direction;
    }

    /// <summary>
    /// Runs frames for that many seconds: in real time for the host, as fast as it can for tests.
    /// </summary>
    public static void Wait(float seconds, bool realTime = false)
    {
        var clock = Stopwatch.StartNew();
        float done = 0;
        // The loop also stops when a quit is requested mid-wait.
        while (done < seconds && !Engine.QuitRequested)
        {
            float step = 1 / 30f;
            if (realTime)
            {
                Thread.Sleep(15);
                // In real time each step is the wall-clock time not yet simulated, so game time
                // tracks the clock despite sleep jitter. Test mode uses fixed 1/30 s steps, about
                // 30 steps for one second.
                step = (float)clock.Elapsed.TotalSeconds - done;
            }
            Engine.Step(step);
            done += step;
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(1 / 30f);
        }
    }

    public static string Show()
    {
        var screen = new StringBuilder();
        foreach (var go in Engine.Objects.Where(go => go.activeInHierarchy))
        {
            // A Text component is preferred. A TextMeshProUGUI is read only when there is none.
            var text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
            if (!string.IsNullOrEmpty(text))
            {
                screen.AppendLine(ShortPath(go) + ": " + text);
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                screen.AppendLine("[" + PathOf(go) + "] " + (button.interactable ? "can be pressed" : "cannot be pressed"));
            }
        }
        return screen.ToString();
    }

    public static string PathOf(GameObject go)
    {
        // Joins names from the root down with "/", e.g. "Canvas/Panel/Play".
        return go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;
    }

    static string ShortPath(GameObject go)
    {
        return go.transform.parent == null ? go.name : go.transform.parent.gameObject.name + "/" + go.name;
    }

    public static void Quit()
    {
        Engine.Quit();
    }
}
