/*
 * Shows a tutorial card that explains one stage rule, with a looping demo animation of that rule.
 * ShowIntro runs as a coroutine: it slides a panel in and picks the text by casting the IntroType
 * to an index into introStrList. It then starts LeanTween animations on shared scene objects such
 * as the fruit target and the knives. It waits until GameStatus.canSkipIntro becomes true, which
 * OnIntroOkBtnDown sets when the OK button is pressed. After that it slides the panel out, cancels
 * the demo tweens and puts each touched object back into its resting state, while GameStatus flags
 * tell the rest of the game that an intro is on screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene objects below are assigned in the Inspector and shared by every intro type. The demos
/// move, reparent, fade and hide them, so the cleanup switch at the end of ShowIntro must undo
/// whatever its matching case changes.
/// </summary>
public class StageIntro : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if more than one StageIntro wakes, the last one assigned is the one kept.
    /// </summary>
    public static StageIntro instance;
    /// <summary>
    /// Holds knives before they hit the fruit, and owns the looping delayedCall tweens, so
    /// LeanTween.cancel(groupObj) stops every demo replay and pending timed step at once.
    /// </summary>
    public GameObject groupObj;
    /// <summary>
    /// Starts one canvas width to the right, slides to x = 0, and leaves to the negative width on
    /// close.
    /// </summary>
    public GameObject panel;
    public GameObject tagObj;
    public Text introText;
    /// <summary>
    /// The spinning fruit. Several cases shrink it to 0.75, and teardown sets it back to scale one
    /// and angle zero.
    /// </summary>
    public GameObject targetObj;
    /// <summary>
    /// The fired knife in the shot demos. On a hit it becomes a child of targetObj so it turns with
    /// the fruit, and each replay moves it back under groupObj.
    /// </summary>
    public GameObject knifeObj;
    /// <summary>
    /// knifeTop0 and knifeTop1 are the falling knives of the ExtraKnife demo; the two effect
    /// objects flash for 0.1 s when each one lands.
    /// </summary>
    public GameObject knifeTop0;
    public GameObject knifeTop1;
    public GameObject knifeTopEffect0;
    public GameObject knifeTopEffect1;
    /// <summary>
    /// Knives already stuck in the fruit. Hiding and ShotLight2 fade their Image alpha, so cleanup
    /// sets their color back to white.
    /// </summary>
    public GameObject staticKnife;
    public GameObject staticKnife2;
    public GameObject knifeEffectObj;
    /// <summary>
    /// Arrow pair plus the radial clock fill used only by the SpdSwitchTime demo.
    /// </summary>
    public GameObject reverseGroup;
    public GameObject arrowCW;
    public GameObject arrowAW;
    public GameObject clockReverse;
    /// <summary>
    /// Only ever hidden in this code, at the start of each show and in the shot-case cleanup.
    /// </summary>
    public GameObject speedGroup;
    public GameObject fastLine;
    public GameObject clockSpeed;
    /// <summary>
    /// Shown and shaken when the Timer demo countdown reaches zero.
    /// </summary>
    public GameObject gameOverObj;
    public GameObject timerObj;
    public Text timerText;
    public GameObject okButton;
    /// <summary>
    /// Indexed by (int)IntroType, so the strings must stay in enum order; for example Timer is 3
    /// and picks the fourth entry. The leading newlines push the text down inside the panel, and
    /// the &lt;size&gt; tags are Unity UI rich text.
    /// </summary>
    List<string> introStrList = new List<string> {
        "\n\n\n\n\n\n\n\nFruit will change rotation direction or speed periodically.",
        "\n\n\n\n\n\n\n\n\n<size=48>Fruit will change rotation speed everytime you shoot.</size>",
        "\n\n\n\n\n\n\n\n\n<size=44>Fnruit will change rotation direction everytime you shoot.</size>",
        "\n\n\n\n\n\n\n\nComplete the level within the time given at bottom of screen.",
        "\n\n\n\n\n\n\n<size=48>Extra knives will drop from the top periodically.\n\nAvoid them!</size>",
        "\n\n\n\n\n\n\nKnife will be hidden periodically.\n\nWatch carefully.",
        "\n\n\n\n\n\n\n\nKnife on the fruit will only be visible shortly after you shoot.",
        "A new knife will drop from top whenever you tap.",
        "Extra knives will drop from the top everytime you shoot.\n\nThink before you fire."
    };

    /// <summary>
    /// Adding a value needs a string at the same position in introStrList, or the text lookup picks
    /// the wrong entry or runs out of range. ShotLight1 and ShotTop have no case in either switch,
    /// so they get only the text, the tag pop and the button pulse.
    /// </summary>
    public enum IntroType
    {
        SpdSwitchTime, ShotSpdSwitch2, ShotSpdSwitch1, Timer, ExtraKnife, Hiding, ShotLight2, ShotLight1, ShotTop
    }

    void Awake()
    {
        // Gives other code a static handle on this component.
        instance = this;

    }

    /// <summary>
    /// Must be started with StartCoroutine. Tweens started in the first switch keep running through
    /// the WaitUntil and stop only at the cancel calls after the panel leaves, so every looping
    /// tween's owner (groupObj, targetObj or a knife) has to be cancelled there.
    /// </summary>
    IEnumerator ShowIntro(IntroType introType)
    {
        // Set before anything moves, so other code sees the intro state from the first frame.
        GameStatus.isSomeIntroShowing = true;
        // Paired with ScreenLock(false) after the 0.5 s wait, which covers the slide-in.
        Scenes.ScreenLock(true);
        // Hides every optional demo group so leftovers from an earlier intro do not show; the case
        // below turns on only what it uses.
        reverseGroup.SetActive(false);
        speedGroup.SetActive(false);
        timerObj.SetActive(false);
        gameOverObj.SetActive(false);
        GameStatus.isIntroShowing = true;
        // Parks the panel one canvas width to the right, keeping its y, as the start point of the
        // slide.
        panel.transform.localPosition = new Vector3(GameStatus.canvasDefaultWidth, panel.transform.localPosition.y, 0);
        // Reaches x = 0 in 0.3 s with easeOutCubic, which finishes before the 0.5 s wait further
        // down ends.
        LeanTween.moveLocalX(panel, 0, 0.3f).setEase(LeanTweenType.easeOutCubic);
        // Starts the tag at zero scale so the pop below grows it from nothing.
        tagObj.transform.localScale = Vector2.zero;
        introText.text = introStrList[(int)introType];
        // Resets scales first, because a case in the previous show may have shrunk the fruit to
        // 0.75.
        targetObj.transform.localScale = Vector3.one;
        okButton.transform.localScale = Vector3.one;

        // Pulses the OK button between 1 and 1.1 every 0.5 s until LeanTween.cancel(okButton) in
        // teardown.
        LeanTween.scale(okButton, new Vector3(1.1f, 1.1f, 1f), 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();

        // Pop effect: the tag grows from 0 to 1.2 in 0.3 s, then settles to 1 in another 0.3 s.
        LeanTween.scale(tagObj, new Vector3(1.2f, 1.2f, 1f), 0.3f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(tagObj, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutSine);
        });

        // Captured before any case moves the fruit; ExtraKnife lowers it, and teardown writes this
        // value back.
        Vector3 orgTargetPos = targetObj.transform.localPosition;

        // Each case plays its demo once right away, then schedules a delayedCall on groupObj with
        // setLoopPingPong so the demo keeps replaying. The delay equals one pass of the demo: 2 s,
        // 4 s, 5 s or 3 s.
        switch (introType)
        {
            case IntroType.SpdSwitchTime:
                // First pass: the clockwise arrow shows while the clock fill drains from 1 to 0
                // over 1 s and the fruit turns to -358 in two 0.5 s legs. Then the arrow flips,
                // the fill refills from 0 to 1 and the fruit turns back to 0, taking 2 s in all,
                // which matches the 2 s replay delay.
                reverseGroup.SetActive(true);
                arrowCW.SetActive(true);
                arrowAW.SetActive(false);

                LeanTween.value(clockReverse, value =>
                {
                    clockReverse.GetComponent<Image>().fillAmount = value;
                }, 1, 0, 1f);

                // Vector2.zero converts to a zero Vector3, so every pass starts the fruit from
                // angle zero whatever earlier tweens left.
                targetObj.transform.eulerAngles = Vector2.zero;

                // Each leg covers 179 degrees, and the next leg starts in the completion callback
                // of the previous one, so the legs run strictly one after another.
                LeanTween.rotateZ(targetObj, -179, 0.5f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, -358, 0.5f).setOnComplete(() =>
                    {
                        arrowCW.SetActive(false);
                        arrowAW.SetActive(true);

                        LeanTween.value(clockReverse, value =>
                        {
                            clockReverse.GetComponent<Image>().fillAmount = value;
                        }, 0, 1, 1f);

                        LeanTween.rotateZ(targetObj, -179, 0.5f).setOnComplete(() =>
                        {
                            LeanTween.rotateZ(targetObj, 0, 0.5f);
                        });
                    });
                });

                // The replay repeats the first pass exactly, including the angle reset, so small
                // drift never builds up across loops.
                LeanTween.delayedCall(groupObj, 2f, () =>
                {
                    arrowCW.SetActive(true);
                    arrowAW.SetActive(false);

                    LeanTween.value(clockReverse, value =>
                    {
                        clockReverse.GetComponent<Image>().fillAmount = value;
                    }, 1, 0, 1f);

                    targetObj.transform.eulerAngles = Vector2.zero;

                    LeanTween.rotateZ(targetObj, -179, 0.5f).setOnComplete(() =>
                    {
                        LeanTween.rotateZ(targetObj, -358, 0.5f).setOnComplete(() =>
                        {
                            arrowCW.SetActive(false);
                            arrowAW.SetActive(true);

                            LeanTween.value(clockReverse, value =>
                            {
                                clockReverse.GetComponent<Image>().fillAmount = value;
                            }, 0, 1, 1f);

                            LeanTween.rotateZ(targetObj, -179, 0.5f).setOnComplete(() =>
                            {
                                LeanTween.rotateZ(targetObj, 0, 0.5f);
                            });
                        });
                    });
                }).setLoopPingPong();
                break;

            case IntroType.ShotSpdSwitch2:
                // The fruit is shrunk to 0.75. The knife is parked at y -200 below the fruit,
                // lying at 90 degrees, at sibling index 5 of groupObj, which fixes where it is
                // drawn among groupObj's children.
                knifeObj.SetActive(true);
                staticKnife.SetActive(true);

                targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                knifeObj.transform.SetParent(groupObj.transform);
                knifeObj.transform.SetSiblingIndex(5);
                knifeObj.transform.localPosition = new Vector2(0, -200);
                knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                targetObj.transform.eulerAngles = Vector2.zero;

                // Worked timing: before the shot the fruit turns 89.5 degrees in 1 s, then toward
                // 179 in 1 s, about 90 degrees per second. The knife fires at 1.8 s and reaches y
                // 60 in 0.2 s. After the hit each 179-degree leg takes 0.6 s, about 298 degrees
                // per second, which shows the speed change on a shot.
                LeanTween.rotateZ(targetObj, 89.5f, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 179, 1f);
                    // Owned by targetObj, so the teardown cancel of targetObj also drops a pending
                    // shot.
                    LeanTween.delayedCall(targetObj, 0.8f, () =>
                    {
                        LeanTween.rotateZ(knifeObj, 0, 0.2f);
                        LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                        {
                            // Reparenting on hit makes the knife turn with the fruit. SetParent
                            // keeps world position by default, so the knife stays where it landed.
                            knifeObj.transform.SetParent(targetObj.transform);
                            // Hit flash, turned off again 0.1 s later.
                            knifeEffectObj.SetActive(true);
                            LeanTween.delayedCall(0.1f, () =>
                            {
                                knifeEffectObj.SetActive(false);
                            });
                            LeanTween.rotateZ(targetObj, 358, 0.6f).setOnComplete(() =>
                            {
                                LeanTween.rotateZ(targetObj, 537, 0.6f).setOnComplete(() =>
                                {
                                    LeanTween.rotateZ(targetObj, 716, 0.6f);
                                });
                            });
                        });
                    });
                });

                // The last leg of a pass ends at 2.0 + 1.8 = 3.8 s, so the 4 s replay starts from
                // rest after moving the knife back to groupObj and its start pose.
                LeanTween.delayedCall(groupObj, 4f, () =>
                {
                    knifeObj.transform.SetParent(groupObj.transform);
                    knifeObj.transform.SetSiblingIndex(5);
                    knifeObj.transform.localPosition = new Vector2(0, -200);
                    knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                    targetObj.transform.eulerAngles = Vector2.zero;

                    LeanTween.rotateZ(targetObj, 89.5f, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 179, 1f);
                    LeanTween.delayedCall(targetObj, 0.8f, () =>
                    {
                        LeanTween.rotateZ(knifeObj, 0, 0.2f);
                        LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                        {
                            knifeObj.transform.SetParent(targetObj.transform);
                            knifeEffectObj.SetActive(true);
                            LeanTween.delayedCall(0.1f, () =>
                           {
                               knifeEffectObj.SetActive(false);
                           });
                            LeanTween.rotateZ(targetObj, 358, 0.6f).setOnComplete(() =>
                            {
                                LeanTween.rotateZ(targetObj, 537, 0.6f).setOnComplete(() =>
                               {
                                   LeanTween.rotateZ(targetObj, 716, 0.6f);
                               });
                            });
                        });
                    });
                });
                }).setLoopPingPong();
                break;

            // Same setup as ShotSpdSwitch2, but here the shot flips direction instead of speed.
            // Before the hit the fruit goes 0 to 179 to 358, one leg per second; after the hit at
            // 2 s it goes back through 179 to 0 at the same rate, ending at 4 s, which matches the
            // replay delay.
            case IntroType.ShotSpdSwitch1:
                knifeObj.SetActive(true);
                staticKnife.SetActive(true);

                targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                knifeObj.transform.SetParent(groupObj.transform);
                knifeObj.transform.SetSiblingIndex(5);
                knifeObj.transform.localPosition = new Vector2(0, -200);
                knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                targetObj.transform.eulerAngles = Vector2.zero;

                LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 358, 1f);
                    LeanTween.delayedCall(targetObj, 0.8f, () =>
                    {
                        LeanTween.rotateZ(knifeObj, 0, 0.2f);
                        LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                        {
                            knifeObj.transform.SetParent(targetObj.transform);
                            knifeEffectObj.SetActive(true);
                            LeanTween.delayedCall(0.1f, () =>
                           {
                               knifeEffectObj.SetActive(false);
                           });
                            LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                            {
                                LeanTween.rotateZ(targetObj, 0, 1f);
                            });
                        });
                    });
                });

                LeanTween.delayedCall(groupObj, 4f, () =>
                {
                    knifeObj.transform.SetParent(groupObj.transform);
                    knifeObj.transform.SetSiblingIndex(5);
                    knifeObj.transform.localPosition = new Vector2(0, -200);
                    knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                    targetObj.transform.eulerAngles = Vector2.zero;

                    LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 358, 1f);
                    LeanTween.delayedCall(targetObj, 0.8f, () =>
                    {
                        LeanTween.rotateZ(knifeObj, 0, 0.2f);
                        LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                        {
                            knifeObj.transform.SetParent(targetObj.transform);
                            knifeEffectObj.SetActive(true);
                            LeanTween.delayedCall(0.1f, () =>
                           {
                               knifeEffectObj.SetActive(false);
                           });
                            LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                            {
                                LeanTween.rotateZ(targetObj, 0, 1f);
                            });
                        });
                    });
                });
                }).setLoopPingPong();
                break;

            case IntroType.Timer:
                // Countdown demo: the fruit makes one full turn in two 2 s legs while the text
                // counts 3, 2, 1 at 1, 2 and 3 s. At 4 s the fruit hides and the game-over label
                // appears and shakes.
                timerObj.SetActive(true);
                targetObj.transform.eulerAngles = Vector2.zero;
                LeanTween.rotateZ(targetObj, 179, 2f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 358, 2f);
                });

                // Every timed step is owned by groupObj, so teardown cancels the ones still
                // pending.
                LeanTween.delayedCall(groupObj, 1f, () =>
                    {
                        gameOverObj.SetActive(false);
                        targetObj.SetActive(true);
                        timerText.text = "Time : 3";
                    });

                LeanTween.delayedCall(groupObj, 2f, () =>
                {
                    timerText.text = "Time : 2";
                });

                LeanTween.delayedCall(groupObj, 3f, () =>
                {
                    timerText.text = "Time : 1";
                });

                LeanTween.delayedCall(groupObj, 4f, () =>
                {
                    timerText.text = "Time : 0";
                    targetObj.SetActive(false);
                    gameOverObj.SetActive(true);
                    // Shake: each moveLocalY reads the current y when it is created, moves by the
                    // offset and comes back once (setLoopPingPong(1)). The offsets are 12 at 0.04
                    // s and then 6 at 0.02 s, so the label jitters and settles near its start.
                    LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y - 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                    {
                        LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                            {
                                LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                            });
                        });
                    });
                    // Horizontal shake runs at the same time as the vertical chain, with the same
                    // 12 then 6 offsets.
                    LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x - 12, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                    {
                        LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                        });
                        });
                    });
                });

                // Starts a second loop every 5 s that replays the countdown relative to its own
                // start: fruit back at +1 s, numbers at +2 and +3 s, game over at +4 s. Here the
                // fruit turns in 1.5 s legs.
                LeanTween.delayedCall(groupObj, 5f, () =>
                {
                    timerObj.SetActive(true);
                    LeanTween.delayedCall(groupObj, 1f, () =>
                    {
                        gameOverObj.SetActive(false);
                        targetObj.SetActive(true);
                        timerText.text = "Time : 3";
                        // Puts the timer text color back to white at the start of each replay.
                        timerText.color = Color.white;
                        targetObj.transform.eulerAngles = Vector2.zero;
                        LeanTween.rotateZ(targetObj, 179, 1.5f).setOnComplete(() =>
                        {
                            LeanTween.rotateZ(targetObj, 358, 1.5f);
                        });
                    });

                    LeanTween.delayedCall(groupObj, 2f, () =>
                    {
                        timerText.text = "Time : 2";
                    });

                    LeanTween.delayedCall(groupObj, 3f, () =>
                    {
                        timerText.text = "Time : 1";
                    });

                    LeanTween.delayedCall(groupObj, 4f, () =>
                    {
                        timerText.text = "Time : 0";
                        targetObj.SetActive(false);
                        gameOverObj.SetActive(true);
                        LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y - 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                            {
                                LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                                {
                                    LeanTween.moveLocalY(gameOverObj, gameOverObj.transform.localPosition.y + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                                });
                            });
                        });
                        LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x - 12, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                        {
                            LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x + 12, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                            {
                                LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x - 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() =>
                            {
                                LeanTween.moveLocalX(gameOverObj, gameOverObj.transform.localPosition.x + 6, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                            });
                            });
                        });
                    });
                }).setLoopPingPong();
                break;

            case IntroType.ExtraKnife:

                // The falling knives start hidden under groupObj, scaled to 0.75 to match the
                // fruit, parked above it at y 600 and turned 180 degrees.
                knifeTop0.SetActive(false);
                knifeTop1.SetActive(false);
                knifeTop0.transform.SetParent(groupObj.transform);
                knifeTop1.transform.SetParent(groupObj.transform);
                knifeTop0.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                knifeTop1.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                knifeTop0.transform.SetSiblingIndex(5);
                knifeTop1.transform.SetSiblingIndex(5);
                knifeTop0.transform.localPosition = new Vector2(0, 600);
                knifeTop1.transform.localPosition = new Vector2(0, 600);
                knifeTop0.transform.eulerAngles = new Vector3(0, 0, 180);
                knifeTop1.transform.eulerAngles = new Vector3(0, 0, 180);
                targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

                targetObj.transform.eulerAngles = Vector2.zero;
                // Lowers the fruit 150 below its original y; teardown restores orgTargetPos.
                targetObj.transform.localPosition = new Vector3(0, orgTargetPos.y - 150, 0);
                // The fruit turns 120 degrees per second. After 1 s knifeTop0 drops from 600 to
                // 420 in 0.2 s, and after 2 s knifeTop1 does the same. Each knife is reparented to
                // the fruit on landing, so the two stick at different angles and spin with it.
                LeanTween.rotateZ(targetObj, 120, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 240, 1f).setOnComplete(() =>
                    {
                        LeanTween.rotateZ(targetObj, 360, 1f);
                        LeanTween.moveLocalY(knifeTop1, 420, 0.2f).setOnComplete(() =>
                        {
                            // In this first pass knifeTop1 is shown only when it lands, while
                            // knifeTop0 is shown before it falls.
                            knifeTop1.SetActive(true);
                            knifeTop1.transform.SetParent(targetObj.transform);
                            knifeTopEffect1.SetActive(true);
                            LeanTween.delayedCall(0.1f, () =>
                           {
                               knifeTopEffect1.SetActive(false);
                           });
                        });
                    });
                    knifeTop0.SetActive(true);
                    LeanTween.moveLocalY(knifeTop0, 420, 0.2f).setOnComplete(() =>
                       {
                           knifeTop0.transform.SetParent(targetObj.transform);
                           knifeTopEffect0.SetActive(true);
                           LeanTween.delayedCall(0.1f, () =>
                          {
                              knifeTopEffect0.SetActive(false);
                          });
                       });
                });

                // Replays every 3 s, matching three 1 s legs. It resets the knives under groupObj
                // at the start pose; the fruit keeps its lowered position from the first pass.
                LeanTween.delayedCall(groupObj, 3f, () =>
                {
                    knifeTop0.SetActive(false);
                    knifeTop1.SetActive(false);
                    knifeTop0.transform.SetParent(groupObj.transform);
                    knifeTop1.transform.SetParent(groupObj.transform);
                    knifeTop0.transform.SetSiblingIndex(5);
                    knifeTop1.transform.SetSiblingIndex(5);
                    knifeTop0.transform.localPosition = new Vector2(0, 600);
                    knifeTop1.transform.localPosition = new Vector2(0, 600);
                    knifeTop0.transform.eulerAngles = new Vector3(0, 0, 180);
                    knifeTop1.transform.eulerAngles = new Vector3(0, 0, 180);
                    targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);

                    targetObj.transform.eulerAngles = Vector2.zero;
                    LeanTween.rotateZ(targetObj, 120, 1f).setOnComplete(() =>
                   {
                       LeanTween.rotateZ(targetObj, 240, 1f).setOnComplete(() =>
                      {
                          LeanTween.rotateZ(targetObj, 360, 1f);

                          knifeTop1.SetActive(true);
                          LeanTween.moveLocalY(knifeTop1, 420, 0.2f).setOnComplete(() =>
                          {
                              knifeTop1.transform.SetParent(targetObj.transform);
                              knifeTopEffect1.SetActive(true);
                              LeanTween.delayedCall(0.1f, () =>
                             {
                                 knifeTopEffect1.SetActive(false);
                             });
                          });
                      });
                       knifeTop0.SetActive(true);
                       LeanTween.moveLocalY(knifeTop0, 420, 0.2f).setOnComplete(() =>
                          {
                              knifeTop0.transform.SetParent(targetObj.transform);
                              knifeTopEffect0.SetActive(true);
                              LeanTween.delayedCall(0.1f, () =>
                             {
                                 knifeTopEffect0.SetActive(false);
                             });
                          });
                   });
                }).setLoopPingPong();
                break;

            case IntroType.Hiding:
                // Both stuck knives become opaque white, then fade to alpha 0 in 0.5 s while the
                // fruit turns 180 degrees over 2.5 s.
                staticKnife.SetActive(true);
                staticKnife2.SetActive(true);
                staticKnife.GetComponent<Image>().color = Color.white;
                staticKnife2.GetComponent<Image>().color = Color.white;

                targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                targetObj.transform.eulerAngles = Vector2.zero;
                LeanTween.rotateZ(targetObj, 180, 2.5f);
                LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 0f, 0.5f);
                LeanTween.alpha(staticKnife2.GetComponent<RectTransform>(), 0f, 0.5f).setOnComplete(() =>
                {
                    // 1 s after the fade the knives fade in and back out once, 0.5 s each way.
                    // Then a 2 s loop on groupObj resets the fruit, turns it 180 degrees in 2 s
                    // and blinks the knives again.
                    LeanTween.delayedCall(groupObj, 1f, () =>
                    {
                        // These alpha tweens are owned by the knife objects, which teardown
                        // cancels separately from groupObj.
                        LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 1f, 0.5f).setLoopPingPong(1);
                        LeanTween.alpha(staticKnife2.GetComponent<RectTransform>(), 1f, 0.5f).setLoopPingPong(1);

                        LeanTween.delayedCall(groupObj, 2f, () =>
                        {
                            targetObj.transform.eulerAngles = Vector3.zero;
                            LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 1f, 0.5f).setLoopPingPong(1);
                            LeanTween.alpha(staticKnife2.GetComponent<RectTransform>(), 1f, 0.5f).setLoopPingPong(1);
                            LeanTween.rotateZ(targetObj, 180, 2f);
                        }).setLoopPingPong();
                    });
                });
                break;

            case IntroType.ShotLight2:

                // The knife is parked at y -160 this time, and the stuck knife fades from white to
                // alpha 0 over 1 s.
                knifeObj.SetActive(true);
                staticKnife.SetActive(true);
                staticKnife.GetComponent<Image>().color = Color.white;

                targetObj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
                targetObj.transform.eulerAngles = Vector2.zero;
                knifeObj.transform.SetParent(groupObj.transform);
                knifeObj.transform.SetSiblingIndex(5);
                knifeObj.transform.localPosition = new Vector2(0, -160);
                knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                knifeObj.GetComponent<Image>().color = Color.white;
                LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 0f, 1f);
                // At 1 s the knife fires and reaches y 60 in 0.2 s while the fruit keeps turning
                // 179 degrees per second. On the hit the stuck knife snaps back to full white, and
                // 0.8 s later both knives fade out over 1 s, so the knives on the fruit are
                // visible only briefly after a shot.
                LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                {
                    LeanTween.rotateZ(targetObj, 358, 1f).setOnComplete(() =>
                    {
                        LeanTween.rotateZ(targetObj, 537, 1f).setOnComplete(() =>
                        {
                            LeanTween.rotateZ(targetObj, 716, 1f);
                        });
                    });
                    LeanTween.rotateZ(knifeObj, 0, 0.2f);
                    LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                    {
                        knifeObj.transform.SetParent(targetObj.transform);
                        knifeEffectObj.SetActive(true);
                        LeanTween.delayedCall(0.1f, () =>
                       {
                           knifeEffectObj.SetActive(false);
                       });
                        staticKnife.GetComponent<Image>().color = Color.white;

                        LeanTween.delayedCall(0.8f, () =>
                        {
                            LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 0f, 1f);
                            LeanTween.alpha(knifeObj.GetComponent<RectTransform>(), 0f, 1f);
                        });
                    });
                });

                // The final rotation leg of a pass ends right at 4 s, so the replay first cancels
                // tweens on the fruit and both knives; otherwise old rotations or fades would run
                // alongside the new ones.
                LeanTween.delayedCall(groupObj, 4f, () =>
                {
                    knifeObj.SetActive(true);
                    staticKnife.SetActive(true);
                    staticKnife.GetComponent<Image>().color = Color.white;

                    targetObj.transform.eulerAngles = Vector2.zero;
                    knifeObj.transform.SetParent(groupObj.transform);
                    knifeObj.transform.SetSiblingIndex(5);
                    knifeObj.transform.localPosition = new Vector2(0, -160);
                    knifeObj.transform.eulerAngles = new Vector3(0, 0, 90);
                    // Sets alpha back to 1 after the previous pass faded the knife out.
                    knifeObj.GetComponent<Image>().color = Color.white;
                    LeanTween.cancel(targetObj);
                    LeanTween.cancel(staticKnife);
                    LeanTween.cancel(knifeObj);
                    LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 0f, 1f);
                    LeanTween.rotateZ(targetObj, 179, 1f).setOnComplete(() =>
                   {
                       LeanTween.rotateZ(targetObj, 358, 1f).setOnComplete(() =>
                   {
                       LeanTween.rotateZ(targetObj, 537, 1f).setOnComplete(() =>
                   {
                       LeanTween.rotateZ(targetObj, 716, 1f);
                   });
                   });
                       LeanTween.rotateZ(knifeObj, 0, 0.2f);
                       LeanTween.moveLocalY(knifeObj, 60, 0.2f).setOnComplete(() =>
                   {
                       knifeObj.transform.SetParent(targetObj.transform);
                       knifeEffectObj.SetActive(true);
                       LeanTween.delayedCall(0.1f, () =>
                      {
                          knifeEffectObj.SetActive(false);
                      });
                       staticKnife.GetComponent<Image>().color = Color.white;

                       LeanTween.delayedCall(0.8f, () =>
                      {
                          LeanTween.alpha(staticKnife.GetComponent<RectTransform>(), 0f, 1f);
                          LeanTween.alpha(knifeObj.GetComponent<RectTransform>(), 0f, 1f);
                      });

                   });
                   });
                }).setLoopPingPong();
                break;
        }

        // 0.5 s covers the 0.3 s slide-in before input is released.
        yield return new WaitForSeconds(0.5f);
        Scenes.ScreenLock(false);
        // Tells other code the player is on the intro screen; it is set back to Null once OK is
        // pressed.
        GameStatus.stayInScene = StayInScene.Intro;


        // Checked each frame. The flag stays true until it is reset below, so a press that comes
        // early lets the wait pass at once.
        yield return new WaitUntil(() => { return GameStatus.canSkipIntro; });
        GameStatus.stayInScene = StayInScene.Null;
        // Slides the panel one width to the left in 0.3 s. The 0.3 s wait after it means cleanup
        // happens only once the panel is off screen.
        LeanTween.moveLocalX(panel, -GameStatus.canvasDefaultWidth, 0.3f).setEase(LeanTweenType.easeInCubic);
        yield return new WaitForSeconds(0.3f);

        // Stops the pulse; the button's scale is set back to one at the next show.
        LeanTween.cancel(okButton);
        GameStatus.isIntroShowing = false;
        // Cleared so the next intro waits for its own OK press.
        GameStatus.canSkipIntro = false;
        // Stops the replay loops and any pending timed steps, then the fruit's rotation, before
        // objects are reset.
        LeanTween.cancel(groupObj);
        LeanTween.cancel(targetObj);
        targetObj.transform.eulerAngles = Vector2.zero;

        // Undoes what the matching case changed.
        switch (introType)
        {
            case IntroType.SpdSwitchTime:
                reverseGroup.SetActive(false);
                break;

            case IntroType.ShotSpdSwitch2:
            case IntroType.ShotSpdSwitch1:
                speedGroup.SetActive(false);
                LeanTween.cancel(knifeObj);
                // knifeObj may still be a child of targetObj here; each shot case moves it back
                // under groupObj before using it.
                knifeObj.SetActive(false);
                knifeEffectObj.SetActive(false);
                staticKnife.SetActive(false);
                break;

            case IntroType.Timer:
                timerObj.SetActive(false);
                gameOverObj.SetActive(false);
                // The Timer demo may have hidden the fruit at "Time : 0".
                targetObj.SetActive(true);
                break;

            case IntroType.ExtraKnife:
                LeanTween.cancel(knifeTop0);
                LeanTween.cancel(knifeTop1);
                knifeTop0.SetActive(false);
                knifeTop1.SetActive(false);
                knifeTopEffect0.SetActive(false);
                knifeTopEffect1.SetActive(false);
                // Undoes the 150-unit drop from the ExtraKnife setup.
                targetObj.transform.localPosition = orgTargetPos;
                break;

            case IntroType.Hiding:
                LeanTween.cancel(staticKnife);
                LeanTween.cancel(staticKnife2);
                // Setting white restores alpha 1 after the fades, so the knives start opaque next
                // time they are shown.
                staticKnife.GetComponent<Image>().color = Color.white;
                staticKnife2.GetComponent<Image>().color = Color.white;
                staticKnife.SetActive(false);
                staticKnife2.SetActive(false);
                break;

            case IntroType.ShotLight2:
                LeanTween.cancel(staticKnife);
                staticKnife.GetComponent<Image>().color = Color.white;
                speedGroup.SetActive(false);
                LeanTween.cancel(knifeObj);
                knifeObj.SetActive(false);
                knifeEffectObj.SetActive(false);
                staticKnife.SetActive(false);
                // Restores the knife's alpha, which the demo faded to 0.
                knifeObj.GetComponent<Image>().color = Color.white;
                break;
        }

        // Several cases shrank the fruit to 0.75, so it goes back to full size.
        targetObj.transform.localScale = Vector3.one;

        // Yields once more before the coroutine ends.
        yield return WaitFor.EndOfFrame;
    }


    /// <summary>
    /// Handler for the OK button. It plays the button sound, nudges the button 20 units down and
    /// back in 0.1 s each way, and sets the flag that releases the WaitUntil in ShowIntro.
    /// </summary>
    public void OnIntroOkBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        LeanTween.moveLocalY(okButton, okButton.transform.localPosition.y - 20, 0.1f).setLoopPingPong(1);
        GameStatus.canSkipIntro = true;
    }
}
