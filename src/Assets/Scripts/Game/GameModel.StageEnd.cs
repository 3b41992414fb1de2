/*
 * Coroutines that end a stage in the knife game. They count collected coins into the coin display,
 * pulse the store button during its tutorial, play the win sequence that leads into the next
 * stage, play the lose sequence that offers a revive or shows an ad, and play the hand animation
 * that brings in a new fruit target. They share the GameStatus flags and the saved GameDb record.
 * FailIE sets GameStatus.isFail at once, and SuccessIE checks that flag only after a 0.1 s wait,
 * so a stage that fails during that wait never counts as won. Both paths lock the screen and call
 * StopGame before their animations. Success ends by starting NewStage, and failure ends by
 * unlocking the screen and setting stayInScene to Fail.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public partial class GameModel : MonoBehaviour
{
    /// <summary>
    /// Moves getCoinWaitCount into coinHoldCount one step at a time, with a sound and a bounce on
    /// the coin icon. isGettingCoin stays true until the loop has drained the count and the icon
    /// has been reset.
    /// </summary>
    IEnumerator GetCoinActionIE(bool isStageCoin)
    {
        isGettingCoin = true;

        float _moveMaxLength = 20f;
        bool isSwap = true;
        int addCoinCount = 1;

        // Large amounts switch to ten-coin steps. The remainder is added at once and the count
        // becomes the number of tens. Example: with 137 waiting and the threshold at or below 137,
        // coinHoldCount gains 7 now, the count becomes (int)13.7 = 13, and 13 steps of 10 add the
        // other 130.
        if (getCoinWaitCount >= OGTuner.globalParam.IapCoinPackCoinsList[0])
        {
            addCoinCount = 10;
            coinHoldCount += getCoinWaitCount % 10;
            getCoinWaitCount = (int)(getCoinWaitCount * 0.1f);

        }
        else
        {
            addCoinCount = 1;
        }

        // The step time is worked out once, after any division by ten, and it shrinks as the count
        // grows. A count of 50 gives 0.05 - 0.02 = 0.03 s, and a count of 100 gives 0.01 s.
        float _originTime = 0.05f - getCoinWaitCount * 0.0004f;

        while (getCoinWaitCount > 0)
        {
            coinHoldCount += addCoinCount;
            // This counter rises once per step, so in ten-coin mode it goes up by one for each ten
            // coins. The remainder added above does not raise it.
            TechMgr.Datastore.GameDb.coinEarnedCount++;

            // Only stage coins move between the current stage's coinLeft and coinEarned, by one
            // per step.
            if (isStageCoin == true)
            {
                GameStatus.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].coinLeft--;
                GameStatus.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].coinEarned++;
            }

            getCoinWaitCount--;

            // While the step time is 0.025 s or more, isSwap stays true and every step plays.
            // Below that, it flips after each step, so the sound and bounce play on steps 1, 3, 5
            // and so on.
            if (isSwap == true)
            {
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinGet);

                // Cancelling the running tween and restoring the stored position and unit scale
                // makes each bounce start from the same pose, so overlapping tweens cannot drift
                // the icon.
                LeanTween.cancel(GameScene.view.coinImgObj);
                GameScene.view.coinImgObj.transform.localPosition = GameScene.view.coinImgLPos;
                GameScene.view.coinImgObj.transform.position = GameScene.view.coinImgObj.transform.position;
                GameScene.view.coinImgObj.transform.localScale = Vector3.one;

                // The icon rises 20 units and comes back in one ping-pong loop while it squashes
                // to 0.9 by 1.1 and back. Each half takes the step time.
                LeanTween.moveLocalY(GameScene.view.coinImgObj, GameScene.view.coinImgObj.transform.localPosition.y + _moveMaxLength, _originTime)
                .setEase(LeanTweenType.easeInOutSine)
                .setLoopPingPong(1);
                LeanTween.scale(GameScene.view.coinImgObj, new Vector3(0.9f, 1.1f, 1f), _originTime)
                .setEase(LeanTweenType.easeInOutSine)
                .setLoopPingPong(1);
            }

            if (_originTime < 0.025)
            {
                isSwap = !isSwap;
            }

            // Both halves of the bounce take twice the step time, so a 2.4× wait leaves a short
            // pause before the next step.
            yield return new WaitForSeconds(_originTime * 2.4f);
        }

        // Resets the icon once more, because the last bounce tween may have been cut off mid-way.
        GameScene.view.coinImgObj.transform.localPosition = GameScene.view.coinImgLPos;
        GameScene.view.coinImgObj.transform.position = GameScene.view.coinImgObj.transform.position;
        GameScene.view.coinImgObj.transform.localScale = Vector3.one;
        isGettingCoin = false;
    }

    /// <summary>
    /// Lights the store button with an alpha pulse that never stops (loop count -1), plus a mask
    /// and a notice badge. It waits until other code sets both flags to true, then cancels the
    /// pulse and hides all three.
    /// </summary>
    IEnumerator ShowStoreTutorialIE()
    {
        GameScene.view.storeBtnLight.SetActive(true);
        GameScene.view.storeBtnTutorialMask.SetActive(true);
        LeanTween.alpha(GameScene.view.storeBtnLight.GetComponent<RectTransform>(), 0f, 0.2f).setLoopPingPong(-1);
        GameScene.storeView.btnNotice.SetActive(true);

        yield return new WaitUntil(() => GameStatus.canSkipStoreTutorial == true && TechMgr.Datastore.GameDb.canShowStoreTutorial == true);

        LeanTween.cancel(GameScene.view.storeBtnLight);
        GameScene.view.storeBtnLight.SetActive(false);
        GameScene.view.storeBtnTutorialMask.SetActive(false);
        GameScene.storeView.btnNotice.SetActive(false);
    }

    /// <summary>
    /// The opening 0.1 s wait gives FailIE a chance to set isFail. If it has, the coroutine ends
    /// without doing anything.
    /// </summary>
    IEnumerator SuccessIE(bool playAnimation)
    {
        yield return WaitFor.s0_1;

        if (GameStatus.isFail == false)
        {
            GameStatus.isSuccess = true;
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Success);
            Scenes.ScreenLock(true);

            // A new background colour is picked only on wall 0. Stages 5, 10, 15, 20 and 30 get
            // fixed indices 1–5. Any other stage gets Random.Range(0, 8), an integer from 0 to 7,
            // so Scenes.NewColor.Bg must have at least eight entries.
            if (TechMgr.Datastore.GameDb.nowWallOrder == 0)
            {
                switch (TechMgr.Datastore.GameDb.nowStageOrder)
                {
                    case 5:
                        GameStatus.nowBgColorOrder = 1;
                        break;
                    case 10:
                        GameStatus.nowBgColorOrder = 2;
                        break;
                    case 15:
                        GameStatus.nowBgColorOrder = 3;
                        break;
                    case 20:
                        GameStatus.nowBgColorOrder = 4;
                        break;
                    case 30:
                        GameStatus.nowBgColorOrder = 5;
                        break;
                    default:
                        GameStatus.nowBgColorOrder = Random.Range(0, 8);
                        break;
                }
            }

            StopGame();

            GameScene.view.successBgGroup.obj0.SetActive(true);
            // The coloured layer shows only on wall 0 and only when the boss background is not
            // active.
            GameScene.view.successBgGroup.obj1.SetActive(TechMgr.Datastore.GameDb.nowWallOrder == 0 && !GameScene.view.bossBg.activeSelf);

            // The colour is applied even when the layer is hidden, because the completion
            // callbacks below reuse it to tint wallObj[0].
            GameScene.view.successBgGroup.obj1.GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];

            // With playAnimation false, the whole effect is skipped and the code goes straight to
            // cleanup and the next stage.
            if (playAnimation == true)
            {
                LeanTween.scale(targetGroup.self, _targetGroupVector2, 0.2f)
                .setEase(LeanTweenType.easeInOutSine)
                .setLoopPingPong(1);

                LeanTween.scale(GameScene.view.successBgGroup.obj0, new Vector3(1.5f, 1.5f, 1f), 0.6f)
                .setEase(LeanTweenType.easeInOutSine);
                yield return WaitFor.s0_05;

                // Both branches run the same cleanup after 0.6 s. On wall 0 the scale tween of
                // obj1 triggers it, and on other walls a delayed call tied to obj1 does the same
                // job, since obj1 stays hidden there.
                if (TechMgr.Datastore.GameDb.nowWallOrder == 0)
                {
                    LeanTween.scale(GameScene.view.successBgGroup.obj1, Vector3.one, 0.6f)
                    .setEase(LeanTweenType.easeInOutSine)
                    .setOnComplete(()
                    =>
                    {
                        GameScene.view.stageTextObj.SetActive(false);
                        GameScene.view.successBgGroup.obj0.transform.localScale = Vector2.zero;
                        GameScene.view.wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];
                        GameScene.view.successBgGroup.obj0.SetActive(false);
                        GameScene.view.successBgGroup.obj1.SetActive(false);
                    });
                }
                else
                {
                    LeanTween.delayedCall(GameScene.view.successBgGroup.obj1, 0.6f, ()
                    =>
                    {
                        GameScene.view.stageTextObj.SetActive(false);
                        GameScene.view.successBgGroup.obj0.transform.localScale = Vector2.zero;
                        GameScene.view.wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];
                        GameScene.view.successBgGroup.obj0.SetActive(false);
                        GameScene.view.successBgGroup.obj1.SetActive(false);
                    });
                }

                clockGroup.rotateObj.SetActive(false);
                clockGroup.speedObj.SetActive(false);
                clockGroup.speedObj2.SetActive(false);
                clockGroup.speedBaseObj.SetActive(false);
                clockGroup.speedBaseObj2.SetActive(false);
                GameScene.view.leftCount.SetActive(false);

                yield return WaitFor.s0_2;

                GameScene.view.successEffectGroup.SetActive(true);

                // Ten effect clones run in three phases. First they grow upward from zero height,
                // because Vector2.right sets scale to (1, 0). Next they rise to 370. Last, they
                // switch pivot, jump up 50, shrink to zero height and rise to 420. effectInClone
                // must hold at least ten entries.
                for (int i = 0; i < 10; i++)
                {
                    GameView.effectInClone[i]._rectTransform.pivot = _effectInVector2[0];
                    GameView.effectInClone[i]._transform.localPosition = _effectInVector2[1];
                    GameView.effectInClone[i]._transform.localScale = Vector2.right;

                    LeanTween.scaleY(GameView.effectInClone[i].obj, 1f, _effectTime).setEase(LeanTweenType.easeInSine);
                }

                yield return WaitFor.s0_1;

                for (int i = 0; i < 10; i++)
                    LeanTween.moveLocalY(GameView.effectInClone[i].obj, 370f, _effectTime);

                yield return WaitFor.s0_1;

                for (int i = 0; i < 10; i++)
                {
                    GameView.effectInClone[i]._rectTransform.pivot = _effectInVector2[2];
                    GameView.effectInClone[i]._transform.localPosition = new Vector2(0f, GameView.effectInClone[i]._transform.localPosition.y + 50f);

                    LeanTween.scaleY(GameView.effectInClone[i].obj, 0f, _effectTime).setEase(LeanTweenType.easeOutSine);
                    // Each of the ten completions hides the effect group. Every one after the
                    // first sets the same state again.
                    LeanTween.moveLocalY(GameView.effectInClone[i].obj, 420f, _effectTime).setOnComplete(()
                    =>
                    {
                        GameScene.view.successEffectGroup.SetActive(false);
                    });
                }

                yield return WaitFor.s0_3;

                GameScene.view.successBgGroup.obj0.SetActive(false);
            }

            // Stopping a coroutine by its name only affects coroutines that were started through
            // the string overload of StartCoroutine.
            StopCoroutine("ButtonActionCoroutine");
            GameScene.view.closeText.text = string.Empty;

            // The stage order starts at 0, so order 999 is the thousandth level. That matches the
            // congratulation text.
            if (TechMgr.Datastore.GameDb.nowStageOrder == 999)
            {
                TechMgr.Analytics.m_autoDb.highestStageOrderPassed = 999;
                Alert.instance.Show("Congrats, Knife Master!", "You finished 1000 levels! BRAVO!", "Okay", null);
                yield return WaitFor.EndOfFrame;
            }

            // highestFail keeps the largest failCount that has been seen at a win.
            if (TechMgr.Datastore.GameDb.highestFail < failCount)
            {
                TechMgr.Datastore.GameDb.highestFail = failCount;
            }

            // The share prompt needs a high enough stage, more failures than the saved threshold,
            // and canShare. Each time it is shown, the threshold rises by 3. Example: with a
            // threshold of 2, a failCount of 3 shows it and the threshold becomes 5.
            if (nowStageOrder >= TechMgr.Remote.Config.ShareShowFromStageNum - 1 && failCount > TechMgr.Datastore.GameDb.ShareShowFailCount && GameStatus.canShare == true)
            {
                yield return StartCoroutine("ShowSharePhoto");
                TechMgr.Datastore.GameDb.ShareShowFailCount += 3;

                StartCoroutine("disableShareCoroutine");
            }

            // NewStage is started by name with true, and this coroutine ends right after.
            StartCoroutine("NewStage", true);
        }
    }

    IEnumerator FailIE(Vector3 zoomInLocalPos)
    {
        // Set first, so that a SuccessIE waiting through its opening delay sees the failure and
        // stops.
        GameStatus.isFail = true;

        Scenes.ScreenLock(true);

        // The list is created only when first needed, so it stays null for stages that have not
        // failed.
        if (GameStatus.stageDataList[nowStageOrder].shotCountWhenFailList == null)
        {
            GameStatus.stageDataList[nowStageOrder].shotCountWhenFailList = new List<int>();
        }
        // Records how many knives were thrown before the failure. Example: a stage that starts
        // with 8 knives and has 3 left adds 5.
        GameStatus.stageDataList[nowStageOrder].shotCountWhenFailList.Add(nowParam.knifeLeft - GameStatus.nowKnifeLeft);

        // Zeroed only after the count above has been recorded, because that count reads this
        // value.
        GameStatus.nowKnifeLeft = 0;
        StopGame();
        GameScene.view.menuGroup.self.SetActive(false);
        GameScene.view.ActiveStoreUI(false);
        failCount++;

        // Random.Range with integers leaves out the upper bound. Fruit 0 therefore gets a sticker
        // from 1 to 3, and any other fruit gets one from 0 to 3.
        nowStickerNumber = TechMgr.Datastore.GameDb.nowFruitOrder == 0 ? Random.Range(1, 4) : Random.Range(0, 4);

        GameScene.view.attemptGroup.SetActive(false);
        GameScene.view.leftCount.SetActive(false);
        GameScene.view.playerKnife.SetActive(false);
        GameScene.view.playerKnifeStaticShadow.SetActive(false);

        if (!GameStatus.isTimeUp)
            StickerEnter();

        clockGroup.rotateObj.SetActive(false);
        clockGroup.speedObj.SetActive(false);
        clockGroup.speedBaseObj.SetActive(false);

        // The children are copied into a list first, because SetParent moves them out of tempGroup
        // while the loop is still running. Objects on layer 9 lose their ghost trail, become
        // static and are attached to the rotating target so they turn with it. Every other child
        // is destroyed.
        foreach (Transform item in GameScene.view.tempGroup.Cast<Transform>().ToList())
        {
            LeanTween.cancel(item.gameObject);

            if (item.gameObject.layer == 9)
            {
                item.GetComponent<GhostSprites>().enabled = false;
                item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                item.SetParent(GameScene.view.targetGroup.rotateTransform);
            }
            else
            {
                Destroy(item.gameObject);
            }
        }

        // Every child of the rotating target, and the player knife, gets grayMaterial. That is one
        // shared material, so the SetFloat that follows affects all of them.
        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
        {
            targetGroup.rotateTransform.GetChild(i).GetComponent<SpriteRenderer>().material = GameScene.view.grayMaterial;
        }

        GameScene.view.playerKnifeSpriteRenderer.material = GameScene.view.grayMaterial;
        GameScene.view.grayMaterial.SetFloat("_GrayLevel", 0f);

        GameScene.view.blackBg.SetActive(true);

        // On boss stages the black background moves to the end of its sibling order.
        if (GameStatus.isBossStage == true)
        {
            GameScene.view.blackBg.transform.SetAsLastSibling();
        }

        // The zoom and the red flash are skipped when the failure came from the timer running out.
        if (!GameStatus.isTimeUp)
        {
            LeanTween.scale(targetGroup.self, new Vector2(2f, 2f), 0.2f).setEase(LeanTweenType.easeInOutSine);

            if (GameStatus.isTopFail == true)
            {
                LeanTween.moveLocal(targetGroup.self, zoomInLocalPos, 0.2f).setEase(LeanTweenType.easeInOutSine);
            }
            else
            {
                LeanTween.moveLocal(targetGroup.self, zoomInLocalPos, 0.2f).setEase(LeanTweenType.easeInOutSine);
            }
        }

        yield return WaitFor.s0_2;

        ClearTmp();

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);

        Singleton<OGAnimation>.Instance.Shake(targetGroup.self, 0.1f, 0.5f, false);

        // The green and blue channels of failGrayMaterial go 0→1→0.25→1→0.25, 0.15 s per step,
        // while red stays at 1. Every object that uses the material therefore flashes red twice.
        if (!GameStatus.isTimeUp)
        {
            GameScene.view.timerText.gameObject.SetActive(false);

            if (touchPlayer[0] != null)
            {
                touchPlayer[0].GetComponent<SpriteRenderer>().material = GameScene.view.failGrayMaterial;
            }

            if (touchPlayer[1] != null)
            {
                touchPlayer[1].GetComponent<SpriteRenderer>().material = GameScene.view.failGrayMaterial;

                // When both touched objects exist, the first is drawn one sorting order below the
                // second.
                if (touchPlayer[0] != null)
                {
                    touchPlayer[0].GetComponent<SpriteRenderer>().sortingOrder = touchPlayer[1].GetComponent<SpriteRenderer>().sortingOrder - 1;
                }
            }

            LeanTween.value(targetGroup.self, (float value) =>
            {
                GameScene.view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 0f, 1f, 0.15f);
            yield return WaitFor.s0_15;

            LeanTween.value(targetGroup.self, (float value) =>
            {
                GameScene.view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 1f, 0.25f, 0.15f);
            yield return WaitFor.s0_15;

            LeanTween.value(targetGroup.self, (float value) =>
            {
                GameScene.view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 0.25f, 1f, 0.15f);
            yield return WaitFor.s0_15;

            LeanTween.value(targetGroup.self, (float value) =>
            {
                GameScene.view.failGrayMaterial.color = new Color(1f, value, value, 1f);
            }, 1f, 0.25f, 0.15f);
        }

        yield return WaitFor.s0_15;

        Scenes.ScreenLock(false);
        GameStatus.stayInScene = StayInScene.Fail;

        StopCoroutine("ButtonActionCoroutine");
        GameScene.view.closeText.text = string.Empty;

        // A revive is offered only on untimed stages with no extra knife time, more than two
        // knives, every knife poked, an order above 5, a revive still unused and a rewarded video
        // available. Clearing canRevive allows only one offer until other code sets it again.
        if (nowParam.timer == 0 && nowParam.extraKnifeTime <= 0 && nowParam.knifeLeft > 2 && GameStatus.nowKnifePoked == nowParam.knifeLeft && nowStageOrder > 5 && GameStatus.canRevive && TechMgr.Ad.HasVideo())
        {
            GameStatus.canRevive = false;
            yield return StartCoroutine("ShowRevivePanel");
        }
        else
        {
            if (TechMgr.Ad.HasInterstitial() && GameStatus.canShowInterstitial)
            {
                // The roll is a float from 0 to 100, so the config value acts as a percentage.
                // Example: with 30, about 30% of rolls start the cross-sell and the rest show the
                // interstitial.
                float ran = Random.Range(0f, 100f);

                if (ran <= TechMgr.Remote.Config.OGCrossSellInterstitialShowProbability)
                {
                    Singleton<GameMgr>.Instance.StartCoroutine("ShowCrossSell");
                }
                else
                {
                    Scenes.ScreenLock(true);
                    TechMgr.Ad.ShowInterstitial();
                    Scenes.ScreenLock(false);
                }
            }
        }
    }

    /// <summary>
    /// Changes the fruit target. Only the set and shadow at nowFruitOrder are shown, so
    /// targetSetList and the shadow children must use the same order. The target's children go
    /// fully transparent, and the target starts at the hand's position. Target and hand rise to 300
    /// over 0.75 s. Then the hand splits into two halves that fly apart and upward over another
    /// 0.75 s. Last, the hand is reset and hidden, and the target's children fade in over 0.5 s.
    /// </summary>
    public IEnumerator tmpIE()
    {
        GameModel.isFruitChange = false;

        foreach (GameView.TargetSet targetSet in GameScene.view.targetSetList)
        {
            targetSet.mainObj.SetActive(false);
        }

        GameScene.view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].mainObj.SetActive(true);

        foreach (Transform shadowImg in GameScene.view.targetGroup.shadowImgGroup.transform)
        {
            shadowImg.gameObject.SetActive(false);
        }

        GameScene.view.targetGroup.shadowImgGroup.transform.GetChild(TechMgr.Datastore.GameDb.nowFruitOrder).gameObject.SetActive(true);

        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
        {
            targetGroup.rotateTransform.GetChild(i).GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0f);
        }

        // The target starts at the hand's position, so the two travel up together.
        targetGroup.self.transform.position = GameScene.view.handGroup.transform.position;

        LeanTween.moveLocalY(targetGroup.self, 300f, 0.75f)
            .setEase(LeanTweenType.easeOutCubic);
        GameScene.view.handGroup.SetActive(true);
        LeanTween.moveLocalY(GameScene.view.handGroup, 300f, 0.75f)
            .setEase(LeanTweenType.easeOutCubic)
            .setOnComplete(()
            =>
            {
                // The hand swaps child 0 for children 1 and 2 here. Those two fly 500 units to
                // each side while the group rises to 1500 and they fade to half alpha.
                GameScene.view.handGroup.transform.GetChild(2).gameObject.SetActive(true);
                GameScene.view.handGroup.transform.GetChild(1).gameObject.SetActive(true);
                GameScene.view.handGroup.transform.GetChild(0).gameObject.SetActive(false);
                LeanTween.moveLocalY(GameScene.view.handGroup, 1500f, 0.75f)
                    .setEase(LeanTweenType.easeInCubic);
                LeanTween.moveLocalX(GameScene.view.handGroup.transform.GetChild(2).gameObject, 500f, 0.75f)
                    .setEase(LeanTweenType.easeInCubic);
                LeanTween.moveLocalX(GameScene.view.handGroup.transform.GetChild(1).gameObject, -500f, 0.75f)
                    .setEase(LeanTweenType.easeInCubic);
                LeanTween.alpha(GameScene.view.handGroup.transform.GetChild(2).GetComponent<RectTransform>(), 0.5f, 0.75f)
                    .setEase(LeanTweenType.easeInQuint);
                LeanTween.alpha(GameScene.view.handGroup.transform.GetChild(1).GetComponent<RectTransform>(), 0.5f, 0.75f)
                    .setEase(LeanTweenType.easeInQuint)
                    .setOnComplete(()
                    =>
                    {
                        // Colour, visibility and the ±225 positions of the two halves are restored
                        // so the hand is ready for its next use.
                        GameScene.view.handGroup.transform.GetChild(1).GetComponent<Image>().color = Color.white;
                        GameScene.view.handGroup.transform.GetChild(2).GetComponent<Image>().color = Color.white;
                        GameScene.view.handGroup.transform.GetChild(1).gameObject.SetActive(false);
                        GameScene.view.handGroup.transform.GetChild(2).gameObject.SetActive(false);
                        GameScene.view.handGroup.transform.GetChild(0).gameObject.SetActive(true);
                        GameScene.view.handGroup.transform.GetChild(2).transform.localPosition = new Vector3(225f, 0f, 0f);
                        GameScene.view.handGroup.transform.GetChild(1).transform.localPosition = new Vector3(-225f, 0f, 0f);
                        GameScene.view.handGroup.SetActive(false);

                        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
                        {
                            LeanTween.alpha(targetGroup.rotateTransform.GetChild(i).gameObject, 1f, 0.5f)
                                .setEase(LeanTweenType.easeInCubic);
                        }
                    });
            });



        // The animations add up to 2 s, but this wait is 1.6 s, so the coroutine finishes 0.1 s
        // into the fade-in.
        yield return new WaitForSeconds(1.6f);
    }
}
