// Stand-ins for outside services that cannot be had here: the ad service (UnityEngine.Advertisements: every ad is
// shown at once and reported watched to the end), the app store's billing (UnityEngine.Purchasing: every purchase
// answers not paid; only a test's own call may make it answer paid), Standard Assets' ScreenSpaceAmbientOcclusion
// (a behaviour with enabled), and the namespaces the scripts name that hold nothing they call.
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
        public static void Show(string placementId) { Show(placementId, new ShowOptions()); }

        public static void Show(string placementId, ShowOptions options)
        {
            Host.Print("ad shown: " + placementId + ", watched to the end");
            // Unity Ads reports the result after the ad closes; here the callback runs before Show
            // returns.
            if (options.resultCallback != null) options.resultCallback(ShowResult.Finished);
        }
    }
}

namespace UnityEngine.Purchasing
{
    public static class Store
    {
        /// <summary>For tests only: makes the store answer paid.</summary>
        public static bool paysForTests;

        public static void Purchase(string productId, Action<string, bool> answer)
        {
            Host.Print("store: " + productId + (paysForTests ? " paid" : " not paid"));
            answer(productId, paysForTests);
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class ScreenSpaceAmbientOcclusion : UnityEngine.MonoBehaviour { }
}

namespace UnityEngine.UI { }
namespace UnityEngine.Networking.NetworkSystem { }
