using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// Play starts at stage 2 (Play.StartPlay(1, coins)): the store shows once stage 1 is cleared.
public class StoreTests
{
    static void OpenStore()
    {
        Play.Do("send StoreCanvas OnStoreBtnDown");
        Play.Until(StayInScene.Store);
    }

    static void OpenCoinShop()
    {
        Play.Do("send IapManager OnOpenBtnDown");
        Play.Until(StayInScene.Iap);
    }

    // --- the jobs ---

    [Fact]
    public void StoreButtonOpensTheStoreBuiltFromTheItemListsAndRecordsASession()
    {
        Play.StartPlay(1, 500);

        OpenStore();

        Assert.True(GameStatus.isStoreShowing);
        Assert.Equal(15, GameScene.storeView.fruitFrameList.Count);
        Assert.Equal(31, GameScene.storeView.knifeFrameList.Count);
        Assert.Equal(16, GameScene.storeView.wallFrameList.Count);
        Assert.Equal(TechMgr.Remote.Config.StoreBasePrice, GameScene.storeView.fruitFrameList[7].price);      // first in the shelf order
        Assert.Equal(TechMgr.Remote.Config.StoreBasePrice + 40, GameScene.storeView.fruitFrameList[11].price); // 14th: four steps of 10
        // The visit is counted on the data of stage 1, the stage in play.
        Assert.Equal(1, GameStatus.stageDataList[1].storeEnterCount);
        var session = (JArray)Play.Saved()["storeSessionList"];
        Assert.Single(session);
        // openOnStageNum records the 0-based stage order, which is 1 here.
        Assert.Equal(1, (int)session[0]["openOnStageNum"]);
    }

    [Fact]
    public void SelectingAnOwnedItemOnAnotherTabAppliesItToTheGame()
    {
        Play.StartPlay(1, setup: db => db.bossRewardUnlockList[0] = true); // the first boss knife (knife frame 3) was won

        OpenStore();
        // Tab 1 holds the knives. Selecting needs the item to be owned, which the boss reward
        // provides.
        Play.Do("send StoreCanvas OnTagDown 1", "send StoreCanvas OnFrameDown 3", "send StoreCanvas OnSelectBtnDown");
        Play.Until(StayInScene.Game);

        Assert.Equal(NowStoreTag.Knife, GameScene.storeModel.nowTag);
        Assert.False(GameStatus.isStoreShowing);
        // Frame 3 is saved as knife order 2, and the game's knife becomes colour 2 of the first
        // knife set.
        Assert.Same(GameScene.view.knifeSetList[0].color[2], GameScene.view.playerKnife);
        var db = Play.Saved();
        Assert.Equal(3, (int)db["selectedKnifeFrame"]);
        Assert.Equal(2, (int)db["nowKnifeOrder"]);
        Assert.Equal(3, (int)db["storeSessionList"][0]["knifeFrame_ChangeOrder"]);
    }

    [Fact]
    public void BuyingALockedItemWithCoinsTakesThePriceAndSellsIt()
    {
        Play.StartPlay(1, 500);
        OpenStore();
        int price = GameScene.storeView.wallFrameList[3].price;

        Play.Do("send StoreCanvas OnTagDown 2", "send StoreCanvas OnFrameDown 3", "send StoreCanvas OnBuyBtnDown");

        var db = Play.Saved();
        Assert.Equal(500 - price, (int)db["coinHoldCount"]);
        Assert.True((bool)db["isSoldWallFrame"][3]);
        Assert.Equal(3, (int)db["selectedWallFrame"]);
        // A new player has holdWallCount 1, so one wall bought makes it 2.
        Assert.Equal(2, (int)db["holdWallCount"]);
        // The session lists the frame bought.
        Assert.Equal(new[] { 3 }, db["storeSessionList"][0]["wallFrame_BuyOrderList"].ToObject<int[]>());
        Assert.Equal("Wall", (string)db["itemAnalyticsList"][0]["itemType"]);
    }

    [Theory]
    [InlineData("send StoreCanvas OnExitBtnDown")]
    [InlineData("key Escape")]
    [InlineData("send IapManager OnOpenBtnDown", "frames 30", "send IapManager OnCloseBtnDown", "frames 30", "key Escape")] // the coin shop opened over the store
    public void ExitingTheStoreResumesTheGame(params string[] exit)
    {
        Play.StartPlay(1);
        OpenStore();

        Play.Do(exit);
        Play.Until(StayInScene.Game);

        Assert.False(GameStatus.isStoreShowing);
        Assert.False(GameStatus.isPause);
        Assert.True(GameScene.instance.MainCanvas.gameObject.activeSelf);
        Assert.True(GameScene.storeView.enterBtn.activeInHierarchy); // the store button stays for the next visit
    }

