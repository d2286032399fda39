/*
 * Checks a stage's trees from tap to stock, buying trees in the upgrade modal up to the reset
 * offer, unlocking the next stage, resetting a full stage, and the stage price curve. Count finds
 * active objects by a path suffix. Restart quits and starts again on the saved prefs, so data
 * edited through TestGame.Data, such as level or bought, is loaded into a fresh scene.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

public class StageTests
{
    const string Tree = "Stage 0/rectTransformProduction/treePrefab(Clone)/buttonTree";

    static int Count(string path)
    {
        // Putting a slash before both sides matches whole path segments: "Stage 0/x" matches
        // "A/Stage 0/x" but not "AStage 0/x". Only objects active in the hierarchy are counted.
        return Engine.Objects.Count(go => go.activeInHierarchy && ("/" + Player.PathOf(go)).EndsWith("/" + path));
    }

    /// <summary>
    /// Quits, which saves the progress, and starts the app again on it.
    /// </summary>
    static void Restart()
    {
        Player.Quit();
        TestGame.Start(true);
    }

    [Fact]
    public void TappingATreeDropsItsFruitAtOnceAndPaysItsProduction()
    {
        TestGame.Start();
        TestGame.Tap(Tree);

        // The tap drops the tree's three fruits at once.
        Assert.Equal(3, Count("Stage 0/objectPoolerFruits/fruitObjectPrefab2(Clone)"));
        TestGame.Run(0.6f);
        Assert.Equal("+$5", TestGame.Text("Stage 0/objectPoolerTexts/textPricesPrefab(Clone)/text"));
        float waited = 0;
        // Steps 30 frames a second, for at most 3 s, until the stock holds something; the three
        // fruits of 5 must arrive as 15, about 1.8 to 2.1 s after the tap.
        while (TestGame.Value(TestGame.Data.balanceGroceryStore) == 0 && waited < 3)
        {
            Player.Frames(1);
            waited += 1 / 30f;
        }
        Assert.Equal(15, TestGame.Value(TestGame.Data.balanceGroceryStore));
        Assert.InRange(waited, 1.8f, 2.1f);
    }

    [Fact]
    public void UpgradingTheStageInItsModalBuysTreesUpToTheResetOffer()
    {
        TestGame.Start();
        TestGame.Data.balance = 1299;
        TestGame.Tap("Stage 0/buttonUpgrade");
        // Stage 0's next tree costs 4 × bought, so with one tree it is $4.
        Assert.Equal("$4", TestGame.Text("stageUpgradeTextPrice"));
        // The tutorial's first upgrade also closes the modal.
        TestGame.Tap("stageUpgradeButtonPrice");
        Assert.Equal(1295, TestGame.Balance);
        Assert.Equal(2, (int)TestGame.Data.stages[0].bought);
        Assert.Equal(2, Count(Tree));

        TestGame.Run(0.5f);
        TestGame.Tap("Stage 0/buttonUpgrade");
        // Buying trees 3 to 25 costs 4 × (2 + 3 + … + 24) = 4 × 299 = 1196, which leaves 1295 -
        // 1196 = 99, short of the $100 for tree 26.
        for (int trees = 3; trees <= 25; trees++)
        {
            TestGame.Tap("stageUpgradeButtonPrice");
        }
        Assert.Equal(25, Count(Tree));
        Assert.Equal(99, TestGame.Balance);
        Assert.Equal("$100", TestGame.Text("stageUpgradeTextPrice"));
        Assert.False(TestGame.CanPress("stageUpgradeButtonPrice"));

        TestGame.Data.balance = 100;
        TestGame.Tap("stageUpgradeButtonClose");
        TestGame.Run(0.5f);
        TestGame.Tap("Stage 0/buttonUpgrade");
        TestGame.Tap("stageUpgradeButtonPrice");
        TestGame.Run(0.5f);
        // Tree 26 fills the stage: the price button hides and the upgrade label becomes RESET.
        Assert.Equal(26, Count(Tree));
        Assert.Equal(0, TestGame.Balance);
        Assert.False(TestGame.Shown("stageUpgradeButtonPrice"));

        Assert.Equal("RESET", TestGame.Text("Stage 0/textUpgrade"));
        TestGame.Tap("Stage 0/buttonUpgrade");
        Assert.Equal("Reset stage", TestGame.Text("stageUpgradeTextButtonReset"));
        Assert.False(TestGame.Shown("stageUpgradeButtonPrice"));
    }

    [Fact]
    public void UnlockingAStageBuysItShowsTheNextAndCelebratesIt()
    {
        TestGame.Start();
        TestGame.Data.level = 5;
        TestGame.Data.balance = 600;
        // The restart loads level 5, which makes stage 2 unlockable.
        Restart();
        Assert.Equal("Stage 2: Locked", TestGame.Text("Stage 1/textNameStage"));
        Assert.False(TestGame.Shown("Stage 2/textNameStage"));
        double balance = TestGame.Balance;

        TestGame.Tap("Stage 1/buttonUpgrade");
        Assert.Equal("$500", TestGame.Text("stageUnlockTextButtonPrice"));
        // Unlocking for $500 sets stage 2's bought to 1, and stage 3 then shows its level 10
        // requirement.
        TestGame.Tap("stageUnlockButtonPrice");

        Assert.Equal(1, (int)TestGame.Data.stages[1].bought);
        Assert.Equal(balance - 500, TestGame.Balance, 6);
        Assert.StartsWith("Stage 2: Orange", TestGame.Text("Stage 1/textNameStage"));
        Assert.Equal("Stage 3: Level 10 to unlock", TestGame.Text("Stage 2/textNameStage"));
        TestGame.Run(0.5f);
        Assert.False(TestGame.Shown("stageUnlockButtonPrice"));
        Assert.Equal("ORANGE", TestGame.Text("stageUnlockedRectTransform/stageUnlockTextName"));
        // The ORANGE celebration is gone within 4 s of the unlock.
        TestGame.Run(3.5f);
        Assert.False(TestGame.Shown("stageUnlockTextName"));
    }

    [Fact]
    public void ResettingAFullStageThroughTheVideoKeepsOneTreeAndRaisesTheProfit()
    {
        TestGame.Start();
        // 26 trees fill the stage, so the reset is offered after the restart.
        TestGame.Data.stages[0].bought = 26;
        Restart();
        Assert.Equal(26, Count(Tree));
        Assert.Equal(1, GameManager.instance.multiplierProfitReset);

        TestGame.Tap("Stage 0/buttonUpgrade");
        TestGame.Tap("stageUpgradeButtonReset");
        TestGame.Run(0.5f);

        // The reset keeps one tree, counts one reset and raises the profit multiplier from 1 to
        // 1.1, and the medal marks the stage.
        Assert.Equal(1, Count(Tree));
        Assert.Equal(1, (int)TestGame.Data.stages[0].bought);
        Assert.Equal(1, (int)TestGame.Data.stages[0].reset);
        Assert.Equal(1.1, GameManager.instance.multiplierProfitReset, 9);
        Assert.False(TestGame.Shown("stageUpgradeButtonReset"));
        Assert.True(TestGame.Shown("Stage 0/imageMedal"));
        // One tree's fruit: 5 * 1.1 for the reset multiplier * 2 for the stage's own reset.
        Assert.Equal(11, TestGame.Value(GameManager.instance.GetStageProduction(1, 0)), 9);
    }

    [Fact]
    public void StagePricesStartAtTheInitialCostThenGrowByATreeShare()
    {
        TestGame.Start();
        var stages = TestGame.Data.stages;
        var game = GameManager.instance;

        Assert.Equal(4, TestGame.Value(game.GetNextCostStage(0)));
        // With nothing bought, the stage's initial cost applies: 10 for stage 0, 500 for stage 1
        // and 2e29 for stage 19.
        stages[0].bought = 0;
        Assert.Equal(10, TestGame.Value(game.GetNextCostStage(0)));
        Assert.Equal(500, TestGame.Value(game.GetNextCostStage(1)));
        // The tolerance is absolute, so 1e15 on 2e29 is a relative 5e-15, near double precision.
        Assert.Equal(2e29, TestGame.Value(game.GetNextCostStage(19)), 1e15);

        // Once trees are owned the price is a per-tree share times bought: stage 1 gives 200 × 1 =
        // 200 and 200 × 25 = 5000, and stage 19 gives 8e28 × 25 = 2e30.
        stages[1].bought = 1;
        Assert.Equal(200, TestGame.Value(game.GetNextCostStage(1)));
        stages[1].bought = 25;
        Assert.Equal(5000, TestGame.Value(game.GetNextCostStage(1)));
        stages[19].bought = 25;
        Assert.Equal(2e30, TestGame.Value(game.GetNextCostStage(19)), 1e16);
    }
}
