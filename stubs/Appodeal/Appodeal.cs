// Stand-in for the Appodeal ads SDK as the game calls it (a plain ads service): once initialized,
// the interstitial and the rewarded video report loaded; a shown rewarded video reaches the
// registered listener as a finished view. Nothing is shown.
using System;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool isPrecache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoExpired();
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        static int initialized;
        static IRewardedVideoAdListener rewardedListener;

        static Appodeal() { UnityEngine.Runtime.Resetting += () => { initialized = 0; rewardedListener = null; }; }

        public static void initialize(string appKey, int adTypes, bool hasConsent)
        {
            initialized |= adTypes;
            Console.WriteLine("[ads] initialized (consent: " + hasConsent + ")");
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

        public static bool isLoaded(int adTypes) { return (initialized & adTypes) == adTypes && adTypes != 0; }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes)) return false;
            Console.WriteLine("[ads] shown: " + (adTypes == REWARDED_VIDEO ? "rewarded video" : "interstitial"));
            if (adTypes == REWARDED_VIDEO && rewardedListener != null)
            {
                rewardedListener.onRewardedVideoShown();
                rewardedListener.onRewardedVideoFinished(1, "reward");
                rewardedListener.onRewardedVideoClosed(true);
            }
            return true;
        }
    }
}
