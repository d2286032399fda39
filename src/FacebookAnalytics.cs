/*
 * Sends app events to the Facebook SDK. Awake stores the instance and activates the app,
 * initializing the SDK first when needed. Each log method sends a named event with two string
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

public class FacebookAnalytics : MonoBehaviour
{
    public static FacebookAnalytics instance;

    void Awake()
    {
        instance = this;

        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(() =>
            {
                // Initialization can finish without succeeding, so the state is checked again
                // before activating.
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
            });
        }
    }

    public void UnlockedUnit(string unit, string playtime)
    {
        FB.LogAppEvent("UnlockedUnit", null, new Dictionary<string, object>
        {
            { "unit", unit },
            { "playtime", playtime }
        });
    }

    public void LogLevelAchieved(string level, string playtime)
    {
        FB.LogAppEvent("LevelAchieved", null, new Dictionary<string, object>
        {
            { "level", level },
            { "playtime", playtime }
        });
    }
}
