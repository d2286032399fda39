/*
 * Checks the first screen after a second of play: stage 1 named with its 3.02/s rate, stage 2
 * locked until level 5 with no upgrade button, and the TAP hint.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheFirstStageBoughtTheSecondLockedAndTheFirstHint()
    {
        TestGame.Start();
        TestGame.Run(1);

        Assert.Equal("Stage 1: Apple <color=#525252><size=30>3.02/s</size></color>", TestGame.Text("Stage 0/textNameStage"));
        Assert.Equal("Stage 2: Level 5 to unlock", TestGame.Text("Stage 1/textNameStage"));
        Assert.False(TestGame.Shown("Stage 1/buttonUpgrade"));
        Assert.Equal("TAP", TestGame.Text("tapRectTransformTapHint/tapTextTap"));
    }
}
