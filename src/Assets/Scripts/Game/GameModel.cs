/*
 * Runs one stage's life on the rotating target: placing pre-stuck knives and coins, the win path,
 * the fail-and-restart path, coin pickup, the fruit swap, the sticker animations, the share
 * countdown and the handling of video rewards. Success and Fail are coroutines that share
 * spawned-object lists (newKnifeList, newCoin and their counters) and the current StageData in
 * GameStatus.stageDataList[nowStageOrder], with progress kept in TechMgr.Datastore.GameDb. Success
 * draws nextFruitOrder, and SwitchFruit later promotes it to nowFruitOrder and draws a new one.
 * Fail writes a fresh StageData, destroys what SetStageStaticObj spawned, and reapplies the saved
 * wall, knife and fruit before any knives are replayed. Several steps start other coroutines by
 * name or pass timing through LeanTween and DOTween callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Facebook.Unity;

using Firebase.Analytics;
public partial class GameModel : MonoBehaviour
{
    /// <summary>
    /// Pairs a spawned coin object with its cached Transform. SetStageStaticObj fills these entries
    /// and Fail destroys them.
    /// </summary>
    private class Coin
    {
        public GameObject obj;
        public Transform _transform;
        public Vector3 _position;

    }
    public static int fixFailY = 200;
    public GameObject panel;
    public Transform[] walls;
    public ShareMgr shareMgr;
    public UIController uiController;
    public KnifePanel nowKnifePanel;
    public Text scorePanelMessageText;
    public FruitTexture[] fruitTextures;
    /// <summary>
    /// Set when a fruit change happens while the share status is "login", just before
    /// ExitSharePhoto starts.
    /// </summary>
    private bool isAskForShare;
    /// <summary>
    /// Latch for the weighted extra-knife roll in Success, so only the first matching index is
    /// kept. Only Fail clears it, so a second Success before a Fail keeps the earlier pick.
    /// </summary>
    private bool chosedExtraKnife;
    /// <summary>
    /// Index into extraKnifeList picked by the weighted roll in Success. Fail resets it to 0.
    /// </summary>
    private int firstKnifeCount;
    private int secondKnifeCount;
    /// <summary>
    /// Coin reward for the stage that Success computes. GetCoin also shows it on the score board.
    /// </summary>
    private int stageCoin;
    /// <summary>
    /// Added to the stage's remaining coins to give the reward on non-boss stages.
    /// </summary>
    private int coinPt;
    /// <summary>
    /// In Fail, if this or canShowTutorial is true, the coroutine ends right after the banner and
    /// skips the tutorial and the knife replay.
    /// </summary>
    private bool adHasReward;
    private bool canShowTutorial;
    /// <summary>
    /// A new sequence is built on each Fail on stage order 2. The tutorial text fades and the
    /// finger callbacks are queued on it.
    /// </summary>
    private Sequence tutorialSeq;
    /// <summary>
    /// One flag per tutorial step, so its length is one less than FirstTutorialText.
    /// firstKnifeFlyActions sets the flag at the startup count, and SetAfterFirstKnifeFly marks the
    /// tutorial finished only when every flag is true.
    /// </summary>
    private bool[] firstTutorialKnifeFlySuccess = new bool[StringConst.FirstTutorialText.Length - 1];
    /// <summary>
    /// Cleared while the tutorial waits for the knife to pass knifeForwardMax, and set again once
    /// it is allowed to throw.
    /// </summary>
    private bool availableKnife;
    /// <summary>
    /// Raised just before each replayed knife swings up, and lowered by SetAfterFirstKnifeFly once
    /// the throw has finished.
    /// </summary>
    private bool canPressNextSwing;
    /// <summary>
    /// ShareTimer keeps looping until this is zero or below, then puts it back to 1 for the next
    /// run.
    /// </summary>
    private float shareTimeCounter = 1f;
    /// <summary>
    /// Creates `max` pre-stuck knives on the target, with up to a few coins below each. For every
    /// knife it first turns rotateTransform to that knife's angle and places the coins and the
    /// knife under the unrotated parent. It then reparents them into rotateTransform, so they take
    /// on that angle. newKnifeCounter and _newCoinCounter keep counting across calls, so calling it
    /// again appends to the same lists.
    /// </summary>
    private void SetStageStaticObj(int max)
    {
        // Knife count is capped at 6 and then at the knives left. For example, staticKnifeCount 8
        // with knifeLeft 4 gives 6, then 4.
        var localknifeCount = nowParam.staticKnifeCount >= 7 ? 6 : nowParam.staticKnifeCount; localknifeCount = localknifeCount >= nowParam.knifeLeft ? nowParam.knifeLeft : localknifeCount;
        // Fewer pre-stuck knives means more coins per knife: 4 or more knives give 1 coin, exactly
        // 3 give 2, and 0 to 2 give 3. With a staticKnifeCount of 5 each knife gets 1 coin.
        var localCoinCount = localknifeCount >= 3 ? localknifeCount >= 4 ? 1 : 2 : 3;
        // A hand-made angle list (more than one entry) turns the coins off entirely.
        if (nowParam.angleList.Count > 1)
        {
            localknifeCount = 0;
            localCoinCount = 0;
        }
        for (var i = 0; i < max; i++)
        {
            //生刀
            newKnifeList.Add(Instantiate(GameScene.view.knifeStaticList[(GameStatus.nowKnifeType * 3) + GameStatus.nowKnifeColor], targetGroup.self.transform));
            // Spacing comes from the player count when space is set, otherwise from the static
            // knife count. The integer division gives whole degrees: maxPlayer 3 places knives at
            // 0, 120 and 240.
            if (nowParam.space > 0)
                targetGroup.rotateTransform.rotation = Quaternion.Euler(0f, 0f, i * 360 / maxPlayer);
            else if (nowParam.staticKnifeCount > 0)
            {
                // With one angle or none, knives are spread evenly. Otherwise each angleList entry
                // is added to the current rotation, so the angles accumulate. For example, entries
                // 30 and 45 place knives at 30 and 75 beyond the starting rotation.
                if (nowParam.angleList.Count < 2)
                    targetGroup.rotateTransform.rotation = Quaternion.Euler(0f, 0f, i * 360 / nowParam.staticKnifeCount);
                else
                    targetGroup.rotateTransform.rotation = Quaternion.Euler(0f, 0f, targetGroup.rotateTransform.eulerAngles.z + nowParam.angleList[i]);
            }
            //生硬幣
            for (var h = 0; h < (localCoinCount); h++)
            {
                // Caps the total coins across every knife at the stage's coinLeft. Once the cap is
                // reached, the inner loop stops for this knife.
                if (_newCoinCounter < GameStatus.stageDataList[nowStageOrder].coinLeft)
                {
                    _newCoinCounter++;
                    newCoin.Add(new Coin
                    {
                        obj = Instantiate(GameScene.view.coinObj, targetGroup.self.transform)
                    });
                    newCoin[newCoin.Count - 1]._transform = newCoin[newCoin.Count - 1].obj.transform;
                    // The offset table depends on the coin count. With one coin per knife, h*30
                    // sits inside the subtraction, so extra coins stack downward. With two or
                    // three coins, h*30 is added afterwards, so coins stack upward. The knife is
                    // only moved to its final local spot after this loop, so coins are placed from
                    // the knife's position right after Instantiate.
                    switch (localCoinCount)
                    {
                        case 1:
                            newCoin[newCoin.Count - 1]._transform.localPosition = new Vector3(newKnifeList[newKnifeCounter].transform.localPosition.x + _coinEasyPos.x, newKnifeList[newKnifeCounter].transform.localPosition.y - (_coinEasyPos.y + nowParam.targetSize * 180 + h * 30), 0f);
                            break;
                        case 2:
                            newCoin[newCoin.Count - 1]._transform.localPosition = new Vector3(newKnifeList[newKnifeCounter].transform.localPosition.x + _coinNormalPos.x, newKnifeList[newKnifeCounter].transform.localPosition.y - (_coinNormalPos.y + nowParam.targetSize * 180) + h * 30, 0f);
                            break;
                        case 3:
                            newCoin[newCoin.Count - 1]._transform.localPosition = new Vector3(newKnifeList[newKnifeCounter].transform.localPosition.x + _coinHardPos.x, newKnifeList[newKnifeCounter].transform.localPosition.y - (_coinHardPos.y + nowParam.targetSize * 180) + h * 30, 0f);
                            break;
                    }
                    // SetParent keeps the world position by default, so the coin holds the angle
                    // set above and then turns with the target.
                    newCoin[newCoin.Count - 1]._transform.SetParent(targetGroup.rotateTransform);
                    // Coins start hidden when the entry animation will reveal them later.
                    if (GameStatus.canShowCoinEnterAnimation == true)
                        newCoin[newCoin.Count - 1].obj.SetActive(false);
                }
                else break;
            }
            // Sits the knife below the target centre, further out for larger targets. For example,
            // targetSize 1 gives y = -178 - 173 = -351.
            newKnifeList[newKnifeCounter].transform.localPosition = new Vector2(0f, -178f - 173 * (nowParam.targetSize));
            newKnifeList[newKnifeCounter].name = "Player Static";
            newKnifeList[newKnifeCounter].tag = "Player";
            newKnifeList[newKnifeCounter].SetActive(true);
            // Becoming the first sibling places the knife before the coins already in
            // rotateTransform, so it draws behind them.
            newKnifeList[newKnifeCounter].transform.SetParent(targetGroup.rotateTransform);
            newKnifeList[newKnifeCounter].transform.SetAsFirstSibling();
            // The shadow group is given the same rotation before SetKnifeShadow, so the shadow
            // lines up with the knife.
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.rotateTransform.rotation;
            SetKnifeShadow(newKnifeList[newKnifeCounter]);
            newKnifeCounter++;
        }
    }


    /// <summary>
    /// Win coroutine. It optionally plays the settle animation, handles the daily fruit count and
    /// draws the next fruit, may add one more static knife and roll an extra knife, works out
    /// stageCoin, and picks which banner coroutine to run. It then logs the level-win analytics.
    /// The banner coroutine is created early but only started at the end, either straight away or
    /// after the zoom-out tweens finish.
    /// </summary>
    IEnumerator Success(bool playAnimation)
    {

        if (playAnimation)
        {
            // Spins the target back to 0 degrees and enlarges it by 1.2x over 0.4s. Halfway
            // through, the player knife drops to -500 minus targetSize*100 rounded; targetSize 1.5
            // gives -650.
            LeanTween.rotateZ(targetGroup.rotateTransform.gameObject, 0, 0.4f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.scale(targetGroup.self, targetGroup.self.transform.localScale * 1.2f, 0.4f).setEase(LeanTweenType.easeOutExpo);

            yield return new WaitForSeconds(0.2f);
            GameScene.view.playerKnife.GetComponent<RectTransform>().DOAnchorPosY(-500 - Mathf.RoundToInt(nowParam.targetSize * 100), 0.2f).SetEase(Ease.InExpo);
            yield return new WaitForSeconds(0.4f);

        }

        // isFruitChange is set by DirectSetFruit when the fruit order actually changed.
        if (isFruitChange)
        {
            // Counts fruit shows for the day. When the remote daily limit is reached, the day
            // stamp Year*365 + Month*30 + Day is stored.
            TechMgr.Datastore.GameDb.todayFruitShowCount = TechMgr.Datastore.GameDb.todayFruitShowCount + 1;
            if (TechMgr.Datastore.GameDb.todayFruitShowCount >= TechMgr.Remote.Config.AdFruitShowLimitPerDay)
                TechMgr.Datastore.GameDb.fruitLimitDateTimeDay = DateTime.UtcNow.Year * 365 + DateTime.UtcNow.Month * 30 + DateTime.UtcNow.Day;

            // Random.Range over ints excludes the upper bound, so the draw is 0 to 12. It redraws
            // until the fruit differs from the current one and does not need a rating. At least
            // one such fruit must exist for the loop to end.
            TechMgr.Datastore.GameDb.nextFruitOrder = UnityEngine.Random.Range(0, 13);
            while (TechMgr.Datastore.GameDb.nextFruitOrder == TechMgr.Datastore.GameDb.nowFruitOrder
                || OGTuner.globalParam.fruitItemList[TechMgr.Datastore.GameDb.nextFruitOrder].IsNeedRate == true
                )
            {
                TechMgr.Datastore.GameDb.nextFruitOrder = UnityEngine.Random.Range(0, 13);
            }

            if (shareMgr.sharestatus == "login")
            {
                isAskForShare = true;
                StartCoroutine("ExitSharePhoto");
            }
        }



        // Adds one more static knife while fewer knives sit in the target than
        // round(staticKnifeCount*targetSize), not counting one child. Boss stages are left out.
        // For example, 4 knives at size 1.5 need 6.
        if (targetGroup.rotateTransform.childCount - 1 < UnityEngine.Mathf.RoundToInt(nowParam.staticKnifeCount * nowParam.targetSize) && nowStageOrder < StageSelectPanel.bossStageOrder)
        {
            SetStageStaticObj(1);
            GameStatus.isShowReviveButton = true;
            // Weighted pick: r falls in 0 to the total of the rates, and the loop walks the
            // running total. With rates 5, 3, 2 and r = 6.4, index 0 fails (5 ≤ 6.4) and index 1
            // succeeds (8 > 6.4), so index 1 is chosen.
            var totalRate = 0; foreach (var item in OGTuner.globalParam.extraKnifeList) totalRate = totalRate + item.rate;
            var rateCount = 0;
            var r = (UnityEngine.Random.value * totalRate);

            var chance = "";
            for (var i = 0; i < OGTuner.globalParam.extraKnifeList.Count; i++)
            {
                chance += " " + OGTuner.globalParam.extraKnifeList[i].rate;
                if (OGTuner.globalParam.extraKnifeList[i].rate + rateCount > r && chosedExtraKnife == false)
                {
                    firstKnifeCount = i;
                    chosedExtraKnife = true;
                }
                rateCount = rateCount + OGTuner.globalParam.extraKnifeList[i].rate;
            }
        }

        IEnumerator ienumeratorShowBanner;
        // On the boss stage, the first boss week shows the reward panel instead of the normal
        // banner. The coin reward is then converted from the stage's coins.
        if (nowStageOrder == StageSelectPanel.bossStageOrder)
        {
            scorePanelMessageText.text = "";
            if (PlayerStatus.bossWeekCounter == 1)
                ienumeratorShowBanner = ShowBossRewardPanel();
            else
                ienumeratorShowBanner = ShowBanner();
            // coin conversition rate 5:1.
            stageCoin = Mathf.RoundToInt((GameStatus.stageDataList[nowStageOrder].coinLeft + 5) / 5);
            PlayerStatus.eventCoinPt = PlayerStatus.eventCoinPt + stageCoin;
            // Wall orders 6 and 7 add a bonus of 30 or 50 video coins. The coroutine is started by
            // its name.
            if (TechMgr.Datastore.GameDb.nowWallOrder == 6)
            {
                StartCoroutine("ShowVideoCoin", 30);
            }
            else if (TechMgr.Datastore.GameDb.nowWallOrder == 7)
            {
                StartCoroutine("ShowVideoCoin", 50);

            }
            // Clears both boss-week timers and saves at once, so the reset survives a restart.
            PlayerStatus.bossWeekCountDownTimer = null;
            PlayerStatus.bossWeekCounterTimer = -1;
            Save();
        }
        else
        {
            // The normal-stage reward is coinPt plus the coins still on the stage.
            stageCoin = coinPt + GameStatus.stageDataList[nowStageOrder].coinLeft;
            ienumeratorShowBanner = ShowBanner();
            //LevelWin if startup < 4 times
            if (Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt < 4)
                TraceLogMgr.LogNdEventForFirstTimePlaying(1);
        }
        string stageOrderEventName = null;
        // Only orders 4, 9 and 14 also get a named event, for example "Level_9_Win".
        switch (nowParam.order)
        {
            case 4:
            case 9:
            case 14:
                stageOrderEventName = string.Format("Level_{0}_Win", nowParam.order);
                break;
            default:
                break;
        }

        //firebase
        TechMgr.Analytics.NdEventLogForIntValue(true, StringConst.NdEventLevelWin, StringConst.FirebaseEventParameterLevelOrder, nowParam.order);
        TraceLogMgr.LogNdEventForAdvanceLogging(StringConst.NdEventLevelWin, StringConst.FirebaseEventParameterLevelOrder, nowParam.order, TraceLogMgr.AdvanceLogList.FirstTenLevelWinEvent);
        if (Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt >= 3 && Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt <= 8)
        {
            TechMgr.Analytics.NdEventLogForIntValue(true, StringConst.NdEventLevelWin, StringConst.FirebaseEventParameterLevelOrder, nowParam.order);
        }
        if (stageOrderEventName != null)
            TechMgr.Analytics.NdEventLogForIntValue(false, stageOrderEventName, StringConst.FirebaseEventParameterLevelOrder, nowParam.order);

        // Raises the target canvas to sorting order 20 for the pop, and keeps the old order so it
        // can be restored 0.4s later. Then the target and its shadow zoom 10x and fade over 2s.
        // After the shadow fade and a further 0.5s, the banner starts, the backgrounds hide and
        // time scale returns to 1.
        if (playAnimation)
        {
            var tempSorting = targetGroup.self.GetComponent<Canvas>().sortingOrder;
            targetGroup.self.GetComponent<Canvas>().overrideSorting = true;
            targetGroup.self.GetComponent<Canvas>().sortingOrder = 20;
            LeanTween.scale(targetGroup.self, targetGroup.self.transform.localScale * 1.2f, 0.2f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.delayedCall(targetGroup.self, 0.4f, () =>
            {
                targetGroup.self.GetComponent<Canvas>().overrideSorting = false;
                targetGroup.self.GetComponent<Canvas>().sortingOrder = tempSorting;
                targetGroup.self.GetComponent<Canvas>().sortingLayerName = "Default";

                // Scales from the current size, which the 1.2x pop has already enlarged.
                LeanTween.scale(targetGroup.self, targetGroup.self.transform.localScale * 10f, 2).setEase(LeanTweenType.easeOutSine);
                LeanTween.alpha(GameScene.view.UIGroup, 0f, 2).setEase(LeanTweenType.easeOutSine);
                LeanTween.scale(targetGroup.shadowImgGroup, targetGroup.shadowImgGroup.transform.localScale * 10f, 2).setEase(LeanTweenType.easeOutSine);
                LeanTween.alpha(targetGroup.shadowImgGroup, 0f, 2).setEase(LeanTweenType.easeOutSine)
                    .setOnComplete(() =>
                    {
                        LTSeq sequence = LeanTween.sequence();
                        sequence.append(0.5f);
                        sequence.append(() =>
                        {
                            StartCoroutine(ienumeratorShowBanner);
                            GameScene.rootView.bgImgList[0].SetActive(false);
                            GameScene.rootView.bgImgList[1].SetActive(false);
                            uiController.TimeScaleController(1f);
                        });
                    });
            });
        }
        else
        {
            // Without the animation, the same closing steps run at once.
            StartCoroutine(ienumeratorShowBanner);
            GameScene.rootView.bgImgList[0].SetActive(false);
            GameScene.rootView.bgImgList[1].SetActive(false);
            uiController.TimeScaleController(1f);
        }
    }

    /// <summary>
    /// Fail coroutine. It zooms toward zoomInLocalPos, rebuilds the current StageData from
    /// nowParam, and records the angles of player knives stuck in the target. It destroys spawned
    /// coins and knives and resets the UI, sounds and equipment, then waits for a banner or boss
    /// coroutine. Unless a tutorial or ad flag stops it, it runs the stage-2 tutorial and replays
    /// keepKnifeAmount knives, then calls Success if no knives are left.
    /// </summary>
    IEnumerator Fail(Vector3 zoomInLocalPos)
    {
        // The waits of 0.2 + 0.2 + 0.6 + 0.3 seconds let the zoom and fade tweens mostly play out
        // before the state is rebuilt.
        LeanTween.scale(targetGroup.self, Vector3.one, 1f).setEase(LeanTweenType.easeInQuart);
        yield return new WaitForSeconds(0.2f);
        LeanTween.scale(targetGroup.shadowImgGroup, Vector3.one * 0, 1.2f);
        LeanTween.scale(GameScene.view.shapeWallImgGroup, 2.5f * Vector3.one, 3f);
        LeanTween.scale(targetGroup.self, 2.5f * Vector3.one, 3f);
        // Moves the wall group by the opposite of the hit point while the target goes back to the
        // centre, which reads as a zoom onto that point.
        LeanTween.move(GameScene.view.shapeWallImgGroup.gameObject, -zoomInLocalPos, 1.5f);
        LeanTween.moveLocal(targetGroup.self, Vector3.zero, 1.5f);
        yield return new WaitForSeconds(0.2f);
        LeanTween.rotateZ(targetGroup.rotateTransform.gameObject, 0, 0.9f).setEase(LeanTweenType.easeOutCubic);


        LeanTween.alpha(GameScene.view.shapeWallImgGroup, 0, 1.5f);

        yield return new WaitForSeconds(0.6f);


        yield return new WaitForSeconds(0.3f);


        // The entry is copied out, edited and then written back to the list as a whole.
        StageData newData = GameStatus.stageDataList[nowStageOrder];

        newData.knifeLeft = nowParam.knifeLeft;
        newData.coinLeft = nowParam.coinQty;
        newData.targetColor = nowParam.color;
        newData.targetDir = nowParam.dir;
        // Stores the target's current rotation. Later it sets the start angle for the replay,
        // offset by -450.
        newData.space = targetGroup.rotateTransform.rotation.eulerAngles.z;

        newData.minusKnifeAngleList = new List<int>();
        for (var i = 0; i < knifeSetList[GameStatus.nowKnifeType].playerInTargetKnifeList.Length; i++)
        {
            for (var k = 0; k < knifeSetList[GameStatus.nowKnifeType].playerInTargetKnifeList[i].childCount; k++)
            {
                // Angle relative to the target, wrapped into 0 to 359. For example, a knife at 30
                // degrees on a target at 100 gives -70, which becomes 290.
                var angle = Mathf.RoundToInt((knifeSetList[GameStatus.nowKnifeType].playerInTargetKnifeList[i].GetChild(k).eulerAngles.z - targetGroup.self.transform.eulerAngles.z));
                if (angle < 0) angle = angle + 360;
                newData.minusKnifeAngleList.Add(angle);
            }
        }

        newData.keepKnifeAmount = 0;
        newData.stageTimer = 0;
        newData.stageRotatePercent = 0f;
        newData.extraKnifeList = new List<int>();
        newData.isWin = false;
        GameStatus.stageDataList[nowStageOrder] = newData;

        // Saves the rebuilt entry as the ongoing stage so it can be resumed.
        TechMgr.Datastore.GameDb.ongoingStage = GameStatus.stageDataList[nowStageOrder];

        // new
        _newCoinCounter = 0;
        // Spawned coins and knives are destroyed and both counters reset, so the next
        // SetStageStaticObj starts from empty lists.
        for (int i = 0; i < newCoin.Count; i++)
        {
            Destroy(newCoin[i].obj);
        }
        newCoin.Clear();
        newKnifeCounter = 0;
        for (int i = 0; i < newKnifeList.Count; i++)
        {
            Destroy(newKnifeList[i]);
        }
        newKnifeList.Clear();
        firstKnifeCount = 0;
        secondKnifeCount = 0;
        chosedExtraKnife = false;

        // Counts fails for the sticker. StickerEnter shows item min(failCount, 3).
        failCount++;
        for (var i = 0; i < knifeSetList.Count; i++)
        {
            for (var k = 0; k < knifeSetList[i].playerInTargetKnifeList.Length; k++)
            {
                // The child count is read once because DestroyImmediate removes child 0 at once,
                // and the next child then moves into slot 0. With Destroy, the child would stay
                // until the end of the frame and GetChild(0) would return it again.
                int childNumber = knifeSetList[i].playerInTargetKnifeList[k].childCount;
                for (int j = 0; j < childNumber; j++)
                {
                    DestroyImmediate(knifeSetList[i].playerInTargetKnifeList[k].GetChild(0).gameObject);
                }
            }
        }

        Color origSkyboxColor;
        Color origParticleLayerColor;
        if (ColorUtility.TryParseHtmlString("#D9DFE9FF", out origSkyboxColor) == false) Debug.LogError("Could not Parse OriginalSkyboxColor");
        if (ColorUtility.TryParseHtmlString("#D5D7DCFF", out origParticleLayerColor) == false) Debug.LogError("Could not Parse OriginalParticleLayerColor");

        // Only the parsed particle-layer colour is applied here.
        GameScene.view.particleLayer.color = origParticleLayerColor;

        SoundController.Instance.DestroyFirstAudioChild(SoundController.bonusSoundType);
        SoundController.Instance.DestroyFirstAudioChild(SoundController.actionSoundType);
        SoundController.Instance.DestroyFirstAudioChild(SoundController.noLoopSoundType);
        GameScene.view.Score = 0;

        GameScene.view.CoinScale(Vector2.one);
        GameScene.view.timeBar.fillAmount = 0f;

        // Reapplies the saved wall, knife and fruit. DirectSetFruit only raises isFruitChange if
        // the fruit differs.
        DirectSetWall(TechMgr.Datastore.GameDb.nowWallOrder);
        DirectSetKnife(TechMgr.Datastore.GameDb.nowKnifeOrder);
        DirectSetFruit(TechMgr.Datastore.GameDb.nowFruitOrder);

        GameScene.view.textboardGroup.SetActive(false);
        GameScene.view.riskImgGroup.SetActive(false);
        GameScene.view.stageButton.interactable = true;

        GameScene.view.UIGroup.SetActive(true);
        GameScene.view.UIGroup.GetRectTransform().DOAnchorPosX(-250f, 0.4f).SetEase(Ease.OutQuad);

        // The knife panel starts at the knife item's count minus 3.
        nowKnifePanel.Init(OGTuner.globalParam.knifeItemList[TechMgr.Datastore.GameDb.nowKnifeOrder].knifeCount - 3, 0);
        nowKnifePanel.BubbleActiveByset();

        GameScene.view.bossRewardText.transform.localScale = Vector3.one;

        Coroutine ienumeratorShowBanner;

        // The down distance's y value is the threshold the tutorial waits for the knife group to
        // pass.
        knifeSetList[GameStatus.nowKnifeType].knifeForwardMax =
            OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[GameStatus.nowKnifeType * 3 + GameStatus.nowKnifeColor].downDastance)
            .y;

        // Stage order 2 is the tutorial stage. It forces knife 0 and fruit 2 and recomputes the
        // forward limit for the newly set knife. When "OpenTies" is 1, it also uses wall 5.
        if (nowStageOrder == 2)
        {
            ienumeratorShowBanner = StartCoroutine(ShowBanner());
            DirectSetKnife(0);
            DirectSetFruit(2);
            knifeSetList[GameStatus.nowKnifeType].knifeForwardMax =
            OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[GameStatus.nowKnifeType * 3 + GameStatus.nowKnifeColor].downDastance).y;
            if (Data.Load_encryptDecrypt("OpenTies").AsInt == 1)
            {
                DirectSetWall(5);
            }
        }

        else if (StageSelectPanel.bossStageOrder == nowStageOrder)
        {
            // On the boss stage, a boss-week counter of 0 runs the button action coroutine instead
            // of the banner.
            ienumeratorShowBanner = StartCoroutine(PlayerStatus.bossWeekCounter == 0 ? ButtonActionCoroutine() : ShowBanner());
        }
        else
        {
            ienumeratorShowBanner = StartCoroutine(ShowBanner());
        }

        // Waits for the banner or button coroutine to finish before going on.
        yield return ienumeratorShowBanner;

        // Either flag ends the coroutine here, leaving isSuccess as it is.
        if (canShowTutorial == false && adHasReward == false)
        {
            GameStatus.isSuccess = false;
        }
        else yield break;
        ienumeratorShowBanner = null;

        if (nowStageOrder == 2)
        {
            tutorialSeq = DOTween.Sequence();
            GameScene.view.tutorialGroup.self.SetActive(true);
            GameScene.view.tutorialText.text = Data.Load("isFinishedFirstCoinTutorial") == 1 ?
                 Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt > firstTutorialKnifeFlySuccess.Length - 1 ? StringConst.FirstTutorialText[StringConst.FirstTutorialText.Length - 1] : StringConst.FirstTutorialText[Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt]
                : StringConst.TutorialText[0];

            GameScene.view.tutorialText.DOFade(1, 0.3f).SetEase(Ease.OutSine);
            yield return new WaitForSeconds(0.3f);
            // The finger is set three times in a row, and only the last position, y = -320, stays.
            GameScene.view.tutorialFinger.GetRectTransform().localPosition = new Vector2(0f, -580.0f);
            GameScene.view.tutorialFinger.GetRectTransform().localPosition = new Vector2(0f, -480.0f);
            GameScene.view.tutorialFinger.GetRectTransform().localPosition = new Vector2(0f, -320.0f);
            tutorialSeq.Append(GameScene.view.tutorialText.DOFade(0, 0.3f).SetEase(Ease.OutSine));

            // Checks about once a second, and not while paused, until the knife group's local y
            // reaches knifeForwardMax or lower. Until then it waits another 0.5s between checks.
            while (true)
            {
                availableKnife = false;
                yield return new WaitWhile(() => GameStatus.isPause);
                yield return WaitFor.s1;
                if (knifeSetList[GameStatus.nowKnifeType].group.transform.localPosition.y <= knifeSetList[GameStatus.nowKnifeType].knifeForwardMax) //Is past the plot
                {
                    availableKnife = true;
                    GameStatus.isShowFirstTutorialOnEnterFrame = false;
                    break;
                }
                else yield return WaitFor.s0_5;
            }

            // The finger only reappears when the queued text fade completes.
            tutorialSeq.OnComplete(() => GameScene.view.tutorialFinger.SetActive(true));

            // Same choice as before, but counts beyond the flag range use the second-to-last
            // FirstTutorialText line.
            GameScene.view.tutorialText.text = Data.Load("isFinishedFirstCoinTutorial") == 1 ?
                Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt > firstTutorialKnifeFlySuccess.Length - 1 ? StringConst.FirstTutorialText[StringConst.FirstTutorialText.Length - 2] : StringConst.FirstTutorialText[Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt]
                : StringConst.TutorialText[1];

            tutorialSeq.Append(GameScene.view.tutorialText.DOFade(1, 0.3f).SetEase(Ease.InOutSine));

            // Waits until the target has more than one child, checking every 0.5s.
            while (true)
            {
                if (GameScene.view.targetGroup.rotateTransform.childCount > 1) break;
                else yield return WaitFor.s0_5;
            }


            GameScene.view.tutorialFinger.SetActive(false);
            tutorialSeq.JoinCallback(() => GameScene.view.tutorialFinger.GetRectTransform().anchoredPosition = new Vector2(0f, -700f));

            GameScene.view.tutorialText.text = Data.Load("isFinishedFirstCoinTutorial") == 1 ?
            Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt > firstTutorialKnifeFlySuccess.Length - 1 ? StringConst.FirstTutorialText[StringConst.FirstTutorialText.Length - 2] : StringConst.FirstTutorialText[Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt]
            : StringConst.TutorialText[2];
        }
        else
        {
            GameScene.view.tutorialText.text = StringConst.TutorialText[3];
        }

        // Off the tutorial stage, throwing is allowed straight away.
        if (nowStageOrder != 2) availableKnife = true;

        targetGroup.self.transform.DOMove(Vector3.zero, 0.3f);
        // Turns the target to the stored angle minus 450 over 0.3s. For example, a stored 90 gives
        // -360.
        targetGroup.self.transform.DORotate(new Vector3(0, 0, GameStatus.stageDataList[nowStageOrder].space - 450), 0.3f);
        // Replays each kept knife. It resets the knife under the target and starts an endless
        // incremental spin that adds -targetRotatingSpeed every 3s. It plays the bonus sound,
        // swings the knife up, and waits until it stops firing before the next one.
        for (int i = 1; i <= GameStatus.stageDataList[nowStageOrder].keepKnifeAmount; i++)
        {
            if (nowStageOrder == 2 || nowStageOrder == 3)
            {
                GameScene.view.tutorialText.text = Data.Load("isFinishedFirstCoinTutorial") == 1 ?
                Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt > firstTutorialKnifeFlySuccess.Length - 1 ? StringConst.FirstTutorialText[StringConst.FirstTutorialText.Length - 2] : StringConst.FirstTutorialText[Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt]
                : StringConst.TutorialText[4];
            }

            if (nowStageOrder != 2)
            {
                availableKnife = false;
            }

            GameScene.view.playerKnife.transform.localPosition = new Vector2(0f, -500f - nowParam.targetSize * 100);

            SetKnifeShadow(GameScene.view.playerKnife);


            if (GameScene.view.playerKnife.activeSelf == false)
                GameScene.view.playerKnife.SetActive(true);
            if (GameScene.view.playerKnifeStaticShadow.activeSelf == false)
                GameScene.view.playerKnifeStaticShadow.SetActive(true);

            targetGroup.self.transform.DORotate(new Vector3(0, 0, -OGTuner.globalParam.targetRotatingSpeed), 3f)
                .SetEase(Ease.InQuad)
                .SetLoops(-1, LoopType.Incremental);

            SoundController.Instance.PlayActionSound("Bonus");

            yield return new WaitForSeconds(0.2f);


            // The up pose comes from the first knife type when useFirstKnifeItemList is set,
            // otherwise from the current type. Both use the index type*3 + colour.
            Vector3 knifeUpPos = OGTuner.globalParam.useFirstKnifeItemList ?
                OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[0 * 3 + GameStatus.nowKnifeColor].upPosition) :
                OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[GameStatus.nowKnifeType * 3 + GameStatus.nowKnifeColor].upPosition);
            Vector3 knifeDownPos = OGTuner.globalParam.useFirstKnifeItemList ?
                OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[0 * 3 + GameStatus.nowKnifeColor].downDastance) :
                OG_BigExtension.RemarkToV3(OGTuner.globalParam.knifeItemList[GameStatus.nowKnifeType * 3 + GameStatus.nowKnifeColor].downDastance);
            canPressNextSwing = true;
            GameScene.view.playerKnife.GetComponent<RectTransform>().DOAnchorPos(knifeUpPos, 0.2f).SetEase(Ease.OutExpo);

            // The finger helper runs only on stage orders 2 or 3 before the coin tutorial is
            // finished. It also needs a startup count below the flag count, so the flag index
            // stays in range.
            if ((nowStageOrder == 2 || nowStageOrder == 3) && Data.Load("isFinishedFirstCoinTutorial") != 1 && Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt < firstTutorialKnifeFlySuccess.Length)
            {
                StartCoroutine(firstKnifeFlyActions());
                StartCoroutine(SetAfterFirstKnifeFly());
            }


            // Blocks the loop until this throw has finished.
            yield return new WaitWhile(() => GameScene.view.playerKnifeIsFireing);

            StartCoroutine(SetAfterFirstKnifeFly());
        }

        // With no knives left, the stage counts as won: the animated Success starts and the big
        // character's state becomes 1.
        if (GameStatus.stageDataList[nowStageOrder].knifeLeft == 0)
        {
            StartCoroutine(Success(true));
            knifeSetList[GameStatus.nowKnifeType].mioBigChara.GetComponent<BackYardMonster>().state = 1;
        }
        else
        {
            GameStatus.isShowReviveButton = false;
        }

        // Clears the pending video reward type and the success flag so the next round starts
        // clean.
        GameStatus.videoRewardType = null;

        GameStatus.isSuccess = false;
    }

    /// <summary>
    /// Only marks a change when the order really differs. The flag is checked in Success.
    /// </summary>
    public void DirectSetFruit(int newOrder)
    {
        if (TechMgr.Datastore.GameDb.nowFruitOrder != newOrder)
        {
            TechMgr.Datastore.GameDb.nowFruitOrder = newOrder;
            isFruitChange = true;
        }
        
    }

    /// <summary>
    /// Saves the knife order, hides every knife group and every colour variant, then shows the
    /// current type and colour and makes it the player knife and shadow. For example, at targetSize
    /// 1 the knife sits at y -600 and its shadow at -610 with z = 1.
    /// </summary>
    public void DirectSetKnife(int newOrder)
    {
        TechMgr.Datastore.GameDb.nowKnifeOrder = newOrder;
        foreach (var item in knifeSetList)
        {
            foreach (var item2 in item.color)
            {
                item2.SetActive(false);
            }
            item.group.SetActive(false);
        }

        knifeSetList[GameStatus.nowKnifeType].group.SetActive(true);
        knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor].SetActive(true);
        GameScene.view.playerKnife = knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor];
        GameScene.view.playerKnifeStaticShadow = knifeSetList[GameStatus.nowKnifeType].shadow;

        GameScene.view.playerKnife.transform.localPosition
            = new Vector2(GameScene.view.playerKnife.transform.localPosition.x, -500 - nowParam.targetSize * 100);

        GameScene.view.playerKnifeStaticShadow.transform.localPosition
            = new Vector3(GameScene.view.playerKnifeStaticShadow.transform.localPosition.x, -510 - nowParam.targetSize * 100, 1);
    }

    /// <summary>
    /// Hides all walls and shows only newOrder. On non-boss stages, the UI text is black on light
    /// walls and white otherwise. wallItemList is read at newOrder + 1, one ahead of the wallObj
    /// index.
    /// </summary>
    public void DirectSetWall(int newOrder)
    {
        foreach (var item in GameScene.view.wallObj)
        {
            item.SetActive(false);
        }

        //override uiColor
        if (GameStatus.isBossStage == false)
        {
            if (OGTuner.globalParam.wallItemList[newOrder + 1].isLight)
                GameScene.view.UITextColor = Color.black;
            else
                GameScene.view.UITextColor = Color.white;
        }

        GameScene.view.wallObj[newOrder].SetActive(true);

        TechMgr.Datastore.GameDb.nowWallOrder = newOrder;
    }

    /// <summary>
    /// Puts the sticker group back off-screen at x = -800 and hides every sticker. Cancelling
    /// tweens on stickerGroup also stops the delayed calls StickerEnter attached to it. Each case
    /// then resets the current sticker's parts to their start pose and stops its looping tweens.
    /// </summary>
    public void InitSticker()
    {
        GameScene.view.stickerGroup.transform.localPosition = new Vector3(-800f, GameScene.view.stickerGroup.transform.localPosition.y, 0f);
        GameScene.view.stickerArray[1].Item[1].SetActive(false);
        GameScene.view.stickerArray[1].Item[2].SetActive(false);
        GameScene.view.stickerArray[1].Item[3].SetActive(false);
        foreach (var item in GameScene.view.stickerArray)
        {
            item.objGroup.SetActive(false);
        }
        LeanTween.cancel(GameScene.view.stickerGroup);

        switch (nowStickerNumber)
        {
            case 1:
                GameScene.view.stickerArray[1].objGroup.transform.rotation = Quaternion.Euler(0f, 0f, 90f);
                break;
            case 0:
                GameScene.view.stickerArray[0].Item[1].SetActive(false);
                GameScene.view.stickerArray[0].Item[2].SetActive(false);
                GameScene.view.stickerArray[0].Item[3].SetActive(false);
                LeanTween.cancel(GameScene.view.stickerArray[0].Item[0]);
                GameScene.view.stickerArray[0].Item[0].transform.rotation = Quaternion.identity;
                GameScene.view.stickerArray[0].Item[1].transform.localPosition = Vector3.zero;
                GameScene.view.stickerArray[0].Item[2].transform.localPosition = Vector3.zero;
                GameScene.view.stickerArray[0].Item[3].transform.localPosition = Vector3.zero;
                break;
            case 2:
                GameScene.view.stickerArray[2].Item[0].SetActive(true);
                GameScene.view.stickerArray[2].Item[1].SetActive(false);
                GameScene.view.stickerArray[2].Item[2].SetActive(true);
                GameScene.view.stickerArray[2].Item[3].SetActive(false);
                GameScene.view.stickerArray[2].Item[4].SetActive(false);
                GameScene.view.stickerArray[2].Item[1].transform.localScale = Vector3.one;
                LeanTween.cancel(GameScene.view.stickerArray[2].Item[4]);
                GameScene.view.stickerArray[2].Item[4].transform.localScale = Vector3.one;
                break;
            case 3:
                GameScene.view.stickerArray[3].Item[0].SetActive(true);
                GameScene.view.stickerArray[3].Item[1].SetActive(false);
                GameScene.view.stickerArray[3].Item[2].SetActive(false);
                GameScene.view.stickerArray[3].Item[3].SetActive(false);
                LeanTween.cancel(GameScene.view.stickerArray[3].Item[3]);
                GameScene.view.stickerArray[3].Item[3].transform.localScale = Vector3.one;
                break;
        }
    }

    /// <summary>
    /// Slides the sticker group in to x = -250 and starts the current sticker's animation. All
    /// delayed calls hang on stickerGroup so InitSticker can cancel them together.
    /// </summary>
    private void StickerEnter()
    {
        LeanTween.moveLocalX(GameScene.view.stickerGroup, -250f, 0.4f).setEase(LeanTweenType.easeOutSine);
        GameScene.view.stickerArray[nowStickerNumber].objGroup.SetActive(true);
        switch (nowStickerNumber)
        {
            case 1:
                // Shows only the item at index min(failCount, 3). For example, a failCount of 0
                // shows item 0 and a failCount of 5 shows item 3. Item 4 appears only after the
                // tilt to -30 finishes.
                GameScene.view.stickerArray[1].Item[4].SetActive(false);
                for (int i = 0; i < GameScene.view.stickerArray[1].Item.Length; i++)
                {
                    GameScene.view.stickerArray[1].Item[i].SetActive(i == ((failCount <= 3) ? failCount : 3));
                }
                LeanTween.rotateZ(GameScene.view.stickerArray[1].objGroup, -30f, 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                {
                    GameScene.view.stickerArray[1].Item[4].SetActive(true);
                });
                break;
            case 0:
                // Items 1 to 3 appear at 0.4, 0.5 and 0.6s, and each then bobs up 10 units every
                // 0.8s. Item 0 swings to 15 degrees and back forever.
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.4f, () =>
                {
                    GameScene.view.stickerArray[0].Item[1].SetActive(true);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.8f, () =>
                    {
                        LeanTween.moveLocalY(GameScene.view.stickerArray[0].Item[1], 10f, 0.1f).setLoopPingPong(1);
                    }).setLoopPingPong(-1);
                });
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.5f, () =>
                {
                    GameScene.view.stickerArray[0].Item[2].SetActive(true);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.8f, () =>
                    {
                        LeanTween.moveLocalY(GameScene.view.stickerArray[0].Item[2], 10f, 0.1f).setLoopPingPong(1);
                    }).setLoopPingPong(-1);
                });
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.6f, () =>
                {
                    GameScene.view.stickerArray[0].Item[3].SetActive(true);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.8f, () =>
                    {
                        LeanTween.moveLocalY(GameScene.view.stickerArray[0].Item[3], 10f, 0.1f).setLoopPingPong(1);
                    }).setLoopPingPong(-1);
                });
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.4f, () =>
                {
                    LeanTween.rotateZ(GameScene.view.stickerArray[0].Item[0], 15f, 0.5f).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong(-1);
                });
                break;
            case 2:
                // After 0.5s, item 0 gives way to item 1. Items 2 and 3 swap visibility every
                // 0.25s, and they alternate because InitSticker starts 2 on and 3 off. Item 4 pops
                // in pulsing, and item 1 squashes briefly every 0.8s.
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.5f, () =>
                {
                    GameScene.view.stickerArray[2].Item[0].SetActive(false);
                    GameScene.view.stickerArray[2].Item[1].SetActive(true);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.25f, () =>
                    {
                        GameScene.view.stickerArray[2].Item[2].SetActive(!GameScene.view.stickerArray[2].Item[2].activeSelf);
                        GameScene.view.stickerArray[2].Item[3].SetActive(!GameScene.view.stickerArray[2].Item[3].activeSelf);
                    }).setLoopPingPong(-1);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.25f, () =>
                    {
                        GameScene.view.stickerArray[2].Item[4].SetActive(true);
                        LeanTween.scale(GameScene.view.stickerArray[2].Item[4], new Vector3(1.1f, 1.1f, 1f), 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                    });
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.8f, () =>
                    {
                        LeanTween.scaleY(GameScene.view.stickerArray[2].Item[1], 0.8f, 0.1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.scaleY(GameScene.view.stickerArray[2].Item[1], 0.9f, 0.1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                        });
                    }).setLoopPingPong(-1);
                });
                break;
            case 3:
                // Steps through frames 0, 1 and 2 at 0.2s intervals, then shows item 3 pulsing
                // forever.
                LeanTween.delayedCall(GameScene.view.stickerGroup, 0.5f, () =>
                {
                    GameScene.view.stickerArray[3].Item[0].SetActive(false);
                    GameScene.view.stickerArray[3].Item[1].SetActive(true);
                    LeanTween.delayedCall(GameScene.view.stickerGroup, 0.2f, () =>
                    {
                        GameScene.view.stickerArray[3].Item[1].SetActive(false);
                        GameScene.view.stickerArray[3].Item[2].SetActive(true);
                        LeanTween.delayedCall(GameScene.view.stickerGroup, 0.2f, () =>
                        {
                            GameScene.view.stickerArray[3].Item[3].SetActive(true);
                            LeanTween.scale(GameScene.view.stickerArray[3].Item[3], new Vector3(1.1f, 1.1f, 1f), 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                        });
                    });
                });
                break;
        }
    }

    /// <summary>
    /// Plays the fruit swap. Both fruits take the reward group's rotation and show their textures.
    /// The current fruit spins 540 degrees off to the left while the next spins 1080 degrees into
    /// place over 0.7s. Then the order is promoted and a new next fruit is drawn.
    /// </summary>
    IEnumerator SwitchFruit()
    {
        GameScene.view.fruitShow.transform.localRotation = GameScene.view.rewardGroup.transform.localRotation;
        GameScene.view.nextFruitShow.transform.localRotation = GameScene.view.rewardGroup.transform.localRotation;

        GameScene.view.nextFruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.Play("idle");
        GameScene.view.fruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.Play("idle");

        GameScene.view.fruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.timeScale = 1.3f;

        GameScene.view.fruitShow.transform.GetChild(0).GetComponent<UnityEngine.UI.RawImage>().texture
           = fruitTextures[TechMgr.Datastore.GameDb.nowFruitOrder].tex;

        GameScene.view.nextFruitShow.transform.GetChild(0).GetComponent<UnityEngine.UI.RawImage>().texture
           = fruitTextures[TechMgr.Datastore.GameDb.nextFruitOrder].tex;

        // The badge under the current fruit is shown only while the Firebase fruit event is
        // active.
        GameScene.view.fruitShow.transform.GetChild(1).gameObject.SetActive(TechMgr.Analytics.IsFirebaseFruitHunterEvent());
        GameScene.view.fruitShow.transform.GetChild(1).gameObject.GetComponent<Image>().DOFade(1, 0.3f);
        GameScene.view.fruitShow.transform.GetChild(1).GetChild(0).gameObject.GetComponent<Image>().DOFade(1, 0.3f);

        yield return WaitFor.s0_3;

        //fruit back function
        GameScene.view.fruitShow.transform.DOMove(GameScene.view.fruitShowLeftPos.position, 0.7f)
            .SetEase(Ease.InOutQuart);
        GameScene.view.fruitShow.transform.DORotate(new Vector3(0f, 0f, 540f),
            0.7f, RotateMode.FastBeyond360)
            .SetEase(Ease.InOutQuart);

        GameScene.view.fruitShowMask.transform.DOLocalRotate(new Vector3(0f, 0f, 540f), 0.7f, RotateMode.FastBeyond360)
           .SetEase(Ease.InOutQuart);
        GameScene.view.fruitShowMask.transform.DOMoveX
            (GameScene.view.fruitShowLeftPos.position.x - 2f
            , 0.7f);

        //nextfruit in function
        GameScene.view.nextFruitShow.transform.DOMove(GameScene.view.fruitShowPos.position, 0.7f)
           .SetEase(Ease.InOutQuart);

        GameScene.view.nextFruitShow.transform.DORotate(new Vector3(0f, 0f, 1080f),
              0.7f, RotateMode.FastBeyond360)
              .SetEase(Ease.InOutQuart);

        GameScene.view.fruitShowMask.transform.DOLocalRotate(new Vector3(0f, 0f, 1080f), 0.7f, RotateMode.FastBeyond360)
          .SetEase(Ease.InOutQuart);
        GameScene.view.fruitShowMask.transform.DOMoveX(GameScene.view.fruitShowPos.position.x, 0.7f
            );

        yield return WaitFor.s0_7;

        GameScene.view.nextFruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.Play("wait");
        GameScene.view.nextFruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.timeScale = 1f;
        GameScene.view.fruitShow.GetComponent<DragonBones.UnityArmatureComponent>().animation.Play("wait");

        // Looks up the fruit holder by scene path and turns on the child for the current fruit. If
        // the object is missing or the index is out of range, the exception is logged and the swap
        // goes on.
        try
        {
            Debug.Log($"GameView/RewardGroup/FruitShowMask/{TechMgr.Datastore.GameDb.nowFruitOrder}/Fruit");
            GameObject fruit = GameObject.Find($"GameView/RewardGroup/FruitShowMask/FruitShow/Fruit");
            Debug.Log($"YAYAYAYYAYAYA: {TechMgr.Datastore.GameDb.nowFruitOrder}");
            fruit.transform.GetChild(TechMgr.Datastore.GameDb.nowFruitOrder).gameObject.SetActive(true);
        } catch(Exception e)
        {
            Debug.Log(e.Message);
        }
        

        GameScene.view.fruitShow.transform.localRotation = Quaternion.identity;
        GameScene.view.nextFruitShow.transform.localRotation = Quaternion.identity;

        // The promotion happens before the redraw, so the new draw is compared against the fruit
        // now shown.
        TechMgr.Datastore.GameDb.nowFruitOrder = TechMgr.Datastore.GameDb.nextFruitOrder;
        TechMgr.Datastore.GameDb.nextFruitOrder = UnityEngine.Random.Range(0, 13);
        while (TechMgr.Datastore.GameDb.nextFruitOrder == TechMgr.Datastore.GameDb.nowFruitOrder
            || OGTuner.globalParam.fruitItemList[TechMgr.Datastore.GameDb.nextFruitOrder].IsNeedRate == true
            )
        {
            TechMgr.Datastore.GameDb.nextFruitOrder = UnityEngine.Random.Range(0, 13);
        }
    }

    /// <summary>
    /// Collects coins from the target. The grandchild at index minusKnifeAngleList.Count - 1 is
    /// moved out with its physics removed. For a stage coin the loop runs once per remaining coin,
    /// otherwise once. Each step may trade the coin for a speed item, lowers coinLeft, shows a
    /// popup and sound, adds 1 to the score and locks control briefly. Afterwards a random speed-up
    /// board item may appear.
    /// </summary>
    IEnumerator GetCoin(bool isStageCoin)
    {
        GameObject coin = targetGroup.rotateTransform.GetChild(GameStatus.stageDataList[nowStageOrder].minusKnifeAngleList.Count - 1).GetChild(0).gameObject;
        coin.transform.parent.SetParent(targetGroup.shadowImgGroup.transform);
        coin.transform.SetParent(GameScene.view.coinTempGroup.transform);

        Destroy(coin.GetComponent<Rigidbody2D>());
        Destroy(coin.GetComponent<CapsuleCollider2D>());

        // add life
        if (OGTuner.globalParam.pickCoinAddLife)
            StartCoroutine(nameof(OnCoinAddLife));

        GameObject lastSpeedItem = null;
        // n is read once at the start, so lowering coinLeft inside the loop does not shorten it.
        for (int i = 0, n = (isStageCoin ? GameStatus.stageDataList[nowStageOrder].coinLeft : 1); i < n; i++)
        {
            GameObject randomSpeedItem = null;
            // Random.Range(1, 200) gives 1 to 199, so a speed item appears with a chance of 1 in
            // 199, and only on single-player stage coins.
            if (UnityEngine.Random.Range(1, 200) <= 1 
                && OGTuner.globalParam.isAllowRandomGetSpeedItem == true 
                && GameStatus.isSingleGame == true
                && isStageCoin == true)
            {
                
                GameScene.view.starGroup.transform.localScale = 0.7f * Vector3.one;
                GameScene.view.starGroup.transform.localPosition = Vector3.zero;
                GameScene.view.starGroup.SetActive(true);

                var star = Instantiate(GameScene.view.star, GameScene.view.starGroup.transform);
                star.transform.localPosition = UnityEngine.Random.insideUnitSphere * 3;
                star.SetActive(true);
                star.transform.DOMove(Vector3.zero, 1f).SetEase(Ease.InOutBack);

                SoundController.Instance.PlayActionSound("GrabCoin");
                yield return new WaitForSeconds(1f);

                GameScene.view.starGroup.SetActive(false);

                randomSpeedItem = Instantiate(GameScene.view.speedUpObj, GameScene.view.rootGroup.transform);
                randomSpeedItem.transform.position = GameScene.view.coinTempGroup.transform.position;
                randomSpeedItem.transform.GetChild(0).GetComponent<Image>().sprite
                    = GameScene.view.speedUpImgArray[UnityEngine.Random.Range(0, GameScene.view.speedUpImgArray.Length)];

                OnSpeedUpSwitch(randomSpeedItem.GetComponent<AddMoneyEffect>());
            }

            // The stage entry is copied, lowered by one coin and written back.
            StageData newData = GameStatus.stageDataList[nowStageOrder];
            newData.coinLeft--;
            GameStatus.stageDataList[nowStageOrder] = newData;

            GameScene.view.GoldBoard.text = TechMgr.Datastore.GameDb.goldCount.ToString();
            if (isStageCoin) GameScene.view.scoreBoard.text = stageCoin.ToString();

            // The popup is the money bubble, or the speed-up panel when this coin became a speed
            // item.
            Transform addmoneyTrans = randomSpeedItem == null ? GameScene.view.addmoney : GameScene.view.speedUpPanel.transform;
            addmoneyTrans.transform.localScale = Vector3.zero;
            addmoneyTrans.gameObject.SetActive(true);
            addmoneyTrans.GetChild(0).gameObject.SetActive(true);
            addmoneyTrans.GetChild(0).GetComponent<Image>().sprite
                = GameScene.view.graybucketImgArray[UnityEngine.Random.Range(0, GameScene.view.graybucketImgArray.Length)];

            if (randomSpeedItem == null)
            {
                LeanTween.scale(GameScene.view.addmoney, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
                LeanTween.delayedCall(targetGroup.self, 0.4f, () =>
                {
                    GameScene.view.addmoney.gameObject.SetActive(false);
                });
            }
            else
            {
                LeanTween.scale(randomSpeedItem, 0.35f * Vector3.one, 0.6f);
                LeanTween.delayedCall(targetGroup.self, 0.7f, () =>
                {
                    LeanTween.scale(randomSpeedItem, Vector3.zero, 0.2f);
                    LeanTween.delayedCall(targetGroup.self, 0.2f, () =>
                    {
                        Destroy(randomSpeedItem);
                    });
                });
            }

            SoundController.Instance.PlayBonusSound("ClearCoinSingle");
            SoundController.Instance.PlayBonusSound("ClearCoinTotal");
            SoundController.Instance.PlayActionSound("GrabCoin");
            GameScene.view.CoinScale(new Vector2(1.4f, 1.4f));

            GameScene.view.Score += 1;
            CoreGameplayScene.isControllable = false;
            // The lock uses real time, so it lasts 0.2s even while a speed-up runs the game at
            // 1.5x.
            yield return new WaitForSecondsRealtime(0.2f);
            CoreGameplayScene.isControllable = true;
            if (isStageCoin) yield return new WaitForSeconds(0.1f);
            lastSpeedItem = randomSpeedItem;
        }

        // The bonus item needs that the last coin gave no speed item. Its chance is the length of
        // addMoneyEffect out of 10: with 3 entries, Range(0, 10) is below 3 for 0, 1 and 2, which
        // is 30%.
        if (lastSpeedItem == null 
            && OGTuner.globalParam.randomSpeedupItem.addMoneyEffect.Length > UnityEngine.Random.Range(0,10)
            && GameStatus.isSingleGame 
            && isStageCoin)
        {
            var speedUpShow = GameScene.view.speedUpObj;
            // coinPt is set on speedUpObj before it is copied, so the new instance carries the
            // chosen order.
            speedUpShow.GetComponent<AddMoneyEffect>().coinPt
                = OGTuner.globalParam.randomSpeedupItem.addMoneyEffect[UnityEngine.Random.Range(0, OGTuner.globalParam.randomSpeedupItem.addMoneyEffect.Length)].order;

            var obj = Instantiate(speedUpShow, GameScene.view.speedUpBoard.transform);
            obj.transform.position = GameScene.view.coinTempGroup.transform.position;
            obj.transform.GetChild(0).GetComponent<Image>().sprite
                = GameScene.view.speedUpImgArray[UnityEngine.Random.Range(0, GameScene.view.speedUpImgArray.Length)];
        }
    }

    /// <summary>
    /// Shows the reward panel with the share button about 1.3s after hiding the knife. The button's
    /// fill restarts every 4.3s while an image turns 0.5 degrees every 0.1s. After each 43-step
    /// round (about 4.3s, one fill cycle), it checks shareTimeCounter and either waits 0.7s for
    /// another round or shrinks the button away.
    /// </summary>
    IEnumerator ShareTimer()
    {

        GameStatus.isShowReviveButton = false;

        GameScene.view.playerKnife.SetActive(false);
        yield return WaitFor.s1_3;

        GameScene.view.rewardPanel.gameObject.SetActive(true);
        GameScene.view.rewardPanel.transform.GetChild(0).gameObject.SetActive(true);
        GameScene.view.rewardPanel.transform.DOLocalMoveY(-1500f, 0.6f).SetEase(Ease.OutBack);

        GameScene.view.echoMobileImage.animation.Play("MioServe");

        if (OGTuner.globalParam.randomShowGirlNefForShare == true)
        {
            // Range(0, 2) returns 0 or 1, so the full-body figure shows half the time.
            GameScene.view.mioNefFullBodyObj
                        .SetActive(
                        UnityEngine.Random.Range(0, 2) == 0
                        );
        }

        if (GameScene.view.mioNefFullBodyObj.activeSelf == true)
        {
            GameScene.view.MioFullInit();
            GameScene.view.mioNefFullBodyObj
                .transform
                .DOLocalMoveX(660.0f, 0.6f).
                SetEase(Ease.OutBack);
        }

        var shareButton = GameScene.view.rewardPanel.transform.GetChild(3);

        CoreGameplayScene.isControllable = false;
        shareButton.GetComponent<CanvasGroup>().interactable = false;
        shareButton.localScale = Vector3.zero;
        shareButton.gameObject.SetActive(true);

        shareButton.GetChild(0).GetComponent<Image>().fillAmount = 0f;
        shareButton.GetChild(0).GetComponent<RawImage>().texture = GameScene.view.screenShotTexture;
        shareButton.GetChild(1).gameObject.SetActive(false);
        shareButton.DOScale(UnityEngine.Vector3.one, 0.3f)
            .SetDelay(0.3f)
            .SetEase(Ease.OutBack);

        var rewardCardBackground = GameScene.view.rewardPanel.transform.GetChild(0);
        rewardCardBackground.GetChild(0).GetComponent<RawImage>().texture
            = GameView.PhotoMgr.intervalTexture;

        shareButton.GetChild(0).GetComponent<Image>().DOFillAmount(1.0f, 4.3f)
            .SetLoops(-1, LoopType.Restart)
            .SetEase(Ease.Linear);

        while (true)
        {
            for (var i = 0; i < 43; i++)
            {
                yield return WaitFor.s0_1;
                rewardCardBackground.GetChild(3).GetComponent<RectTransform>().rotation
                    = Quaternion.Euler(0, 0, rewardCardBackground.GetChild(3).GetComponent<RectTransform>().rotation.eulerAngles.z + 0.5f);

            }
            if (shareTimeCounter <= 0)
            {
                shareTimeCounter = 1f;
                break;
            }
            else yield return WaitFor.s0_7;
        }

        shareButton.DOScale(Vector3.zero, 0.3f)
            .SetDelay(0.3f)
            .SetEase(Ease.Linear)
            .OnComplete(() => {
                shareButton.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Starts loading a new video when none is ready once one closes.
    /// </summary>
    public void OnVideoClosed()
    {
        if(TechMgr.Ad.HasVideo() == false) TechMgr.Ad.LoadVideo();
    }

    /// <summary>
    /// Pays out by GameStatus.videoRewardType: "Revive" revives, and "Coin" pays by coin reward
    /// type. The normal coin reward flags the latest IAP session, so the list must not be empty.
    /// Every call counts one watched video. The day is stamped only when the count equals the daily
    /// limit exactly, so counts past it do not stamp it again.
    /// </summary>
    public void OnVideoRewarded(string type, double amount)
    {
        switch ( GameStatus.videoRewardType )
        {
            case "Revive":
                StartCoroutine(nameof(ReviveSuccess));
                break;
            case "Coin":
                switch ( GameStatus.coinRewardType )
                {
                    case CoinRewardType.Normal:
                        TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count - 1].isGetVideoReward = true;
                        StartCoroutine(nameof(ShowVideoCoin), OGTuner.globalParam.VideoRewardCoins);
                        break;
                    case CoinRewardType.Worm:
                        StartCoroutine(nameof(ShowVideoCoin), OGTuner.globalParam.WormRewardCoins);
                        break;
                }
                break;
            default: break;
        }

        TechMgr.Datastore.GameDb.todayVideoShowCount++;

        if ( TechMgr.Datastore.GameDb.todayVideoShowCount == TechMgr.Remote.Config.AdVideoWatchLimitPerDay )
            TechMgr.Datastore.GameDb.videoLimitDateTimeDay = DateTime.UtcNow.Year * 372 + DateTime.UtcNow.Month * 31 + DateTime.UtcNow.Day;
    }

    /// <summary>
    /// Revive payout. It clears sounds, sets the play state and starts the fruit animation. After a
    /// 0.5s real-time wait it restores control, unpauses and sets time scale back to 1. The wait is
    /// real-time because the scale is restored only afterwards. It then hides the fruit panel,
    /// updates the daily fruit count and stamp, shows the message and awards the fruit coins.
    /// </summary>
    IEnumerator VideoRewarded_Revive()
    {
        SoundController.Instance.DestroyFirstAudioChild(SoundController.bonusSoundType);
        SoundController.Instance.DestroyFirstAudioChild(SoundController.actionSoundType);
        SoundController.Instance.DestroyFirstAudioChild(SoundController.noLoopSoundType);

        TechMgr.Datastore.GameDb.gameStatus = (int)OGTuner.GameStatus.Play;

        StartCoroutine(RevivePanel_EatFruitAnimation());

        yield return new WaitForSecondsRealtime(0.5f);

        CoreGameplayScene.isControllable = true;

        GameStatus.isPause = false;

        Time.timeScale = 1f;

        GameScene.view.fruitPanel.gameObject.SetActive(false);

        TechMgr.Datastore.GameDb.todayFruitShowCount++;
        TechMgr.Datastore.GameDb.fruitLimitDateTimeDay = DateTime.UtcNow.Year * 365 + DateTime.UtcNow.Month * 30 + DateTime.UtcNow.Day;


        ConfigHandler.textTreats("msg.Revive.freeCoin", OGTuner.globalParam.FruitRewardCoins);

        StartCoroutine(nameof(ShowVideoCoin), OGTuner.globalParam.FruitRewardCoins);

        GameStatus.isShowReviveButton = false;
    }

    /// <summary>
    /// Spawns freeCoin gem effects around the replay panel with random scale, fall time, height and
    /// spot. Gold is added in steps of addCoinCount during the loop and the rest at the end, so the
    /// total added equals freeCoin. After that, controls and panels are reset and the gold is
    /// saved.
    /// </summary>
    IEnumerator VideoRewarded_Coin(int freeCoin)
    {
        GameScene.view.GoldBoard.text = TechMgr.Datastore.GameDb.goldCount.ToString();
        SoundController.Instance.PlayBonusSound("ClearCoinSingle");
        SoundController.Instance.PlayBonusSound("ClearCoinTotal");
        SoundController.Instance.PlayActionSound("GrabCoin");

        GameObject replayGemObj = GameScene.view.replayGemObj;

        // Sets how many coins share one increment. For example, with 30 coins the step is 5:
        // increments land at i = 0, 5, ... 25, which is 6 coins, and the remaining 24 are added
        // after the loop.
        int addCoinCount;
        if (freeCoin <= 3) addCoinCount = 1;
        else if (freeCoin <= 10) addCoinCount = 2;
        else addCoinCount = 5;

        for (int i = 0; i < freeCoin; i++)
        {
            GameObject coinObj = Instantiate(replayGemObj, panel.transform);
            coinObj.SetActive(true);

            Vector2 fruitGroupPos = GameScene.view.replayPanel.gameObject.transform.position;

            float ranScale = UnityEngine.Random.Range(1.4f, 3.2f);
            float ranTime = UnityEngine.Random.Range(0.225f, 0.5f);
            // Each gem waits slightly less than the one before: 0.15s first, then 0.005s less each
            // time.
            float ranWaitTime = 0.15f - (i * 0.005f);
            float ranjumpHeight = UnityEngine.Random.Range(200f, 600f);
            Vector2 ranPos = new Vector2(fruitGroupPos.x + UnityEngine.Random.Range(-270, 250),
                fruitGroupPos.y + UnityEngine.Random.Range(-120, 280));

            FallHelper.Drop(coinObj, transform, transform.position, ranPos, ranjumpHeight, walls, ranTime);
            coinObj.transform.DOScale(Vector3.one * ranScale, ranTime).SetEase(Ease.Linear).OnComplete(() =>
            {
                Destroy(coinObj);
            });

            yield return new WaitForSeconds(ranWaitTime);

            if (i % addCoinCount == 0)
            {
                GameScene.view.GoldBoard.text = TechMgr.Datastore.GameDb.goldCount.ToString();
                SoundController.Instance.PlayBonusSound("ClearCoinSingle");

                TechMgr.Datastore.GameDb.goldCount++;
            }

            yield return WaitFor.s0_05;
        }
        yield return WaitFor.s1;
        SoundController.Instance.PlayBonusSound("ClearCoinTotal");

        TechMgr.Datastore.GameDb.goldCount += freeCoin - (freeCoin + addCoinCount - 1) / addCoinCount; // the rest: the loop counted one coin a step
        yield return WaitFor.s1;

        GameScene.view.stageButton.interactable = true;
        GameScene.view.tutorialGroup.self.SetActive(false);

        GameScene.view.fruitPanel.gameObject.SetActive(false);
        GameScene.view.replayPanel.gameObject.SetActive(false);

        UpdateGoldBoard();

        // A negative id means no shield panel has been chosen yet. The shield is switched on
        // through the music controller. After more than two startups, a random id from 0 to the
        // item count minus one is stored, so this branch does not run again.
        if (TechMgr.Datastore.GameDb.isShowShieldPanelById < 0)
        {
            var mono = GameObject.Find("/Controller/MusicController/MusicSwitchButton");
            mono.GetComponent<MusicController>().ShieldOnEnable();
            if (Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt > 2)
            {
                TechMgr.Datastore.GameDb.isShowShieldPanelById = UnityEngine.Random.Range(0, OGTuner.globalParam.shieldItemList.Length);
            }
        }


    }

    /// <summary>
    /// A "yes" marks the game as already rated. An incentivised close also pays the remote rate-us
    /// coins.
    /// </summary>
    public void OnRateUsAlertClosedDelegate(bool isYes, bool isIncent)
    {
        if ( isYes ) TechMgr.Datastore.GameDb.isAlreadyRateUs = true;
        if ( isIncent ) StartCoroutine(nameof(ShowVideoCoin), TechMgr.Remote.Config.OGRateUsIncentCoins);       
    }

    /// <summary>
    /// Refreshes the gold text and saves, so the new total is written to disk together with the
    /// board update.
    /// </summary>
    void UpdateGoldBoard()
    {
        GameScene.view.GoldBoard.text = TechMgr.Datastore.GameDb.goldCount.ToString();
        Save();
    }

    /// <summary>
    /// Saves player status first, then writes GameDb to disk if the datastore allows it.
    /// </summary>
    void Save()
    {
        PlayerStatus.Save();
        TechMgr.Datastore.SaveGameDbToDiskIfOk();
    }

    /// <summary>
    /// Reads the startup count once to choose which flag to set. It bobs the finger up 40 units
    /// until the knife fires, then stops the finger and marks that step done. Callers only start it
    /// when the count is below the flag count.
    /// </summary>
    IEnumerator firstKnifeFlyActions()
    {
        int startUpCount = Data.Load_encryptDecrypt("x_OG_StartUpCount-").AsInt;

        GameScene.view.tutorialFinger.SetActive(true);
        LeanTween.moveLocalY(GameScene.view.tutorialFinger, GameScene.view.tutorialFinger.transform.localPosition.y + 40f, 0.4f)
            .setEase(LeanTweenType.easeInOutSine)
            .setLoopPingPong(-1);

        yield return new WaitUntil(() => GameScene.view.playerKnifeIsFireing);

        LeanTween.cancel(GameScene.view.tutorialFinger);
        GameScene.view.tutorialFinger.SetActive(false);
        firstTutorialKnifeFlySuccess[startUpCount] = true;
    }

    /// <summary>
    /// After the throw ends, it locks the next swing and allows throwing again. Once every tutorial
    /// step flag is true, it stores the finished flag and clears the tutorial text.
    /// </summary>
    IEnumerator SetAfterFirstKnifeFly()
    {
        yield return new WaitWhile(() => GameScene.view.playerKnifeIsFireing);

        canPressNextSwing = false;
        availableKnife = true;

        foreach (var flySuccess in firstTutorialKnifeFlySuccess)
        {
            if (flySuccess == false) yield break;
        }
        PlayerPrefs.SetInt("isFinishedFirstCoinTutorial", 1);
        GameScene.view.tutorialText.text = string.Empty;
    }

    /// <summary>
    /// Adds a heart only while under both the stage's MaxHeart and the number of heart icons. The
    /// new heart's icon is at count - 1: going from 2 to 3 lights icon 2, shakes it and plays the
    /// heart sound.
    /// </summary>
    IEnumerator OnCoinAddLife()
    {
        if (TechMgr.Datastore.GameDb.currentHeart < nowParam.MaxHeart && TechMgr.Datastore.GameDb.currentHeart < GameScene.view.heartIconGroup.Count)
        {
            TechMgr.Datastore.GameDb.currentHeart++;
            GameScene.view.heartIconGroup[TechMgr.Datastore.GameDb.currentHeart - 1].SetActive(true);
            GameScene.view.StartShakeHeart(TechMgr.Datastore.GameDb.currentHeart - 1, 0.5f);
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.HeartMove, "pitch", Singleton<GameMgr>.Instance.Audios.HeartUsePitch);
        }
        yield return WaitFor.s0_5;
    }

    void OnSpeedUpSwitch(AddMoneyEffect speedUpEffect)
    {
        // a speed-up item speeds the game up for a while instead of paying coins
        speedUpEffect.coinPt = 0;
        // Runs the game at 1.5x for 3s. The restore is a delayed call tied to speedUpPanel, and it
        // sets the speed back to 1 and hides the panel.
        GameScene.view.speedUpPanel.SetActive(true);
        uiController.TimeScaleController(1.5f);
        LeanTween.delayedCall(GameScene.view.speedUpPanel, 3f, () =>
        {
            uiController.TimeScaleController(1f);
            GameScene.view.speedUpPanel.SetActive(false);
        });
    }
}
