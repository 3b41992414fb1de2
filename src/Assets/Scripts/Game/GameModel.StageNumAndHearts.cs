/*
 * Runs the between-stage UI sequences of GameModel as coroutines built on LeanTween: the scrolling
 * row of stage numbers with its boss ribbon, coin pop-ins, the static-knife shot, and the heart
 * refill. The coroutines coordinate through shared flags. CoinScale holds isScaleCoins, which
 * ShotAppearKnife waits on. ShotAppearKnife holds isShottingStaticKnife, which ShowStageNumLabel
 * waits on before it ends. ShowStageNumPanel lays out and fades in the number slots, and
 * ShowStageNumLabel animates from that layout, reading each slot's Image.enabled to detect a boss
 * stage. ResetHearts starts one MoveOneHeart per heart and waits for GameScene.isCountChecked,
 * which MoveOneHeart sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public partial class GameModel : MonoBehaviour
{
    /// <summary>
    /// Expects the slot layout that ShowStageNumPanel leaves behind. It slides the row one place,
    /// fades it out from the edges inward, then shows the single stage label and, on a boss stage,
    /// the ribbon. It returns only after the ribbon is dismissed and no static-knife shot is
    /// running.
    /// </summary>
    IEnumerator ShowStageNumLabel()
    {
        yield return WaitFor.EndOfFrame;

        // The title counts boss stages: the stage being entered (nowStageOrder + 1) at index i of
        // BossShowInStageNumList becomes "Special Level i+1". For example, if the list is {5, 10},
        // entering stage 10 gives "Special Level 2". A stage not in the list leaves the title as
        // it was.
        for (int i = 0; i < OGTuner.globalParam.BossShowInStageNumList.Count; i++)
        {
            if (nowStageOrder + 1 == OGTuner.globalParam.BossShowInStageNumList[i])
            {
                GameScene.view.bossRibbon.titleText.GetComponent<Text>().text = "Special Level " + (i + 1);
                break;
            }
        }

        // Starts at 1 because each slot i moves to slot i-1's stored position. This shifts the row
        // by one place, and slot 0 has no target so it stays put.
        for (int i = 1; i < GameScene.view.stageNumObjList.Count; i++)
        {
            LeanTween.moveLocalX(GameScene.view.stageNumObjList[i], GameScene.view.stageNumLPosList[i - 1].x, 0.5f)
                .setEase(LeanTweenType.easeInOutSine);
        }
        
        // The current number shrinks to the 0.4 size of the other slots while NEXT grows to full
        // size, so NEXT takes over the emphasized centre.
        LeanTween.scale(GameScene.view.stageNumObjList[(int)StageNumPlace.CUR], new Vector3(0.4f, 0.4f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine);
        LeanTween.scale(GameScene.view.stageNumObjList[(int)StageNumPlace.NEXT], Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
        {
            // The fade-out is staggered from the outer slots inward: three slots first, two more
            // after 0.1s, then CUR and NEXT2 after a further 0.05s.
            LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.EARLY3], 0f, 0.2f);
            LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.EARLY2], 0f, 0.2f);
            LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.NEXT4], 0f, 0.2f);
            
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.EARLY3], 0f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.EARLY2], 0f, 0.2f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.NEXT4], 0f, 0.2f);

            LeanTween.delayedCall(0.1f, () =>
            {
                LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.EARLY], 0f, 0.2f);
                LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.NEXT3], 0f, 0.2f);
                
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.EARLY], 0f, 0.2f);
                LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.NEXT3], 0f, 0.2f);

                LeanTween.delayedCall(0.05f, () =>
                {
                    LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.CUR], 0f, 0.2f);
                    LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.NEXT2], 0f, 0.2f);
                    
                    LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.CUR], 0f, 0.2f);
                    LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.NEXT2], 0f, 0.2f);

                    LeanTween.delayedCall(0.05f, () =>
                    {
                        // Counting the 0.5s scale and the 0.1s, 0.05s and 0.05s delays, this block
                        // runs about 0.7s after the coroutine starts its tweens.
                        GameScene.view.stageNumber.SetActive(true);
                        GameScene.view.stageTextObj.SetActive(true);
                        // The label starts at alpha 0 in the stage number's color, so the
                        // textAlpha tween below fades it in rather than popping it.
                        GameScene.view.stageTextObj.GetComponent<Text>().color = new Color(GameScene.view.stageNumber.GetComponent<Text>().color.r,
                        GameScene.view.stageNumber.GetComponent<Text>().color.g,
                        GameScene.view.stageNumber.GetComponent<Text>().color.b, 0);

                        LeanTween.textAlpha(GameScene.view.stageTextObj.GetComponent<RectTransform>(), 1f, 0.2f);

                        // The NEXT slot's Image is enabled only when ShowStageNumPanel found that
                        // slot's stage number in BossShowInStageNumList, so this is the boss-stage
                        // test.
                        if (GameScene.view.stageNumObjList[(int)StageNumPlace.NEXT].GetComponent<Image>().enabled)
                        {
                            GameStatus.isBossStage = true;

                            GameScene.view.bossBg.SetActive(true);
                            GameScene.view.bossBg.transform.SetAsLastSibling();
                            GameScene.view.bossBg.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                            LeanTween.scale(GameScene.view.bossBg, new Vector3(20f, 20f, 1f), 0.5f);
                            GameScene.view.UITextColor = Color.white;

                            GameScene.view.bossRibbon.group.SetActive(true);
                            GameStatus.isSomeIntroShowing = true;

                            // The tall ribbon with a dialog and a must-press button appears only
                            // when the first boss stage in the list is reached with
                            // highestStageOrderStay not above nowStageOrder. Every other boss
                            // entry gets the short 320-high ribbon without the button.
                            if (TechMgr.Datastore.GameDb.highestStageOrderStay <= nowStageOrder)
                            {
                                if (nowStageOrder + 1 == OGTuner.globalParam.BossShowInStageNumList[0])
                                {
                                    GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta = new Vector2(GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta.x, 720);
                                    GameScene.view.bossRibbon.dialogText.SetActive(true);

                                    GameScene.view.bossRibbon.btnShadow.SetActive(true);
                                    GameScene.view.bossRibbon.btn.SetActive(true);
                                    // Cleared here so the coroutine below waits for the button;
                                    // some code outside this coroutine must set it back to true.
                                    GameStatus.canSkipBossRibbon = false;

                                    LeanTween.scale(GameScene.view.bossRibbon.btn, new Vector3(1.1f, 1.1f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
                                    LeanTween.scale(GameScene.view.bossRibbon.btnShadow, new Vector3(1.1f, 1.1f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
                                }
                                else
                                {
                                    GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta = new Vector2(GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta.x, 320);
                                    GameScene.view.bossRibbon.dialogText.SetActive(false);

                                    GameScene.view.bossRibbon.btnShadow.SetActive(false);
                                    GameScene.view.bossRibbon.btn.SetActive(false);
                                }
                            }
                            else
                            {
                                GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta = new Vector2(GameScene.view.bossRibbon.ribbon.GetComponent<RectTransform>().sizeDelta.x, 320);
                                GameScene.view.bossRibbon.dialogText.SetActive(false);

                                GameScene.view.bossRibbon.btnShadow.SetActive(false);
                                GameScene.view.bossRibbon.btn.SetActive(false);
                            }

                            GameScene.view.bossRibbon.face.transform.localScale = Vector3.zero;
                            GameScene.view.bossRibbon.titleText.transform.localScale = Vector3.zero;
                            // Parks the ribbon at x = -20 so the delayed moveX to 0 slides it in
                            // from the left. The face and title sit at zero scale until that slide
                            // completes.
                            GameScene.view.bossRibbon.ribbon.transform.position = new Vector3(-20f, GameScene.view.bossRibbon.ribbon.transform.position.y, 1f);

                            LeanTween.delayedCall(0.25f, () =>
                            {
                                LeanTween.moveX(GameScene.view.bossRibbon.ribbon, 0f, 0.2f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
                                {
                                    LeanTween.scale(GameScene.view.bossRibbon.face, new Vector3(0.5f, 0.5f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
                                    LeanTween.scale(GameScene.view.bossRibbon.titleText, Vector3.one, 0.2f).setEase(LeanTweenType.easeInSine);
                                });
                            });

                            LeanTween.delayedCall(0.75f, () =>
                            {
                                // Ping-pongs the title color to gray and back three times as a
                                // short flash after the ribbon has arrived.
                                LeanTween.textColor(GameScene.view.bossRibbon.titleText.GetComponent<RectTransform>(), new Color(0.5f, 0.5f, 0.5f), 0.1f).setLoopPingPong(3);
                            });
                        }

                        LeanTween.alpha(GameScene.view.stageNumObjRTList[(int)StageNumPlace.NEXT], 0f, 0.2f);
                        // The scroll panel is switched off only once the last slot has faded,
                        // which ends the row animation.
                        LeanTween.textAlpha(GameScene.view.stageNumTextRTList[(int)StageNumPlace.NEXT], 0f, 0.2f).setOnComplete(() =>
                        {
                            GameScene.view.stageNumScrollPanel.SetActive(false);
                        });
                    });
                });
            });
        });

        // Uses the same boss test as the tween callback. The 1s wait lets that callback (about
        // 0.7s in) set canSkipBossRibbon before it is read.
        if (GameScene.view.stageNumObjList[(int)StageNumPlace.NEXT].GetComponent<Image>().enabled)
        {
            yield return WaitFor.s1;

            if (!GameStatus.canSkipBossRibbon)
            {
                // The screen is unlocked only while waiting for the ribbon button so the player
                // can press it, and locked again afterwards.
                Scenes.ScreenLock(false);
                yield return new WaitUntil(() => GameStatus.canSkipBossRibbon);
            }
            Scenes.ScreenLock(true);

            // Stops the looping ping-pong pulses on the button and its shadow before resetting
            // their scale to 1.
            LeanTween.cancel(GameScene.view.bossRibbon.btn);
            LeanTween.cancel(GameScene.view.bossRibbon.btnShadow);

            GameScene.view.bossRibbon.btn.transform.localScale = Vector3.one;
            GameScene.view.bossRibbon.btnShadow.transform.localScale = Vector3.one;

            yield return new WaitForSeconds(2f);
            LeanTween.scale(GameScene.view.bossRibbon.face, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutSine);
            LeanTween.scale(GameScene.view.bossRibbon.titleText, Vector3.zero, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                // Reverses the entry: face and title shrink, then the ribbon slides out to x = 20
                // and its group is deactivated.
                LeanTween.moveX(GameScene.view.bossRibbon.ribbon, 20f, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
                {
                    GameScene.view.bossRibbon.group.SetActive(false);
                });
            });
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
        }

        // Keeps the stage intro from finishing while ShotAppearKnife still has knives in flight.
        yield return new WaitUntil(() => isShottingStaticKnife == false);
    }

    /// <summary>
    /// Resets every slot from scratch, cancelling tweens and restoring position and scale, because
    /// a previous ShowStageNumLabel leaves slots moved, resized and faded.
    /// </summary>
    IEnumerator ShowStageNumPanel()
    {
        if (isFruitChange || GameStatus.isHomeShowing)
        {
            yield break;// the numbers only scroll when the stage enters without a fruit change
        }

        GameScene.view.stageNumScrollPanel.SetActive(true);
        GameScene.view.stageNumber.SetActive(false);
        GameScene.view.stageTextObj.SetActive(false);

        for (int i = 0; i < GameScene.view.stageNumObjList.Count; i++)
        {
            // Each slot shows the stage offset from the current one by its distance from CUR. For
            // instance, if CUR were index 3 and nowStageOrder 5, slot 0 would get 2 and slot 4
            // would get 6.
            int stageNum = nowStageOrder + i - (int)StageNumPlace.CUR;
            // Numbers below 1 or above stageMaxNum get blank text and no boss image, so the row
            // near the first or last stage has empty slots.
            bool isShown = stageNum >= 1 && stageNum <= OGTuner.globalParam.stageMaxNum;

            LeanTween.cancel(GameScene.view.stageNumObjList[i]);
            LeanTween.cancel(GameScene.view.stageNumTextList[i].gameObject);
            GameScene.view.stageNumObjList[i].transform.localPosition = GameScene.view.stageNumLPosList[i];
            GameScene.view.stageNumObjList[i].transform.localScale = i == (int)StageNumPlace.CUR ? Vector3.one : new Vector3(0.4f, 0.4f, 1f);

            GameScene.view.stageNumTextList[i].text = isShown ? stageNum.ToString() : string.Empty;
            // Text and image start fully transparent and fade to alpha 1 over 0.3s, which the
            // closing wait matches.
            GameScene.view.stageNumTextList[i].color = new Color(GameScene.view.UITextColor.r, GameScene.view.UITextColor.g, GameScene.view.UITextColor.b, 0f);

            Image bossImg = GameScene.view.stageNumObjList[i].GetComponent<Image>();
            bossImg.enabled = isShown && OGTuner.globalParam.BossShowInStageNumList.Contains(stageNum);
            bossImg.color = new Color(bossImg.color.r, bossImg.color.g, bossImg.color.b, 0f);

            LeanTween.alpha(GameScene.view.stageNumObjRTList[i], 1f, 0.3f);
            LeanTween.textAlpha(GameScene.view.stageNumTextRTList[i], 1f, 0.3f);
        }

        yield return WaitFor.s0_3;
    }

    /// <summary>
    /// Pops each coin in from zero scale with an overshooting ease and a sound, 0.1s apart, then
    /// waits 0.2s more. Three coins, for example, keep isScaleCoins true for about 0.5s, and an
    /// empty list only for 0.2s.
    /// </summary>
    IEnumerator CoinScale(float coinScale)
    {
        isScaleCoins = true;

        for (int i = 0; i < newCoin.Count; i++)
        {
            newCoin[i]._transform.localScale = Vector3.zero;
            newCoin[i].obj.SetActive(true);
            LeanTween.scale(newCoin[i].obj, new Vector3(coinScale, coinScale, 1f), 0.3f).setEase(LeanTweenType.easeOutBack);
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinSet);

            yield return WaitFor.s0_1;
        }

        yield return WaitFor.s0_2;
        isScaleCoins = false;
    }

    /// <summary>
    /// A two-state cycle on canSaveDB. At 1 it posts analytics and drops to 0. At 0 it saves the
    /// game database, waits two frames and returns to 1. Any other value is only raised by one
    /// after a frame, so -2 reaches 0 after two calls.
    /// </summary>
    IEnumerator CanSaveDB()
    {
        if (canSaveDB == 1)
        {
            canSaveDB = 0;

            TechMgr.Analytics.PostDataToServerIfOk();

            yield return WaitFor.EndOfFrame;
        }
        else if (canSaveDB == 0)
        {
            TechMgr.Datastore.SaveGameDbToDiskIfOk();

            yield return WaitFor.EndOfFrame;
            yield return WaitFor.EndOfFrame;

            canSaveDB++;
        }
        else
        {
            yield return null;

            canSaveDB++;
        }
    }

    /// <summary>
    /// Runs the shot only once per isReadyForShotStaticKnife, which it clears. It still waits for
    /// the coin pop-in and clears isShottingStaticKnife even when no shot ran.
    /// </summary>
    public IEnumerator ShotAppearKnife()
    {
        if (isReadyForShotStaticKnife)
        {
            isReadyForShotStaticKnife = false;

            // The lock is applied for the shot only when raycastTarget was false, and released
            // only in that same case, so a lock already held by the caller is left alone.
            bool wasScreenUnlocked = Scenes.instance.screenLockImg.raycastTarget;
            if (!wasScreenUnlocked) Scenes.ScreenLock(true);

            float timeScale = 0f;
            
            // Fewer static knives fly slower: under 4 take 0.5s, 4 to 6 take 0.4s, and 7 or more
            // take 0.3s.
            if (nowParam.staticKnifeCount < 4)
            {
                timeScale = 0.5f;
            }
            else if (nowParam.staticKnifeCount < 7)
            {
                timeScale = 0.4f;
            }
            else
            {
                timeScale = 0.3f;
            }

            // Knives launch one fifth of the flight time apart, for example 0.1s apart when the
            // flight takes 0.5s.
            var wait = new WaitForSeconds(timeScale * 0.2f);
            isShottingStaticKnife = true;

            // newShadow is indexed by the knife index, so it needs at least as many entries as
            // newKnifeList.
            for (int i = 0; i < newKnifeList.Count; i++)
            {
                newKnifeList[i].SetActive(true);
                newShadow[i].SetActive(true);
                
                // Each knife and its shadow travel to one sixth of their current local position,
                // toward the local origin. For example, (300, 600) ends at (50, 100).
                LeanTween.moveLocal(newKnifeList[i].gameObject, 
                    new Vector3(newKnifeList[i].transform.localPosition.x / 6f,
                    newKnifeList[i].transform.localPosition.y / 6f, 0f), timeScale).setEase(LeanTweenType.easeInSine);
                LeanTween.moveLocal(newShadow[i].gameObject,
                    new Vector3(newShadow[i].transform.localPosition.x / 6f,
                    newShadow[i].transform.localPosition.y / 6f, 0f), timeScale).setEase(LeanTweenType.easeInSine)
                    .setOnComplete(() =>
                    {
                        float shakeX = 2f;
                        float shakeTime = 0.02f;

                        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Poke);
                        GameScene.view.ShakeOnce(GameScene.view.targetGroup.imgGroup, shakeX, shakeTime);
                        
                    });

                yield return wait;
            }

            // The last knife launched 0.2·t before the loop ended, so 0.8·t more covers its full
            // flight time t before the screen is unlocked.
            yield return new WaitForSeconds(timeScale * 0.8f);

            if (!wasScreenUnlocked) Scenes.ScreenLock(false);
        }
    
        yield return new WaitUntil(() => isScaleCoins == false);
        isShottingStaticKnife = false;
    }
    /// <summary>
    /// On a stage clear, it refills all four hearts from the full-heart count. Otherwise it
    /// animates only the hearts listed by the caller. In both cases it then stores MaxHeart as the
    /// current heart count and saves.
    /// </summary>
    IEnumerator ResetHearts(bool isClearStage, List<int> toMoveHearts)
    {
        int[] maxHeart = null;

        if (isClearStage)
        {
            // Sized 4 and written once per heart icon, so heartIconGroup must not hold more than
            // four entries. It stays null when the stage is not cleared, and MoveOneHeart reads it
            // only on a clear.
            maxHeart = new int[4];

            for (int i = 0; i < GameScene.view.heartIconGroup.Count; i++)
            {
                maxHeart[i] = nowParam.MaxHeart;
            }

            toMoveHearts = new List<int> { 0, 1, 2, 3 };
        }
        
        LeanTween.delayedCall(0.2f, () =>
        {
            for (int i = 0; i < toMoveHearts.Count; i++)
            {
                GameScene.view.StartShakeHeart(toMoveHearts[i], 1f);

            }
        });

        // The shakes start at 0.2s, and the hearts start moving at 0.8s.
        yield return new WaitForSeconds(0.8f);

        if(isClearStage)
        {
            // Local_Reset clears isCountChecked before any MoveOneHeart starts, so the wait below
            // holds until at least one heart has landed.
            Local_Reset();
        }

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.HeartMove, "pitch", Singleton<GameMgr>.Instance.Audios.HeartUsePitch);

        for (int i = 0; i < toMoveHearts.Count; i++)
        {
            StartCoroutine(MoveOneHeart(toMoveHearts[i], 2f, isClearStage, maxHeart));
            if (i < toMoveHearts.Count - 1)
            {
                // The 0.05s stagger is skipped after the last heart, so nothing waits once all
                // hearts have started.
                yield return new WaitForSeconds(0.05f);
            }
        }

        yield return new WaitForSeconds(1f);

        // This runs about 1.95s in with four hearts, before the first heart lands at 2.8s.
        // MoveOneHeart's non-clear branch therefore reads the refilled count.
        TechMgr.Datastore.GameDb.currentHeart = nowParam.MaxHeart;
        TechMgr.Datastore.GameDb.isHeartMaxTimeDone = false;
        TechMgr.Datastore.SaveGameDbToDiskIfOk();

        while (!GameScene.isCountChecked)
        {
            yield return WaitFor.EndOfFrame;
        }

        // Heart canvases are taken out of the raised sorting only when failCount is 0.
        if (stagePlayNum == 1)
        {
            GetOutOfTheSorting();
        }
    }

    private int stagePlayNum
    {
        get
        {
            return failCount + 1;
        }
    }

    /// <summary>
    /// Cancels running heart tweens, restores scale and shows every icon, so hearts hidden by
    /// earlier losses join the refill animation.
    /// </summary>
    void Local_Reset()
    {
        GameScene.isCountChecked = false;

        for (int i = 0; i < GameScene.view.heartIconGroup.Count; i++)
        {
            LeanTween.cancel(GameScene.view.heartIconGroup[i]);
            GameScene.view.heartIconGroup[i].transform.localScale = Vector3.one;
            GameScene.view.heartIconGroup[i].SetActive(true);
        }
    }

    /// <summary>
    /// Draws the heart above other canvases at sorting order 20 and bounces it 60 units up at 1.3
    /// scale and back over the given time. It then snaps the heart to its exact start position and
    /// scale, because the ping-pong may not land precisely.
    /// </summary>
    IEnumerator MoveOneHeart(int heartOrder, float time, bool isClearStage, int[] maxHeart)
    {
        GameObject heart = GameScene.view.heartIconGroup[heartOrder];
        Canvas heartCanvas = heart.GetComponent<Canvas>();
        heartCanvas.overrideSorting = true;
        heartCanvas.sortingOrder = 20;

        Vector3 lPos = heart.transform.localPosition;
        LeanTween.moveLocalY(heart, lPos.y + 60f, time / 2f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1);
        LeanTween.scale(heart, new Vector3(1.3f, 1.3f, 1f), time / 2f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong(1);

        yield return new WaitForSeconds(time);

        heart.transform.localPosition = lPos;
        heart.transform.localScale = Vector3.one;
        if (isClearStage)
        {
            // A heart stays visible when its index is below the count: with MaxHeart 3, hearts 0
            // to 2 show and heart 3 is hidden.
            heart.SetActive(maxHeart[heartOrder] > heartOrder);
        }
        else
        {
            heart.SetActive(TechMgr.Datastore.GameDb.currentHeart > heartOrder);
        }

        // Set by whichever heart finishes first, which releases ResetHearts' wait loop.
        GameScene.isCountChecked = true;
    }

    /// <summary>
    /// Undoes the sorting override that MoveOneHeart applies, for every heart icon.
    /// </summary>
    void GetOutOfTheSorting()
    {
        foreach (GameObject heart in GameScene.view.heartIconGroup)
        {
            Canvas heartCanvas = heart.GetComponent<Canvas>();
            heartCanvas.overrideSorting = false;
            heartCanvas.sortingOrder = 0;
        }
    }
}
