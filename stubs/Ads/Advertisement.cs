// Stands in for the ad network's SDK (UnityEngine.Advertisements). Nothing is shown: it prints each ad,
// plays every video to the end, and keeps a record of what it showed (interstitialsShown, rewardedShown,
// bannerShowing) for tests to read. Its placements: "video" (interstitial), "rewardedVideo", "banner".
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool isInitialized;
        public static int interstitialsShown;
        public static int rewardedShown;
        public static bool bannerShowing;

        public static void Initialize(string gameId)
        {
            Console.WriteLine("[ads] initialize " + gameId);
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && (placementId == "video" || placementId == "rewardedVideo");
        }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = ShowResult.Failed;
            if (IsReady(placementId))
            {
                if (placementId == "rewardedVideo")
                {
                    rewardedShown++;
                }
                else
                {
                    interstitialsShown++;
                }
                result = ShowResult.Finished;
            }
            Console.WriteLine("[ads] show " + placementId + ": " + result);
            if (options != null && options.resultCallback != null)
            {
                options.resultCallback(result);
            }
        }

        public static class Banner
        {
            public static void Show(string placementId)
            {
                bannerShowing = isInitialized && placementId == "banner";
                Console.WriteLine("[ads] banner " + placementId + (bannerShowing ? " shown" : " not shown"));
            }

            public static void Hide()
            {
                bannerShowing = false;
                Console.WriteLine("[ads] banner hidden");
            }
        }
    }
}
