/*
 * Scene root for the game. Awake copies the scene's view, model, controller and store components
 * into static fields so other classes can reach them through GameScene, and points the canvases at
 * the main camera. Start then extends the stage parameter table with shuffled copies and makes
 * sure a per-stage record exists up to the highest stage reached. After that it initialises the
 * purchase, gift, view and model components in that order. While GameStatus.canUseAndroidBack is
 * set, Update maps the Escape key to the back or close action of whichever screen
 * GameStatus.stayInScene names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameScene : BaseScene
{
    public static GameScene instance;
    public static GameView view;
    public static GameModel model;
    public static GameController ctrl;
    public static MainGame main;
    public static StoreView storeView;
    public static StoreModel storeModel;
    public static StoreController storeCtrl;
    public static GameView rootView { get { return view; } }
    public static bool isCountChecked;
    public IapManager iapManager;
    public GiftMgr giftMgr;
    public Canvas BaseSecondCanvas;
    public Canvas TopCanvas;
    public Canvas wallCanvas;
    public Canvas RotateCanvas;
    public Canvas MainCanvas;
    public Canvas StoreCanvas;

    void Awake()
    {
        instance = this;
        view = GetComponent<GameView>();
        ctrl = GetComponent<GameController>();
        model = GetComponent<GameModel>();
        main = GetComponent<MainGame>();
        wallCanvas.worldCamera = Camera.main;
        RotateCanvas.worldCamera = Camera.main;
        MainCanvas.worldCamera = Camera.main;
        StoreCanvas.worldCamera = Camera.main;
        // The canvas reference resolution is stored in GameStatus as the default width and height.
        GameStatus.canvasDefaultHeight = MainCanvas.GetComponent<CanvasScaler>().referenceResolution.y;
        GameStatus.canvasDefaultWidth = MainCanvas.GetComponent<CanvasScaler>().referenceResolution.x;
        storeView = StoreCanvas.GetComponent<StoreView>();
        storeModel = StoreCanvas.GetComponent<StoreModel>();
        storeCtrl = StoreCanvas.GetComponent<StoreController>();
        // The store canvas stays inactive until highestStageOrderStay is at least 1.
        StoreCanvas.gameObject.SetActive(TechMgr.Datastore.GameDb.highestStageOrderStay >= 1);
        GiftMgr.instance = giftMgr;
        IapManager.instance = iapManager;
    }

    void Start()
    {
        StageParameters shuffleStage = new StageParameters();
        // The first 100 indices of each stageRandomList row point at existing stageParam entries.
        // For each row, 100 new entries are appended, copied field by field from the indexed
        // stage, so two rows add 200 stages after the configured ones.
        for (int i = 0; i < OGTuner.globalParam.stageRandomList.Count; i++)
            for (int j = 0; j < 100; j++)
            {
                shuffleStage = OGTuner.stageParam[OGTuner.globalParam.stageRandomList[i][j]];
                OGTuner.stageParam.Add(new StageParameters
                {
                    shotSpeedChange = shuffleStage.shotSpeedChange,
                    angleList = shuffleStage.angleList,
                    showingTime = shuffleStage.showingTime,
                    hidingTime = shuffleStage.hidingTime,
                    shotLight = shuffleStage.shotLight,
                    extraKnifeTime = shuffleStage.extraKnifeTime,
                    shotTop = shuffleStage.shotTop,
                    extraKnife = shuffleStage.extraKnife,
                    timer = shuffleStage.timer,
                    targetSize = shuffleStage.targetSize,
                    shotReverse = shuffleStage.shotReverse,
                    reverseTime = shuffleStage.reverseTime,
                    speedSwitchTime = shuffleStage.speedSwitchTime,
                    rotateSpeedMin = shuffleStage.rotateSpeedMin,
                    rotateSpeedMax = shuffleStage.rotateSpeedMax,
                    space = shuffleStage.space,
                    staticKnifeCount = shuffleStage.staticKnifeCount,
                    knifeLeft = shuffleStage.knifeLeft
                });
            }
        if (GameStatus.stageDataList == null)
            GameStatus.stageDataList = new List<StageData>();
        try
        {
            // Once the list has reached stageMaxNum, it is cut back to highestStageOrderStay + 1
            // entries; for example, 10 entries with highestStageOrderStay 4 lose the five from
            // index 5. Any exception from RemoveRange is caught and ignored, which leaves the list
            // as it was.
            if (GameStatus.stageDataList.Count >= OGTuner.globalParam.stageMaxNum)
                GameStatus.stageDataList.RemoveRange(TechMgr.Datastore.GameDb.highestStageOrderStay + 1, GameStatus.stageDataList.Count - TechMgr.Datastore.GameDb.highestStageOrderStay - 1);
        }
        catch
        {
        }
        // Pads the list so that index highestStageOrderStay exists. Each new stage starts with
        // zero time, fails, earnings and store visits, and coinLeft set to -1.
        while (GameStatus.stageDataList.Count <= TechMgr.Datastore.GameDb.highestStageOrderStay)
        {
            GameStatus.stageDataList.Add(new StageData
            {
                stageTimer = 0,
                failCount = 0,
                coinLeft = -1,
                coinEarned = 0,
                storeEnterCount = 0,
            });
        }
        // These calls run in Start, after Awake has set GiftMgr.instance, IapManager.instance and
        // the static component references.
        iapManager.Init();
        giftMgr.Init();
        view.Init();
        model.Init();
        // A stored schema version or data version of 0 is raised to 1; any nonzero value is left
        // as it is.
        if (TechMgr.Datastore.GameDb.gameDbSchemaVersion == 0)
        {
            TechMgr.Datastore.GameDb.gameDbSchemaVersion = 1;
        }
        if (TechMgr.Datastore.GameDb.gameDBDataVersionNum == 0)
        {
            TechMgr.Datastore.GameDb.gameDBDataVersionNum = 1;
        }
    }

    void Update()
    {
        // Escape is ignored entirely while canUseAndroidBack is false.
        if (!GameStatus.canUseAndroidBack)
            return;
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            switch (GameStatus.stayInScene)
            {
                case StayInScene.Credits:
                    Menu.instance.OnCreditsBtnClick();
                    break;
                case StayInScene.Game:
                    Menu.instance.OnMenuBtnDown();
                    break;
                case StayInScene.Menu:
                    Menu.instance.OnCancel(true);
                    break;
                case StayInScene.Store:
                    storeCtrl.OnExitBtnDown();
                    break;
                case StayInScene.Iap:
                    IapManager.instance.OnCloseBtnDown();
                    break;
                case StayInScene.Intro:
                    StageIntro.instance.OnIntroOkBtnDown();
                    break;
                case StayInScene.BossReward:
                    ctrl.OnBossExitBtnDown();
                    break;
                case StayInScene.Worm:
                    ctrl.OnWormNoBtnDown();
                    break;
                case StayInScene.Fail:
                    ctrl.TapScreen();
                    break;
                case StayInScene.Revive:
                    ctrl.OnReviveAnimationPointerDown();
                    break;
                case StayInScene.Alert:
                    // On an alert, Escape presses button 0 when the negative button is showing and
                    // button 1 otherwise.
                    Alert.instance.OnBtnDown(Alert.instance.negativeBtn.activeSelf == true ? 0 : 1);
                    break;
                case StayInScene.Home:
                    // On the home screen, Escape quits the application.
                    Application.Quit();
                    break;
            }
        }
    }
}
