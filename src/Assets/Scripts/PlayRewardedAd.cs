/*
 * Shows Unity Ads videos. ShowAd is skipped when NeverShowAds is True. ShowRewardedAd shows
 * regardless and unlocks a loadout weapon only when the video finished and unlockWeapon is set.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class PlayRewardedAd : MonoBehaviour
{
    public void ShowAd()
    {
        if (PlayerPrefs.GetString("NeverShowAds") != "True")
        {
            Advertisement.Show("video");
        }
    }

    public void ShowRewardedAd(bool unlockWeapon)
    {
        ShowOptions options = new ShowOptions();
        options.resultCallback = result =>
        {
            if (result == ShowResult.Finished && unlockWeapon)
            {
                FindObjectOfType<Loadout>().UnlockWeapon();
            }
        };
        Advertisement.Show("rewardedVideo", options);
    }
}