    [Fact]
    public void StoreButtonTutorialShowsOnceTheCoinsBuyAnItemUntilTheStoreOpens()
    {
        // Play starts one video short of 100 coins, so the video reward makes exactly 100.
        Play.StartPlay(1, 100 - OGTuner.globalParam.VideoRewardCoins); // the cheapest locked items cost 100
        Assert.False(GameScene.view.storeBtnLight.activeSelf || GameScene.storeView.btnNotice.activeSelf);
        OpenCoinShop();
        Play.Do("send IapManager OnItemBtnDown 0");
        Play.Until(() => Play.Db.coinHoldCount == 100 && !GameScene.model.isGettingCoin);
        Play.Do("send IapManager OnCloseBtnDown");

        Play.ClearStage(false); // the next stage starts with the tutorial
        Play.Until(() => GameScene.view.storeBtnLight.activeInHierarchy && GameScene.storeView.btnNotice.activeInHierarchy);
        Assert.True(GameScene.view.storeBtnTutorialMask.activeInHierarchy);
        OpenStore();

        // Opening the store ends the tutorial and turns off both the light and the mask.
        Play.Until(() => !GameScene.view.storeBtnLight.activeSelf && !GameScene.view.storeBtnTutorialMask.activeSelf);
    }

    [Theory]
    [InlineData(3, true)]  // a new player: the price bubble fades as the list moves
    [InlineData(4, false)] // a player who has bought an item: it stays
    public void DraggingTheItemListFadesThePriceBubbleWhileThePlayerHoldsThreeItems(int holding, bool fades)
    {
        // The player holds holdWallCount + 2 items. Holding 3 sets holdWallCount to 1, as a new
        // player has; holding 4 sets it to 2, as after one wall purchase.
        Play.StartPlay(1, setup: db => db.holdWallCount = holding - 2);
        OpenStore();

        Play.Do("drag scrollView 0 40");

        Assert.Equal(fades, GameScene.storeModel.isDialogBoxHiding);
    }

    [Fact]
    public void CoinShopOpensAndClosesRecordingASession()
    {
        Play.StartPlay(1, 70);

        OpenCoinShop();
        Assert.True(GameScene.view.iAPGroup.activeSelf);
        Play.Do("send IapManager OnCloseBtnDown");
        Play.Until(() => !GameScene.view.iAPGroup.activeSelf);

        Assert.Equal(StayInScene.Game, GameStatus.stayInScene);
        Assert.False(GameStatus.isPause);
        var session = (JArray)Play.Saved()["iapSessionList"];
        Assert.Single(session);
        // openOnHoldCoin records the coins held when the shop opened.
        Assert.Equal(70, (int)session[0]["openOnHoldCoin"]);
    }

    [Fact]
    public void FreeCoinsVideoPaysTheVideoRewardAndTheStoreBadgeCountsWhatTheCoinsBuy()
    {
        Play.StartPlay(1, 90); // the cheapest locked items cost 100
        Assert.False(GameScene.storeView.noticeObj.activeSelf);
        OpenCoinShop();

        Play.Do("send IapManager OnItemBtnDown 0");
        // The coins arrive with an animation, so the wait also requires isGettingCoin to be over.
        Play.Until(() => Play.Db.coinHoldCount == 90 + OGTuner.globalParam.VideoRewardCoins && !GameScene.model.isGettingCoin);

        Assert.True(GameScene.storeView.noticeObj.activeSelf);
        // With 115 coins the badge counts one item within reach.
        Assert.Equal("1", GameScene.storeView.noticeText.text);
        var db = Play.Saved();
        // 90 + VideoRewardCoins = 115, so the video pays 25 under this config.
        Assert.Equal(115, (int)db["coinHoldCount"]);
        Assert.Equal(1, (int)db["todayVideoShowCount"]);
        Assert.True((bool)db["iapSessionList"][0]["isGetVideoReward"]);
    }

    [Fact]
    public void WormInTheThirdStoreVisitPaysTheWormRewardForAVideo()
    {
        Play.StartPlay(1, 10);
        for (int i = 0; i < 2; i++)
        {
            OpenStore();
            // The worm button stays hidden on the first two visits.
            Assert.False(GameScene.storeView.wormFreeCoinBtn.activeInHierarchy);
            Play.Do("send StoreCanvas OnExitBtnDown");
            Play.Until(StayInScene.Game);
        }
        OpenStore();
        Play.Until(() => GameScene.storeView.wormFreeCoinBtn.activeSelf);
        int reward = OGTuner.globalParam.WormRewardCoins;

        Play.Do("send StoreCanvas OnWormBtnDown");
        Play.Until(StayInScene.Worm);
        Play.Do("send GameScene OnWormYesBtnDown");
        // The worm reward is paid only after the player answers yes in the worm dialog.
        Play.Until(() => Play.Db.wormSession[0].gotRewarded && !GameScene.model.isGettingCoin);

        Assert.False(GameScene.view.wormDialogPanel.self.activeSelf);
        var db = Play.Saved();
        Assert.Equal(10 + reward, (int)db["coinHoldCount"]);
        Assert.True((bool)db["wormSession"][0]["isTapped"]);
        Assert.True((bool)db["wormSession"][0]["tappedBtn"]);
    }

