/*
 * Drives stage play through the Play helpers. Each test boots a fresh game and sends taps, physics
 * triggers and key presses as host commands. It then steps frames until a condition holds and
 * asserts on GameStatus, the scene model and view, and the saved GameDb. Play.Until fails the test
 * when its condition is not reached within its frame count, so those counts act as timeouts. Each
 * boot resets the app's statics, and the assembly turns off parallel tests, so tests cannot see
 * each other's state except through the environment variable that Dispose clears.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test and disposes it afterwards, so clearing OG_DEV_MODE
    /// here stops a dev-build case from turning on the dev panel for later tests.
    /// </summary>
    public void Dispose() => Environment.SetEnvironmentVariable("OG_DEV_MODE", null);

    static Audios Audio => GameMgr.Instance.Audios;
    /// <summary>
    /// True when any of the audio sources holds the clip; this checks which clip is assigned, not
    /// whether the source is playing.
    /// </summary>
    static bool Played(AudioClip clip) => Audio.AudioSources.Any(s => s.clip == clip);

    [Fact]
    public void TapThrowsAKnife()
    {
        Play.StartPlay();
        // Read after StartPlay has waited for Ready, so this is the stage's full knife count
        // before any throw.
        int left = GameStatus.nowKnifeLeft;

        // No frames run between the tap and the asserts, so the knife count, the shot sound and
        // lastUsedKnife must all change inside the tap handler itself.
        Play.Do("send GameScene TapScreen");

        Assert.Equal(left - 1, GameStatus.nowKnifeLeft);
        Assert.True(Played(Audio.Shot));
        Assert.NotNull(GameScene.model.lastUsedKnife);
    }

    [Fact]
    public void ThrownKnifeSticksInTheFruit()
    {
        Play.StartPlay(25); // the gift bar counts from GlobalParameters.GiftShowFromStageNum (24) + 1
        // Captured before the throw so the assert can require exactly one step added for one knife
        // entering the fruit.
        int gift = GiftMgr.instance.giftBarAddCount;
        Play.Throw();
        var knife = GameScene.model.lastUsedKnife;

        // Play.Thrown is the flying knife's object name; the command reports it entering the
        // object named Target, as the physics step would.
        Play.Do("trigger \"" + Play.Thrown + "\" Target");

        // A stuck knife is reparented to the rotating transform so it turns with the fruit, and it
        // is renamed Player Static, the name that later triggers use for stuck knives.
        Assert.Equal(GameScene.view.targetGroup.rotateTransform, knife.transform.parent);
        Assert.Equal("Player Static", knife.name);
        Assert.Equal(1, GameStatus.nowKnifePoked);
        Assert.Equal(gift + 1, GiftMgr.instance.giftBarAddCount);
    }

    [Fact]
    public void LastKnifeClearsTheStageAndTheNextIsSaved()
    {
        Play.StartPlay();

        // ClearStage waits for nowStageOrder to advance and for the next stage to be Ready, so the
        // asserts see stage 2 (order 1) set up.
        Play.ClearStage();

        Assert.Equal(1, Play.Db.highestStageOrderStay);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        // Prefs reads what the game last wrote through PlayerPrefs, without the pause that Saved
        // sends, so the save here comes from clearing the stage itself.
        var saved = Play.Prefs();
        Assert.Equal(1, (int)saved["nowStageOrder"]);
        Assert.Equal(1, (int)saved["highestStageOrderStay"]);
    }

    [Fact]
    public void KnifeHittingAKnifeFailsTheStage()
    {
        Play.StartPlay();
        // One knife is stuck, and a second is thrown and reported touching it, which is why the
        // fail records two shots.
        Play.HitAStuckKnife();

        Play.Until(StayInScene.Fail);
        Assert.True(GameStatus.isFail);
        Assert.Equal(1, GameStatus.stageDataList[0].failCount);
        Assert.Equal(new[] { 2 }, GameStatus.stageDataList[0].shotCountWhenFailList);
        // Thirty frames give any follow-up of the fail time to run before the check that no revive
        // panel has opened.
        Play.Do("frames 30");
        Assert.Equal(StayInScene.Fail, GameStatus.stayInScene); // stage 1 offers no revive panel: a tap retries
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
    }

    [Fact]
    public void TapAfterAFailSetsTheSameStageUpAgain()
    {
        Play.StartPlay(3); // stage 4: one static knife

        // One fail and a retry tap; the asserts check that the retry restores the knife and poke
        // counts and keeps the stage order.
        Play.FailAndRetry(1);

        Assert.Equal(3, Play.Db.nowStageOrder);
        Assert.False(GameStatus.isFail);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        Assert.Equal(0, GameStatus.nowKnifePoked);
        // Collects the children of the rotating transform named Player Static. After the retry
        // only the stage's placed knife should remain, and newKnifeList must track it.
        var stuck = GameScene.view.targetGroup.rotateTransform.Cast<Transform>().Select(t => t.gameObject).Where(k => k.name == "Player Static").ToList();
        Assert.Single(stuck); // the stage's static knife; the knives of the failed try are gone
        Assert.Contains(stuck[0], GameScene.model.newKnifeList);

        Play.FailAndRetry(4); // from the fifth fail the fruit turns slower, and so do its speed limits
        // After five fails in all, the speed limits are expected at 98 percent of the stage's
        // values, compared to three decimal places.
        Assert.Equal(Play.Stage.rotateSpeedMax * 0.98f, GameStatus.nowRotateMaxSpeed, 3);
        Assert.Equal(Play.Stage.rotateSpeedMin * 0.98f, GameStatus.nowRotateMinSpeed, 3);
    }

    [Fact]
    public void TheStageAfterAHardOneTurnsTheFruitAroundOnTime()
    {
        Play.StartPlay(18); // stage 19 turns the fruit around every 4 s; stage 20 every 3.5 s
        Play.FailAndRetry(5); // stage 19's turns now come later
        // Clearing moves on to stage 20, so the timing measured below belongs to stage 20 and must
        // not carry stage 19's delayed turns.
        Play.ClearStage();

        // Waits up to 400 frames for a first direction change and then counts frames until the
        // next one. The moment of the first reversal is unknown, so only a full interval between
        // two reversals is timed.
        int sign = Math.Sign(GameStatus.nowRotateSpeed), frames = 0;
        Play.Until(() => Math.Sign(GameStatus.nowRotateSpeed) != sign, 400);
        for (sign = -sign; Math.Sign(GameStatus.nowRotateSpeed) == sign; frames++) EngineLoop.Frame();
        // With 60 frames to a second, as the timer test also assumes, 3.5 s is 210 frames; the
        // range allows a few frames on either side.
        Assert.InRange(frames, 205, 212); // 3.5 s
    }

    [Fact]
    public void KnifeHittingAStaticKnifeFailsTheStage()
    {
        Play.StartPlay(3); // stage 4: one static knife placed on the fruit
        GameScene.view.playerKnife.layer = 9; // the knife's physics layer
        Play.Throw();
        var first = GameScene.model.lastUsedKnife;
        Play.Throw(); // a second knife flies beside the first

        // The second knife is reported hitting the stage's placed knife by its name, while no
        // trigger is ever sent for the first knife.
        Play.Do("trigger \"" + Play.Thrown + "\" \"Player Static\"");

        Play.Until(StayInScene.Fail);
        Assert.Equal(1, GameStatus.stageDataList[3].failCount);
        Play.Do("frames 30"); // every knife in flight freezes on the fruit
        // Both knives must end up parented to the rotating transform and not destroyed. The Unity
        // == null check also catches destroyed objects.
        foreach (var knife in new[] { first, GameScene.model.lastUsedKnife })
            Assert.True(knife != null && knife.transform.parent == GameScene.view.targetGroup.rotateTransform);
    }

    [Fact]
    public void TopKnivesLandingAfterTheThrownOnesClearTheStageOnce()
    {
        Play.StartPlay(60); // stage 61: each throw also sends a knife down from the top
        var target = GameObject.Find("Target");
        // Each pass throws one knife and reports both it and the top knife entering Target, which
        // is found by name once before the loop.
        while (GameStatus.nowKnifeLeft > 0)
        {
            Play.Throw();
            EngineLoop.Trigger(GameScene.model.lastUsedKnife, target);
            EngineLoop.Trigger(GameScene.main.extraKnife, target);
        }

        // Waits up to 1200 frames for the stage to advance, then runs 600 more frames to check
        // that late-landing top knives do not advance it a second time, to 62.
        Play.Until(() => Play.Db.nowStageOrder == 61, 1200);
        Play.Do("frames 600");
        Assert.Equal(61, Play.Db.nowStageOrder);
    }

    [Fact]
    public void ATopKnifeClearsItsOwnColliderOffsetWhenItArrives()
    {
        Play.StartPlay(60); // stage 61: each throw also sends a knife down from the top
        GameScene.view.playerKnife.GetComponent<PolygonCollider2D>().offset = new Vector2(0f, 1f); // the knife's collider leads it in flight
        // The first top knife is captured seven frames after its tap. The second tap replaces
        // GameScene.main.extraKnife, so each knife is held in its own local.
        Play.Do("send GameScene TapScreen", "frames 7");
        var first = GameScene.main.extraKnife;

        Play.Do("send GameScene TapScreen");
        var second = GameScene.main.extraKnife;
        // Waits for the first knife's LeanTween move to end. Its collider offset should then be
        // zeroed, while the second knife, still moving, keeps the offset set above.
        Play.Until(() => !LeanTween.isTweening(first));

        Assert.Equal(Vector2.zero, first.GetComponent<PolygonCollider2D>().offset);
        Assert.Equal(new Vector2(0f, 1f), second.GetComponent<PolygonCollider2D>().offset);
    }

    [Fact]
    public void InterstitialShowsOnAFailOnceEnoughTriesAndTimeHavePassed()
    {
        Play.StartPlay(5); // interstitials from stage 5 on (remote config); the live logic: more than 3 tries and 30 s since the last
        // The asserts use a change in lastInterstitialShowTime as the sign that an interstitial
        // was shown.
        int last = GameStatus.lastInterstitialShowTime;
        // Four fails and retries give enough tries, but they all fall within seconds of the
        // launch.
        Play.FailAndRetry(4);
        Assert.Equal(last, GameStatus.lastInterstitialShowTime); // too soon after the launch

        // 1800 frames, which is 30 s at 60 frames a second, pass the time limit before the fifth
        // fail.
        Play.Do("frames 1800");
        Play.HitAStuckKnife();
        Play.Until(StayInScene.Fail);

        // The fail then has up to 60 frames to show an interstitial, or Until fails the test.
        Play.Until(() => GameStatus.lastInterstitialShowTime > last, 60);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LastKnifeFailOffersARevive(bool watchVideo)
    {
        Play.StartPlay(6); // stage 7: from stage 7 the last knife's fail offers a revive
        GameObject first = null, last = null;
        // Used twice. It sticks all knives but one, keeps the first child named Player Static, and
        // throws the last knife. It then reports that knife entering the fruit and touching a
        // stuck knife, and waits for the revive offer.
        void FailTheLastKnife()
        {
            while (GameStatus.nowKnifeLeft > 1) Play.ThrowIntoFruit();
            // After the revive this knife must still be on the fruit, while the failing knife is
            // removed.
            first = GameScene.view.targetGroup.rotateTransform.Cast<Transform>().First(t => t.name == "Player Static").gameObject;
            Play.Throw();
            last = GameScene.model.lastUsedKnife;
            // the physics step reports the last knife entering the fruit and touching the first stuck knife
            Play.Do("trigger \"" + Play.Thrown + "\" Target", "trigger \"Player Static\" \"Player Static\"");
            Play.Until(StayInScene.Revive);
        }
        FailTheLastKnife();
        Assert.True(GameScene.view.revivePanel.self.activeSelf);
        // The session is recorded when the offer shows, before any answer; its isRevive flag holds
        // the outcome.
        Assert.Single(Play.Db.reviveSessionList);
        if (!watchVideo) // the offer's countdown runs out: the fail stands
        {
            // Allows 900 frames for the countdown to run out, the panel to close and the stage to
            // stay in Fail.
            Play.Until(() => GameStatus.stayInScene == StayInScene.Fail && !GameScene.view.revivePanel.self.activeSelf, 900);
            Assert.False(Play.Db.reviveSessionList[0].isRevive);
            return;
        }

        Play.Do("send GameScene OnReviveYesBtnDown");

        // The revive gives back one knife and shows secondChanceObj; 300 frames allow for the
        // panel to close and the failed knife to be removed.
        Play.Until(() => !GameStatus.isFail && GameStatus.canShot && GameScene.view.secondChanceObj.activeSelf, 300);
        Assert.Equal(1, GameStatus.nowKnifeLeft);
        Assert.False(GameScene.view.revivePanel.self.activeSelf);
        Assert.True(Play.Db.reviveSessionList[0].isRevive);
        // Compared with == so that Unity's destroyed-object check applies: a destroyed knife
        // equals null.
        Assert.True(last == null); // the knife of the fail is taken off the fruit
        Assert.False(first == null);
        Play.Do("key Escape"); // the back key pauses the second chance
        Play.Until(StayInScene.Menu);

        // Closing the pause menu resumes the second chance, and ClearStage then throws the single
        // knife left and waits for the next stage.
        Play.Do("send Menu OnCancel true");
        Play.ClearStage();
        FailTheLastKnife(); // the next offer runs its own countdown and leaves nothing for the one after
        Play.Until(() => GameStatus.stayInScene == StayInScene.Fail && !GameScene.view.revivePanel.self.activeSelf, 900);
        // canRevivePass is false once the second offer has run out.
        Assert.False(GameScene.model.canRevivePass);
    }

    [Fact]
    public void TimerStageFailsWhenTheTimeRunsOut()
    {
        Play.StartPlay(22); // stage 23: 15 s
        // One knife is thrown, so the fail records one shot; the timer text still shows the
        // stage's full time at this point.
        Play.ThrowIntoFruit();
        Assert.Equal("Time:" + Play.Stage.timer, GameScene.view.timerText.text);

        // The stage's seconds plus two, at 60 frames a second: 15 s allows up to 1020 frames.
        Play.Until(StayInScene.Fail, 60 * (Play.Stage.timer + 2));

        Assert.True(GameStatus.isTimeUp);
        Assert.Equal("Time:0", GameScene.view.timerText.text);
        Assert.Equal(1, GameStatus.stageDataList[22].failCount);
        Assert.Equal(new[] { 1 }, GameStatus.stageDataList[22].shotCountWhenFailList);
    }

    [Fact]
    public void KnifeHittingACoinEarnsIt()
    {
        Play.StartPlay(2);
        // Starts on stage 3 and clears it, so stage 4 (index 3) is entered by advancing rather
        // than at boot.
        Play.ClearStage(); // stage 4: coins beside its static knife
        int coins = Play.Db.coinHoldCount, left = GameStatus.stageDataList[3].coinLeft;
        Assert.True(left > 0);
        Play.Throw();

        // Instantiated objects keep Unity's (Clone) suffix, which is why the coin is addressed by
        // that name.
        Play.Do("trigger \"" + Play.Thrown + "\" \"coinObj(Clone)\"");

        // Waits up to 120 frames for the count to rise by one and for isGettingCoin to clear; the
        // text must then show the new total.
        Play.Until(() => Play.Db.coinHoldCount == coins + 1 && !GameScene.model.isGettingCoin, 120);
        Assert.Equal(left - 1, GameStatus.stageDataList[3].coinLeft);
        Assert.Equal(1, GameStatus.stageDataList[3].coinEarned);
        Assert.Equal((coins + 1).ToString(), GameScene.view.coinText.text);
    }

    [Fact]
    public void BossStageShowsItsRibbonAndClearingItUnlocksItsKnife()
    {
        Play.StartPlay(7);
        Play.ThrowAllIntoFruit();
        // Clearing index 7 leads to the boss stage at index 8; the ribbon and its button must show
        // first, within 600 frames.
        Play.Until(() => GameScene.view.bossRibbon.group.activeSelf && GameScene.view.bossRibbon.btn.activeSelf, 600);
        Assert.Equal("Special Level 1", GameScene.view.bossRibbon.titleText.GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(GameStatus.isBossStage);
        Play.Do("send GameScene OnBossRibbonBtnDown");
        // The ribbon button starts the boss stage, and Ready confirms that nothing still covers
        // it.
        Play.Until(() => Play.Db.nowStageOrder == 8 && Play.Ready(), 600);

        Play.ThrowAllIntoFruit();
        Play.Until(StayInScene.BossReward, 600);
        // BossKnifeOrder(0) gives the knife that the first boss unlocks. It must be marked sold
        // now and be selected after the reward button.
        int knife = GameScene.storeModel.BossKnifeOrder(0);
        Assert.True(Play.Db.bossRewardUnlockList[0]);
        Assert.True(Play.Db.isSoldKnifeFrame[knife]);
        Assert.True(GameScene.view.bossRewardGroup.activeSelf);
        Assert.Equal("Special Level 1 CLEARED", GameScene.view.bossRewardText.text);

        Play.Do("send GameScene OnBossRewardBtnDown");

        // The reward button both equips that knife and moves on to index 9.
        Play.Until(() => Play.Db.nowStageOrder == 9 && Play.Ready(), 600);
        Assert.Equal(knife, Play.Db.selectedKnifeFrame);
        Assert.False(GameScene.view.bossRewardGroup.activeSelf);
    }

    [Theory]
    [InlineData("OnBossExitBtnDown", false)]
    [InlineData("OnBossGoShopBtnDown", true)]
    public void BossRewardPanelExitAndShopButtons(string button, bool storeOpens)
    {
        // Starts directly on the boss stage at index 8.
        Play.StartPlay(8);
        int knife = Play.Db.selectedKnifeFrame;
        Play.ThrowAllIntoFruit();
        Play.Until(StayInScene.BossReward, 600);

        // Allows 300 frames after the button for the panel to close and for the store or the next
        // stage to open.
        Play.Do("send GameScene " + button, "frames 300");

        Assert.Equal(storeOpens, GameStatus.isStoreShowing);
        Assert.Equal(9, Play.Db.nowStageOrder);
        // Neither button equips the boss knife, unlike OnBossRewardBtnDown.
        Assert.Equal(knife, Play.Db.selectedKnifeFrame);
        Assert.False(GameScene.view.bossRewardGroup.activeSelf);
        Play.Do("key Escape"); // the back key acts on the store or the next stage
        // With the store open, Escape closes it and the menu stays shut; without the store, Escape
        // opens the pause menu.
        Play.Until(() => !GameStatus.isStoreShowing && GameStatus.isMenuShowing != storeOpens);
    }

    [Fact]
    public void GimmickIntroCardShowsOnEnteringItsStageAndOkClosesIt()
    {
        // Index 3 is cleared to enter index 4, whose card introduces the direction and speed
        // changes.
        Play.StartPlay(3);
        Play.ThrowAllIntoFruit();

        Play.Until(StayInScene.Intro, 600); // stage 5: the speed/direction switch
        Assert.True(GameScene.view.stageIntroGroup.activeSelf);
        Assert.Contains("change rotation direction or speed periodically", StageIntro.instance.introText.text);
        Assert.True(StageIntro.instance.reverseGroup.activeSelf);

        Play.Do("send StageIntro OnIntroOkBtnDown");

        // OK closes the card, and index 4 must become playable within 300 frames.
        Play.Until(() => Play.Db.nowStageOrder == 4 && Play.Ready(), 300);
        Assert.False(GameScene.view.stageIntroGroup.activeSelf);
        Assert.False(GameStatus.isIntroShowing);
    }

    [Fact]
    public void NearMissesShowRiskyText()
    {
        Play.StartPlay();
        Play.ThrowIntoFruit();
        // Two near misses in a row: the text counts them, first Risky! and then Risky x 2!.
        for (int n = 1; n <= 2; n++)
        {
            // the knife's near-miss collider passes a stuck knife's, then the knife enters the fruit
            Play.Throw();
            // The flying knife's CloseColider child meets a stuck knife's. Ten frames let the text
            // update before the check, and only then is the knife reported entering the fruit.
            Play.Do("trigger \"" + Play.Thrown + "/CloseColider\" \"Player Static/CloseColider\"", "frames 10");
            Assert.Equal(n == 1 ? "Risky!" : "Risky x 2!", GameScene.view.closeText.text);
            Play.Do("trigger \"" + Play.Thrown + "\" Target");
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
        // The Home case needs the title screen; the other cases need a running stage, which is
        // then paused or failed.
        if (scene == StayInScene.Home) Play.BootToTitle();
        else Play.StartPlay();
        if (scene == StayInScene.Menu) { Play.Do("key Escape"); Play.Until(StayInScene.Menu); }
        if (scene == StayInScene.Fail) { Play.HitAStuckKnife(); Play.Until(StayInScene.Fail); }

        Play.Do("key Escape");

        switch (scene)
        {
            case StayInScene.Game: // the pause menu opens
                Play.Until(StayInScene.Menu);
                Assert.True(GameStatus.isPause && GameStatus.isMenuShowing);
                break;
            case StayInScene.Menu: // it closes and play resumes
                Play.Until(() => !GameStatus.isMenuShowing && Play.Ready());
                break;
            case StayInScene.Fail: // the stage is retried
                // Allows 900 frames, since retrying from a fail sets the stage up again.
                Play.Until(() => !GameStatus.isFail && Play.Ready(), 900);
                Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
                break;
            case StayInScene.Home: // the app quits
                // Runs one frame so the quit request is registered.
                Play.Do("frames 1");
                Assert.True(EngineLoop.IsQuitting);
                break;
        }
    }

    [Fact]
    public void FirstPlayTutorialShowsUntilStageOneIsPassed()
    {
        Play.StartPlay();
        var tutorial = GameScene.view.tutorialGroup.self;
        Play.Until(() => tutorial.activeSelf, 60); // the hand shows half a second into play

        // Clearing stage 1 is what ends the tutorial.
        Play.ClearStage();

        // Gives the tutorial 120 frames to be removed.
        Play.Do("frames 120");
        Assert.True(tutorial == null); // destroyed
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void DevPanelClearsAndSkipsStagesInADevBuildOnly(bool devBuild)
    {
        // Set before booting so the boot sees it; Dispose clears it after the test.
        Environment.SetEnvironmentVariable("OG_DEV_MODE", devBuild ? "1" : null);
        Play.StartPlay();
        if (!devBuild)
        {
            Assert.Null(EngineLoop.FindObject("DevCanvas"));
            return;
        }
        // Adds 500 coins through the backdoor panel, then hides the panel before the dev canvas is
        // used.
        Play.OpenBackdoor("[ GameMgr ]");
        Play.Press("Add 500 Coins");
        Play.Do("send OGBackdoorPanel Hide");

        // The clear button advances from index 0 to 1 and raises the highest stage reached.
        Play.Do("send DevCanvas OnClearBtnDown");
        Play.Until(() => Play.Db.nowStageOrder == 1 && Play.Ready(), 900);
        Assert.Equal(1, Play.Db.highestStageOrderStay);

        // The test button skips to index 2, and coinHoldCount ends at 0 out of the 500 added.
        Play.Do("send DevCanvas OnTestBtnDown");
        Play.Until(() => Play.Db.nowStageOrder == 2 && Play.Ready(), 900);
        Assert.Equal(0, Play.Db.coinHoldCount);
    }
}
