/*
 * Sends gameplay events to both Unity Analytics and Firebase Analytics. Each method except Login
 * logs one event, with the same name and parameters, to both services. The rewarded-ad methods
 * share the event name CallRewardedAd and differ only in their type string, so that parameter is
 * what tells them apart in reports. No state is kept: callers invoke these static methods at the
 * moment the event happens.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class AnalyticsController
{
    public static void Login()
    {
        // Login uses Firebase's predefined login event and is not sent to Unity Analytics.
        Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLogin);
    }

    public static void UnlockedNewChar(int level)
    {
        Analytics.CustomEvent("unlockedNewChar", new Dictionary<string, object>(){
            { "level", level },    
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("unlockedNewChar", new Firebase.Analytics.Parameter("level", level));
    }

    public static void CallRewardedAdChar(int level)
    {
        // The level is sent as its absolute value, so a level of -3 is reported as charLevel 3 in
        // both services.
        Analytics.CustomEvent("CallRewardedAd", new Dictionary<string, object>(){
            { "type", "NewChar" },
            { "charLevel", Mathf.Abs(level) },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallRewardedAd", new Firebase.Analytics.Parameter("type", "NewChar"), new Firebase.Analytics.Parameter("charLevel", Mathf.Abs(level)));
    }

    public static void CallRewardedAdNeko()
    {
        Analytics.CustomEvent("CallRewardedAd", new Dictionary<string, object>(){
            { "type", "FreeNekoForAds" },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallRewardedAd", new Firebase.Analytics.Parameter("type", "FreeNekoForAds"));
    }

    public static void CallRewardedAdMission()
    {
        Analytics.CustomEvent("CallRewardedAd", new Dictionary<string, object>(){
            { "type", "MissionTimeAds" },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallRewardedAd", new Firebase.Analytics.Parameter("type", "MissionTimeAds"));
    }

    /// <summary>
    /// The display time is logged as given; nothing here computes or checks it.
    /// </summary>
    public static void CallAd(int currentAdDisplayTime)
    {
        Analytics.CustomEvent("CallAd", new Dictionary<string, object>(){
            { "currentAdDisplayTime", currentAdDisplayTime },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallAd", new Firebase.Analytics.Parameter("currentAdDisplayTime", currentAdDisplayTime));
    }

    public static void CallRewardedAdPiggiBank()
    {
        Analytics.CustomEvent("CallRewardedAd", new Dictionary<string, object>(){
            { "type", "PiggiBankDoubleRewardAds" },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallRewardedAd", new Firebase.Analytics.Parameter("type", "PiggiBankDoubleRewardAds"));
    }

    public static void CallRewardedAdDoubleCoins()
    {
        Analytics.CustomEvent("CallRewardedAd", new Dictionary<string, object>(){
            { "type", "DoubleCoins" },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CallRewardedAd", new Firebase.Analytics.Parameter("type", "DoubleCoins"));
    }

    /// <summary>
    /// The mission type is logged as a raw integer, so its meaning is defined by the caller.
    /// </summary>
    public static void CompletedMission(int type)
    {
        Analytics.CustomEvent("CompletedMission", new Dictionary<string, object>(){
            { "type", type },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("CompletedMission", new Firebase.Analytics.Parameter("type", type));
    }

    /// <summary>
    /// The argument is named type but is reported under the key step.
    /// </summary>
    public static void TutorialStep(int type)
    {
        Analytics.CustomEvent("TutorialStep", new Dictionary<string, object>(){
            { "step", type },
        });
        Firebase.Analytics.FirebaseAnalytics.LogEvent("TutorialStep", new Firebase.Analytics.Parameter("step", type));
    }
}
