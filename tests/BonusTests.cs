/*
 * Plays the game through its bonus offers and checks both the text each offer shows and the money
 * each claim pays. Paid wraps an action, listens to the balance-update event and turns each update
 * into the amount added since the one before, so a payout can be set against its button label;
 * OfflineTests reuses it. Each test starts a fresh game with TestGame.Start and advances game time
 * with TestGame.Run, and some move deadlines in TestGame.Data to skip the wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class BonusTests
{
    /// <summary>
    /// Each amount added to the balance while the action runs, in order.
    /// </summary>
    internal static List<double> Paid(Action action)
    {
        // The first entry is measured from the balance before the action, each later one from the
        // balance at the previous event: balances 10, then 25, then 27 give 15 and 2.
        var paid = new List<double>();
        double last = TestGame.Balance;
        GameManager.UpdateBalance note = () =>
        {
            paid.Add(TestGame.Balance - last);
            last = TestGame.Balance;
        };
        // The handler is removed afterwards because the event is static, and it would otherwise
        // keep adding to this list during later code.
        GameManager.OnUpdateBalance += note;
        action();
        GameManager.OnUpdateBalance -= note;
        return paid;
    }

    static void Near(double expected, double actual)
    {
        // Relative tolerance of one part in ten thousand, so 715.61 accepts about 715.54 to
        // 715.68.
        Assert.InRange(actual, expected * 0.9999, expected * 1.0001);
    }

    [Fact]
    public void LevelUpButtonOpensAtTheTargetClaimPaysTheRewardAndTheVideoPaysDouble()
    {
        TestGame.Start();
        float played = 0;
        // Steps half a second at a time for at most 120 s of game time. Inside the loop the
        // progress must stay under the target of 100 while the button is closed, and after the
        // loop it must have reached it.
        while (!TestGame.CanPress("buttonLevelUp") && played < 120)
        {
            Assert.True(TestGame.Data.balanceToLevelUp < 100);
            TestGame.Run(0.5f);
            played += 0.5f;
        }
        Assert.True(TestGame.Data.balanceToLevelUp >= 100);

        TestGame.Tap("buttonLevelUp");
        // The level 1 reward follows exp((level + 11.065) / 1.8355): 12.065 / 1.8355 is about
        // 6.573, and its exponential is about 715.6; the video button offers double, about 1431,
        // shown as 1.43K.
        Assert.Equal("+$715.61", TestGame.Text("rewardVideoTextButtonClaim"));
        Assert.Equal("+$1.43K", TestGame.Text("rewardVideoTextButtonClaimVideo"));
        Near(715.61, Paid(() => TestGame.Tap("rewardVideoButtonClaim"))[0]);
        Assert.Equal("Level 2", TestGame.Text("textLevel"));

        // Level 2's target of 200 reached.
        TestGame.Data.balanceToLevelUp = 400;
        TestGame.Run(2);
        TestGame.Tap("buttonLevelUp");
        // At level 2, 13.065 / 1.8355 is about 7.118, which gives about 1234 and about 2468
        // doubled, so 1.23K and 2.47K.
        Assert.Equal("+$1.23K", TestGame.Text("rewardVideoTextButtonClaim"));
        Assert.Equal("+$2.47K", TestGame.Text("rewardVideoTextButtonClaimVideo"));
        double video = Paid(() => TestGame.Tap("rewardVideoButtonClaimVideo"))[0];
        // Formats the paid amount in the same short notation, so the video is shown to pay what
        // its button promised.
        Assert.Equal("+$2.47K", "+$" + (BigDouble)video);
        Assert.Equal("Level 3", TestGame.Text("textLevel"));
    }

    [Fact]
    public void ProfitBoostVideoDoublesBasketSalesForFiveMinutes()
    {
        TestGame.Start();
        TestGame.Run(10.5f);
        // Enough stock that every basket leaves full, with the store's capacity of 4.
        TestGame.Data.balanceGroceryStore = 100;
        TestGame.Tap("buttonBoostDouble");
        // A moment passes after the tap, so the five-minute countdown already reads 04:59.
        Assert.Equal("04:59", TestGame.Text("textActiveBoostTime"));
        Assert.False(TestGame.Shown("buttonBoostDouble"));
        var sales = Paid(() => TestGame.Run(5));
        Assert.NotEmpty(sales);
        // Each sale during the boost is one full basket of 4, doubled to 8.
        Assert.All(sales, sale => Assert.Equal(8, sale));

        // Five minutes later.
        TestGame.Data.dateTimeAdBonusFinish = DateTime.UtcNow.AddSeconds(-1);
        // One short run is enough for the countdown to be hidden once its deadline has passed.
        TestGame.Run(0.2f);
        Assert.False(TestGame.Shown("textActiveBoostTime"));
        sales = Paid(() => TestGame.Run(5));
        Assert.NotEmpty(sales);
        Assert.All(sales, sale => Assert.Equal(4, sale));
    }

    [Fact]
    public void SpeedBoostClaimGivesTwiceTheSpeedAndItsVideoFourTimes()
    {
        TestGame.Start();
        TestGame.Run(45.5f);
        TestGame.Tap("buttonBoostSpeed");
        Assert.Equal("Speed x2", TestGame.Text("rewardVideoTextButtonClaim"));
        Assert.Equal("Speed x4", TestGame.Text("rewardVideoTextButtonClaimVideo"));
        TestGame.Tap("rewardVideoButtonClaim");
        Assert.Equal("02:59", TestGame.Text("textActiveBoostSpeedTime"));
        // The claim halves stage 0's time to mature from 4.96 s; four decimal places are compared.
        Assert.Equal(4.96 / 2, GameManager.instance.GetStageTimeToMature(0), 4);
        TestGame.Run(2);
        // Half the time doubles the rate: 3.024/s becomes about 6.048/s, shown as 6.05/s.
        Assert.Contains("6.05/s", TestGame.Text("Stage 0/textNameStage"));

        // Seven minutes later: the boost is over and the button is offered again.
        TestGame.Data.dateTimeAdBonusSpeedFinish = DateTime.UtcNow.AddMinutes(-7);
        TestGame.Run(0.5f);
        Assert.Equal(4.96, GameManager.instance.GetStageTimeToMature(0), 4);
        TestGame.Tap("buttonBoostSpeed");
        TestGame.Tap("rewardVideoButtonClaimVideo");
        Assert.Equal("02:59", TestGame.Text("textActiveBoostSpeedTime"));
        // The video claim quarters the time instead: 4.96 / 4 is 1.24 s.
        Assert.Equal(4.96 / 4, GameManager.instance.GetStageTimeToMature(0), 4);
    }

    [Fact]
    public void LadybugShowsAndItsClaimPaysTheAmountShown()
    {
        TestGame.Start();
        TestGame.Run(89);
        // At 89 s of play the ladybug is not offered yet; 1.5 s more brings it.
        Assert.False(TestGame.Shown("buttonLadybug"));
        TestGame.Run(1.5f);
        TestGame.Tap("buttonLadybug");
        Assert.Equal("Lucky ladybug!", TestGame.Text("rewardVideoTextTitle"));
        string shown = TestGame.Text("rewardVideoTextButtonClaim");
        double paid = Paid(() => TestGame.Tap("rewardVideoButtonClaim"))[0];
        // The paid amount must format to the shown text and must lie between 2 × 3.024 ≈ 6.05 and
        // 10 × 3.024 ≈ 30.24.
        Assert.Equal(shown, "+$" + (BigDouble)paid);
        // Two to ten seconds of stage 1's 3.02/s.
        Assert.InRange(paid, 2 * 3.024, 10 * 3.024);
    }

    [Fact]
    public void PauseSchedulesTheFiveNotifications()
    {
        TestGame.Start();
        TestGame.Run(1);
        Player.Run("pause");
        var expected = new[]
        {
            (10, "Your fruit is ready", 86400),
            (11, "Your fruit is ready", 2 * 86400),
            (12, "Your fruit is ready", 3 * 86400),
            (13, "Your orchard misses you", 2 * 3600),
            (14, "The store is waiting", 8 * 3600)
        };
        // Exactly these five entries must be pending, in this order, compared as id, title and
        // delay in seconds; 86400 is one day and 3600 one hour.
        Assert.Equal(expected, Notifications.pending.Select(n => (n.id, n.title, n.delaySeconds)));
        Assert.All(Notifications.pending, n => Assert.False(string.IsNullOrEmpty(n.message)));
    }

    [Fact]
    public void LevelUpTargetsFollowTheTableToLevelTenThenGrowExponentially()
    {
        TestGame.Start();
        // The table's entries are doubled; past level 10 the target is twice the reward's curve.
        var targets = new[] { (1, 100.0), (2, 200.0), (9, 12000.0), (10, 20000.0), (11, 2 * Math.Exp(22.065 / 1.8355)), (30, 2 * Math.Exp(41.065 / 1.8355)) };
        // Level 11's target works out to 2 × exp((11 + 11.065) / 1.8355), which is twice that
        // level's reward.
        foreach (var (level, target) in targets)
        {
            // GetBalanceRewardLevelUp takes no level argument, so the current level is set before
            // the check.
            TestGame.Data.level = level;
            Near(target, TestGame.Value(GameManager.instance.GetBalanceToLevelUp(level)));
            Near(Math.Exp((level + 11.065) / 1.8355), TestGame.Value(GameManager.instance.GetBalanceRewardLevelUp()));
        }
    }
}
