using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class OfflineTests
{
    /// <summary>
    /// Stage 1's 3.02/s of fruit through a store that sells a basket every 1.48 s.
    /// </summary>
    const double PerSecond = 5 / 4.96 * 3 / 1.48;

    /// <summary>
    /// Quits, then starts again as if the save was made that many minutes ago (negative: the clock
    /// now reads earlier than at the save).
    /// </summary>
    static void QuitAndComeBack(double minutesAway)
    {
        Player.Quit();
        var save = JObject.Parse(AES.Decrypt(PlayerPrefs.GetString("data")));
        save["dateTimeSaved"] = DateTime.UtcNow.AddMinutes(-minutesAway).ToBinary();
        PlayerPrefs.SetString("data", AES.Encrypt(save.ToString()));
        PlayerPrefs.Save();
        TestGame.Start(keepPrefs: true);
    }

    /// <summary>
    /// Within 0.2%: the clock runs on while the scene starts.
    /// </summary>
    static void Near(double expected, double actual)
    {
        Assert.InRange(actual, expected * 0.998, expected * 1.002);
    }

    [Fact]
    public void TenMinutesAwayPaysWhatTheModalShowsAndAClockSetBackCostsIt()
    {
        TestGame.Start();
        // Over 100 s of play: the unpause that the app gets as it starts again then checks the offline
        // time too.
        TestGame.Run(100.5f);
        // A profit boost is running at the save and still when the player is back.
        TestGame.Tap("buttonBoostDouble");
        double saved = TestGame.Balance;
        QuitAndComeBack(10);
        double offline = TestGame.Balance - saved;
        TestGame.Run(1);
        Assert.Equal("Welcome back!", TestGame.Text("rewardVideoTextTitle"));
        Assert.Equal("+$" + (BigDouble)offline, TestGame.Text("rewardVideoTextButtonClaim"));
        Near(PerSecond * 600 * 0.67 * 2, offline);
        Assert.Equal(offline, BonusTests.Paid(() => TestGame.Tap("rewardVideoButtonClaimVideo"))[0], 6);

        TestGame.Data.balance = 1000;
        QuitAndComeBack(-10);
        Near(PerSecond * 600 * 0.67, 1000 - TestGame.Balance);
        TestGame.Run(1);
        Assert.False(TestGame.Shown("rewardVideoTextTitle"));
    }

    [Fact]
    public void OfflinePayIsCappedAtADayAt67PercentWithTheBoostsShare()
    {
        TestGame.Start();
        TestGame.Run(1);
        var game = GameManager.instance;

        // No boost since before the save.
        TestGame.Data.dateTimeAdBonusFinish = DateTime.UtcNow.AddDays(-3);
        TestGame.Data.dateTimeSaved = DateTime.UtcNow.AddDays(-2);
        game.CheckOfflineEarnings();
        Near(PerSecond * 86400 * 0.67, TestGame.Value(game.balanceOffline));

        // The boost ended 10 of the 40 minutes away after the save: a quarter of the span at double.
        TestGame.Data.dateTimeSaved = DateTime.UtcNow.AddMinutes(-40);
        TestGame.Data.dateTimeAdBonusFinish = DateTime.UtcNow.AddMinutes(-30);
        game.CheckOfflineEarnings();
        Near(PerSecond * 2400 * 0.67 * 1.25, TestGame.Value(game.balanceOffline));

        // A clock two days back costs a day's pay, down to zero.
        TestGame.Data.balance = 50000;
        TestGame.Data.dateTimeSaved = DateTime.UtcNow.AddDays(2);
        game.CheckOfflineEarnings();
        Near(PerSecond * 86400 * 0.67, TestGame.Value(game.balanceOffline));
        Assert.Equal(0, TestGame.Balance);
    }
}
