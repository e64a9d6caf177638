/*
 * Shows ads through Unity Ads: an interstitial placement with no result, and a rewarded placement
 * whose callback tells GameController only when the ad was watched to the end.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace Dordevel
{
    public class AdsController : MonoBehaviour
    {
        public void ShowInterstitial()
        {
            Advertisement.Show("video");
        }

        public void ShowVideoAd()
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = result =>
            {
                if (result == ShowResult.Finished)
                    GameController.instance.VideoAdShown();
            };
            Advertisement.Show("rewardedVideo", options);
        }
    }
}
