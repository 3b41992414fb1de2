/*
 * Holds every saved game value in one serializable object, with nested record classes for stage
 * progress, store frames, item purchases and per-feature sessions. The field initializers are the
 * values of a fresh save. Building a GameDb reads OGTuner.globalParam to size
 * bossRewardUnlockList, so the tuner's global parameters must be loaded first.
 */
using System.Collections.Generic;

/// <summary>
/// The game's saved data (held by OGDatastore.GameDb, saved as Xml or Json).
/// Fixed-size lists are arrays so that a reload replaces them instead of appending to them.
/// </summary>
[System.Serializable]
public class GameDb
{
    public int gameDbSchemaVersion;
    public int gameDBDataVersionNum;

    #region App
    public int appOpenCount;
    public int menuShowCount;
    public int menuBtnDialogShowCount;
    public int fbBtnTapCount;
    public int crossSellShowIntervalCount = 1;
    /// <summary>
    /// Ads, music and sound effects start on in a fresh save.
    /// </summary>
    public bool enableAds = true;
    public bool enableBgm = true;
    public bool enableSfx = true;
    public bool isAlreadyRateUs;
    public bool isAlreadyGetFBReward;
    public bool hasLeaderboardRecord;
    public int gameStatus;
    #endregion

    #region Stage
    public int highestStageOrderStay;
    public int nowStageOrder;
    public int highestFail;
    public int skipCount;
    public int SkipPriceCoins;
    public int ShareShowFailCount = -1;
    /// <summary>
    /// Read by GiftMgr as the coins added to the coin counter for each gift; 0 unless set
    /// elsewhere.
    /// </summary>
    public int GiftRewardCoins;
    public int currentHeart;
    public bool isHeartMaxTimeDone;
    public List<StageData> stageDataList = new List<StageData>();
    /// <summary>
    /// Null on a fresh save.
    /// </summary>
    public StageData ongoingStage;
    /// <summary>
    /// One flag per entry of BossShowInStageNumList, all false: a list of 3 boss stages gives 3
    /// flags. The length is fixed when the object is built.
    /// </summary>
    public bool[] bossRewardUnlockList = new bool[OGTuner.globalParam.BossShowInStageNumList.Count];
    #endregion

    #region Coin
    public int coinHoldCount;
    public int coinEarnedCount;
    public int coinShowCount;
    public int goldCount;
    public int todayVideoShowCount;
    public int videoLimitDateTimeDay;
    public int todayFruitShowCount;
    public int fruitLimitDateTimeDay;
    /// <summary>
    /// An int despite its name; -1 on a fresh save.
    /// </summary>
    public int isShowShieldPanelById = -1;
    #endregion

    #region Store
    public int nowFruitOrder;
    public int nextFruitOrder;
    public int nowKnifeOrder;
    public int nowWallOrder;
    public int nowBgColorOrder;
    /// <summary>
    /// Selected frames and held counts start at 1, not 0, in a fresh save.
    /// </summary>
    public int selectedFruitFrame = 1;
    public int selectedKnifeFrame = 1;
    public int selectedWallFrame = 1;
    public int holdFruitCount = 1;
    public int holdKnifeCount = 1;
    public int holdWallCount = 1;
    public int fruitUnlockCount;
    public int knifeUnlockCount;
    public int wallUnlockCount;
    public bool canShowStoreTutorial = true;
    public bool[] isStoreTagActived = new bool[2];
    public List<bool> isSoldFruitFrame = new List<bool>();
    public List<bool> isSoldKnifeFrame = new List<bool>();
    public List<bool> isSoldWallFrame = new List<bool>();
    public List<FrameData> fruitFrameDataList = new List<FrameData>();
    public List<FrameData> knifeFrameDataList = new List<FrameData>();
    public List<FrameData> wallFrameDataList = new List<FrameData>();
    public List<ItemAnalytics> itemAnalyticsList = new List<ItemAnalytics>();
    #endregion