    [Fact]
    public void PaidCoinPackGivesItsCoins()
    {
        Play.StartPlay(1, 10);
        OpenCoinShop();
        // Marked paid before the press, so the store confirms the purchase.
        Store.MarkPaid("coin_pack_2", ProductType.Consumable);

        // Button 2 sells coin_pack_2, which is recorded at itemPurchaseList index 1. The list
        // index is the button index minus one.
        Play.Do("send IapManager OnItemBtnDown 2");
        Play.Until(() => Play.Db.coinHoldCount == 10 + OGTuner.globalParam.IapCoinPackCoinsList[1] && !GameScene.model.isGettingCoin, 1200);

        var db = Play.Saved();
        // 10 + IapCoinPackCoinsList[1] = 1010, so this pack gives 1000 here.
        Assert.Equal(1010, (int)db["coinHoldCount"]);
        Assert.Equal(new[] { false, true, false, false }, db["iapSessionList"][0]["itemPurchaseList"].ToObject<bool[]>());
        Assert.Null(Play.AlertTitle);
    }

    [Fact]
    public void KnifeHitsFillTheGiftBarThatPaysTheGiftCoins()
    {
        Play.StartPlay(31); // past GiftShowFromStageNum, between bosses
        int hits = Play.ClearStage() + Play.ClearStage() + Play.ClearStage(); // the bar shows at a stage's start, at most every 5 s until its goal is reached
        Play.Do("frames 150"); // the player takes a breath
        hits += Play.ClearStage();
        Play.Until(() => !GameScene.model.isGettingCoin);

        Assert.Equal(OGTuner.globalParam.GiftBaseGoalShotCountReach[1], GiftMgr.instance.giftPokeGoal); // the first gift is paid, the next goal set
        // Hits past the first goal carry over toward the next one.
        Assert.Equal(hits - OGTuner.globalParam.GiftBaseGoalShotCountReach[0], GiftMgr.instance.giftKnifePoke);
        // Play started with 0 coins, so the saved total is exactly the gift.
        Assert.Equal(Play.Db.GiftRewardCoins, (int)Play.Saved()["coinHoldCount"]);
    }

    [Fact]
    public void SkippingALevelForCoinsGoesToTheNextStage()
    {
        Play.StartPlay(0, 50); // a fresh phone's first stage: the store has not been set up yet
        int cost = GameStatus.skipCost;

        Play.Do("send Menu OnMenuBtnDown", "send Menu OnSkipBtnDown");
        Assert.Equal("Skip Level", Play.AlertTitle);
        // Button 1 of the alert confirms the skip.
        Play.Do("send Alert OnBtnDown 1");
        Play.Until(() => Play.Db.nowStageOrder == 1 && Play.Ready());

        var db = Play.Saved();
        Assert.Equal(50 - cost, (int)db["coinHoldCount"]);
        Assert.Equal(1, (int)db["skipCount"]);
        Assert.Equal(1, (int)db["highestStageOrderStay"]);
        // The skip came with no failed attempts on stage 0.
        Assert.Equal(0, GameStatus.stageDataList[0].skipOnAttempt);
    }

    // --- rules and branches ---

    [Theory]
    [InlineData("store")]
    [InlineData("skip")]
    public void TooFewCoinsOpenTheCoinShopAndTakeNothing(string what)
    {
        // Five coins buy neither the base-price fruit nor the skip.
        Play.StartPlay(1, 5);
        if (what == "store")
        {
            OpenStore();
            // Tab 0, frame 7 is the fruit at the base price, first in the shelf order.
            Play.Do("send StoreCanvas OnTagDown 0", "send StoreCanvas OnFrameDown 7", "send StoreCanvas OnBuyBtnDown");
        }
        else Play.Do("send Menu OnMenuBtnDown", "send Menu OnSkipBtnDown", "send Alert OnBtnDown 1");

        Play.Until(StayInScene.Iap);
        Assert.Equal(5, Play.Db.coinHoldCount);
        Assert.False(Play.Db.isSoldFruitFrame[7]);
        // The skip did not happen, so play stays on stage 1.
        Assert.Equal(1, Play.Db.nowStageOrder);
        // Falling short opens the coin shop, which records one session.
        Assert.Single(Play.Db.iapSessionList);
    }

