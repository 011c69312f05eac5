// Stand-in for Appodeal (the ads SDK). Ads are not rebuilt: a shown ad is a printed line, and the registered
// listener hears at once that it was shown, (a rewarded video) finished, and closed.
using System;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Api
{
    public class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        static int initialized;
        static IRewardedVideoAdListener rewardedVideoListener;
        static IInterstitialAdListener interstitialListener;

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            initialized |= adTypes;
        }

        public static void muteVideosIfCallsMuted(bool value) { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener)
        {
            rewardedVideoListener = listener;
        }

        public static void setInterstitialCallbacks(IInterstitialAdListener listener)
        {
            interstitialListener = listener;
        }

        public static bool isLoaded(int adType)
        {
            // A type reads as loaded as soon as initialize has named it; the SDK reports only ads
            // it has fetched.
            return adType != 0 && (initialized & adType) == adType;
        }

        public static bool show(int adType)
        {
            if (!isLoaded(adType))
                return false;
            if (adType == INTERSTITIAL)
            {
                Console.WriteLine("[Appodeal] interstitial shown");
                if (interstitialListener != null)
                {
                    interstitialListener.onInterstitialShown();
                    interstitialListener.onInterstitialClosed();
                }
            }
            else if (adType == REWARDED_VIDEO)
            {
                Console.WriteLine("[Appodeal] rewarded video shown");
                if (rewardedVideoListener != null)
                {
                    rewardedVideoListener.onRewardedVideoShown();
                    rewardedVideoListener.onRewardedVideoFinished(1, "reward");
                    rewardedVideoListener.onRewardedVideoClosed(true);
                }
            }
            return true;
        }
    }
}