    #region Sessions
    public List<StoreSession> storeSessionList = new List<StoreSession>();
    public List<WormSession> wormSession = new List<WormSession>();
    public List<IapSession> iapSessionList = new List<IapSession>();
    public List<ReviveSession> reviveSessionList = new List<ReviveSession>();
    public List<ShareSession> shareSessionList = new List<ShareSession>();
    public List<CrossSellSession> crossSellSessionList = new List<CrossSellSession>();
    #endregion
}

/// <summary>
/// Per-stage record. Its lists have no initializers and stay null until assigned, and skipOnAttempt
/// starts at -1.
/// </summary>
[System.Serializable]
public class StageData
{
    public int stageTimer;
    public int failCount;
    public int coinLeft;
    public int coinEarned;
    public int storeEnterCount;
    public int skipOnAttempt = -1;
    public List<int> shotCountWhenFailList;

    public int knifeLeft;
    public int keepKnifeAmount;
    public int targetColor;
    public int targetDir;
    public float space;
    public float stageRotatePercent;
    public List<int> minusKnifeAngleList;
    public List<int> extraKnifeList;
    public bool isWin;
}

[System.Serializable]
public class FrameData
{
    public string sku;
    /// <summary>
    /// Starts at -1, a value that no list index takes, while the usage counters start at 0.
    /// </summary>
    public int itemAnalyticsOrder = -1;
    public int itemUsageDuration;
    public int itemUsageNumOfStages;
}

[System.Serializable]
public class ItemAnalytics
{
    public string itemType;
    public string sku;
    public int price;
    public int unlockOnAppTime;
    public int unlockOnStageOrder;
    public int unlockOnCoinBalanceBefore;
    public int unlockOnStoreSessionNum;
}

/// <summary>
/// One store visit. For each frame kind, bought orders and skus go in two separate lists, and the
/// change fields start at -1 and an empty string.
/// </summary>
[System.Serializable]
public class StoreSession
{
    public int openOnStageNum;
    public int entryButton;
    public bool isChangedTag;
    public List<int> fruitFrame_BuyOrderList = new List<int>();
    public List<string> fruitFrame_BuySkuList = new List<string>();
    public List<int> knifeFrame_BuyOrderList = new List<int>();
    public List<string> knifeFrame_BuySkuList = new List<string>();
    public List<int> wallFrame_BuyOrderList = new List<int>();
    public List<string> wallFrame_BuySkuList = new List<string>();
    public int fruitFrame_ChangeOrder = -1;
    public string fruitFrame_ChangeSku = string.Empty;
    public int knifeFrame_ChangeOrder = -1;
    public string knifeFrame_ChangeSku = string.Empty;
    public int wallFrame_ChangeOrder = -1;
    public string wallFrame_ChangeSku = string.Empty;
    public int sessionDuration;
}

[System.Serializable]
public class WormSession
{
    public int showOnAppTime;
    public int showOnStoreSession;
    public bool isTapped;
    public bool tappedBtn;
    public bool gotRewarded;
}

[System.Serializable]
public class IapSession
{
    public int openOnStageNum;
    public int openOnHoldCoin;
    /// <summary>
    /// Null until assigned, unlike the lists in StoreSession.
    /// </summary>
    public List<bool> itemPurchaseList;
    public bool isVideoBtnTapped;
    public bool isGetVideoReward;
}

[System.Serializable]
public class ReviveSession
{
    public int onAppTime;
    public int onStageTime;
    public int onStageOrder;
    public int failCount;
    public bool isRevive;
}

[System.Serializable]
public class ShareSession
{
    public int stageOrder;
    public int failCount;
    public bool response;
}

[System.Serializable]
public class CrossSellSession
{
    public string appSku;
    public int onAppTime;
    public int onAppSession;
    public bool isSelectYes;
    public bool isInstall;
}
