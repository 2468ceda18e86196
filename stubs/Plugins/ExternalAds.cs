// Stand-in for DraneLin.ExternalAds, the game's wrapper around its ad network SDK (not included).
// Written for this project from the callers (DraneLin/_ExternalCore.cs, PlayerData.cs): it shows nothing,
// each call logs one line.
using UnityEngine;

namespace DraneLin
{
    public static class ExternalAds
    {
        public static void Start()
        {
            Debug.Log("ExternalAds.Start: no ad network in this build");
        }

        public static void Hide()
        {
            Debug.Log("ExternalAds.Hide: no ad is shown");
        }

        public static void ShowVideo()
        {
            Debug.Log("ExternalAds.ShowVideo: no ad is shown");
        }

        public static void ShowInterstitial()
        {
            Debug.Log("ExternalAds.ShowInterstitial: no ad is shown");
        }
    }
}
