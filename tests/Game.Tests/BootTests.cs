/*
 * Checks that a fresh boot lands on the first stage, ready to throw, and that a pause writes the
 * GameDb model to the prefs file.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void HostBootsToTheFirstStageReadyToThrow()
    {
        Play.Boot();

        Assert.NotNull(GameScene.model);
        Assert.Equal(StayInScene.Game, GameStatus.stayInScene);
        Assert.Equal(0, Play.Db.nowStageOrder);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        Play.Do("pause");
        Assert.Contains("GameDb", File.ReadAllText(Play.PrefsFile));
    }
}
