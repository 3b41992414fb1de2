/*
 * Runs the title screen: Start themes the backdrop and title colours from the saved wall choice
 * and caches RectTransforms, then StartAnime waits for canStartAnimation, animates the title in,
 * may show the cross-sell, and either auto-starts or waits for a tap. Dragging aims the melon's
 * child toward the pointer, and releasing runs StartGame. StartGame spins the melon, matches the
 * game's spin direction to that aim, moves the melon onto the game target and slides the stage UI
 * in. It then hands control to GameScene and closes this scene. GameStatus flags such as
 * stayInScene, isHomeShowing and canRotate carry the shared state between the two scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HomeScene : BaseScene
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened HomeScene.
    /// </summary>
    public static HomeScene instance;
    public Canvas HomeCanvas;

    /// <summary>
    /// StartAnime blocks until this becomes true; nothing in this class sets it.
    /// </summary>
    [HideInInspector]
    public bool canStartAnimation;

    public GameObject tapPanel;

    public GameObject titleRisky;

    public GameObject titleShot;

    public GameObject titleKnife;

    public GameObject titleVS;

    public GameObject titleFruit;

    private RectTransform titleKnifeRectTransform;

    private RectTransform titleVSRectTransform;

    private RectTransform titleFruitRectTransform;

    public GameObject melon;

    private RectTransform melonRectTransform;

    public Transform melonChildTransform;

    private RectTransform melonChildRectTransform;

    public GameObject tapHint;

    private RectTransform tapHintRectTransform;

    public GameObject handShadow;

    public GameObject hand;

    /// <summary>
    /// Adds a 0.5 s pause only the first time StartAnime runs in this instance.
    /// </summary>
    private bool isFirstOpen = true;

    /// <summary>
    /// Stays false through the intro and on the auto-start path, so pointer up and drag do nothing
    /// until the tap hint is shown.
    /// </summary>
    private bool canTap;

    private Vector3 firstPos;

    private Vector3 newPos;

    /// <summary>
    /// Angle in degrees taken from the last drag; its sign picks the spin direction in StartGame,
    /// and the default 50 means a positive spin when the player never drags.
    /// </summary>
    private float rotateValue = 50f;

    /// <summary>
    /// Resting Y of the stage labels, remembered so they can be pushed up 500 and slid back.
    /// </summary>
    private float stageTextY;

    private float stageNumberY;

    private void Awake()
    {
        instance = this;

        // A screen-space camera canvas needs this camera to render.
        HomeCanvas.worldCamera = Camera.main;
    }

    // Start is called before the first frame update
    private void Start()
    {
        HomeCanvas.gameObject.SetActive(true);

        GameStatus.stayInScene = StayInScene.Null;

        // A wall order above 0 shows that wall's sprite untinted; order 0 clears the sprite and
        // uses the plain green background.
        if (TechMgr.Datastore.GameDb.nowWallOrder > 0)
        {
            tapPanel.GetComponent<Image>().sprite = GameScene.view.wallSetList[TechMgr.Datastore.GameDb.nowWallOrder];
            tapPanel.GetComponent<Image>().color = Color.white;
        }
        else
        {
            tapPanel.GetComponent<Image>().sprite = null;

            tapPanel.GetComponent<Image>().color = Scenes.BgColor.green;
        }

        // wallItemList is read one index past nowWallOrder; light walls get dark grey (0.1) title
        // and hint text for contrast, others get white.
        if (OGTuner.globalParam.wallItemList[TechMgr.Datastore.GameDb.nowWallOrder + 1].isLight)
        {
            titleKnife.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            titleVS.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
            titleFruit.GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1f);

            tapHint.GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1f);
        }
        else
        {
            titleKnife.GetComponent<Image>().color = Color.white;
            titleVS.GetComponent<Image>().color = Color.white;
            titleFruit.GetComponent<Image>().color = Color.white;

            tapHint.GetComponent<Text>().color = Color.white;
        }

        tapHint.SetActive(false);
        handShadow.SetActive(false);
        // Dark grey at alpha 0, so the melon stays invisible until the intro fades it in.
        melon.GetComponent<Image>().color = new Color(31 / 255f, 31 / 255f, 31 / 255f, 0);

        titleKnifeRectTransform = titleKnife.GetComponent<RectTransform>();
        titleVSRectTransform = titleVS.GetComponent<RectTransform>();
        titleFruitRectTransform = titleFruit.GetComponent<RectTransform>();
        melonRectTransform = melon.GetComponent<RectTransform>();
        tapHintRectTransform = tapHint.GetComponent<RectTransform>();
        // Requires the melon to have at least one child; that child is faded separately and is the
        // piece that rotates.
        melonChildRectTransform = melon.transform.GetChild(0).GetComponent<RectTransform>();

        // Started by name so the string forms of StartCoroutine and StopCoroutine can address it.
        StartCoroutine("StartAnime");
    }

    private IEnumerator StartAnime()
    {
        GameStatus.isHomeShowing = true;

        GameStatus.stayInScene = StayInScene.Null;

        yield return new WaitUntil(() => canStartAnimation);

        // Game rotation and timing stay off during the intro; StartGame turns rotation back on.
        GameStatus.canRotate = false;
        GameStatus.canTiming = false;

        yield return WaitFor.EndOfFrame;

        if (isFirstOpen)
        {
            isFirstOpen = false;
            yield return new WaitForSeconds(0.5f);
        }

        // Each title piece fades in while growing to 1.2, then settles to 1 in 0.2 s; the 0.2, 0.1
        // and 0.2 s waits stagger them in the order knife, fruit, VS.
        LeanTween.alpha(titleKnifeRectTransform, 1, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(titleKnife, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(titleKnife, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });

        yield return WaitFor.s0_2;

        LeanTween.alpha(titleFruitRectTransform, 1, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(titleFruit, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(titleFruit, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });

        yield return WaitFor.s0_1;

        LeanTween.alpha(titleVSRectTransform, 1, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(titleVS, new Vector3(1.2f, 1.2f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(titleVS, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });

        yield return WaitFor.s0_2;

        // The melon fades to alpha 63/255 and grows to 1.6 while its child becomes fully opaque;
        // when that fade ends the melon settles to 1.3.
        LeanTween.alpha(melonRectTransform, 63 / 255f, 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(melon, new Vector3(1.6f, 1.6f, 1f), 0.5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.alpha(melonChildRectTransform, 1, 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(melon, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        });

        // A loop count of -1 ping-pongs the hint text's alpha indefinitely.
        LeanTween.textAlpha(tapHintRectTransform, 0.5f, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);

        yield return WaitFor.s0_7;

        // The counter cycles from 1 up to the interval and the cross-sell shows when it is 1; with
        // interval 3 the visits go 1 (shown), 2, 3, then back to 1, and with interval 1 it shows
        // every time. The yield waits for the cross-sell coroutine to finish.
        if (TechMgr.Datastore.GameDb.appOpenCount > 1 && !GameStatus.isMenuCallHome && TechMgr.Remote.Config.OGCrossSellHomeShowInterval != 0)
        {
            if (TechMgr.Datastore.GameDb.crossSellShowIntervalCount == 1)
            {
                yield return GameMgr.Instance.StartCoroutine("ShowCrossSell");
            }

            if (TechMgr.Datastore.GameDb.crossSellShowIntervalCount >= TechMgr.Remote.Config.OGCrossSellHomeShowInterval)
            {
                TechMgr.Datastore.GameDb.crossSellShowIntervalCount = 1;
            }
            else
            {
                TechMgr.Datastore.GameDb.crossSellShowIntervalCount++;
            }
        }

        // From the fourth app open onward, a visit not made from the menu skips the tap and starts
        // the game directly, leaving canTap false.
        if (TechMgr.Datastore.GameDb.appOpenCount > 3 && !GameStatus.isMenuCallHome)
        {
            StartCoroutine("StartGame");
            yield break;
        }

        Scenes.ScreenLock(false);

        GameStatus.isMenuCallHome = false;
        canTap = true;

        tapHint.SetActive(true);

        // HandAnimation is started by name because StopCoroutine with a string only stops
        // coroutines started with that string.
        StartCoroutine("HandAnimation");

        GameStatus.stayInScene = StayInScene.Home;
    }

    /// <summary>
    /// Each 1.5 s cycle puts the hand 0.4 left and 0.6 up of its start, moves it back over 0.5 s,
    /// then slides the shadow 5 units down and left. Start positions are captured once, before the
    /// loop, and the loop runs until StartGame stops it.
    /// </summary>
    private IEnumerator HandAnimation()
    {
        handShadow.SetActive(true);

        Vector3 handShadowV3 = handShadow.transform.position;
        Vector3 handV3 = hand.transform.position;

        while (true)
        {
            handShadow.transform.position = handShadowV3;
            hand.transform.position = new Vector3(handV3.x - 0.4f, handV3.y + 0.6f);

            LeanTween.move(hand, handV3, 0.5f).setEase(LeanTweenType.easeInSine);

            yield return new WaitForSeconds(0.5f);

            LeanTween.moveX(handShadow, handShadowV3.x - 5f, 0.5f).setEase(LeanTweenType.easeInQuad);
            LeanTween.moveY(handShadow, handShadowV3.y - 5f, 0.5f).setEase(LeanTweenType.easeOutQuad);

            yield return new WaitForSeconds(1);
        }
    }




    /// <summary>
    /// Sets the melon image back to alpha 0.
    /// </summary>
    public void OnPointDown()
    {
        melon.GetComponent<Image>().color = new Color(31 / 255f, 31 / 255f, 31 / 255f, 0);
    }

    public void OnPointerUp()
    {
        if (canTap)
        {
            StartCoroutine("StartGame");
        }
    }

    /// <summary>
    /// atan2 of the pointer's world position gives the angle around the world origin, not around
    /// the melon; a pointer at world (1, 1) gives 45 degrees.
    /// </summary>
    public void OnPointerDrag()
    {
        if (canTap)
        {
            newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            rotateValue = Mathf.Atan2(newPos.y, newPos.x) * Mathf.Rad2Deg;
            melonChildTransform.rotation = Quaternion.Euler(0, 0, rotateValue);
        }
    }

    /// <summary>
    /// Both properties read and assign GameScene.model's lists directly rather than keeping their
    /// own.
    /// </summary>
    private List<GameObject> newKnife
    {
        get
        {
            return GameScene.model.newKnifeList;
        }
        set
        {
            GameScene.model.newKnifeList = value;
        }
    }

    private List<GameObject> newShadow
    {
        get
        {
            return GameScene.model.newShadow;
        }
        set
        {
            GameScene.model.newShadow = value;
        }
    }

    private IEnumerator StartGame()
    {
        yield return WaitFor.EndOfFrame;

        tapHint.SetActive(false);
        handShadow.SetActive(false);

        melon.GetComponent<Image>().color = new Color(31 / 255f, 31 / 255f, 31 / 255f, 0);

        GameStatus.stayInScene = StayInScene.Null;

        // This name-based stop matches the name-based start at 205.
        StopCoroutine("HandAnimation");

        Scenes.ScreenLock(true);

        // The spin target is ±1000 plus five times the angle. A 45 degree aim turns to 1225
        // degrees and a -30 degree aim to -1150; an angle of exactly 0 takes the negative branch.
        LeanTween.rotateZ(melonChildTransform.gameObject, (rotateValue > 0 ? 1000 : -1000) + rotateValue * 5, 1.6f).setEase(LeanTweenType.easeOutSine);

        // If the game's rotate speed and the melon angle have opposite signs, the speed is negated
        // and the three clock fills reverse direction so the game keeps spinning the way the
        // player aimed. An angle of 0 never flips.
        if ((MainGame.nowRotateSpeed < 0 && rotateValue > 0) || (MainGame.nowRotateSpeed > 0 && rotateValue < 0))
        {
            MainGame.nowRotateSpeed *= -1;
            GameScene.view.clockGroup.rotateImg.fillClockwise = !GameScene.view.clockGroup.rotateImg.fillClockwise;
            GameScene.view.clockGroup.speedObj1Img.fillClockwise = !GameScene.view.clockGroup.speedObj1Img.fillClockwise;
            GameScene.view.clockGroup.speedObj1Img2.fillClockwise = !GameScene.view.clockGroup.speedObj1Img2.fillClockwise;
        }


        yield return new WaitForSeconds(0.4f);

        yield return WaitFor.EndOfFrame;

        GameStatus.canRotate = true;

        // Over 0.4 s the melon shrinks or grows to the current stage's targetSize and moves onto
        // the game target, so it lands where the game target sits.
        LeanTween.scale(melon, new Vector3(OGTuner.stageParam[TechMgr.Datastore.GameDb.nowStageOrder].targetSize, OGTuner.stageParam[TechMgr.Datastore.GameDb.nowStageOrder].targetSize, 1f), 0.4f);

        LeanTween.move(melon, GameScene.view.targetGroup.target.transform.position, 0.4f);

        LeanTween.moveLocalY(titleKnife, titleKnife.transform.localPosition.y - 20, 0.2f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalY(titleVS, titleVS.transform.localPosition.y - 20, 0.2f).setEase(LeanTweenType.easeOutSine);
        // The fly-off reads localPosition when the dip completes, so the 800 upward move starts
        // from the dipped position.
        LeanTween.moveLocalY(titleFruit, titleFruit.transform.localPosition.y - 30, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.moveLocalY(titleKnife, titleKnife.transform.localPosition.y + 800, 0.35f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocalY(titleFruit, titleFruit.transform.localPosition.y + 800, 0.4f).setEase(LeanTweenType.easeInSine);
            LeanTween.moveLocalY(titleVS, titleVS.transform.localPosition.y + 800, 0.4f).setEase(LeanTweenType.easeInSine);
        });

        GameScene.model.SetShotStaticKnife();
        // The hand shadow is lined up with the player knife's height, and the player group is
        // placed at the bottom of the camera view so it can rise later.
        GameScene.view.playerGroup_HandShadow.transform.position = new Vector3(GameScene.view.playerGroup_HandShadow.transform.position.x, GameScene.view.playerKnife.transform.position.y, GameScene.view.playerKnife.transform.position.z);
        GameScene.view.playerGroup.transform.position = new Vector3(0, Camera.main.ViewportToWorldPoint(Vector3.zero).y, 0);

        yield return new WaitForSeconds(0.4f);

        LeanTween.delayedCall(0.1f, () =>
        {
            Scenes.ScreenFlash(0.5f, false, true);
        });

        LeanTween.alpha(tapPanel.GetComponent<RectTransform>(), 0, 0.5f);
        // The resting Y must be read before the labels are offset, since the later slide returns
        // to these values.
        stageTextY = GameScene.view.stageTextObj.transform.localPosition.y;
        stageNumberY = GameScene.view.stageNumber.transform.localPosition.y;

        GameScene.view.stageTextObj.transform.localPosition = new Vector3(0, stageTextY + 500, 0);
        GameScene.view.stageNumber.transform.localPosition = new Vector3(0, stageNumberY + 500, 0);

        LeanTween.alpha(melon.GetComponent<RectTransform>(), 0, 0.5f);
        LeanTween.alpha(melon.transform.GetChild(0).GetComponent<RectTransform>(), 0, 0.5f);

        yield return new WaitForSeconds(0.5f);

        LeanTween.moveLocalY(GameScene.view.stageTextObj, stageTextY, 0.4f).setEase(LeanTweenType.easeOutSine);
        LeanTween.moveLocalY(GameScene.view.stageNumber, stageNumberY, 0.4f).setEase(LeanTweenType.easeOutSine);

        // The target image group's position is saved before ShotAppearKnife starts and restored
        // 0.9 s later, undoing any shift it gets meanwhile.
        Vector3 targetFirstV3 = GameScene.view.targetGroup.imgGroup.transform.position;

        GameScene.model.StartCoroutine("ShotAppearKnife");

        GameScene.view.playerGroup_HandShadow.SetActive(true);
        var handTmpV3 = GameScene.view.playerGroup_HandShadow.transform.position;

        // The player group rises to y 0 over 0.6 s, then the hand shadow moves back to its saved
        // height over 0.9 s.
        LeanTween.moveY(GameScene.view.playerGroup, 0, 0.6f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.moveY(GameScene.view.playerGroup_HandShadow, handTmpV3.y, 0.9f).setEase(LeanTweenType.easeInSine);
        });

        yield return new WaitForSeconds(0.9f);

        GameScene.view.targetGroup.imgGroup.transform.position = targetFirstV3;


        yield return new WaitForSeconds(0.6f);

        GameScene.view.playerGroup_HandShadow.SetActive(false);

        Scenes.ScreenLock(false);

        GameStatus.isHomeShowing = false;

        GameScene.model.ResumeAll();

        GameStatus.stayInScene = StayInScene.Game;

        // The shadow is hidden before its saved position is put back, so the reset is never seen.
        GameScene.view.playerGroup_HandShadow.transform.position = handTmpV3;

        GameStatus.canLoadBanner = true;

        // Closing happens last, after input is unlocked, the model has resumed and stayInScene
        // reads Game.
        Scenes.instance.CloseScene<HomeScene>();
    }
}
