/*
 * Exercises the menus and panels around play: the backdoor panel opened by a knob drag, the pause
 * menu's options, level select, the title screen drag, the share photo offer, the retry notice and
 * the level menu bubble. Each test boots through Play and sends pointer positions and button
 * handlers as host commands. It then checks GameStatus, the saved GameDb and the Text components
 * on screen. Shown scans the active Text objects for an exact match, so a label counts only when
 * its object is active and its text is equal.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static Audios Audio => GameMgr.Instance.Audios;
    /// <summary>
    /// Looked up on each use, because every test boots a new scene.
    /// </summary>
    static OGBackdoorPanelScript Panel => UnityEngine.Object.FindObjectOfType<OGBackdoorPanelScript>();
    static bool Shown(string text) => UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text);

    [Fact]
    public void KnobGestureOpensTheBackdoorWhoseButtonsRunTheirActions()
    {
        Play.StartPlay();
        int coins = Play.Db.coinHoldCount;

        // The two drags add up to 900 + 600 = 1500 units of movement, which opens the panel; a
        // single 1499-unit drag in the next test does not.
        Play.Do("pointer 0 0", "send OGBackdoorKnob OnKnobPointerDown", "pointer 900 0", "send OGBackdoorKnob OnKnobDrag", "pointer 900 600", "send OGBackdoorKnob OnKnobDrag");
        Assert.True(Panel.view.activeSelf);
        Assert.True(Shown("[ GameMgr ]") && Shown("[ OGDatastore ]") && Shown("[ OGRateUs ]"));
        // A plug-in's buttons stay hidden until its title is clicked.
        Assert.False(Shown("Add 500 Coins"));

        Play.Do("send \"[ GameMgr ]\" OnTitleClick", "send \"Add 500 Coins\" Press", "send \"Unlock All Stage\" Press");
        Assert.Equal(coins + 500, Play.Db.coinHoldCount);
        // Unlock All Stage sets the highest reached index to the last stage, stageMaxNum - 1.
        Assert.Equal(OGTuner.globalParam.stageMaxNum - 1, Play.Db.highestStageOrderStay);
        Assert.Equal("Command Sent", Panel.statusText.text);

        // A second click on the title folds the buttons again.
        Play.Do("send \"jump to final Stage\" Press", "send \"[ GameMgr ]\" OnTitleClick");
        Assert.False(Shown("Add 500 Coins"));

        Play.Do("send OGBackdoorPanel Hide");
        Assert.False(Panel.view.activeSelf);

        // the unlocked stages play in this launch: the menu opens on the final stage and steps back to the one before
        Play.Do("send Menu OnMenuBtnDown", "frames 40");
        // GameDb counts this opening of the pause menu.
        Assert.Equal(1, Play.Db.menuShowCount);
        // Stepping down once from the final stage and closing the menu sets up index stageMaxNum -
        // 2.
        Play.Do("send Menu OnStageBtnDown false", "send Menu OnStageBtnUp false", "send Menu OnCancel true");
        Play.Until(Play.Ready, 900);
        Assert.Equal(OGTuner.globalParam.stageMaxNum - 2, Play.Db.nowStageOrder);
        Assert.True(GameScene.view.leftCount.activeSelf);
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
    }

    [Fact]
    public void KnobGestureShortOfItsDistanceKeepsTheBackdoorShut()
    {
        Play.Boot();

        // A single drag of 1499 units, one short of the 1500 that the previous test reaches.
        Play.Do("pointer 0 0", "send OGBackdoorKnob OnKnobPointerDown", "pointer 1499 0", "send OGBackdoorKnob OnKnobDrag");

        Assert.False(Panel.view.activeSelf);
    }

    [Fact]
    public void BackdoorResetDeletesTheSavedGameAndQuits()
    {
        Play.Boot();
        // Pause and resume write GameDb into the prefs file, so the reset has saved data to
        // delete.
        Play.Do("pause", "resume");
        Assert.Contains("GameDb", File.ReadAllText(Play.PrefsFile));

        Play.OpenBackdoor("[ GameMgr ]");
        // The reset must both remove GameDb from the prefs file and request a quit; both are
        // checked without running any frames.
        Play.Press("Reset all Game Data & Reload");

        Assert.True(EngineLoop.IsQuitting);
        Assert.DoesNotContain("GameDb", File.ReadAllText(Play.PrefsFile));
    }

    [Fact]
    public void PauseMenuPausesSwitchesSoundOpensRateFacebookAndCreditsAndResumes()
    {
        Play.StartPlay();

        Play.Do("send Menu OnMenuBtnDown", "frames 40");
        Assert.True(GameStatus.isPause);
        Assert.Equal(StayInScene.Menu, GameStatus.stayInScene);
        Assert.Equal(1, Play.Db.menuShowCount);

        // Cleared so that the URL checks see only what these option buttons open.
        Application.lastOpenedURL = null;
        // Options 1 to 3 turn off music and sound effects and open the store rating page.
        Play.Do("send Menu OnOptionBtnDown 1", "send Menu OnOptionBtnUp 1", "send Menu OnOptionBtnDown 2", "send Menu OnOptionBtnUp 2",
                "send Menu OnOptionBtnDown 3", "send Menu OnOptionBtnUp 3");
        Assert.False(Audio.isBgmEnabled() || Play.Db.enableBgm);
        Assert.False(Audio.isSfxEnabled() || Play.Db.enableSfx);
        // PauseAll followed by ResumeAll must not restart sources that were switched off.
        Play.Do("send GameMgr PauseAll", "send GameMgr ResumeAll");
        Assert.DoesNotContain(Audio.AudioSources, s => s.isPlaying); // what is switched off stays off
        Assert.StartsWith("https://market.android.com/details?id=", Application.lastOpenedURL);

        int coins = Play.Db.coinHoldCount;
        // Option 4 opens the social page and grants FBRewardCoins; the reward is waited for
        // because it may arrive frames later, and isAlreadyGetFBReward records it.
        Play.Do("send Menu OnOptionBtnDown 4", "send Menu OnOptionBtnUp 4");
        Assert.StartsWith("https://www.facebook.com/", Application.lastOpenedURL);
        Play.Until(() => Play.Db.coinHoldCount == coins + OGTuner.globalParam.FBRewardCoins);
        Assert.True(Play.Db.isAlreadyGetFBReward);

        // Option 5 opens the credits. Sixty frames in, the scroll position sits between 0.8 and
        // 0.99, so the list has started moving down from the top, which is 1.
        Play.Do("send Menu OnOptionBtnDown 5", "send Menu OnOptionBtnUp 5", "frames 60");
        Assert.Equal(StayInScene.Credits, GameStatus.stayInScene);
        Assert.InRange(GameScene.view.creditsPanel.GetComponent<ScrollRect>().verticalNormalizedPosition, 0.8f, 0.99f);
        Play.Do("send Menu OnCreditsBtnClick");
        Assert.False(GameScene.view.creditsPanel.activeSelf);

        // Closing the menu resumes play, and both sound flags stay off in what the game saved.
        Play.Do("send Menu OnCancel true", "frames 40");
        Assert.False(GameStatus.isPause);
        Assert.Equal(StayInScene.Game, GameStatus.stayInScene);
        Assert.False((bool)Play.Prefs()["enableBgm"] || (bool)Play.Prefs()["enableSfx"]);

        // Option 0 leaves play for the title screen.
        Play.Do("send Menu OnMenuBtnDown", "frames 40", "send Menu OnOptionBtnDown 0", "send Menu OnOptionBtnUp 0");
        Play.Until(StayInScene.Home);
        Assert.True(GameStatus.isHomeShowing);
        Assert.False(GameStatus.isMenuShowing);
    }

    [Fact]
    public void LevelSelectStepsAndRepeatsWithinTheReachedStagesThenSetsUpTheChosenOne()
    {
        Play.StartPlay();
        // Four clears without waiting for Ready, because clearing index 3 leads to index 4's intro
        // card. The card is closed next, before one more clear reaches index 5.
        for (int i = 0; i < 4; i++) Play.ClearStage(false);
        Play.Until(StayInScene.Intro);
        Play.Do("send StageIntro OnIntroOkBtnDown");
        Play.ClearStage();

        // Stepping up at the highest reached index, 5, keeps the order at 5.
        Play.Do("send Menu OnMenuBtnDown", "frames 40", "send Menu OnStageBtnDown true", "send Menu OnStageBtnUp true");
        Assert.Equal(5, Play.Db.nowStageOrder);

        // Holding down for 60 frames repeats the step down to index 0, shown as stage 1, and goes
        // no lower.
        Play.Do("send Menu OnStageBtnDown false", "frames 60", "send Menu OnStageBtnUp false");
        Assert.Equal(0, Play.Db.nowStageOrder);
        Assert.Equal("1", Menu.instance.stageNumberObj.GetComponent<Text>().text);

        Play.Do("send Menu OnStageBtnDown true", "send Menu OnStageBtnUp true", "send Menu OnCancel true");
        Play.Until(Play.Ready);
        // The chosen index 1 is set up while the highest reached stays 5, and the view shows it as
        // stage 2.
        Assert.Equal((1, 5), (Play.Db.nowStageOrder, Play.Db.highestStageOrderStay));
        Assert.Equal(Play.Stage.knifeLeft, GameStatus.nowKnifeLeft);
        Assert.Equal("2", GameScene.view.stageNumberText.text);
    }

    [Theory]
    [InlineData(100, 1800, 1)]
    [InlineData(1000, 100, -1)]
    public void HomeScreenDragPicksTheSpinAndReleaseStartsTheGame(float x, float y, int spin)
    {
        Play.BootToTitle();

        // The drag position picks the spin, and the release starts the game: (100, 1800) gives a
        // positive spin and (1000, 100) a negative one.
        Play.Do("pointer " + x + " " + y, "send HomeScene OnPointerDrag", "send HomeScene OnPointerUp");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Game && !GameStatus.isHomeShowing);

        Assert.Equal(spin, Math.Sign(MainGame.nowRotateSpeed));
        Assert.True(GameStatus.canRotate && GameStatus.canLoadBanner);
        // Runs one frame so the title scene object is destroyed.
        Play.Do("frames 1");
        Assert.Null(EngineLoop.FindObject("HomeScene"));
    }

    [Fact]
    public void HardWonStageOffersTheSharePhotoAndConfirmSharesTheScreenshotForCoins()
    {
        Play.StartPlay(4); // stage 5: the share photo is offered from there on (the live config's ShareShowFromStageNum)
        // ShareShowFailCount is read from GameDb; the offer needs more fails on the stage than
        // this count.
        int stage = Play.Db.nowStageOrder, shareFails = Play.Db.ShareShowFailCount, coins = Play.Db.coinHoldCount;
        Play.FailAndRetry(shareFails + 1);

        Play.ClearStage(false);
        // The offer shows after the clear and records one session.
        Play.Until(() => GameScene.view.shareGroup.panel.activeSelf && Play.Db.shareSessionList.Count == 1);
        Play.Do("send GameScene OnShareConfirmBtnDown");
        // Confirm closes the panel and pays ShareRewardCoins within 900 frames.
        Play.Until(() => !GameScene.view.shareGroup.panel.activeSelf && Play.Db.coinHoldCount == coins + OGTuner.globalParam.ShareRewardCoins, 900);

        string png = Path.Combine(Play.DataPath, "Screenshot.png");
        // The share goes out as a logged native Android call that carries the screenshot path, and
        // the file is written to the data folder.
        Assert.Contains(Play.Log, l => l.StartsWith("[Android] com.rentelor.OGNativeHelper.ShareCustomImage(") && l.Contains(png));
        Assert.True(File.Exists(png));
        var session = Play.Db.shareSessionList[0];
        Assert.True(session.response);
        // The session records the stage and the number of fails that led to the offer.
        Assert.Equal((stage, shareFails + 1), (session.stageOrder, session.failCount));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void SharePhotoNeedsMoreFailsThanItsCountAndCancelClosesItUnpaid(int failsOver, bool offered)
    {
        Play.StartPlay(4);
        int shareFails = Play.Db.ShareShowFailCount, coins = Play.Db.coinHoldCount;
        // failsOver 0 gives exactly ShareShowFailCount fails, which is not enough; 1 gives one
        // more, and the photo is offered.
        Play.FailAndRetry(shareFails + failsOver);

        Play.ClearStage(false);
        Play.Do("frames 60");
        Assert.Equal(offered, GameScene.view.shareGroup.panel.activeSelf);
        Play.Do("send GameScene OnShareCancelBtnDown");
        Play.Until(() => !GameStatus.isSharePhotoShowing && Play.Ready());

        Assert.False(GameScene.view.shareGroup.panel.activeSelf);
        Assert.Equal(coins, Play.Db.coinHoldCount);
        Assert.Equal(offered ? 1 : 0, Play.Db.shareSessionList.Count(s => !s.response));
        // A declined offer raises ShareShowFailCount by 3, so the next offer needs more fails;
        // with no offer the count stays the same.
        Assert.Equal(shareFails + (offered ? 3 : 0), Play.Db.ShareShowFailCount);
    }

    [Theory]
    [InlineData(8, false)]
    [InlineData(9, true)]
    public void RetryShowsTheAttemptCountAndSkipNoticeOnTheTenthAttempt(int failsBefore, bool shown)
    {
        Play.StartPlay();

        // failsBefore + 1 fail-and-retry rounds: nine rounds show neither the notice nor the
        // dialog, while ten show the 10th attempt notice and the Skip Level dialog.
        Play.FailAndRetry(failsBefore + 1);

        Assert.Equal(shown, Shown("10th attempt"));
        Assert.Equal(shown, GameScene.view.menuGroup.dialog.activeSelf && Shown("Skip Level?"));
    }

    [Fact]
    public void ClearingAStageWithCoinsLeftShowsTheLevelMenuBubble()
    {
        Play.StartPlay();

        // Three clears show no bubble. The fourth leads to index 4's intro card, leaving coins
        // unearned at index 3, and raises the bubble.
        for (int i = 0; i < 3; i++) Play.ClearStage();
        Assert.False(GameScene.view.menuGroup.dialog.activeSelf);
        Play.ClearStage(false);
        Play.Until(StayInScene.Intro);

        Assert.True(GameStatus.stageDataList[3].coinLeft > 0);
        Assert.True(GameScene.view.menuGroup.dialog.activeSelf && Shown("Level Menu"));
        // GameDb counts how many times the bubble has shown.
        Assert.Equal(1, Play.Db.menuBtnDialogShowCount);
    }
}
