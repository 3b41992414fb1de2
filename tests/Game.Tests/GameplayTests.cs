using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests
{
    static Audios Audio => GameMgr.Instance.Audios;
    static bool Played(AudioClip clip) => Audio.AudioSources.Any(s => s.clip == clip);
    static bool ReadyToThrow() => GameStatus.stayInScene == StayInScene.Game && GameStatus.canShot && !GameStatus.isHomeShowing && !GameStatus.isPause;

    // the launch (with the player's progress at <stage>, 0-based, as saved on the phone) to the title screen,
    // and the player's release on it that starts play
    static void Start(int stage = 0, bool devBuild = false)
    {
        Play.Boot(toGame: false);
        OGKey.IsDevMode = devBuild;
        Play.Db.highestStageOrderStay = Play.Db.nowStageOrder = stage;
        Play.Until(() => GameStatus.stayInScene == StayInScene.Home, 900);
        Play.Do("send HomeScene OnPointerUp");
        Play.Until(ReadyToThrow);
    }

    // the knife in flight, as the physics engine names it
    static string Thrown => GameScene.model.lastUsedKnife.name;

    // a tap, the knife's flight, and the physics report of it entering the fruit
    static void ThrowIntoFruit()
    {
        Play.Do("send GameScene TapScreen", "frames 10");
        Play.Do("trigger \"" + Thrown + "\" Target");
    }

    // every knife of the stage into the fruit, then the next stage ready
    static void ClearStage()
    {
        int next = Play.Db.nowStageOrder + 1;
        while (GameStatus.nowKnifeLeft > 0) ThrowIntoFruit();
        Play.Until(() => Play.Db.nowStageOrder == next && ReadyToThrow(), 1200);
    }

    [Fact]
    public void TapThrowsAKnife()
    {
        Start();
        int left = GameStatus.nowKnifeLeft;

        Play.Do("send GameScene TapScreen");

        Assert.Equal(left - 1, GameStatus.nowKnifeLeft);
        Assert.True(Played(Audio.Shot));
        Assert.NotNull(GameScene.model.lastUsedKnife);
    }

    [Fact]
    public void ThrownKnifeSticksInTheFruit()
    {
        Start(25); // the gift bar counts from GlobalParameters.GiftShowFromStageNum (24) + 1
        int gift = GiftMgr.instance.giftBarAddCount;
        Play.Do("send GameScene TapScreen", "frames 10");
        var knife = GameScene.model.lastUsedKnife;

        Play.Do("trigger \"" + Thrown + "\" Target");

        Assert.Equal(GameScene.view.targetGroup.rotateTransform, knife.transform.parent);
        Assert.Equal("Player Static", knife.name);
        Assert.Equal(1, GameStatus.nowKnifePoked);
        Assert.Equal(gift + 1, GiftMgr.instance.giftBarAddCount);
    }

    [Fact]
    public void LastKnifeClearsTheStageAndTheNextIsSaved()
    {
        Start();

        ClearStage();

        Assert.Equal(1, Play.Db.highestStageOrderStay);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        var saved = JObject.Parse(PlayerPrefs.GetString("GameDb"));
        Assert.Equal(1, (int)saved["nowStageOrder"]);
        Assert.Equal(1, (int)saved["highestStageOrderStay"]);
    }

    // a knife stuck in the fruit, then the next one thrown into it
    static void HitAStuckKnife()
    {
        ThrowIntoFruit();
        string stuck = "GameScene/[rotate]/rotate/Player Static";
        Play.Do("send GameScene TapScreen", "frames 10", "trigger \"" + Thrown + "\" \"" + stuck + "\"");
    }

    [Fact]
    public void KnifeHittingAKnifeFailsTheStage()
    {
        Start();
        HitAStuckKnife();

        Play.Until(() => GameStatus.stayInScene == StayInScene.Fail);
        Assert.True(GameStatus.isFail);
        Assert.Equal(1, GameStatus.stageDataList[0].failCount);
        Assert.Equal(new[] { 2 }, GameStatus.stageDataList[0].shotCountWhenFailList);
        Play.Do("frames 30");
        Assert.Equal(StayInScene.Fail, GameStatus.stayInScene); // stage 1 offers no revive panel: a tap retries
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
    }

    [Fact]
    public void TapAfterAFailSetsTheSameStageUpAgain()
    {
        Start(3); // stage 4: one static knife
        HitAStuckKnife();
        Play.Until(() => GameStatus.stayInScene == StayInScene.Fail);

        Play.Do("send GameScene TapScreen");

        Play.Until(ReadyToThrow, 900);
        Assert.Equal(3, Play.Db.nowStageOrder);
        Assert.False(GameStatus.isFail);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        Assert.Equal(0, GameStatus.nowKnifePoked);
        var onFruit = GameScene.view.targetGroup.rotateTransform.Cast<Transform>().Select(t => t.gameObject).ToList();
        Assert.DoesNotContain(onFruit, k => k.name == "Player Static");
        Assert.Equal(1, onFruit.Count(k => GameScene.model.newKnifeList.Contains(k)));
    }

    [Fact]
    public void LastKnifeFailRevivedByVideoPlaysOn()
    {
        Start(6); // stage 7: from stage 7 the last knife's fail offers a revive
        while (GameStatus.nowKnifeLeft > 1) ThrowIntoFruit();
        var first = GameScene.view.targetGroup.rotateTransform.Cast<Transform>().First(t => t.name == "Player Static").gameObject;
        Play.Do("send GameScene TapScreen", "frames 10");
        var last = GameScene.model.lastUsedKnife;
        // the physics step reports the last knife entering the fruit and touching the first stuck knife
        Play.Do("trigger \"" + Thrown + "\" Target", "trigger \"Player Static\" \"Player Static\"");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Revive);
        Assert.True(GameScene.view.revivePanel.self.activeSelf);
        Assert.Single(Play.Db.reviveSessionList);

        Play.Do("send GameScene OnReviveYesBtnDown");

        Play.Until(() => !GameStatus.isFail && GameStatus.canShot && GameScene.view.secondChanceObj.activeSelf, 300);
        Assert.Equal(1, GameStatus.nowKnifeLeft);
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
        Assert.True(Play.Db.reviveSessionList[0].isRevive);
        Assert.True(last == null); // the knife of the fail is taken off the fruit
        Assert.False(first == null);
    }

    [Fact]
    public void TimerStageFailsWhenTheTimeRunsOut()
    {
        Start(22); // stage 23: 15 s
        Play.Do("send GameScene TapScreen", "frames 10", "trigger \"" + Thrown + "\" Target");
        Assert.Equal("Time:" + Play.Stage.timer, GameScene.view.timerText.text);

        Play.Until(() => GameStatus.stayInScene == StayInScene.Fail, 60 * (Play.Stage.timer + 2));

        Assert.True(GameStatus.isTimeUp);
        Assert.Equal("Time:0", GameScene.view.timerText.text);
        Assert.Equal(1, GameStatus.stageDataList[22].failCount);
        Assert.Equal(new[] { 1 }, GameStatus.stageDataList[22].shotCountWhenFailList);
    }

    [Fact]
    public void KnifeHittingACoinEarnsIt()
    {
        Start(2);
        ClearStage(); // stage 4: coins beside its static knife
        int coins = Play.Db.coinHoldCount, left = GameStatus.stageDataList[3].coinLeft;
        Assert.True(left > 0);
        Play.Do("send GameScene TapScreen", "frames 10");

        Play.Do("trigger \"" + Thrown + "\" \"coinObj(Clone)\"");

        Play.Until(() => Play.Db.coinHoldCount == coins + 1 && !GameScene.model.isGettingCoin, 120);
        Assert.Equal(left - 1, GameStatus.stageDataList[3].coinLeft);
        Assert.Equal(1, GameStatus.stageDataList[3].coinEarned);
        Assert.Equal((coins + 1).ToString(), GameScene.view.coinText.text);
    }

    [Fact]
    public void BossStageShowsItsRibbonAndClearingItUnlocksItsKnife()
    {
        Start(7);
        while (GameStatus.nowKnifeLeft > 0) ThrowIntoFruit();
        Play.Until(() => GameScene.view.bossRibbon.group.activeSelf && GameScene.view.bossRibbon.btn.activeSelf, 600);
        Assert.Equal("Special Level 1", GameScene.view.bossRibbon.titleText.GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(GameStatus.isBossStage);
        Play.Do("send GameScene OnBossRibbonBtnDown");
        Play.Until(() => Play.Db.nowStageOrder == 8 && ReadyToThrow(), 600);

        while (GameStatus.nowKnifeLeft > 0) ThrowIntoFruit();
        Play.Until(() => GameStatus.stayInScene == StayInScene.BossReward, 600);
        int knife = GameScene.storeModel.BossKnifeOrder(0);
        Assert.True(Play.Db.bossRewardUnlockList[0]);
        Assert.True(Play.Db.isSoldKnifeFrame[knife]);
        Assert.True(GameScene.view.bossRewardGroup.activeSelf);
        Assert.Equal("Special Level 1 CLEARED", GameScene.view.bossRewardText.text);

        Play.Do("send GameScene OnBossRewardBtnDown");

        Play.Until(() => Play.Db.nowStageOrder == 9 && ReadyToThrow(), 600);
        Assert.Equal(knife, Play.Db.selectedKnifeFrame);
        Assert.False(GameScene.view.bossRewardGroup.activeSelf);
    }

    [Theory]
    [InlineData("OnBossExitBtnDown", false)]
    [InlineData("OnBossGoShopBtnDown", true)]
    public void BossRewardPanelExitAndShopButtons(string button, bool storeOpens)
    {
        Start(8);
        int knife = Play.Db.selectedKnifeFrame;
        while (GameStatus.nowKnifeLeft > 0) ThrowIntoFruit();
        Play.Until(() => GameStatus.stayInScene == StayInScene.BossReward, 600);

        Play.Do("send GameScene " + button, "frames 300");

        Assert.Equal(storeOpens, GameStatus.isStoreShowing);
        Assert.Equal(9, Play.Db.nowStageOrder);
        Assert.Equal(knife, Play.Db.selectedKnifeFrame);
        Assert.False(GameScene.view.bossRewardGroup.activeSelf);
    }

    [Fact]
    public void GimmickIntroCardShowsOnEnteringItsStageAndOkClosesIt()
    {
        Start(3);
        while (GameStatus.nowKnifeLeft > 0) ThrowIntoFruit();

        Play.Until(() => GameStatus.stayInScene == StayInScene.Intro, 600); // stage 5: the speed/direction switch
        Assert.True(GameScene.view.stageIntroGroup.activeSelf);
        Assert.Contains("change rotation direction or speed periodically", StageIntro.instance.introText.text);
        Assert.True(StageIntro.instance.reverseGroup.activeSelf);

        Play.Do("send StageIntro OnIntroOkBtnDown");

        Play.Until(() => Play.Db.nowStageOrder == 4 && ReadyToThrow(), 300);
        Assert.False(GameScene.view.stageIntroGroup.activeSelf);
        Assert.False(GameStatus.isIntroShowing);
    }

    [Fact]
    public void NearMissesShowRiskyText()
    {
        Start();
        ThrowIntoFruit();
        for (int n = 1; n <= 2; n++)
        {
            // the knife's near-miss collider passes a stuck knife's, then the knife enters the fruit
            Play.Do("send GameScene TapScreen", "frames 10", "trigger \"" + Thrown + "/CloseColider\" \"Player Static/CloseColider\"", "frames 10");
            Assert.Equal(n == 1 ? "Risky!" : "Risky x 2!", GameScene.view.closeText.text);
            Play.Do("trigger \"" + Thrown + "\" Target");
        }
        Assert.Equal(2, GameScene.model.riskyCount);
    }

    [Theory]
    [InlineData(StayInScene.Game)]
    [InlineData(StayInScene.Menu)]
    [InlineData(StayInScene.Fail)]
    [InlineData(StayInScene.Home)]
    public void BackKeyDoesWhatTheScreenShownAsks(StayInScene scene)
    {
        if (scene == StayInScene.Home)
        {
            Play.Boot(toGame: false);
            Play.Until(() => GameStatus.stayInScene == StayInScene.Home, 900);
        }
        else Start();
        if (scene == StayInScene.Menu) { Play.Do("key Escape"); Play.Until(() => GameStatus.stayInScene == StayInScene.Menu); }
        if (scene == StayInScene.Fail) { HitAStuckKnife(); Play.Until(() => GameStatus.stayInScene == StayInScene.Fail); }

        Play.Do("key Escape");

        switch (scene)
        {
            case StayInScene.Game: // the pause menu opens
                Play.Until(() => GameStatus.stayInScene == StayInScene.Menu);
                Assert.True(GameStatus.isPause && GameStatus.isMenuShowing);
                break;
            case StayInScene.Menu: // it closes and play resumes
                Play.Until(() => !GameStatus.isMenuShowing && ReadyToThrow());
                break;
            case StayInScene.Fail: // the stage is retried
                Play.Until(() => !GameStatus.isFail && ReadyToThrow(), 900);
                Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
                break;
            case StayInScene.Home: // the app quits
                Play.Do("frames 1");
                Assert.True(EngineLoop.IsQuitting);
                break;
        }
    }

    [Fact]
    public void FirstPlayTutorialShowsUntilStageOneIsPassed()
    {
        Start();
        var tutorial = GameScene.view.tutorialGroup.self;
        Play.Until(() => tutorial.activeSelf, 60); // the hand shows half a second into play

        ClearStage();

        Play.Do("frames 120");
        Assert.True(tutorial == null); // destroyed
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DevPanelClearsAndSkipsStagesInADevBuildOnly(bool devBuild)
    {
        Start(devBuild: devBuild);
        if (!devBuild)
        {
            Assert.Null(EngineLoop.FindObject("DevCanvas"));
            return;
        }
        Play.Db.coinHoldCount = 30;

        Play.Do("send DevCanvas OnClearBtnDown");
        Play.Until(() => Play.Db.nowStageOrder == 1 && ReadyToThrow(), 900);
        Assert.Equal(1, Play.Db.highestStageOrderStay);

        Play.Do("send DevCanvas OnTestBtnDown");
        Play.Until(() => Play.Db.nowStageOrder == 2 && ReadyToThrow(), 900);
        Assert.Equal(0, Play.Db.coinHoldCount);
    }
}
