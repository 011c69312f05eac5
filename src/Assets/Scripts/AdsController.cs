using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using UnityEngine;

public class AdsController : MonoBehaviour, IRewardedVideoAdListener, IInterstitialAdListener
{
    Action RewardedCallback;
    float currentAdsTimeDelay;
    int currentAdDisplayTime = 0;
    /// <summary>
    /// Seconds between interstitials. After each shown ad the index grows, and it stays at the last
    /// entry (180).
    /// </summary>
    int[] AdsTimeDelay = new[] { 30, 60, 60, 120, 180 };
    
    // Use this for initialization
    void Start()
    {
        // New players wait 120 seconds before the first interstitial; returning players wait 30.
        currentAdsTimeDelay = Account.IsNewGame ? 120 : AdsTimeDelay[0];

        // SDK setup and listener registration wait one second after Start.
        StartCoroutine(Actions.DelayCall(() =>
        {
            // On mute, mute also video ads
            Appodeal.muteVideosIfCallsMuted(true);

            // Initialize Appodeal SDK
            Appodeal.initialize("YOUR_APPODEAL_APP_KEY", Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO, true);

            // Setting Rewarded Video callbacks
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.setInterstitialCallbacks(this);
        }, 1f));
    }

    public static AdsController Instance()
    {
        // Looks up the object by name on each call, so an object named "GameController" carrying
        // this component must exist.
        return GameObject.Find("GameController").GetComponent<AdsController>();
    }

    // Interstital
    public void ShowAds()
    {
        if (Account.TurnOffAdsBought == Account.ADS_BOUGHT)
            return;

        if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
        {
            // Update counts the delay down. An ad shows only once it reaches zero or below.
            if (currentAdsTimeDelay > 0)
                return;

            currentAdDisplayTime++;
            // After the first ad the wait is 60 seconds; from the fourth ad onward it is 180
            // seconds.
            currentAdsTimeDelay = AdsTimeDelay[Mathf.Clamp(currentAdDisplayTime, 0, AdsTimeDelay.Length - 1)];

            // Sound is muted before showing. The close, click and expire callbacks unmute it.
            Sounds.Instance().Mute(true);
            Appodeal.show(Appodeal.INTERSTITIAL);
            AnalyticsController.CallAd(currentAdDisplayTime);
        }
    }

    void Update()
    {
        currentAdsTimeDelay -= Time.deltaTime;
    }

    // Rewarded Video
    public void ShowRewardedAds(Action rewardedCallback)
    {
        if (Appodeal.isLoaded(Appodeal.REWARDED_VIDEO))
        {
            // The callback is stored only when a video is loaded. Otherwise it never runs.
            RewardedCallback = rewardedCallback;
            Sounds.Instance().Mute(true);
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }
    }

    #region IRewardedVideoAdListener implementation

    public void onRewardedVideoLoaded(bool precache)
    {
    }

    public void onRewardedVideoFailedToLoad()
    {
    }

    public void onRewardedVideoShown()
    {
    }

    public void onRewardedVideoFinished(double amount, string name)
    {
        // The reward runs half a second after the video finishes, then is cleared so it fires
        // once.
        StartCoroutine(Actions.DelayCall(() =>
        {
            Sounds.Instance().Mute(false);
            if (RewardedCallback != null)
                RewardedCallback();
            RewardedCallback = null;
        }, 0.5f));
    }

    public void onRewardedVideoClosed(bool finished)
    {
        Sounds.Instance().Mute(false);
    }

    public void onRewardedVideoExpired()
    {
        Sounds.Instance().Mute(false);
    }

    #endregion

    #region IInterstitialAdListener implementation

    public void onInterstitialLoaded(bool isPrecache)
    {
    }

    public void onInterstitialFailedToLoad()
    {
    }

    public void onInterstitialShown()
    {
    }

    public void onInterstitialClosed()
    {
        Sounds.Instance().Mute(false);
    }

    public void onInterstitialClicked()
    {
        Sounds.Instance().Mute(false);
    }

    public void onInterstitialExpired()
    {
        Sounds.Instance().Mute(false);
    }
    #endregion
}