    [Fact]
    public void LockedBossKnifeShowsHowToWinItInsteadOfSelling()
    {
        Play.StartPlay(1, 500);
        OpenStore();

        Play.Do("send StoreCanvas OnTagDown 1", "send StoreCanvas OnFrameDown 2", "frames 30"); // a knife for coins: its price and Buy show
        // Frame 3 is the boss knife, not yet won here.
        Play.Do("send StoreCanvas OnFrameDown 3", "frames 30");

        Assert.Equal(-560f, GameScene.storeView.BuyBtnGroupObj.transform.localPosition.y, 1); // Buy is gone, not left for the boss knife
        Assert.Equal("Locked", Play.AlertTitle);
        Assert.Equal("Clear level " + OGTuner.globalParam.BossShowInStageNumList[0] + " (Special Level 1) to unlock this knife for free!", Alert.instance.messageText.text);
        // Nothing was charged or sold for the locked knife.
        Assert.Equal(500, Play.Db.coinHoldCount);
        Assert.False(Play.Db.isSoldKnifeFrame[3]);
    }

    [Fact]
    public void VideoLimitOfTheDayStopsFreeCoins()
    {
        Play.StartPlay(1);
        OpenCoinShop();
        int limit = TechMgr.Remote.Config.AdVideoWatchLimitPerDay, reward = OGTuner.globalParam.VideoRewardCoins;
        for (int watched = 1; watched <= limit; watched++)
        {
            Play.Do("send IapManager OnItemBtnDown 0");
            // Play started with 0 coins, so after n videos the total is n times the reward.
            Play.Until(() => Play.Db.coinHoldCount == watched * reward && !GameScene.model.isGettingCoin);
        }

        // This is one watch past the daily limit.
        Play.Do("send IapManager OnItemBtnDown 0", "frames 30");

        Assert.Equal("Video Unavailable", Play.AlertTitle);
        Assert.StartsWith("No video is available for today.", Alert.instance.messageText.text);
        Play.Do("frames 120");
        // No late payment arrives for the refused video.
        Assert.Equal(limit * reward, Play.Db.coinHoldCount);
    }

    [Fact]
    public void UnpaidPurchaseFailsAndGivesNothing()
    {
        Play.StartPlay(1, 10);
        OpenCoinShop();

        // Button 1 asks for coin_pack_1, which this test never marks paid.
        Play.Do("send IapManager OnItemBtnDown 1", "frames 120");
        Play.Do("send GameMgr OnPurchaseProductSucceedDelegate coin_pack_1", "frames 10"); // only the store's confirmation pays

        Assert.Equal("Fail to Purchase", Play.AlertTitle);
        Assert.Equal(10, Play.Db.coinHoldCount);
        Assert.True(Play.Db.enableAds);
        Assert.DoesNotContain(true, Play.Db.iapSessionList[0].itemPurchaseList);
    }

    [Fact]
    public void PaidRemoveAdsTurnsAdsOffAndHidesTheBanner()
    {
        Play.StartPlay(5, 10); // banners show from stage 3 on
        Play.ClearStage(); // the banner loads at the next stage and shows at the one after
        Play.ClearStage();
        // The banner must be showing for the purchase to hide it.
        Assert.True(GameStatus.isBannerShowing);
        OpenCoinShop();
        Store.MarkPaid("remove_ads");

        // Button 4 sells remove_ads, which is recorded at itemPurchaseList index 3.
        Play.Do("send IapManager OnItemBtnDown 4", "frames 10");

        Assert.Equal(Vector2.right, GameScene.view.baseLineObj.GetComponent<RectTransform>().anchorMax); // the game's bottom line takes the banner's place
        // The bought Remove Ads button is greyed out.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1), IapManager.instance.itemBtnList[4].GetComponent<UnityEngine.UI.Image>().color);
        var db = Play.Saved();
        Assert.False((bool)db["enableAds"]);
        Assert.True((bool)db["iapSessionList"][0]["itemPurchaseList"][3]);
    }

    [Theory]
    [InlineData(false, "Fail to Restore Purchase")]
    [InlineData(true, "Restore Purchase Successful")]
    public void RestoreReportsItsResult(bool paid, string title)
    {
        Play.StartPlay(1, 10);
        OpenCoinShop();
        if (paid) Store.MarkPaid("remove_ads");

        // Button 5 restores purchases.
        Play.Do("send IapManager OnItemBtnDown 5", "frames 10");

        Assert.Equal(title, Play.AlertTitle);
        // Ads stay on unless the restore finds remove_ads paid.
        Assert.Equal(!paid, Play.Db.enableAds);
    }
}
