using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the ad network's banner, interstitials and rewarded videos, and grants each video's
/// reward once it was watched to the end.
/// </summary>
public class AdManager : Singleton<AdManager>
{
    public enum RewardTypes
    {
        RESET_STAGE,
        DOUBLE_BONUS_LEVEL_UP,
        DOUBLE_PROFIT_OFFLINE,
        LADYBUG_BONUS,
        BOOST_DOUBLE_SPEED,
        BOOST_DOUBLE_PROFIT
    }

    /// <summary>
    /// Raised when IsRewardVideoAvailable() changes its answer.
    /// </summary>
    public static event Action OnUpdateRewardVideo;

    string gameId = "1234567";
    string placementInterstitial = "video";
    string placementRewardedVideo = "rewardedVideo";
    string placementBanner = "banner";
    /// <summary>
    /// ShowInterstitial(false) shows one ad every this many calls.
    /// </summary>
    int interstitialEveryCalls = 3;

    bool rewardVideoAvailable;

    void Update()
    {
        CheckRewardVideo();
    }

    void CheckRewardVideo()
    {
        if (rewardVideoAvailable != IsRewardVideoAvailable())
        {
            rewardVideoAvailable = !rewardVideoAvailable;
            if (OnUpdateRewardVideo != null)
            {
                OnUpdateRewardVideo();
            }
        }
    }

    public void InitAds()
    {
        Advertisement.Initialize(gameId);

        if (!IAPManager.instance.IsNoAdsPurchased())
        {
            Advertisement.Banner.Show(placementBanner);
        }

        CheckRewardVideo();
    }

    public void DestroyBanner()
    {
        Advertisement.Banner.Hide();
    }

    public bool IsRewardVideoAvailable()
    {
        return Advertisement.IsReady(placementRewardedVideo);
    }

    public void ShowRewardVideo(RewardTypes rewardType)
    {
        Advertisement.Show(placementRewardedVideo, new ShowOptions
        {
            resultCallback = (result) =>
            {
                CheckRewardVideo();

                // A skipped or failed video grants nothing.
                if (result != ShowResult.Finished)
                {
                    return;
                }

                switch (rewardType)
                {
                    case RewardTypes.RESET_STAGE:
                        GameManager.instance.ResetStage(ModalManager.instance.stageIndex);
                        break;
                    case RewardTypes.DOUBLE_BONUS_LEVEL_UP:
                        ModalManager.instance.CloseModalRewardVideo();
                        GameManager.instance.LevelUp(2);
                        break;
                    case RewardTypes.DOUBLE_PROFIT_OFFLINE:
                        GameManager.instance.BonusOfflineProfit(GameManager.instance.balanceOffline);
                        ModalManager.instance.CloseModalRewardVideo();
                        break;
                    case RewardTypes.LADYBUG_BONUS:
                        GameManager.instance.LadybugClose(2);
                        ModalManager.instance.CloseModalRewardVideo();
                        break;
                    case RewardTypes.BOOST_DOUBLE_SPEED:
                        // Set before the boost starts, so UpdateSpeedBonus picks speedBoostAd.
                        PlayerDataManager.instance.dateTimeAdBonusSpeedFinishAd = DateTime.UtcNow.AddMinutes(3);
                        GameManager.instance.InitProcessBoostDoubleSpeed();
                        break;
                    case RewardTypes.BOOST_DOUBLE_PROFIT:
                        GameManager.instance.InitProcessBoostDoubleProfit();
                        break;
                }
            }
        });
    }

    /// <summary>
    /// Nothing is shown once no-ads is bought or before the tutorial is complete. With showNow
    /// false the call is counted in adsSkipped and only every interstitialEveryCalls-th shows one.
    /// Showing resets the count.
    /// </summary>
    public void ShowInterstitial(bool showNow = true)
    {
        if (IAPManager.instance.IsNoAdsPurchased() || !GameManager.instance.AllTutorialComplete())
        {
            return;
        }

        if (!showNow)
        {
            PlayerDataManager.instance.adsSkipped++;
            if (PlayerDataManager.instance.adsSkipped < interstitialEveryCalls)
            {
                return;
            }
        }

        if (Advertisement.IsReady(placementInterstitial))
        {
            PlayerDataManager.instance.adsSkipped = 0;
            Advertisement.Show(placementInterstitial, null);
        }
    }
}
