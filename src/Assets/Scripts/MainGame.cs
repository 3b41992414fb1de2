/*
 * Drives one stage of a spinning-target knife game: `Init` reads the current stage's parameters,
 * sets the starting spin speed, and starts the stage's optional coroutines (timer, direction
 * reversal, speed switching, show/hide, extra knives). `Update` then rotates the target group
 * every frame using the shared speed in `GameStatus`, which those coroutines rewrite while they
 * run. `Shot`, `ShotTopKnife`, `ShowNextFruitBtn` and the stage-transition methods are the
 * per-shot and per-stage actions. Most state is shared through `GameStatus`, `GameScene.model` and
 * `GameScene.view`. Every object that gets a LeanTween is recorded in `leanTweenObjList`, which
 * `Init` empties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainGame : MonoBehaviour {

    /// <summary>
    /// Parameters of the stage being played, looked up on every access by the model's current stage
    /// order, so they follow a stage change without being cached.
    /// </summary>
    StageParameters nowParam { get { return OGTuner.stageParam[GameScene.model.nowStageOrder]; } }

    /// <summary>
    /// Collects every GameObject this class starts a LeanTween on. `Init` replaces it with an empty
    /// list, and entries can repeat because each fade adds the same objects again.
    /// </summary>
    public List<GameObject> leanTweenObjList = new List<GameObject>();

    int _timeCount;
    float _rotateSpeed;
    /// <summary>
    /// Both speed limits write through to `GameStatus`, so scaling them in `RubberBanding` changes
    /// the shared values that other code reads.
    /// </summary>
    float maxRotateSpeed { get { return GameStatus.nowRotateMaxSpeed; } set { GameStatus.nowRotateMaxSpeed = value; } }
    float minRotateSpeed { get { return GameStatus.nowRotateMinSpeed; } set { GameStatus.nowRotateMinSpeed = value; } }
    /// <summary>
    /// Per-frame step `Update` uses to ramp the speed. `Init` sets it to 1% of the summed absolute
    /// limits divided by 8; with limits 200 and 100 that is 0.01*300/8 = 0.375 per frame.
    /// </summary>
    float rotateSpeedCount;
    /// <summary>
    /// One wait object, reused by every coroutine here so each resume blocks while the game is
    /// paused.
    /// </summary>
    WaitWhile waitWhilePause = new WaitWhile(() => GameStatus.isPause == true);
    /// <summary>
    /// Ramp direction for `Update`: true while moving toward `maxRotateSpeed`, false while moving
    /// toward `-minRotateSpeed`.
    /// </summary>
    bool speedSwitch = true;

    GameView.TargetGroup targetGroup { get { return GameScene.view.targetGroup; } set { GameScene.view.targetGroup = value; } }
	public static float nowRotateSpeed { get { return GameStatus.nowRotateSpeed; } set { GameStatus.nowRotateSpeed = value; } }

    int nowStageOrder { get { return GameScene.model.nowStageOrder; } }

    /// <summary>
    /// Extra knives still to be fired by `ShotExtraKnife`; a negative start value never reaches
    /// zero there, so firing never stops.
    /// </summary>
    int extraKnifeLeft;

    public GameObject extraKnife;

    /// <summary>
    /// Multiplier for the reverse and speed-switch clock durations; `RubberBanding` raises it above
    /// 1 after repeated failures.
    /// </summary>
    float rubberBandingTime = 1f;

    /// <summary>
    /// Setting the count refreshes the timer text, but only on timed stages. Reaching exactly 0
    /// while knives remain marks time up, stops the model's `Shot` coroutine and starts `FailIE`
    /// with the target group's current local position.
    /// </summary>
    int TimeCount { 
        get { return _timeCount; } 
        set { 
            _timeCount = value;
            if (nowParam.timer != 0) {
                GameScene.view.timerText.text = "Time:" + _timeCount.ToString();
                if (_timeCount == 0 && GameStatus.nowKnifeLeft != 0) {
                    GameStatus.isTimeUp = true;
                    GameScene.model.StopCoroutine("Shot");
                    GameScene.model.StartCoroutine("FailIE", new Vector3(GameScene.view.targetGroup.self.transform.localPosition.x, GameScene.view.targetGroup.self.transform.localPosition.y, GameScene.view.targetGroup.self.transform.localPosition.z));
                }
            }
        } 
    }

    GameView.ClockGroup clockGroup { get { return GameScene.view.clockGroup; } set { GameScene.view.clockGroup = value; } }

    Vector3 nextFruitBtnTmpV3 = Vector3.zero;

    /// <summary>
    /// Must run before each stage starts: it resets the speed state and restarts each optional
    /// coroutine by name. Stopping each coroutine first keeps a second `Init` from leaving two
    /// copies running.
    /// </summary>
    public void Init() {
        leanTweenObjList = new List<GameObject>();
        // Starts at whichever limit has the smaller magnitude; with min -50 and max 120 the start
        // speed is -50, then its sign flips if `startInCW` is set.
        if (Math.Abs(nowParam.rotateSpeedMin) < Math.Abs(nowParam.rotateSpeedMax)) {
            GameStatus.nowRotateSpeed = nowParam.rotateSpeedMin;
        } else {
            GameStatus.nowRotateSpeed = nowParam.rotateSpeedMax;
        }
        if (GameStatus.startInCW) {
            GameStatus.nowRotateSpeed *= -1f;
        }
        rotateSpeedCount = 0.01f * (Math.Abs(nowParam.rotateSpeedMax) + Math.Abs(nowParam.rotateSpeedMin)) / 8f;
        maxRotateSpeed = nowParam.rotateSpeedMax;
        minRotateSpeed = nowParam.rotateSpeedMin;
        // Difficulty easing is applied only on stages without extra knives.
        if (nowParam.extraKnife == 0) RubberBanding();

        //反轉
        StopCoroutine("RotateReverse");
        if (nowParam.reverseTime != 0) {
            StartCoroutine("RotateReverse");
        }

        StopCoroutine("RotateSpeedSwitch");
        if (nowParam.speedSwitchTime != 0) {
            StartCoroutine("RotateSpeedSwitch");
        }

        // The time-up flag is cleared before `Timer` restarts, so a new stage does not begin in a
        // failed state; untimed stages hide the timer text instead.
        GameStatus.isTimeUp = false;
        StopCoroutine("Timer");
        if (nowParam.timer != 0) {
            StartCoroutine("Timer");
        } else {
            GameScene.view.timerText.gameObject.SetActive(false);
        }
        StopCoroutine("ShowHide");
        if (nowParam.showingTime != 0) {
            StartCoroutine("ShowHide");
        }

        //額外飛刀
        StopCoroutine("ShotExtraKnife");
        if (nowParam.extraKnifeTime != 0) {
            StartCoroutine("ShotExtraKnife");
        }
    }
    /// <summary> 橡皮筋效果 </summary>
    void RubberBanding() {
        // Starts at 0.01 so that multiplying by a case's percentage (98, 96, ...) yields the final
        // factor directly.
        float damperRate = 0.01f;
        if (GameStatus.stageDataList[nowStageOrder].failCount > 4) {
            switch (GameStatus.stageDataList[nowStageOrder].failCount) {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    rubberBandingTime = 1f;
                    break;
                case 5:
                    damperRate *= 98;
                    rubberBandingTime = 1.02f;
                    break;
                case 6:
                    damperRate *= 96;
                    rubberBandingTime = 1.04f;
                    break;
                case 7:
                    damperRate *= 94;
                    rubberBandingTime = 1.06f;
                    break;
                case 8:
                    damperRate *= 92;
                    rubberBandingTime = 1.08f;
                    break;
                case 9:
                    damperRate *= 90;
                    rubberBandingTime = 1.1f;
                    break;
                case 10:
                    damperRate *= 88;
                    rubberBandingTime = 1.12f;
                    break;
                case 11:
                    damperRate *= 86;
                    rubberBandingTime = 1.14f;
                    break;
                case 12:
                    damperRate *= 84;
                    rubberBandingTime = 1.16f;
                    break;
                case 13:
                    damperRate *= 82;
                    rubberBandingTime = 1.18f;
                    break;
                case 14:
                    damperRate *= 80;
                    rubberBandingTime = 1.2f;
                    break;
                case 15:
                    damperRate *= 78;
                    rubberBandingTime = 1.22f;
                    break;
                case 16:
                    damperRate *= 76;
                    rubberBandingTime = 1.24f;
                    break;
                case 17:
                    damperRate *= 74;
                    rubberBandingTime = 1.26f;
                    break;
                case 18:
                    damperRate *= 72;
                    rubberBandingTime = 1.28f;
                    break;
                default:
                    damperRate *= 70;
                    rubberBandingTime = 1.3f;
                    break;
            }
        } else {
            damperRate *= 100f;
            rubberBandingTime = 1f;
        }
        // Stages beyond 200 get 10% more speed per full hundred above 200; stage 350 gives
        // floor(150/100) = 1, so the factor is multiplied by 1.1.
        if (nowStageOrder > 200)
            damperRate *= (1 + Mathf.Floor((nowStageOrder - 200) / 100f) * 0.1f);
        nowRotateSpeed *= damperRate;
        maxRotateSpeed *= damperRate;
        minRotateSpeed *= damperRate;
    }

    /// <summary>
    /// Rotates the target each frame while rotation is allowed, and ramps the speed only when no
    /// coroutine or shot-driven rule owns it and the two limits differ.
    /// </summary>
    void Update () {
        if (GameStatus.canRotate) {
            if (nowParam.speedSwitchTime == 0 && nowParam.shotSpeedChange == 0 && maxRotateSpeed != minRotateSpeed) {
                if (speedSwitch) {
                    // Counterclockwise start: climbs to +max, then falls to -min, which reverses
                    // the spin, and repeats. A clockwise start mirrors this; `Init` already gave
                    // the speed a negative sign in that case.
                    if (!GameStatus.startInCW) {
                        if (nowRotateSpeed < maxRotateSpeed) {
                            nowRotateSpeed += rotateSpeedCount;
                        } else {
                            speedSwitch = false;
                        }
                    } else {
                        if (nowRotateSpeed > maxRotateSpeed) {
                            nowRotateSpeed -= rotateSpeedCount;
                        } else {
                            speedSwitch = false;
                        }
                    }
                } else {
                    if (!GameStatus.startInCW) {
                        if (nowRotateSpeed > -minRotateSpeed) {
                            nowRotateSpeed -= rotateSpeedCount;
                        } else {
                            speedSwitch = true;
                        }
                    } else {
                        if (nowRotateSpeed < -minRotateSpeed) {
                            nowRotateSpeed += rotateSpeedCount;
                        } else {
                            speedSwitch = true;
                        }
                    }
                }
            }
            // The speed is in degrees per second scaled by 0.48. The shadow and the rotate
            // transform copy the image rotation so all three stay aligned.
            targetGroup.imgGroupTransform.Rotate(0, 0, nowRotateSpeed * Time.deltaTime * 0.48f);
            targetGroup.shadowImgGroup.transform.rotation = targetGroup.imgGroupTransform.rotation;
            targetGroup.rotateTransform.rotation = targetGroup.imgGroupTransform.rotation;
        }
	}

    /// <summary>
    /// Counts down once the menu is closed. On a revive the previous count is kept instead of being
    /// reset from the stage parameters.
    /// </summary>
    IEnumerator Timer() {
        yield return new WaitUntil(() => GameStatus.isMenuShowing == false);
        GameScene.view.timerText.gameObject.SetActive(true);
        if (!GameStatus.isRevive) TimeCount = nowParam.timer;
        while (TimeCount > 0) {
            yield return waitWhilePause;
            // While the target is stopped, the clock polls every `WaitFor.s0_1` without counting
            // down. It also counts only while `canTiming` is true.
            if (nowRotateSpeed != 0f) {
                yield return WaitFor.s1;
                if (GameStatus.canTiming)
                    TimeCount--;
            } else {
                yield return WaitFor.s0_1;
                continue;
            }
        }
    }

    /// <summary>
    /// Fires the player's knife. It clones the displayed knife into `tempGroup` as `lastUsedKnife`,
    /// hides the original and its shadow, and hands the clone to 2D physics. Shooting is re-enabled
    /// after the first wait, and the displayed knife comes back after the second only if knives
    /// remain.
    /// </summary>
    IEnumerator Shot() {
        // Restarting this coroutine on every shot keeps the store closed until 0.2 s after the
        // most recent shot.
        StopCoroutine("CanOpenStoreTimer");
        StartCoroutine("CanOpenStoreTimer");
        GameStatus.nowKnifeLeft--;
        GameScene.model.lastUsedKnife = Instantiate(GameScene.view.playerKnife, GameScene.view.tempGroup);
        GameScene.view.playerKnife.SetActive(false);
        GameScene.view.playerKnifeStaticShadow.SetActive(false);
        Knife knife = GameScene.model.lastUsedKnife.GetComponent<Knife>();
        knife.StartShot();
        Rigidbody2D rb = GameScene.model.lastUsedKnife.GetComponent<Rigidbody2D>();
        rb.simulated = true;
        rb.bodyType = RigidbodyType2D.Dynamic;
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Shot);
        if (nowParam.shotTop) {
            // Top-knife stages also send a knife from above, with 1.25x the normal shot time. Its
            // start height is the target's y plus the whole-number part of the target-to-player
            // distance.
            ShotTopKnife(GameStatus.nowShotTime * 1.25f, GameScene.view.targetGroup.target.transform.position.y + Mathf.Floor(GameScene.view.targetGroup.target.transform.position.y - GameScene.view.playerKnife.transform.position.y));
        }
        yield return WaitFor.s0_05;
        GameStatus.canShot = true;
        yield return WaitFor.s0_05;
        if (GameStatus.nowKnifeLeft > 0) {
            GameScene.view.playerKnife.SetActive(true);
            GameScene.view.playerKnifeStaticShadow.SetActive(true);
        }
    }

    /// <summary>
    /// Clones the player knife at x 0 and height `disY`, turns it 180 degrees to point down, marks
    /// it as a top knife, and tweens it to local y 475 + 170*targetSize (645 when the size is 1).
    /// </summary>
    void ShotTopKnife(float flyTime, float disY) {
        extraKnife = Instantiate(GameScene.view.playerKnife, GameScene.view.tempGroup);
        // The source knife may currently be hidden by `Shot`, so the clone is activated
        // explicitly.
        if (!extraKnife.activeSelf)extraKnife.SetActive(true);
        extraKnife.transform.position = new Vector3(0, disY, 0);
        extraKnife.transform.eulerAngles = new Vector3(0, 0, 180);
		extraKnife.GetComponent<Knife>().isTopKnife = true;
        Rigidbody2D rb = extraKnife.GetComponent<Rigidbody2D>();
        rb.simulated = true;
        rb.bodyType = RigidbodyType2D.Dynamic;
        leanTweenObjList.Add(extraKnife);
        // A local copy is captured because a later call overwrites `extraKnife`. The completion
        // callback must reset the collider offset of this particular knife.
        GameObject topKnife = extraKnife;
        LeanTween.moveLocalY(extraKnife, 475f + 170 * nowParam.targetSize, flyTime).setOnComplete(() => {
            topKnife.GetComponent<PolygonCollider2D>().offset = Vector2.zero;
        });
    }

    IEnumerator CanOpenStoreTimer() {
        GameStatus.canOpenStore = false;
        yield return new WaitForSeconds(0.2f);
        GameStatus.canOpenStore = true;
    }

    /// <summary>
    /// Flips the spin direction repeatedly. Each cycle animates the clock fill over `reverseTime`
    /// times `rubberBandingTime` and waits for that tween to finish. The first flip happens as soon
    /// as the menu closes, so the wheel begins opposite to the sign set in `Init`.
    /// </summary>
    IEnumerator RotateReverse() {
        yield return new WaitUntil(() => GameStatus.isMenuShowing == false);
        // When a speed-switch clock with a different period is also shown, this clock moves to x
        // -80 and shows its label; otherwise it stays centred without a label.
        if (nowParam.speedSwitchTime != 0 && nowParam.reverseTime != nowParam.speedSwitchTime) {
            clockGroup.rotateObj.transform.localPosition = new Vector3(-80, clockGroup.rotateObj.transform.localPosition.y, clockGroup.rotateObj.transform.localPosition.z);
            clockGroup.rotateTextObj.SetActive(true);
        } else {
            clockGroup.rotateObj.transform.localPosition = new Vector3(0, clockGroup.rotateObj.transform.localPosition.y, clockGroup.rotateObj.transform.localPosition.z);
            clockGroup.rotateTextObj.SetActive(false);
        }
        bool canRotateReverse = false;
        clockGroup.rotateObj.SetActive(true);
        clockGroup.rotateImg.fillClockwise = !GameStatus.startInCW;
        // A revive keeps the fill from the previous attempt.
        if (!GameStatus.isRevive) clockGroup.rotateImg.fillAmount = 1f;
        leanTweenObjList.Add(clockGroup.rotateObj);

        while (true) {
            yield return waitWhilePause;
            nowRotateSpeed *= -1f;
            canRotateReverse = false;
            // The fill drains for positive speed and refills for negative speed, so its direction
            // matches the spin. Stages up to 20 also show a left or right hint.
            if (nowRotateSpeed > 0) {
                LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.rotateImg.fillAmount = v; }, 1f, 0f, nowParam.reverseTime * rubberBandingTime).setOnComplete(() => {
                    canRotateReverse = true;
                });
                if (TechMgr.Datastore.GameDb.nowStageOrder <= 20) {
                    clockGroup.leftTextObj.SetActive(true);
                    clockGroup.rightTextObj.SetActive(false);
                }
            } else {
                LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.rotateImg.fillAmount = v; }, 0f, 1f, nowParam.reverseTime * rubberBandingTime).setOnComplete(() => {
                    canRotateReverse = true;
                });
                if (TechMgr.Datastore.GameDb.nowStageOrder <= 20) {
                    clockGroup.leftTextObj.SetActive(false);
                    clockGroup.rightTextObj.SetActive(true);
                }
            }
            yield return new WaitUntil(() => canRotateReverse == true);
        }
    }

    /// <summary>
    /// Alternates the speed between the max and min magnitudes and flips its sign on every step.
    /// For example, with max 200 and min 100: 200 becomes -100, then -100 becomes 200. Each step
    /// waits for its clock tween, which lasts `speedSwitchTime` times `rubberBandingTime`.
    /// </summary>
    IEnumerator RotateSpeedSwitch() {
        yield return new WaitUntil(() => GameStatus.isMenuShowing == false);
        bool canSwitch = false;

        // Uses the second clock when reversal also runs on a different period. The first clock is
        // activated only when there is no reversal at all, though its fill is still reset when not
        // reviving.
        if (nowParam.reverseTime != 0 && nowParam.reverseTime != nowParam.speedSwitchTime) {
            clockGroup.speedObj2.SetActive(true);
            clockGroup.speedBaseObj2.SetActive(true);
            clockGroup.speedObj2Img.fillClockwise = !GameStatus.startInCW;
            clockGroup.speedObj2Img2.fillClockwise = !GameStatus.startInCW;
            if (!GameStatus.isRevive) clockGroup.speedObj2Img.fillAmount = 1f;
        } else {
            if (nowParam.reverseTime == 0) {
                clockGroup.speedObj.SetActive(true);
                clockGroup.speedBaseObj.SetActive(true);
                clockGroup.speedObj1Img.fillClockwise = !GameStatus.startInCW;
                clockGroup.speedObj1Img2.fillClockwise = !GameStatus.startInCW;
            }
            if (!GameStatus.isRevive) clockGroup.speedObj1Img.fillAmount = 1f;
        }

        canSwitch = false;

        while (true) {
            yield return waitWhilePause;
            if (nowParam.reverseTime != 0 && nowParam.reverseTime != nowParam.speedSwitchTime) {
                // Exact equality works because this coroutine itself assigns the speed from the
                // limits. Any other value counts as "not at max" and is switched to max.
                if ((nowRotateSpeed > 0 && nowRotateSpeed == maxRotateSpeed) || (nowRotateSpeed < 0 && nowRotateSpeed == -maxRotateSpeed)) {
                    nowRotateSpeed = nowRotateSpeed > 0 ? -minRotateSpeed : minRotateSpeed;
                    // Moving an image to first sibling draws it beneath the other, so the active
                    // fill shows over the full base. Stages up to 18 toggle the "fast" hint.
                    clockGroup.speedObj2.transform.SetAsFirstSibling();
                    clockGroup.speedObj2Img.fillAmount = 1f;
                    LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.speedObj2Img2.fillAmount = v; }, 1f, 0f, nowParam.speedSwitchTime * rubberBandingTime).setOnComplete(() => {
                        canSwitch = true;
                    });
                    if (TechMgr.Datastore.GameDb.nowStageOrder <= 18) {
                        clockGroup.fastTextObj.SetActive(false);
                    }
                } else {
                    nowRotateSpeed = nowRotateSpeed > 0 ? -maxRotateSpeed : maxRotateSpeed;
                    clockGroup.speedBaseObj2.transform.SetAsFirstSibling();
                    clockGroup.speedObj2Img2.fillAmount = 1f;
                    LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.speedObj2Img.fillAmount = v; }, 1f, 0f, nowParam.speedSwitchTime * rubberBandingTime).setOnComplete(() => {
                        canSwitch = true;
                    });
                    if (TechMgr.Datastore.GameDb.nowStageOrder <= 18) {
                        clockGroup.fastTextObj.SetActive(true);
                    }
                }
            } else {
                if ((nowRotateSpeed > 0 && nowRotateSpeed == maxRotateSpeed) || (nowRotateSpeed < 0 && nowRotateSpeed == -maxRotateSpeed)) {
                    nowRotateSpeed = nowRotateSpeed > 0 ? -minRotateSpeed : minRotateSpeed;
                    clockGroup.speedObj.transform.SetAsFirstSibling();
                    clockGroup.speedObj1Img.fillAmount = 1f;
                    LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.speedObj1Img2.fillAmount = v; }, 1f, 0f, nowParam.speedSwitchTime * rubberBandingTime).setOnComplete(() => {
                        canSwitch = true;
                    });
                    if (TechMgr.Datastore.GameDb.nowStageOrder <= 18) {
                        clockGroup.fastTextObj.SetActive(false);
                    }
                } else {
                    nowRotateSpeed = nowRotateSpeed > 0 ? -maxRotateSpeed : maxRotateSpeed;
                    clockGroup.speedBaseObj.transform.SetAsFirstSibling();
                    clockGroup.speedObj1Img2.fillAmount = 1f;
                    LeanTween.value(clockGroup.rotateObj, (v) => { clockGroup.speedObj1Img.fillAmount = v; }, 1f, 0f, nowParam.speedSwitchTime * rubberBandingTime).setOnComplete(() => {
                        canSwitch = true;
                    });
                    if (TechMgr.Datastore.GameDb.nowStageOrder <= 18) {
                        clockGroup.fastTextObj.SetActive(true);
                    }
                }
            }
            yield return new WaitUntil(() => canSwitch == true);
            canSwitch = false;
        }
    }

    /// <summary>
    /// Repeating cycle: knives stay visible for `showingTime`, then embedded knives and their
    /// shadows fade out over 0.5 s. A negative `hidingTime` leaves them hidden and ends the loop.
    /// Otherwise, after `hidingTime`, they fade back in, with shadows at 50/255 alpha and knives at
    /// full alpha.
    /// </summary>
    IEnumerator ShowHide() {
        while (true) {
            yield return waitWhilePause;
            yield return new WaitForSeconds(nowParam.showingTime);
            yield return waitWhilePause;
            // Shadows are matched by clone name and knives by the "Player" tag.
            foreach (Transform t in GameScene.view.targetGroup.shadowImgGroup.transform) {
                if (t.name == "Knife Shadow(Clone)") {
                    leanTweenObjList.Add(t.gameObject);
                    LeanTween.alpha(t.gameObject, 0f, 0.5f);
                }
            }
            foreach (Transform t in GameScene.view.targetGroup.rotateTransform) {
                if (t.tag == "Player") {
                    leanTweenObjList.Add(t.gameObject);
                    LeanTween.alpha(t.gameObject, 0f, 0.5f);
                }
            }
            if (nowParam.hidingTime < 0) yield break;
            yield return new WaitForSeconds(nowParam.hidingTime);
            yield return waitWhilePause;
            foreach (Transform t in GameScene.view.targetGroup.shadowImgGroup.transform) {
                if (t.name == "Knife Shadow(Clone)") {
                    leanTweenObjList.Add(t.gameObject);
                    LeanTween.alpha(t.gameObject, 50f / 255f, 0.5f);
                }
            }
            foreach (Transform t in GameScene.view.targetGroup.rotateTransform) {
                if (t.tag == "Player") {
                    leanTweenObjList.Add(t.gameObject);
                    LeanTween.alpha(t.gameObject, 1f, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// One-off reveal of the hidden knives: fade in over 0.2 s, hold for `showingTime`, fade out
    /// over 0.4 s. `canShotLight` stays false for the whole sequence so it is not started again
    /// while running.
    /// </summary>
    IEnumerator ShotShow() {
        yield return waitWhilePause;
        GameStatus.canShotLight = false;
        foreach (Transform t in GameScene.view.targetGroup.shadowImgGroup.transform) {
            if (t.name == "Knife Shadow(Clone)") {
                leanTweenObjList.Add(t.gameObject);
                LeanTween.alpha(t.gameObject, 50f / 255f, 0.2f);
            }
        }
        foreach (Transform t in GameScene.view.targetGroup.rotateTransform) {
            if (t.tag == "Player") {
                leanTweenObjList.Add(t.gameObject);
                LeanTween.alpha(t.gameObject, 1f, 0.2f);
            }
        }

        yield return new WaitForSeconds(nowParam.showingTime);
        yield return waitWhilePause;

        foreach (Transform t in GameScene.view.targetGroup.shadowImgGroup.transform) {
            if (t.name == "Knife Shadow(Clone)") {
                leanTweenObjList.Add(t.gameObject);
                LeanTween.alpha(t.gameObject, 0f, 0.4f);
            }
        }
        foreach (Transform t in GameScene.view.targetGroup.rotateTransform) {
            if (t.tag == "Player") {
                leanTweenObjList.Add(t.gameObject);
                LeanTween.alpha(t.gameObject, 0f, 0.4f);
            }
        }
        GameStatus.canShotLight = true;
    }

    /// <summary>
    /// Shows the next-fruit button with its mask. The first call records the button's position, and
    /// later calls restore it, because the bobbing tween moves it.
    /// </summary>
    IEnumerator ShowNextFruitBtn() {
        GameScene.view.nextFruitBtn.SetActive(true);
        GameScene.view.nextFruitBtnMask.SetActive(true);
        if (nextFruitBtnTmpV3 == Vector3.zero) {
            nextFruitBtnTmpV3 = GameScene.view.nextFruitBtn.transform.position;
        } else {
            GameScene.view.nextFruitBtn.transform.position = nextFruitBtnTmpV3;
        }
        bool canShow = false;
        leanTweenObjList.Add(GameScene.view.nextFruitBtn);
        // The mask is removed only after 1.5 s have passed and at least one knife has been shot.
        LeanTween.delayedCall(GameScene.view.nextFruitBtn, 1.5f, () => { canShow = true; });
        yield return new WaitUntil(() => canShow == true);
        yield return new WaitUntil(() => GameStatus.nowKnifeShoted > 0);
        GameScene.view.nextFruitBtnMask.SetActive(false);
        // Cancels any tween left on the button, including a bob from an earlier call, before
        // starting an endless 20-unit, 0.25 s ping-pong bob.
        LeanTween.cancel(GameScene.view.nextFruitBtn);
        LeanTween.moveLocalY(GameScene.view.nextFruitBtn, GameScene.view.nextFruitBtn.transform.localPosition.y + 20, 0.25f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(-1);
    }

    /// <summary>
    /// Fires top knives on a fixed interval of `extraKnifeTime`, driven by a delayed call on the
    /// left-knife group. Only positive counts are decremented, so a negative `extraKnife` fires
    /// forever and 0 fires none.
    /// </summary>
    IEnumerator ShotExtraKnife() {
        extraKnifeLeft = nowParam.extraKnife;
        while (extraKnifeLeft != 0) {
            yield return waitWhilePause;
            bool canShot = false;
            if (extraKnifeLeft > 0) extraKnifeLeft--;
            // Starts 3 world units above the top screen edge and flies for 2.4 times the normal
            // shot time.
            ShotTopKnife(GameStatus.nowShotTime * 2 * 1.2f, Camera.main.ScreenToWorldPoint(new Vector3(0, Screen.height, 0)).y + 3f);
            leanTweenObjList.Add(GameScene.view.leftKnifeTempGroup.gameObject);
            LeanTween.delayedCall(GameScene.view.leftKnifeTempGroup.gameObject, nowParam.extraKnifeTime, () => { canShot = true; });
            yield return new WaitUntil(() => canShot == true);
            canShot = false;
        }
    }

    public GameObject crateGun;

    /// <summary>
    /// Screen width converted to canvas units by the ratio of screen height to the canvas default
    /// height; a 1080x1920 screen with default height 1920 gives 1080.
    /// </summary>
    float screenWidthInCanvas { get { return Screen.width / (Screen.height / GameStatus.canvasDefaultHeight); } }

    /// <summary> 過關的關卡移出到左邊 </summary>
    public void ChangeStage() {
        // Cancelling first keeps an unfinished move from fighting this one; the target slides one
        // screen width left over 0.3 s.
        LeanTween.cancel(targetGroup.self);
        LeanTween.moveLocalX(targetGroup.self, targetGroup.self.transform.localPosition.x - screenWidthInCanvas, 0.3f).setEase(LeanTweenType.easeInSine);
    }

    /// <summary> 新關卡從右邊移到中央 </summary>
    public void MoveTargetToCenter() {
        // Snaps the target to one screen width right at local y 300, then eases it to x 0 over 0.3
        // s.
        LeanTween.cancel(targetGroup.self);
        targetGroup.self.transform.localPosition = new Vector3(screenWidthInCanvas, 300f, 0f);
        LeanTween.moveLocalX(targetGroup.self, 0f, 0.3f).setEase(LeanTweenType.easeOutCubic);
    }

    /// <summary> 牆重新撐滿畫面, 並顯示/隱藏 </summary>
    public void RefreshWallRT(int wallOrder, bool isActive) {
        // Orders beyond the wall list are ignored.
        if (wallOrder >= GameScene.view.wallObj.Count) return;
        RectTransform wallRT = GameScene.view.wallObj[wallOrder].GetComponent<RectTransform>();
        // Full anchors with zero size delta and position make the wall fill its parent exactly,
        // whatever the screen size.
        wallRT.anchorMin = Vector2.zero;
        wallRT.anchorMax = Vector2.one;
        wallRT.sizeDelta = Vector2.zero;
        wallRT.anchoredPosition = Vector2.zero;
        GameScene.view.wallObj[wallOrder].SetActive(isActive);
    }
}
