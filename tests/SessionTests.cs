/*
 * Plays whole sessions across quits and restarts to check what persists: tutorial steps, saved
 * progress, the no-ads purchase and when interstitials may show, plus how the back key handles
 * modals. Player.Quit followed by TestGame.Start with kept prefs closes and reopens the app, so
 * each persistence check reads the state after that pair.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class SessionTests
{
    /// <summary>
    /// Path to the first tree's button in stage 0's production area, on the object cloned from the
    /// tree prefab.
    /// </summary>
    const string FirstTree = "Stage 0/rectTransformProduction/treePrefab(Clone)/buttonTree";

    [Fact]
    public void TutorialTapsAndSwipesCompleteTheFirstStepsAndTheyStayDone()
    {
        TestGame.Start();
        TestGame.Run(2);

        TestGame.Tap(FirstTree);
        // After two taps the TAP hint is still up; the third tap removes it and brings up the
        // SWIPE hint.
        TestGame.Tap(FirstTree);
        Assert.Equal("TAP", TestGame.Text("tapRectTransformTapHint/tapTextTap"));
        TestGame.Tap(FirstTree);
        Assert.Null(TestGame.Text("tapRectTransformTapHint/tapTextTap"));
        Assert.Equal("SWIPE", TestGame.Text("groceryStoreTextSwipe"));

        // After right, left, right the hint is still up; the next right swipe clears it.
        Player.Swipe("right");
        Player.Swipe("left");
        Player.Swipe("right");
        Assert.Equal("SWIPE", TestGame.Text("groceryStoreTextSwipe"));
        Player.Swipe("right");
        Assert.Null(TestGame.Text("groceryStoreTextSwipe"));

        Player.Quit();
        TestGame.Start(keepPrefs: true);
        TestGame.Run(2);
        Assert.Null(TestGame.Text("groceryStoreTextSwipe"));
        // Both tutorial flags are stored in ObscuredPrefs, and the hint stays gone after the
        // restart.
        Assert.True(ObscuredPrefs.GetBool("tutorialTapTree") && ObscuredPrefs.GetBool("tutorialSwipe"));
    }

    [Fact]
    public void QuitAndNewSceneKeepProgressAndAnOlderSaveIsNotApplied()
    {
        TestGame.Start();
        TestGame.Run(1);
        TestGame.Data.balance = 500;
        // Captures a save string from before the upgrade, to be offered again after the restart.
        string older = TestGame.Data.GetPlayerData();
        TestGame.Tap("Stage 0/buttonUpgrade");
        // Buys stage 0's second tree, which takes bought from 1 to 2.
        TestGame.Tap("stageUpgradeButtonPrice");
        TestGame.Run(1);
        double balance = TestGame.Balance;

        Player.Quit();
        TestGame.Start(keepPrefs: true);
        Assert.Equal(2, (int)TestGame.Data.stages[0].bought);
        // The moment between quit and start pays a trifle of offline earnings.
        Assert.InRange(TestGame.Balance, balance, balance + 10);

        double loaded = TestGame.Balance;
        // Loading the older string must change nothing: bought stays 2, the balance stays as
        // loaded and the stored save is not replaced.
        TestGame.Data.SetPlayerData(older);
        Assert.Equal(2, (int)TestGame.Data.stages[0].bought);
        Assert.NotEqual(older, ObscuredPrefs.GetString("data"));
        Assert.Equal(loaded, TestGame.Balance);
    }

    [Fact]
    public void NoAdsIsUnpaidUntilApprovedAndAForgedReceiptUnlocksNothing()
    {
        TestGame.Start();
        TestGame.Run(1);
        Assert.True(Advertisement.bannerShowing);

        TestGame.Tap("buttonNoAds");
        // With no approval queued, the tap leaves the product without a receipt, and ads keep
        // showing.
        Assert.False(IAPManager.instance.GetProduct("no_ads").hasReceipt);
        Assert.True(Advertisement.bannerShowing);
        Assert.True(TestGame.Shown("buttonNoAds"));

        // Builds a product with hand-made receipt text and passes it to ProcessPurchase directly;
        // the game must not count it as bought.
        var forged = new Product
        {
            definition = IAPManager.instance.GetProduct("no_ads").definition,
            receipt = JsonConvert.SerializeObject(new { Store = "GooglePlay", TransactionID = "GooglePlay.1", ProductID = "no_ads", AppID = Application.identifier, PurchaseDate = DateTime.UtcNow })
        };
        IAPManager.instance.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = forged });
        TestGame.Run(0.1f);
        Assert.True(Advertisement.bannerShowing);
        Assert.True(TestGame.Shown("buttonNoAds"));
        Assert.False(IAPManager.instance.IsNoAdsPurchased());

        // Queues approval for the next purchase, so this tap completes it: the banner goes and the
        // button hides.
        StandInStore.ApproveNextPurchase();
        TestGame.Tap("buttonNoAds");
        Assert.False(Advertisement.bannerShowing);
        Assert.False(TestGame.Shown("buttonNoAds"));

        Player.Quit();
        // Start(true) keeps the prefs, so the purchase must still hold after the restart.
        TestGame.Start(true);
        TestGame.Run(1);
        Assert.False(Advertisement.bannerShowing);
        Assert.False(TestGame.Shown("buttonNoAds"));
    }

    [Fact]
    public void NoInterstitialBeforeTheTutorialIsCompleteOrAfterNoAdsIsBought()
    {
        TestGame.Start();
        TestGame.Run(1);
        AdManager.Instance.ShowInterstitial();
        // No interstitial is shown while the tutorial steps are unset.
        Assert.Equal(0, Advertisement.interstitialsShown);

        // Once all six tutorial steps are marked done, one interstitial gets through.
        foreach (var step in new[] { "tutorialTapTree", "tutorialSwipe", "tutorialTapTree2", "tutorialTapUpgradeStage1", "tutorialTapUpgradeGroceryStore", "tutorialTapLevelUp" })
        {
            ObscuredPrefs.SetBool(step, true);
        }
        AdManager.Instance.ShowInterstitial();
        Assert.Equal(1, Advertisement.interstitialsShown);

        StandInStore.ApproveNextPurchase();
        TestGame.Tap("buttonNoAds");
        // Once no-ads is bought, the count stays at 1.
        AdManager.Instance.ShowInterstitial();
        Assert.Equal(1, Advertisement.interstitialsShown);
    }

    [Fact]
    public void BackKeyClosesTheOpenModalElseAsksWhetherToQuit()
    {
        TestGame.Start();
        TestGame.Run(1);
        TestGame.Tap("Stage 0/buttonUpgrade");
        TestGame.Run(1);
        Assert.True(TestGame.Shown("stageUpgradeRectTransform"));

        // The first back press closes the upgrade modal and must not also open the quit prompt.
        Player.Run("back");
        TestGame.Run(1);
        Assert.False(TestGame.Shown("stageUpgradeRectTransform"));
        Assert.False(TestGame.Shown("simpleModalRectTransform"));

        // With nothing open, back opens the quit prompt; only its Yes sets Engine.QuitRequested.
        Player.Run("back");
        TestGame.Run(1);
        Assert.Equal("Quit", TestGame.Text("simpleModalTextTitle"));
        Assert.Equal("Do you want to quit the game?", TestGame.Text("simpleModalTextMessage"));
        Assert.Equal("Yes", TestGame.Text("simpleModalTextButtonYes"));
        Assert.Equal("No", TestGame.Text("simpleModalTextButtonNo"));
        Assert.False(Engine.QuitRequested);
        TestGame.Tap("simpleModalButtonYes");
        Assert.True(Engine.QuitRequested);
    }
}
