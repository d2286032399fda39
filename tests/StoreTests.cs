/*
 * Checks the grocery store: stock filled by fallen fruit, baskets sold at the store's capacity,
 * the speed-up after a right swipe, and upgrade prices and capacities. RunUntil steps single
 * frames of 1/30 s until its condition holds and then asserts it, so a timeout fails the test.
 */
using Xunit;

public class StoreTests
{
    static double Stock
    {
        get { return TestGame.Value(TestGame.Data.balanceGroceryStore); }
    }

    /// <summary>
    /// Steps frames until the condition holds, at most the given seconds.
    /// </summary>
    static void RunUntil(System.Func<bool> condition, float seconds)
    {
        for (float waited = 0; !condition() && waited < seconds; waited += 1 / 30f)
        {
            Player.Frames(1);
        }
        Assert.True(condition());
    }

    [Fact]
    public void TheFirstStagesFruitFillsTheStockWhichSellsInBasketsOfTheCapacity()
    {
        TestGame.Start();

        // The first tree's three fruits ripen, fall and pay 5 each into the stock.
        RunUntil(() => Stock > 0, 10);
        // Three fruits at 5 each make 15.
        Assert.Equal(15, Stock);
        Assert.Equal("<sprite=0> 15", TestGame.Text("GroceryStoreManager/textBalanceToSell"));
        Player.Frames(1);
        // One frame later a basket of 4, the store's capacity, has left the stock.
        Assert.Equal(11, Stock);

        RunUntil(() => TestGame.Balance > 0, 6);
        // That basket sells for 4.
        Assert.Equal(4, TestGame.Balance);
        Assert.Equal("$4", TestGame.Text("UIManager/textBalance"));
    }

    [Fact]
    public void ASwipeRightSpeedsUpTheStoreFor1Point2Seconds()
    {
        TestGame.Start();
        var store = GroceryStoreManager.instance;
        Player.Swipe("left");
        // A left swipe changes nothing.
        Assert.Equal(0, store.boost);
        Assert.Equal(1, store.timeProcessBoost);

        Player.Swipe("right");
        // A right swipe sets the boost to three times the store's speed and the process time to
        // 0.2; both still hold at 1.1 s and are back to 0 and 1 by 1.3 s.
        Assert.Equal(store.speed * 3, store.boost);
        Assert.Equal(0.2f, store.timeProcessBoost);
        TestGame.Run(1.1f);
        Assert.Equal(0.2f, store.timeProcessBoost);
        TestGame.Run(0.2f);
        Assert.Equal(0, store.boost);
        Assert.Equal(1, store.timeProcessBoost);
    }

    [Fact]
    public void UpgradingTheStoreInItsModalRaisesLevelAndCapacityForItsPrice()
    {
        TestGame.Start();
        TestGame.Data.balance = 100;
        TestGame.Tap("GroceryStoreManager/buttonUpgrade");
        Assert.Equal("$30", TestGame.Text("levelUpgradeTextPrice"));
        // At level 1 the modal shows a $30 price and a capacity gain of 2.
        Assert.Equal("+2", TestGame.Text("levelUpgradeTextsUpgradesUpgrade2"));

        TestGame.Tap("levelUpgradeButtonPrice");
        Assert.Equal(2, (int)TestGame.Data.groceryStoreLevel);
        // Capacity goes from 4 to 6, and the balance from 100 to 70.
        Assert.Equal(6, TestGame.Value(TestGame.Data.groceryStoryCapacityAndProfit));
        Assert.Equal(70, TestGame.Balance);
        Assert.Equal("Grocery store - Level 2", TestGame.Text("levelUpgradeTextTitle"));
        Assert.Equal("$40", TestGame.Text("levelUpgradeTextPrice"));
    }

    [Fact]
    public void StorePricesAndCapacitiesFollowTheTablesAcrossBlocksOfTenLevels()
    {
        TestGame.Start();
        var store = GroceryStoreManager.instance;
        var levels = new[] { 1, 10, 11, 20, 21, 30, 31 };
        // Each block of ten levels multiplies the price by ten: 30 at level 1 becomes 300 at 11,
        // and 290 at 10 becomes 2900 at 20.
        var costs = new double[] { 30, 290, 300, 2900, 3000, 29000, 30000 };
        var capacities = new double[] { 2, 8, 10, 36, 40, 90, 400 };
        for (int i = 0; i < levels.Length; i++)
        {
            TestGame.Data.groceryStoreLevel = levels[i];
            Assert.Equal(costs[i], TestGame.Value(store.GetCostNextLevel()), 6);
            Assert.Equal(capacities[i], TestGame.Value(store.GetNextCapacity()), 6);
        }
    }
}
