using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests
{
    // The launch of a phone whose saved progress has stage 1 cleared (the store shows from then on) and holds coins,
    // then the player's tap on the title screen that starts play.
    static void BootWithSave(int coins, Action<GameDb> more = null)
    {
        Play.Boot(toGame: false);
        Play.Db.highestStageOrderStay = Play.Db.nowStageOrder = 1;
        Play.Db.coinHoldCount = coins;
        more?.Invoke(Play.Db);
        Play.Until(() => GameStatus.stayInScene == StayInScene.Home, 900);
        Play.Do("send HomeScene OnPointerUp");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Game && GameStatus.canShot && !GameStatus.isHomeShowing && !GameStatus.isPause);
    }

    // every knife of the stage thrown into the fruit (the physics report of each hit), then the next stage ready
    static int ClearStage()
    {
        int next = Play.Db.nowStageOrder + 1, hits = 0;
        for (; GameStatus.nowKnifeLeft > 0; hits++)
            Play.Do("send GameScene TapScreen", "frames 10", "trigger \"" + GameScene.model.lastUsedKnife.name + "\" Target");
        Play.Until(() => Play.Db.nowStageOrder == next && GameStatus.canShot && !GameStatus.isPause, 1200);
        return hits;
    }

    static void OpenStore()
    {
        Play.Do("send StoreCanvas OnStoreBtnDown");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Store);
    }

    static void OpenCoinShop()
    {
        Play.Do("send IapManager OnOpenBtnDown");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Iap);
    }

    // GameDb as the phone keeps it on disk once the OS sends the app to the background.
    static JObject Saved()
    {
        Play.Do("pause");
        var prefs = JObject.Parse(File.ReadAllText(Path.Combine(Play.DataPath, "PlayerPrefs.json")));
        return JObject.Parse((string)prefs["GameDb"]);
    }

    static string AlertTitle => Alert.instance.panel.activeSelf ? Alert.instance.titleText.text : null;

    // --- the jobs ---

    [Fact]
    public void StoreButtonOpensTheStoreBuiltFromTheItemListsAndRecordsASession()
    {
        BootWithSave(500);

        OpenStore();

        Assert.True(GameStatus.isStoreShowing);
        Assert.Equal(15, GameScene.storeView.fruitFrameList.Count);
        Assert.Equal(31, GameScene.storeView.knifeFrameList.Count);
        Assert.Equal(16, GameScene.storeView.wallFrameList.Count);
        Assert.Equal(TechMgr.Remote.Config.StoreBasePrice, GameScene.storeView.fruitFrameList[7].price);      // first in the shelf order
        Assert.Equal(TechMgr.Remote.Config.StoreBasePrice + 40, GameScene.storeView.fruitFrameList[11].price); // 14th: four steps of 10
        Assert.Equal(1, GameStatus.stageDataList[1].storeEnterCount);
        var session = (JArray)Saved()["storeSessionList"];
        Assert.Single(session);
        Assert.Equal(1, (int)session[0]["openOnStageNum"]);
    }

    [Fact]
    public void SelectingAnOwnedItemOnAnotherTabAppliesItToTheGame()
    {
        BootWithSave(0, db => db.bossRewardUnlockList[0] = true); // the first boss knife (knife frame 3) was won

        OpenStore();
        Play.Do("send StoreCanvas OnTagDown 1", "send StoreCanvas OnFrameDown 3", "send StoreCanvas OnSelectBtnDown");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Game);

        Assert.Equal(NowStoreTag.Knife, GameScene.storeModel.nowTag);
        Assert.False(GameStatus.isStoreShowing);
        Assert.Same(GameScene.view.knifeSetList[0].color[2], GameScene.view.playerKnife);
        var db = Saved();
        Assert.Equal(3, (int)db["selectedKnifeFrame"]);
        Assert.Equal(2, (int)db["nowKnifeOrder"]);
        Assert.Equal(3, (int)db["storeSessionList"][0]["knifeFrame_ChangeOrder"]);
    }

    [Fact]
    public void BuyingALockedItemWithCoinsTakesThePriceAndSellsIt()
    {
        BootWithSave(500);
        OpenStore();
        int price = GameScene.storeView.wallFrameList[3].price;

        Play.Do("send StoreCanvas OnTagDown 2", "send StoreCanvas OnFrameDown 3", "send StoreCanvas OnBuyBtnDown");

        var db = Saved();
        Assert.Equal(500 - price, (int)db["coinHoldCount"]);
        Assert.True((bool)db["isSoldWallFrame"][3]);
        Assert.Equal(3, (int)db["selectedWallFrame"]);
        Assert.Equal(2, (int)db["holdWallCount"]);
        Assert.Equal(new[] { 3 }, db["storeSessionList"][0]["wallFrame_BuyOrderList"].ToObject<int[]>());
        Assert.Equal("Wall", (string)db["itemAnalyticsList"][0]["itemType"]);
    }

    [Theory]
    [InlineData("send StoreCanvas OnExitBtnDown")]
    [InlineData("key Escape")]
    public void ExitingTheStoreResumesTheGame(string exit)
    {
        BootWithSave(0);
        OpenStore();

        Play.Do(exit);
        Play.Until(() => GameStatus.stayInScene == StayInScene.Game);

        Assert.False(GameStatus.isStoreShowing);
        Assert.False(GameStatus.isPause);
        Assert.True(GameScene.instance.MainCanvas.gameObject.activeSelf);
    }

    [Fact]
    public void CoinShopOpensAndClosesRecordingASession()
    {
        BootWithSave(70);

        OpenCoinShop();
        Assert.True(GameScene.view.iAPGroup.activeSelf);
        Play.Do("send IapManager OnCloseBtnDown");
        Play.Until(() => !GameScene.view.iAPGroup.activeSelf);

        Assert.Equal(StayInScene.Game, GameStatus.stayInScene);
        Assert.False(GameStatus.isPause);
        var session = (JArray)Saved()["iapSessionList"];
        Assert.Single(session);
        Assert.Equal(70, (int)session[0]["openOnHoldCoin"]);
    }

    [Fact]
    public void FreeCoinsVideoPaysTheVideoReward()
    {
        BootWithSave(10);
        OpenCoinShop();

        Play.Do("send IapManager OnItemBtnDown 0");
        Play.Until(() => Play.Db.coinHoldCount == 10 + OGTuner.globalParam.VideoRewardCoins && !GameScene.model.isGettingCoin);

        var db = Saved();
        Assert.Equal(35, (int)db["coinHoldCount"]);
        Assert.Equal(1, (int)db["todayVideoShowCount"]);
        Assert.True((bool)db["iapSessionList"][0]["isGetVideoReward"]);
    }

    [Fact]
    public void WormInTheThirdStoreVisitPaysTheWormRewardForAVideo()
    {
        BootWithSave(10);
        for (int i = 0; i < 2; i++)
        {
            OpenStore();
            Play.Do("send StoreCanvas OnExitBtnDown");
            Play.Until(() => GameStatus.stayInScene == StayInScene.Game);
        }
        OpenStore();
        Play.Until(() => GameScene.storeView.wormFreeCoinBtn.activeSelf);
        int reward = OGTuner.globalParam.WormRewardCoins;

        Play.Do("send StoreCanvas OnWormBtnDown");
        Play.Until(() => GameStatus.stayInScene == StayInScene.Worm);
        Play.Do("send GameScene OnWormYesBtnDown");
        Play.Until(() => Play.Db.wormSession[0].gotRewarded && !GameScene.model.isGettingCoin);

        Assert.False(GameScene.view.wormDialogPanel.self.activeSelf);
        var db = Saved();
        Assert.Equal(10 + reward, (int)db["coinHoldCount"]);
        Assert.True((bool)db["wormSession"][0]["isTapped"]);
        Assert.True((bool)db["wormSession"][0]["tappedBtn"]);
    }

    [Fact]
    public void PaidCoinPackGivesItsCoins()
    {
        BootWithSave(10);
        OpenCoinShop();
        Store.MarkPaid("coin_pack_2", ProductType.Consumable);

        Play.Do("send IapManager OnItemBtnDown 2");
        Play.Until(() => Play.Db.coinHoldCount == 10 + OGTuner.globalParam.IapCoinPackCoinsList[1] && !GameScene.model.isGettingCoin, 1200);

        var db = Saved();
        Assert.Equal(1010, (int)db["coinHoldCount"]);
        Assert.Equal(new[] { false, true, false, false }, db["iapSessionList"][0]["itemPurchaseList"].ToObject<bool[]>());
        Assert.Null(AlertTitle);
    }

    [Fact]
    public void KnifeHitsFillTheGiftBarThatPaysTheGiftCoins()
    {
        BootWithSave(0, db => db.highestStageOrderStay = db.nowStageOrder = 31); // past GiftShowFromStageNum, between bosses
        int hits = ClearStage() + ClearStage() + ClearStage(); // the bar shows at a stage's start, at most every 5 s until its goal is reached
        Play.Do("frames 150"); // the player takes a breath
        hits += ClearStage();
        Play.Until(() => !GameScene.model.isGettingCoin);

        Assert.Equal(OGTuner.globalParam.GiftBaseGoalShotCountReach[1], GiftMgr.instance.giftPokeGoal); // the first gift is paid, the next goal set
        Assert.Equal(hits - OGTuner.globalParam.GiftBaseGoalShotCountReach[0], GiftMgr.instance.giftKnifePoke);
        Assert.Equal(Play.Db.GiftRewardCoins, (int)Saved()["coinHoldCount"]);
    }

    [Fact]
    public void SkippingALevelForCoinsGoesToTheNextStage()
    {
        BootWithSave(50);
        int cost = GameStatus.skipCost;

        Play.Do("send Menu OnMenuBtnDown", "send Menu OnSkipBtnDown");
        Assert.Equal("Skip Level", AlertTitle);
        Play.Do("send Alert OnBtnDown 1");
        Play.Until(() => Play.Db.nowStageOrder == 2 && GameStatus.stayInScene == StayInScene.Game);

        var db = Saved();
        Assert.Equal(50 - cost, (int)db["coinHoldCount"]);
        Assert.Equal(1, (int)db["skipCount"]);
        Assert.Equal(2, (int)db["highestStageOrderStay"]);
        Assert.Equal(0, GameStatus.stageDataList[1].skipOnAttempt);
    }

    [Fact]
    public void StoreBadgeCountsTheLockedItemsTheCoinsCanBuy()
    {
        BootWithSave(90); // the cheapest locked items cost 100
        Assert.False(GameScene.storeView.noticeObj.activeSelf);

        OpenCoinShop();
        Play.Do("send IapManager OnItemBtnDown 0");
        Play.Until(() => Play.Db.coinHoldCount == 115 && !GameScene.model.isGettingCoin);

        Assert.True(GameScene.storeView.noticeObj.activeSelf);
        Assert.Equal("1", GameScene.storeView.noticeText.text);
    }

    // --- rules and branches ---

    [Theory]
    [InlineData("store")]
    [InlineData("skip")]
    public void TooFewCoinsOpenTheCoinShopAndTakeNothing(string what)
    {
        BootWithSave(5);
        if (what == "store")
        {
            OpenStore();
            Play.Do("send StoreCanvas OnTagDown 0", "send StoreCanvas OnFrameDown 7", "send StoreCanvas OnBuyBtnDown");
        }
        else Play.Do("send Menu OnMenuBtnDown", "send Menu OnSkipBtnDown", "send Alert OnBtnDown 1");

        Play.Until(() => GameStatus.stayInScene == StayInScene.Iap);
        Assert.Equal(5, Play.Db.coinHoldCount);
        Assert.False(Play.Db.isSoldFruitFrame[7]);
        Assert.Equal(1, Play.Db.nowStageOrder);
        Assert.Single(Play.Db.iapSessionList);
    }

    [Fact]
    public void LockedBossKnifeShowsHowToWinItInsteadOfSelling()
    {
        BootWithSave(500);
        OpenStore();

        Play.Do("send StoreCanvas OnTagDown 1", "send StoreCanvas OnFrameDown 3");

        Assert.Equal("Locked", AlertTitle);
        Assert.Equal("Clear level " + OGTuner.globalParam.BossShowInStageNumList[0] + " (Special Level 1) to unlock this knife for free!", Alert.instance.messageText.text);
        Assert.Equal(500, Play.Db.coinHoldCount);
        Assert.False(Play.Db.isSoldKnifeFrame[3]);
    }

    [Fact]
    public void VideoLimitOfTheDayStopsFreeCoins()
    {
        var today = DateTime.UtcNow;
        BootWithSave(0, db => // one video short of the day's limit, today (the game's day key)
        {
            db.todayVideoShowCount = TechMgr.Remote.Config.AdVideoWatchLimitPerDay - 1;
            db.videoLimitDateTimeDay = today.Year * 365 + today.Month * 30 + today.Day;
        });
        OpenCoinShop();
        Play.Do("send IapManager OnItemBtnDown 0");
        Play.Until(() => Play.Db.coinHoldCount == OGTuner.globalParam.VideoRewardCoins && !GameScene.model.isGettingCoin);

        Play.Do("send IapManager OnItemBtnDown 0", "frames 30");

        Assert.Equal("Video Unavailable", AlertTitle);
        Assert.StartsWith("No video is available for today.", Alert.instance.messageText.text);
        Play.Do("frames 120");
        Assert.Equal(OGTuner.globalParam.VideoRewardCoins, Play.Db.coinHoldCount);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(4)]
    public void UnpaidPurchaseFailsAndGivesNothing(int item)
    {
        BootWithSave(10);
        OpenCoinShop();

        Play.Do("send IapManager OnItemBtnDown " + item, "frames 120");

        Assert.Equal("Fail to Purchase", AlertTitle);
        Assert.Equal(10, Play.Db.coinHoldCount);
        Assert.True(Play.Db.enableAds);
        Assert.DoesNotContain(true, Play.Db.iapSessionList[0].itemPurchaseList);
    }

    [Fact]
    public void PaidRemoveAdsTurnsAdsOffAndHidesTheBanner()
    {
        BootWithSave(10, db => db.highestStageOrderStay = db.nowStageOrder = 5); // banners show from stage 3 on
        ClearStage(); // the banner loads at the next stage and shows at the one after
        ClearStage();
        Assert.True(AppLovin.IsBannerShowing);
        OpenCoinShop();
        Store.MarkPaid("remove_ads");

        Play.Do("send IapManager OnItemBtnDown 4", "frames 10");

        Assert.False(AppLovin.IsBannerShowing);
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), IapManager.instance.itemBtnList[4].GetComponent<UnityEngine.UI.Image>().color);
        var db = Saved();
        Assert.False((bool)db["enableAds"]);
        Assert.True((bool)db["iapSessionList"][0]["itemPurchaseList"][3]);
    }

    [Theory]
    [InlineData(false, "Fail to Restore Purchase")]
    [InlineData(true, "Restore Purchase Successful")]
    public void RestoreReportsItsResult(bool paid, string title)
    {
        BootWithSave(10);
        OpenCoinShop();
        if (paid) Store.MarkPaid("remove_ads");

        Play.Do("send IapManager OnItemBtnDown 5", "frames 10");

        Assert.Equal(title, AlertTitle);
        Assert.Equal(!paid, Play.Db.enableAds);
    }
}
