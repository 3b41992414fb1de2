/*
 * Runs the play side of the game model. A coin setter refreshes the coin label, the store badge
 * and the purchase-button layout, and a stage-order setter records progress and lowers the skip
 * cost. Coroutines start each stage, place knives around the target, run countdowns and a
 * once-per-second housekeeping tick. Init subscribes the ad and rating callbacks, restores the
 * stage, backfills stage coin rewards, then starts TimerPerSecond and NewStage. Persistent state
 * lives in TechMgr.Datastore.GameDb and shared flags in GameStatus, and coroutines that wait on
 * waitWhilePause stop while PauseAll holds GameStatus.isPause. SetShotStaticKnife must run before
 * ShotStaticKnifeWhenEnterStage reveals anything, because it raises the flag that loop polls.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
public partial class GameModel : MonoBehaviour
{
    /// <summary>
    /// Badge rect sizes: the square one fits a single-digit count and the wide one fits two or more
    /// digits.
    /// </summary>
    private Vector2 _noticeSize1 = new Vector2(114, 114);
    private Vector2 _noticeSize2 = new Vector2(214, 114);
    /// <summary>
    /// Scales the badge and its shadow pop to when the affordable count rises on a coin gain; both
    /// shrink back to 0.7 afterwards.
    /// </summary>
    private Vector3 _noticeScale = new Vector3(1.2f, 1.2f, 1);
    private Vector3 _noticeShadowScale = new Vector3(1.1f, 1.1f, 1);
    /// <summary>
    /// The count currently written in the badge text; lastNoticeCount separately tracks the count
    /// for which the badge was last reactivated, so activation and text refresh are tested on their
    /// own.
    /// </summary>
    private int noticeCount;
    private int lastNoticeCount;

    public GameObject[] touchPlayer = new GameObject[2];

    public static bool isSkipTip;
    public static bool isFruitChange;
    /// <summary>
    /// Looked up by nowStageOrder on every access, so it follows a change of stage order at once.
    /// </summary>
    private StageParameters nowParam { get { return OGTuner.stageParam[nowStageOrder]; } }
    /// <summary>
    /// Knives placed on the target for the current stage, index-aligned with newShadow;
    /// SetShotStaticKnife, ShotStaticKnifeWhenEnterStage and _SweepKnifes all rely on that pairing.
    /// </summary>
    public List<GameObject> newKnifeList = new List<GameObject>();
    private List<Coin> newCoin = new List<Coin>();
    public int riskyCount;
    public bool isTextShowing;
    public GameObject lastUsedKnife;

    /// <summary>
    /// Persisted coin balance. The setter updates every piece of coin UI before it writes the
    /// store, so inside it GameDb.coinHoldCount still holds the previous balance.
    /// </summary>
    public int coinHoldCount
    {
        get
        {
            return TechMgr.Datastore.GameDb.coinHoldCount;
        }
        set
        {
            GameScene.view.coinText.text = value.ToString();
            // Number of locked items the new balance could buy in list order.
            int nC = NoticeCount(value);
            // The badge shows only when at least one item is affordable and at least one of the
            // fruit, knife or wall holdings is below its cap.
            if (nC >= 1 && (TechMgr.Datastore.GameDb.holdFruitCount < 14 || TechMgr.Datastore.GameDb.holdKnifeCount < 30 || TechMgr.Datastore.GameDb.holdWallCount < 15))
            {
                // Reactivates the badge only when the affordable count differs from the last one
                // it was shown for.
                if (lastNoticeCount != nC)
                {
                    lastNoticeCount = nC;
                    GameScene.storeView.noticeObj.SetActive(true);
                    GameScene.storeView.noticeShadowObj.SetActive(true);
                }
                // For example, a count of 9 uses the square size and 10 needs the wide one; the
                // shadow then copies whichever size was chosen.
                if (nC < 10)
                {
                    GameScene.storeView.noticeRT.sizeDelta = _noticeSize1;
                }
                else
                {
                    GameScene.storeView.noticeRT.sizeDelta = _noticeSize2;
                }
                GameScene.storeView.noticeShadowRT.sizeDelta = GameScene.storeView.noticeRT.sizeDelta;
                // The pop animation and text refresh run only when the displayed count changes.
                if (noticeCount != nC)
                {
                    noticeCount = nC;
                    // An old stored balance below the new value means coins were gained, and only
                    // then does the badge pop; a spend that changes the count just rewrites the
                    // text.
                    if (TechMgr.Datastore.GameDb.coinHoldCount < value)
                    {
                        // The badge moves 50 units up-right and its shadow 25 while both scale up
                        // over 0.2 s. When the shadow scale completes, a 0.6 s hold follows, and
                        // then both return to their base positions and shrink to 0.7.
                        LeanTween.moveLocal(GameScene.storeView.noticeObj, new Vector3(GameScene.storeView.noticeLPos.x + 50, GameScene.storeView.noticeLPos.y + 50, 0), 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.moveLocal(GameScene.storeView.noticeShadowObj, new Vector3(GameScene.storeView.noticeShadowLPos.x + 25, GameScene.storeView.noticeShadowLPos.y + 25, 0), 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.scale(GameScene.storeView.noticeObj, _noticeScale, 0.2f).setEase(LeanTweenType.easeOutSine);
                        LeanTween.scale(GameScene.storeView.noticeShadowObj, _noticeShadowScale, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                        {
                            LeanTween.delayedCall(GameScene.storeView.noticeRT.gameObject, 0.6f, () =>
                            {
                                LeanTween.moveLocal(GameScene.storeView.noticeObj, GameScene.storeView.noticeLPos, 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.moveLocal(GameScene.storeView.noticeShadowObj, GameScene.storeView.noticeShadowLPos, 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.scale(GameScene.storeView.noticeObj, new Vector3(0.7f, 0.7f, 1), 0.2f).setEase(LeanTweenType.easeInSine);
                                LeanTween.scale(GameScene.storeView.noticeShadowObj, new Vector3(0.7f, 0.7f, 1), 0.2f).setEase(LeanTweenType.easeInSine);
                            });
                        });
                        // Opening the store is blocked for 0.2 s, the length of the pop-out
                        // tweens.
                        GameScene.storeModel.canOpenStore = false;
                        LeanTween.delayedCall(0.2f, () =>
                        {
                            GameScene.storeModel.canOpenStore = true;
                        });
                    }
                    GameScene.storeView.noticeText.text = noticeCount.ToString();
                }
            }
            else
            {
                // Reached when nothing is affordable, or when fruit, knife and wall holdings are
                // all at or above their caps.
                GameScene.storeView.noticeObj.SetActive(false);
                GameScene.storeView.noticeShadowObj.SetActive(false);
            }

            // The coin panel widens by 55 units per extra digit and the purchase button shifts
            // right by 54 per digit. For example, 250 coins has three digits, giving width 295 and
            // the button at base x + 108. Every balance of 1000 or more uses the four-digit
            // layout.
            if (value < 10)
            {
                IapManager.instance.btn.transform.localPosition = IapManager.instance.btnLPos;
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 185);
            }
            else if (value < 100)
            {
                IapManager.instance.btn.transform.localPosition = new Vector3(IapManager.instance.btnLPos.x + 54, IapManager.instance.btnLPos.y, IapManager.instance.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 240);
            }
            else if (value < 1000)
            {
                IapManager.instance.btn.transform.localPosition = new Vector3(IapManager.instance.btnLPos.x + 108, IapManager.instance.btnLPos.y, IapManager.instance.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 295);
            }
            else
            {
                IapManager.instance.btn.transform.localPosition = new Vector3(IapManager.instance.btnLPos.x + 162, IapManager.instance.btnLPos.y, IapManager.instance.btnLPos.z);
                GameScene.storeView.coinBase.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 350);
            }
            // Written last, so the gain check above compared against the previous balance.
            TechMgr.Datastore.GameDb.coinHoldCount = value;
        }
    }
    /// <summary>
    /// Greedy count of locked items affordable in list order. Each price is subtracted from a
    /// running balance, and the loop stops at the first price it cannot cover. For prices 30, 50,
    /// 100 and value 90: 30 leaves 60, 50 leaves 10, and 100 fails, giving 2. A cheaper item after
    /// an unaffordable one is never counted, and an empty list gives 0.
    /// </summary>
    private int NoticeCount(int value)
    {
        int count = 0;
        for (int i = 0; i < GameScene.storeModel.lockedItemPriceList.Count; i++)
        {
            if (value >= GameScene.storeModel.lockedItemPriceList[i])
            {
                value -= GameScene.storeModel.lockedItemPriceList[i];
                count++;
            }
            else
            {
                break;
            }
        }
        return count;
    }

    /// <summary>
    /// Zero-based current stage index; the label shows value + 1.
    /// </summary>
    public int nowStageOrder
    {
        get
        {
            return TechMgr.Datastore.GameDb.nowStageOrder;
        }
        set
        {
            TechMgr.Datastore.GameDb.nowStageOrder = value;
            GameScene.view.stageNumberText.text = (value + 1).ToString();
            // Reaching a new highest stage records it and lowers the skip cost by a step that
            // grows with the cost, never taking it below 20.
            if (value > TechMgr.Datastore.GameDb.highestStageOrderStay)
            {
                TechMgr.Datastore.GameDb.highestStageOrderStay = value;
                // Below 40 the cost drops by 2, from 40 to 59 by 3, from 60 to 79 by 4, and from
                // 80 up by 5. For example, 65 becomes 61, while 21 would drop to 19 and is clamped
                // to 20.
                int delta = 1;
                if (GameStatus.skipCost < 40)
                {
                    delta = 2;
                }
                else if (GameStatus.skipCost < 60)
                {
                    delta = 3;
                }
                else if (GameStatus.skipCost < 80)
                {
                    delta = 4;
                }
                else
                {
                    delta = 5;
                }
                if (GameStatus.skipCost - delta >= 20)
                {
                    GameStatus.skipCost -= delta;
                }
                else
                {
                    GameStatus.skipCost = 20;
                }
            }
        }
    }

    /// <summary>
    /// Shadows made by SetKnifeShadow, in the same order as the knives in newKnifeList.
    /// </summary>
    public List<GameObject> newShadow;
    /// <summary>
    /// Index of the next knife ShotStaticKnifeWhenEnterStage reveals; reset to 0 when a batch ends.
    /// </summary>
    public static int newKnifeCounter;

    public List<GameObject> leftKnifeObjList;
    /// <summary>
    /// targetGroup, knifeSetList and clockGroup pass straight through to GameScene.view, so
    /// assigning one replaces the view's reference.
    /// </summary>
    private GameView.TargetGroup targetGroup
    {
        get
        {
            return GameScene.view.targetGroup;
        }
        set
        {
            GameScene.view.targetGroup = value;
        }
    }
    private List<GameView.KnifeSet> knifeSetList
    {
        get
        {
            return GameScene.view.knifeSetList;
        }
        set
        {
            GameScene.view.knifeSetList = value;
        }
    }
    private GameView.ClockGroup clockGroup
    {
        get
        {
            return GameScene.view.clockGroup;
        }
        set
        {
            GameScene.view.clockGroup = value;
        }
    }
    private int maxPlayer
    {
        get
        {
            // 18 times the target size, rounded down; targetSize 1.5 gives 27.
            return (int)Math.Floor(18 * nowParam.targetSize);
        }
    }
    /// <summary>
    /// Fail counter of the current stage, kept in GameStatus.stageDataList at nowStageOrder.
    /// </summary>
    private int failCount
    {
        get
        {
            return GameStatus.stageDataList[nowStageOrder].failCount;
        }
        set
        {
            GameStatus.stageDataList[nowStageOrder].failCount = value;
        }
    }
    /// <summary>
    /// SaveOrPost sets this back to -1 before it runs CanSaveDB.
    /// </summary>
    public int canSaveDB = -1;
    public bool canCloseSharePanel;
    public bool canRevivePass;
    public int reviveAnimationOrder;
    public int nowStickerNumber = 1;
    int nowBossOrder = -1;
    int nowBossStage = -1;
    /// <summary>
    /// Cached yield instruction that holds a coroutine while GameStatus.isPause is true; reusing it
    /// avoids a new allocation on each wait.
    /// </summary>
    private WaitWhile waitWhilePause = new WaitWhile(() => GameStatus.isPause);
    public bool isGettingCoin;
    public int getCoinWaitCount;



    public void Init()
    {
        // Each handler is removed before it is added, so calling Init again leaves one
        // subscription per event instead of stacking duplicates.
        TechMgr.Ad.OnVideoClosed -= GameScene.model.OnVideoClosed;
        TechMgr.Ad.OnVideoClosed += GameScene.model.OnVideoClosed;
        TechMgr.Ad.OnVideoRewarded -= GameScene.model.OnVideoRewarded;
        TechMgr.Ad.OnVideoRewarded += GameScene.model.OnVideoRewarded;

        TechMgr.RateUs.onRateUsAlertClosedDelegate -= GameScene.model.OnRateUsAlertClosedDelegate;
        TechMgr.RateUs.onRateUsAlertClosedDelegate += GameScene.model.OnRateUsAlertClosedDelegate;

        // A stored order of 0 is treated as unset and replaced by the highest stage reached.
        // Assigning through the setter also refreshes the stage label.
        if (TechMgr.Datastore.GameDb.nowStageOrder == 0)
        {
            nowStageOrder = TechMgr.Datastore.GameDb.highestStageOrderStay;
        }
        else
        {
            nowStageOrder = TechMgr.Datastore.GameDb.nowStageOrder;
        }

        // Backfills coinLeft for stages up to the highest reached that have static knives and a
        // negative coinLeft. The count is the static knives, with 7 or more treated as 6, then
        // capped at knifeLeft. The multiplier is 3 for counts up to 2, 2 for 3, and 1 for 4 or
        // more. Five static knives with 8 knifeLeft give 5 × 1 = 5, and two give 2 × 3 = 6. The
        // loop reads 1100 stage entries.
        int count = 0;
        int multi = 0;
        for (int i = 0; i < 1100; i++)
        {
            if (OGTuner.stageParam[i].staticKnifeCount > 0 && i <= TechMgr.Datastore.GameDb.highestStageOrderStay && GameStatus.stageDataList[i].coinLeft < 0)
            {
                count = OGTuner.stageParam[i].staticKnifeCount >= 7 ? 6 : OGTuner.stageParam[i].staticKnifeCount;
                count = count >= OGTuner.stageParam[i].knifeLeft ? OGTuner.stageParam[i].knifeLeft : count;
                multi = count >= 3 ? (count >= 4 ? 1 : 2) : 3;
                GameStatus.stageDataList[i].coinLeft = count * multi;
            }
        }
        // The close button is parked at (0, 300) with zero scale, so it stays invisible until
        // something scales it up.
        GameScene.view.closeObj.transform.localPosition = new Vector3(0, 300, 0);
        GameScene.view.closeObj.transform.localScale = Vector3.zero;
        GameStatus.nowBgColorOrder = TechMgr.Datastore.GameDb.nowBgColorOrder;
        // The store UI appears from stage index 1 when the store is enabled, and the menu from
        // index 2.
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 1)
        {
            if (GameStatus.enableStore)
            {
                GameScene.view.ActiveStoreUI(true);
                GameScene.storeView.InitStore();
            }
        }
        if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2)
        {
            GameScene.view.menuGroup.self.SetActive(true);
        }
        GameScene.view.coinText.text = coinHoldCount.ToString();

        StartCoroutine("TimerPerSecond");
        // The tutorial starts only for a player still on the first stage, 0.5 s after Init.
        if (nowStageOrder < 1 && TechMgr.Datastore.GameDb.highestStageOrderStay < 1)
        {
            LeanTween.delayedCall(0.5f, () =>
            {
                StartCoroutine("StartTutorial");
            });
        }

        // The day key is year × 372 + month × 31 + day, which rises with the calendar date. The
        // last day of a year gives year × 372 + 403, below the next year's first day at year × 372
        // + 404. When today's key exceeds the stored one, the daily video count resets.
        GameStatus.lastInterstitialShowTime = (int)TechMgr.Stats.AppTimeInSeconds;
        if (System.DateTime.UtcNow.Year * 372 + System.DateTime.UtcNow.Month * 31 + System.DateTime.UtcNow.Day > TechMgr.Datastore.GameDb.videoLimitDateTimeDay)
        {
            TechMgr.Datastore.GameDb.videoLimitDateTimeDay = System.DateTime.UtcNow.Year * 372 + System.DateTime.UtcNow.Month * 31 + System.DateTime.UtcNow.Day;
            TechMgr.Datastore.GameDb.todayVideoShowCount = 0;
        }
        // Values parsed from the remote config string are appended to interstitialShowLogic, not
        // swapped in for the entries already there.
        foreach (int shl in OGTechUtil.ConvertStringtoIntArray(TechMgr.Remote.Config.AdInterstitialShowLogic))
        {
            OGTuner.globalParam.interstitialShowLogic.Add(shl);
        }

        // Starts the first stage with false as its argument.
        StartCoroutine("NewStage", false);
    }
    public void PauseAll()
    {
        GameStatus.isPause = true;
        GameStatus.canRotate = false;
        // Timed stages also stop their timing flag; on untimed stages canTiming is left as it is.
        if (nowParam.timer != 0)
        {
            GameStatus.canTiming = false;
        }

        // Every LeanTween animation freezes until ResumeAll.
        LeanTween.pauseAll();
    }

    public void StopGame()
    {
        GameStatus.canRotate = false;
        // Stops only the coroutines run by GameScene.main.
        GameScene.main.StopAllCoroutines();
        GameStatus.canOpenStore = true;
        if (UnityEngine.Time.timeScale != 1)
        {
            UnityEngine.Time.timeScale = 1;
        }
        // On stages with a showing time, knife shadow clones get their fixed shadow alpha back and
        // player-tagged sprites return to opaque white.
        if (nowParam.showingTime != 0)
        {
            foreach (Transform child in GameScene.view.targetGroup.shadowImgGroup.transform)
            {
                if (child.name == "Knife Shadow(Clone)")
                {
                    child.GetComponent<SpriteRenderer>().color = new Color(child.GetComponent<SpriteRenderer>().color.r, child.GetComponent<SpriteRenderer>().color.g, child.GetComponent<SpriteRenderer>().color.b, 0.19607843f);
                }
            }
            foreach (Transform child in GameScene.view.targetGroup.rotateTransform)
            {
                if (child.tag == "Player")
                {
                    child.GetComponent<SpriteRenderer>().color = Color.white;
                }
            }
        }
        foreach (GameObject lto in GameScene.main.leanTweenObjList)
        {
            // Unity reports destroyed objects as null, so those entries are skipped.
            if (lto != null)
            {
                LeanTween.cancel(lto);
            }
        }
        GameScene.view.nextFruitBtn.SetActive(false);
    }

    public void ResumeAll()
    {
        GameStatus.isPause = false;
        GameStatus.canRotate = true;
        // Mirrors PauseAll: timing resumes only on timed stages.
        if (nowParam.timer != 0)
        {
            GameStatus.canTiming = true;
        }

        LeanTween.resumeAll();
    }

    public void SetKnifeShadow(GameObject knife)
    {
        // Clones the static shadow template and matches the knife's rotation, offset by +0.08 x
        // and -0.1 y in world space. It then reparents the clone into the target's shadow group so
        // it turns with the target.
        newShadow.Add(Instantiate(GameScene.view.playerKnifeStaticShadow, GameScene.view.playerKnifeStaticShadow.transform.parent));
        newShadow[newShadow.Count - 1].transform.rotation = knife.transform.rotation;
        newShadow[newShadow.Count - 1].transform.position = new Vector3(knife.transform.position.x + 0.08f, knife.transform.position.y - 0.1f, 0);
        newShadow[newShadow.Count - 1].transform.SetParent(GameScene.view.targetGroup.shadowImgGroup.transform);
    }

    public void ClearTmp()
    {
        // Tweens are cancelled before the destroy, so no pending callback runs on a child that is
        // going away. Destroy takes effect at the end of the frame, so the loop can walk the
        // children while destroying them.
        foreach (Transform child in GameScene.view.tempGroup)
        {
            LeanTween.cancel(child.gameObject);
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Runs once per second while not paused. Each tick it resets the daily video count on a new
    /// day, re-enables play after the ad delay, pulses the leaderboard entry icon, and shows the
    /// menu notice.
    /// </summary>
    private IEnumerator TimerPerSecond()
    {
        while (true)
        {
            yield return waitWhilePause;

            if (System.DateTime.UtcNow.Year * 372 + System.DateTime.UtcNow.Month * 31 + System.DateTime.UtcNow.Day > TechMgr.Datastore.GameDb.videoLimitDateTimeDay)
            {
                TechMgr.Datastore.GameDb.videoLimitDateTimeDay = System.DateTime.UtcNow.Year * 372 + System.DateTime.UtcNow.Month * 31 + System.DateTime.UtcNow.Day;
                TechMgr.Datastore.GameDb.todayVideoShowCount = 0;
            }

            if (!OGTuner.globalParam.canPlay)
            {
                // Each tick with canPlay still false schedules another delayed call; the inner
                // check makes the extra ones harmless.
                LeanTween.delayedCall(OGTuner.globalParam.adDelayTime, () =>
                {
                    if (!OGTuner.globalParam.canPlay)
                    {
                        OGTuner.globalParam.canPlay = true;
                    }
                });
            }
            if (!(GameStatus.isMenuShowing || GameScene.view.menuGroup.dialogText.activeInHierarchy))
            {
                if (TechMgr.Datastore.GameDb.hasLeaderboardRecord)
                {
                    // The ping-pong pulse starts only when the icon is at rest scale and not
                    // tweening, so pulses never stack.
                    if (GameScene.view.menuGroup.enterImgObj.transform.localScale == Vector3.one && !LeanTween.isTweening(GameScene.view.menuGroup.enterImgObj))
                    {
                        LeanTween.scale(GameScene.view.menuGroup.enterImgObj, new Vector3(1.1f, 1.1f, 1), 0.5f).setLoopPingPong(-1);
                    }
                }
            }
            // Menu notices appear only in the first few rounds counted from recovery.
            if (GameStatus.canShowNotice && GameStatus.roundCompleteCountFromRecover < 4)
            {
                GameScene.model.ShowMenuNotice();
            }
            yield return WaitFor.s1;
        }
    }

    /// <summary>
    /// Select shows "Level Menu" only while it has been shown fewer than 3 times and the previous
    /// stage still has coins left; Skip shows "Skip Level?" every time it is called. In both cases
    /// the dialog wobbles 10 units, fades in, holds 7 s, fades out, then cancels the wobble and
    /// icon pulse and hides.
    /// </summary>
    private void ShowMenuNotice()
    {
        switch (GameStatus.noticeTag)
        {
            case NoticeTag.Select:
                GameScene.view.menuGroup.dialogText.GetComponent<Text>().text = "Level Menu";
                if (TechMgr.Datastore.GameDb.menuBtnDialogShowCount < 3 && GameStatus.stageDataList[nowStageOrder - 1].coinLeft > 0)
                {
                    GameScene.view.menuGroup.dialog.SetActive(true);
                    GameScene.view.menuGroup.dialog.transform.localPosition = GameScene.view.menuGroup.dialogLPos;
                    LeanTween.moveLocalX(GameScene.view.menuGroup.dialog, GameScene.view.menuGroup.dialog.transform.localPosition.x + 10, 0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                    LeanTween.alpha(GameScene.view.menuGroup.dialog.GetComponent<RectTransform>(), 0.5f, 0.5f);
                    LeanTween.textAlpha(GameScene.view.menuGroup.dialogText.GetComponent<RectTransform>(), 1f, 0.5f).setOnComplete(() =>
                    {
                        LeanTween.delayedCall(7, () =>
                        {
                            LeanTween.alpha(GameScene.view.menuGroup.dialog.GetComponent<RectTransform>(), 0f, 0.5f);
                            LeanTween.textAlpha(GameScene.view.menuGroup.dialogText.GetComponent<RectTransform>(), 0f, 0.5f).setOnComplete(() =>
                            {
                                LeanTween.cancel(GameScene.view.menuGroup.enterImgObj);
                                LeanTween.cancel(GameScene.view.menuGroup.dialog);
                                GameScene.view.menuGroup.enterImgObj.transform.localScale = new Vector3(1, 1, 1);
                                GameScene.view.menuGroup.dialog.SetActive(false);
                            });
                        });
                    });
                    TechMgr.Datastore.GameDb.menuBtnDialogShowCount += 1;
                }
                break;
            case NoticeTag.Skip:
                GameScene.view.menuGroup.dialogText.GetComponent<Text>().text = "Skip Level?";
                GameScene.view.menuGroup.dialog.SetActive(true);
                GameScene.view.menuGroup.dialog.transform.localPosition = GameScene.view.menuGroup.dialogLPos;
                LeanTween.moveLocalX(GameScene.view.menuGroup.dialog, GameScene.view.menuGroup.dialog.transform.localPosition.x + 10, 0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                LeanTween.alpha(GameScene.view.menuGroup.dialog.GetComponent<RectTransform>(), 0.5f, 0.5f);
                LeanTween.textAlpha(GameScene.view.menuGroup.dialogText.GetComponent<RectTransform>(), 1f, 0.5f).setOnComplete(() =>
                {
                    LeanTween.delayedCall(7, () =>
                    {
                        LeanTween.alpha(GameScene.view.menuGroup.dialog.GetComponent<RectTransform>(), 0f, 0.5f);
                        LeanTween.textAlpha(GameScene.view.menuGroup.dialogText.GetComponent<RectTransform>(), 0f, 0.5f).setOnComplete(() =>
                        {
                            LeanTween.cancel(GameScene.view.menuGroup.enterImgObj);
                            LeanTween.cancel(GameScene.view.menuGroup.dialog);
                            GameScene.view.menuGroup.enterImgObj.transform.localScale = new Vector3(1, 1, 1);
                            GameScene.view.menuGroup.dialog.SetActive(false);
                        });
                    });
                });
                TechMgr.Datastore.GameDb.menuBtnDialogShowCount += 1;
                break;
        }
    }

    /// <summary>
    /// For a logged-in user without ad removal, two ad preferences are written. The highest stage
    /// is posted to the leaderboard in early rounds, canSaveDB is reset, and after one frame
    /// CanSaveDB runs three times, each run finishing before the next starts.
    /// </summary>
    private IEnumerator SaveOrPost()
    {
        if (TechMgr.User.isLoginFB)
        {
            if (!TechMgr.Iap.isOwnedRemoveAd)
            {
                PlayerPrefs.SetInt("totalInterstitialCache", 15);
                PlayerPrefs.SetInt("hasNoOverlayAd", 1);
            }
        }
        if (GameStatus.roundCompleteCountFromRecover < 4)
        {
            TechMgr.Leaderboard.SetScroe(TechMgr.Datastore.GameDb.highestStageOrderStay, false);
        }
        canSaveDB = -1;
        yield return null;
        for (int i = 0; i < 3; i++) yield return StartCoroutine("CanSaveDB");
    }
    /// <summary>
    /// Pushes each knife and its paired shadow six times farther out along their local position,
    /// hides both, then arms the reveal loop. newShadow must hold at least as many entries as
    /// newKnifeList.
    /// </summary>
    public void SetShotStaticKnife()
    {
        for (int i = 0; i < newKnifeList.Count; i++)
        {
            newKnifeList[i].transform.localPosition = new Vector3(newKnifeList[i].transform.localPosition.x * 6, newKnifeList[i].transform.localPosition.y * 6, 1);
            newShadow[i].transform.localPosition = new Vector3(newShadow[i].transform.localPosition.x * 6, newShadow[i].transform.localPosition.y * 6, 1);
            newKnifeList[i].SetActive(false);
            newShadow[i].SetActive(false);
        }
        isReadyForShotStaticKnife = true;
    }

    /// <summary>
    /// While armed, reveals one knife per pass. It needs staticKnifeParam to have at least
    /// staticKnifeCount entries, a positive static count and a positive knifeLeft; otherwise it
    /// disarms at once.
    /// </summary>
    private IEnumerator ShotStaticKnifeWhenEnterStage()
    {
        while (true)
        {
            if (isReadyForShotStaticKnife)
            {
                if (nowParam.staticKnifeParam != null && nowParam.staticKnifeParam.Length >= nowParam.staticKnifeCount && nowParam.staticKnifeCount > 0 && nowParam.knifeLeft > 0)
                {
                    var KSS = newKnifeList[newKnifeCounter].GetComponent<KnifeShooter>();
                    var KSSP = KSS.parameters;
                    KSSP.orientation = nowParam.staticKnifeParam[newKnifeCounter].orientation;
                    KSSP.stopTime = nowParam.staticKnifeParam[newKnifeCounter].stopTime;
                    KSSP.speed = nowParam.staticKnifeParam[newKnifeCounter].speed;
                    KSS.parameters = KSSP;
                    // A non-negative playerAmount enables that many child sprites on the knife.
                    // Zero picks a random count by truncating a float drawn from 4 to 12.
                    if (nowParam.staticKnifeParam[newKnifeCounter].playerAmount >= 0)
                    {
                        int thisTime = nowParam.staticKnifeParam[newKnifeCounter].playerAmount;
                        if (thisTime == 0)
                        {
                            thisTime = (int)UnityEngine.Random.Range(4f, 12f);
                        }
                        for (int i = 0; i < thisTime; i++)
                        {
                            newKnifeList[newKnifeCounter].transform.GetChild(i).GetComponent<SpriteRenderer>().enabled = true;
                        }
                    }
                    newKnifeList[newKnifeCounter].SetActive(true);
                    newShadow[newKnifeCounter].SetActive(true);
                    // On time stages the matching HUD marker gets alpha 77/255, and on other
                    // stages 200/255.
                    if (nowParam.type == (int)StageType.time)
                    {
                        leftKnifeObjList[(nowStageOrder - TechMgr.Datastore.GameDb.highestStageOrderStay) * 8 + newKnifeCounter].GetComponent<SpriteRenderer>().color = new Color(241 / 255f, 193 / 255f, 219 / 255f, 77 / 255f);
                    }
                    else
                    {
                        leftKnifeObjList[(nowStageOrder - TechMgr.Datastore.GameDb.highestStageOrderStay) * 8 + newKnifeCounter].GetComponent<SpriteRenderer>().color = new Color(241 / 255f, 193 / 255f, 219 / 255f, 200 / 255f);
                    }

                    if (nowParam.type == (int)StageType.time)
                    {
                        // Each knife on a time stage starts its own countdown of counter + 2
                        // seconds: 2 s for the first knife, 3 s for the second, and so on.
                        StartCoroutine(TimeDown(new TimeParameters(newKnifeCounter + 2, 1, nowParam.timeMode)));
                    }
                    newKnifeCounter += 1;
                    yield return new WaitForSeconds(0.0001f);
                    // After the last knife the flag and counter are cleared; otherwise continue
                    // reveals the next knife without waiting on pause.
                    if (newKnifeCounter == newKnifeList.Count)
                    {
                        isReadyForShotStaticKnife = false;
                        newKnifeCounter = 0;
                    }
                    else
                    {
                        continue;
                    }
                }
                // Reached when the stage parameters fail the check above, and also after the final
                // knife, where the repeated reset changes nothing.
                isReadyForShotStaticKnife = false;
                newKnifeCounter = 0;
            }
            yield return waitWhilePause;
        }
    }

    private Vector2 _closeObjLPos = new Vector3(0, 300, 0);
    private bool isReadyForShotStaticKnife = false;
    private bool isShottingStaticKnife = false;
    /// <summary>
    /// Cached wait that holds a coroutine until no menu is showing.
    /// </summary>
    private WaitUntil waitUntilMenuNotShowing = new WaitUntil(() => !GameStatus.isMenuShowing);
    private int _newCoinCounter;

    /// <summary>
    /// Runs a stage transition. On a clear it first changes the stage, then waits until the bottom
    /// menu, store and unlock shop are closed. It shows the stage number, tints the clock,
    /// recenters the target, replays the gun and clears walls, waits for menus to close, and sets
    /// up the clock and layers. Last, it places real knives, enables shooting and sweeps knives.
    /// </summary>
    IEnumerator StageChangeIE(bool isClearStage)
    {
        if (isClearStage)
        {
            GameScene.main.ChangeStage();
            yield return new WaitForSeconds(0.3f);
        }
        while (GameStatus.isHidingBottomMenu || GameStatus.isStoreShowing || GameStatus.isUnlockShopShowing)
        {
            yield return null;
        }
        StartCoroutine("ShowStageNumPanel");

        // Sweep stages draw the clock and walls at alpha 150/255; other stages draw them opaque.
        if (nowParam.sweepCount > 0)
        {
            clockGroup.clock1.GetComponent<Image>().color = new Color(1, 1, 1, 150.0f / 255);
            foreach (Transform tran in clockGroup.cliffGroup.transform)
            {
                tran.GetComponent<Image>().color = new Color(1, 1, 1, 150.0f / 255);
            }
        }
        else
        {
            clockGroup.clock1.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            foreach (Transform tran in clockGroup.cliffGroup.transform)
            {
                tran.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }
        GameScene.main.MoveTargetToCenter();

        GameScene.model.coinAdd = 0;

        if (isClearStage && nowParam.sweepCount > 0)
        {
            ReplacePlayerTransform(true);
            LeanTween.delayedCall(0.5f, () =>
            {
                GameScene.main.crateGun.GetComponent<CrateGunController>().DebutPlayGun();
            });
        }
        if (isClearStage && nowParam.editListCount > 0)
        {
            yield return waitWhilePause;
            if (nowParam.wallAppearTimes != 1)
            {
                GameScene.main.crateGun.GetComponent<CrateGunController>().PlayGun(new Vector2(2.048076f, 0), null);
            }
            LeanTween.delayedCall(0.5f, () =>
            {
                // Edit modes 1 to 4 clear one side each and mode 5 clears all four; any other
                // value clears nothing.
                switch (nowParam.editMode)
                {
                    case 1:
                        ClearWalls(Direction.l);
                        break;
                    case 2:
                        ClearWalls(Direction.r);
                        break;
                    case 3:
                        ClearWalls(Direction.u);
                        break;
                    case 4:
                        ClearWalls(Direction.d);
                        break;
                    case 5:
                        ClearWalls(Direction.l);
                        ClearWalls(Direction.r);
                        ClearWalls(Direction.u);
                        ClearWalls(Direction.d);
                        break;
                }
            });
        }

        isReadyForShotStaticKnife = false;
        isShottingStaticKnife = false;

        targetGroup.clkImgGroup.transform.localPosition = new Vector3(0, 0, 1);
        clockGroup.cliffGroup.transform.localPosition = new Vector3(0, 0, 1);

        yield return waitUntilMenuNotShowing;

        if (isClearStage)
        {
            if (nowParam.wallAppearTimes != 3 && GameScene.view.crateGunImg.GetComponent<Animator>().layerCount != 2 && nowParam.wallDisappearTimes != 3)
            {
                LeanTween.delayedCall(1.0f, () =>
                {
                    if (ApplovinVoice.instance.initializeFailTime < 2)
                    {
                        GameScene.main.crateGun.GetComponent<CrateGunController>().PlayGun(new Vector2(2.048076f, 1.761255f), new int[2] { 0, 5 });
                    }
                });
            }
            if (nowParam.firecrackerCount > 0)
            {
                // Counts 1 to 4 each pass a different index to RefreshWallRT; other counts do
                // nothing.
                switch (nowParam.firecrackerCount)
                {
                    case 1:
                        GameScene.main.RefreshWallRT(0, false);
                        break;
                    case 2:
                        GameScene.main.RefreshWallRT(5, false);
                        break;
                    case 3:
                        GameScene.main.RefreshWallRT(1, false);
                        break;
                    case 4:
                        GameScene.main.RefreshWallRT(7, false);
                        break;
                }
            }
        }
        if (!isClearStage)
        {
            targetGroup.clkImgGroup.gameObject.SetActive(false);
        }
        if (GameStatus.canShowCoinEnterAnimation)
        {
            GameScene.view.enterCoinAnimator.enabled = true;
            GameScene.view.enterCoinAnimator.Play("LeftMoveAdd");
            TechMgr.Datastore.GameDb.coinShowCount++;
        }

        // With no throwable knives the clock is a still image chosen by staticKnifeCount - 1, so
        // that count must be at least 1 here.
        if (nowParam.knifeLeft <= 0)
        {
            targetGroup.clkImgGroup.gameObject.SetActive(true);
            targetGroup.clockMove.GetComponent<Animator>().enabled = false;
            targetGroup.clockMove.GetComponent<Image>().sprite = GameScene.view.clockSprite[nowParam.staticKnifeCount - 1];
        }
        else
        {
            targetGroup.clockMove.GetComponent<Animator>().Play("StageChange");
        }

        yield return waitWhilePause;
        if (isClearStage)
        {
            if (nowParam.target2Mode == 3)
            {
                GameScene.main.RefreshWallRT(3, false);
            }
            // Child 0 of both the rotating group and the shadow group gets the kTarget layer and
            // every later child gets kPlayer. The shadow group must have at least as many children
            // as the rotating group.
            targetGroup.rotateTransform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("kTarget");
            targetGroup.shadowImgGroup.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("kTarget");
            for (int i = 1; i < targetGroup.rotateTransform.childCount; i++)
            {
                targetGroup.rotateTransform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("kPlayer");
                targetGroup.shadowImgGroup.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("kPlayer");
            }
        }
        // Shooting is enabled when the stage has either real or static knives.
        if (nowParam.realKnifeCount > 0 || nowParam.staticKnifeCount > 0)
        {
            if (nowParam.realKnifeCount > 0)
            {
                StartCoroutine("SetKnifeIE", new SetKnifeParameters(nowParam.realKnifeCount, 0));
            }
            GameStatus.canShot = true;
        }

        if (isClearStage && nowParam.sweepCount > 0)
        {
            // SetKnifeIE adds knives 0.05 s apart, so after this 0.4 s wait the sweep removes
            // whichever knives newKnifeList holds by then.
            yield return new WaitForSeconds(0.4f);
            _SweepKnifes();
        }
    }


    float _effectTime = 0.1f;
    Vector2[] _effectInVector2 = new Vector2[3] { new Vector2(0.1f, 0), new Vector2(0, 320), new Vector2(0.5f, 1) };
    Vector2 _targetGroupVector2 = new Vector2(1.2f, 1.2f);
    Vector2 _coinEasyPos = new Vector2(100, -160);
    Vector2 _coinNormalPos = new Vector2(78, -120);
    Vector2 _coinHardPos = new Vector2(56, -80);
    bool isScaleCoins;
    private GameObject _fruitCloneObj;
    private bool canShowBanner;
    public int coinAdd;

    /// <summary>
    /// Rotates the whole target to each slot angle, then places a knife at a fixed local point
    /// below centre and reparents it into the rotating transform, so knives end up evenly spaced.
    /// Four knives from angle 0 sit at 0, 90, 180 and 270 degrees. The prefab index is nowKnifeType
    /// × 3 + nowKnifeColor.
    /// </summary>
    private IEnumerator SetKnifeIE(SetKnifeParameters param)
    {
        for (int i = 0; i < param.knifeCount; i++)
        {
            GameObject knife = Instantiate(GameScene.view.knifeStaticList[(GameStatus.nowKnifeType * 3) + GameStatus.nowKnifeColor], targetGroup.self.transform);
            targetGroup.rotateTransform.rotation = Quaternion.Euler(0f, 0f, param.startAngle + i * 360f / param.knifeCount);
            // Distance grows with target size: targetSize 1 gives y = -178 - 173 = -351.
            knife.transform.localPosition = new Vector2(0f, -178f - 173 * (nowParam.targetSize));
            knife.SetActive(true);
            knife.transform.SetParent(targetGroup.rotateTransform);
            knife.transform.SetAsFirstSibling();
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.rotateTransform.rotation;
            SetKnifeShadow(knife);
            newKnifeList.Add(knife);
            yield return WaitFor.s0_05;
        }
    }

    /// <summary>
    /// Shows "Time:n" and waits for pause to clear and then one second, subtracting the interval
    /// with a minimum of 1. A time of 3 with interval 1 shows 3, 2, 1 and then 0.
    /// </summary>
    private IEnumerator TimeDown(TimeParameters timeParam)
    {
        int timeLeft = timeParam.time;
        GameScene.view.timerText.gameObject.SetActive(true);
        while (timeLeft > 0)
        {
            GameScene.view.timerText.text = "Time:" + timeLeft.ToString();
            yield return waitWhilePause;
            yield return WaitFor.s1;
            timeLeft -= Mathf.Max(1, timeParam.interval);
        }
        GameScene.view.timerText.text = "Time:0";
        // The stage fails on timeout only when the mode is non-zero, knives remain, and the stage
        // has neither failed nor succeeded already.
        if (timeParam.mode != 0 && GameStatus.nowKnifeLeft != 0 && !GameStatus.isFail && !GameStatus.isSuccess)
        {
            GameStatus.isTimeUp = true;
            StartCoroutine("FailIE", targetGroup.self.transform.localPosition);
        }
    }

    /// <summary>
    /// Puts the player knife at y = -500 - 100 × targetSize with its shadow 10 units lower.
    /// Animated placement starts 300 lower and eases up over 0.3 s; targetSize 1.2 gives -620,
    /// starting from -920.
    /// </summary>
    private void ReplacePlayerTransform(bool isAnimate)
    {
        float knifeY = -500 - (nowParam.targetSize * 100);
        float shadowY = -510 - (nowParam.targetSize * 100);
        LeanTween.cancel(GameScene.view.playerKnife);
        LeanTween.cancel(GameScene.view.playerKnifeStaticShadow);
        GameScene.view.playerKnife.transform.localPosition = new Vector3(GameScene.view.playerKnife.transform.localPosition.x, isAnimate ? knifeY - 300f : knifeY, 0f);
        GameScene.view.playerKnifeStaticShadow.transform.localPosition = new Vector3(GameScene.view.playerKnifeStaticShadow.transform.localPosition.x, isAnimate ? shadowY - 300f : shadowY, 1f);
        if (isAnimate)
        {
            LeanTween.moveLocalY(GameScene.view.playerKnife, knifeY, 0.3f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.moveLocalY(GameScene.view.playerKnifeStaticShadow, shadowY, 0.3f).setEase(LeanTweenType.easeOutCubic);
        }
    }

    /// <summary>
    /// Fades out and then hides active walls on one side, judged by the sign of their local
    /// position. Walls exactly on an axis match neither side of it.
    /// </summary>
    private void ClearWalls(Direction dir)
    {
        foreach (Transform wall in clockGroup.cliffGroup.transform)
        {
            Vector3 lPos = wall.localPosition;
            bool isOnSide;
            switch (dir)
            {
                case Direction.l:
                    isOnSide = lPos.x < 0;
                    break;
                case Direction.r:
                    isOnSide = lPos.x > 0;
                    break;
                case Direction.u:
                    isOnSide = lPos.y > 0;
                    break;
                default:
                    isOnSide = lPos.y < 0;
                    break;
            }
            if (isOnSide && wall.gameObject.activeSelf)
            {
                GameObject wallObj = wall.gameObject;
                LeanTween.alpha(wallObj.GetComponent<RectTransform>(), 0f, 0.3f).setOnComplete(() =>
                {
                    wallObj.SetActive(false);
                });
            }
        }
    }

    private void _SweepKnifes()
    {
        // Removes the oldest knives first, up to the sweep count. Each knife leaves the list at
        // once and is destroyed after a 0.3 s shrink, while its front-paired shadow is destroyed
        // right away.
        int count = Mathf.Min(nowParam.sweepCount, newKnifeList.Count);
        for (int i = 0; i < count; i++)
        {
            GameObject knife = newKnifeList[0];
            newKnifeList.RemoveAt(0);
            LeanTween.scale(knife, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInCubic).setOnComplete(() =>
            {
                Destroy(knife);
            });
            if (newShadow.Count > 0)
            {
                Destroy(newShadow[0]);
                newShadow.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Waits until no menu is showing, then shows the tutorial. The dialog scales up to 0.75 with
    /// an overshoot, then pulses between 0.75 and 0.6 indefinitely.
    /// </summary>
    private IEnumerator ShowStoreTutorial()
    {
        yield return new WaitUntil(() =>
        {
            return !GameStatus.isMenuShowing;
        });

        GameScene.view.tutorialGroup.self.SetActive(true);
        LeanTween.scale(GameScene.view.tutorialGroup.shopVideoDialog, new Vector3(0.75f, 0.75f, 1), 0.6f).setEase(LeanTweenType.easeOutBack).setOnComplete(() =>
        {
            LeanTween.scale(GameScene.view.tutorialGroup.shopVideoDialog, new Vector3(0.6f, 0.6f, 1), 0.6f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
        });
    }
}
