/*
 * Holds the game screen's Inspector-wired scene references and builds the runtime parts of that
 * screen, then offers small animation helpers for it. Init must run first: it caches components
 * into the hidden fields and creates one target and shadow object per fruit sprite and one wall
 * per wall sprite, showing only the saved current ones. It also picks the active knife, fans ten
 * copies of the entry effect around a circle and restarts the background music. The UITextColor
 * setter recolors many texts and images through fields that Init fills, so it needs Init to have
 * run. Shake, ShakeOnce, CoinScale and the LightRotate coroutine animate objects with LeanTween or
 * per-frame rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Button = UnityEngine.UI.Button;
using Text = UnityEngine.UI.Text;

/// <summary>
/// Public fields without HideInInspector are expected to be assigned in the Inspector; the
/// HideInInspector ones are filled in Init from those references.
/// </summary>
public class GameView : MonoBehaviour
{
    public Transform wallCanvasTransform;

    public Material defaultMaterial;
    public Material grayMaterial;
    public Material failGrayMaterial;

    public GameObject effectGroup;	// 칼 맞고 파편 효과
    public GameObject successEffectGroup;   // 과일 성공 효과

    public List<GameObject> knifeStaticList;
    public GameObject coinObj;
    public UnityEngine.UI.Text timerText;
    [HideInInspector]
    public GameObject playerKnife;
	[HideInInspector]
	public SpriteRenderer playerKnifeSpriteRenderer;
    [HideInInspector]
    public GameObject playerKnifeStaticShadow;
    public GameObject blackBg;
    [System.Serializable]
    public class ClockGroup
    {
        public GameObject speedObj;
        public GameObject speedBaseObj;
        public GameObject speedObj2;
        public GameObject speedBaseObj2;

        public GameObject fastTextObj;

        public GameObject rotateObj;

        public GameObject leftTextObj;
        public GameObject rightTextObj;
        public GameObject rotateTextObj;

        public GameObject cliffGroup;
        public GameObject clock1;

        [HideInInspector]
        public Image speedObj1Img;
        [HideInInspector]
        public Image speedObj1Img2;
        [HideInInspector]
        public Image speedObj2Img;
        [HideInInspector]
        public Image speedObj2Img2;

        [HideInInspector]
        public Image rotateImg;
    }
    public ClockGroup clockGroup;
    [Space]
    public GameObject stageTextObj;
	[HideInInspector]
	public UnityEngine.UI.Text stageText;
	public GameObject stageNumber;
	[HideInInspector]
	public UnityEngine.UI.Text stageNumberText;
	public GameObject leftCount;
	[HideInInspector]
	public UnityEngine.UI.Text leftCountText;

	public GameObject handGroup;

	[System.Serializable]
	public class TargetGroup
	{
		public GameObject self;
		public GameObject shadowImgGroup;
		public GameObject target;
		public GameObject rotate;
		public GameObject imgGroup;
		[HideInInspector]
		public Transform rotateTransform;
		[HideInInspector]
		public Transform imgGroupTransform;
		public GameObject clkImgGroup;
		public GameObject clockMove;
	}
	public TargetGroup targetGroup;

    public EventTrigger tapZoneET;

    public GameObject playerGroup;
    public GameObject playerGroup_HandShadow;
    public GameObject playerGroup_Hand0;
    public GameObject playerGroup_Hand1;

    [System.Serializable]
	public class KnifeSet
	{
		public GameObject shadow;
		public GameObject[] color;
		[HideInInspector]
		public GameObject group;
		public Transform[] playerInTargetKnifeList;
		public float knifeForwardMax;
		public GameObject mioBigChara;
	}
    
	[Header("Sets")]
	public GameObject targetDefaultObj;
	public GameObject shadowDefaultObj;
	public GameObject wallDefaultObj;

	[System.Serializable]
	public class TargetSet
	{
		public Sprite mainSprite;
		public Sprite shadowSprite;
		[HideInInspector]
		public GameObject mainObj;
		[HideInInspector]
		public GameObject shadowObj;
	}
	public List<TargetSet> targetSetList;

	[HideInInspector]
	public List<GameObject> wallObj;

	public List<KnifeSet> knifeSetList;

    public List<Sprite> wallSetList;

	[System.Serializable]
	public class ShareGroup
	{
		public GameObject panel;
        public GameObject photoGroup;
        public GameObject photo;
		public Transform shotPointLBTransform;
        public RectTransform frameRectTransform;

		public Text stageText;
		public Text stageNumberText;
		public Text attemptCountText;
		public Text attemptCountShadowText;

		public Text dialogTextUp;
		public Text dialogTextDown;

		public GameObject shareBtnObj;
		public Image shareBtnImg;
		public Text shareBtnText;

		public Text coinText;

		public Image cancelBtnImg;
		public Text exitBtnText;

		public List<GameObject> coinList;
		[HideInInspector]
		public List<Vector3> coinV3List;

		public Text shareDialogText;
	}
	public ShareGroup shareGroup;

    public GameObject attemptGroup;
    public RectTransform attemptCountPanelRT;
    public GameObject attemptCountNumber;

    [System.Serializable]
    public class SuccessEffectGroup
    {
        public GameObject obj0;
        public GameObject obj1;
    }
    [Header("Main")]
    public SuccessEffectGroup successBgGroup;

    [System.Serializable]
	public class Sticker
	{
		public GameObject objGroup;
		public GameObject[] Item;
	}

	[System.Serializable]
	public class TutorialGroup
	{
		public GameObject self;
		public GameObject shadowObj;
		public GameObject handObj;
		public GameObject effectObj;
		public GameObject shopVideoDialog;
	}
	[Space]
	public TutorialGroup tutorialGroup;
	[Space]
	public GameObject effectTmp;

	[Header("Stickers")]
	public GameObject stickerGroup;
	public Sticker[] stickerArray;
	[Space]
	public GameObject effectIn;

	public GameObject closeObj;
	[HideInInspector]
	public UnityEngine.UI.Text closeText;

    public Text closeChildText;

    public Transform leftKnifeTempGroup;
	public Transform tempGroup;
	public Transform coinTempGroup;
	public GameObject coinTextGroup;
	public GameObject coinImgObj;
	
	[HideInInspector]
	public Transform coinImgTrans;
	[HideInInspector]
	public Vector3 coinImgLPos;

	public UnityEngine.UI.Text coinText;

	[System.Serializable]
	public class MenuBtnGroup
	{
		public GameObject self;
		public GameObject enterImgObj;
		public Image enterImg;
		public Image closeImg;

		public GameObject dialog;
		public GameObject dialogText;
		public Vector3 dialogLPos;
	}
	public MenuBtnGroup menuGroup;

	/// <summary>
	/// Not serializable; holds one clone of the entry effect and its cached Transform and
	/// RectTransform so callers avoid repeated GetComponent calls.
	/// </summary>
	public class EffectIn
	{
		public GameObject obj;
		public Transform _transform;
		public RectTransform _rectTransform;
	}
	/// <summary>
	/// Static, so it is shared by every GameView and rebuilt with ten fresh entries on each Init
	/// call.
	/// </summary>
	public static EffectIn[] effectInClone;

    [System.Serializable]
    public class RevivePanel
    {
        public GameObject self;
        public GameObject clock;
        public GameObject fruit;
        public GameObject[] mask;
        public GameObject yesBtnObj;
        public GameObject noBtnObj;
    }
    public RevivePanel revivePanel;

    [System.Serializable]
    public class VideoCoinPanel
    {
        public GameObject self;
        public GameObject textObj;
        public List<GameObject> coinList;
        [HideInInspector]
        public List<Vector3> coinPosList;
    }
    public VideoCoinPanel videoCoinPanel;

    [System.Serializable]
    public class WormDialogPanel
    {
        public GameObject self;
        public GameObject window;
        public Text dialogText;

        public Text coinText;

        public GameObject worm;
        public GameObject worm_Face0;
        public GameObject worm_Face1;
        public GameObject worm_Eye0;
        public GameObject worm_Eye1;
        public GameObject heart;

        public GameObject yesBtn;
        public Text yesBtnText;
        public GameObject noBtn;
        public Text noBtnText;
    }
    public WormDialogPanel wormDialogPanel;

    [System.Serializable]
    public class SkipGroup
    {
        public GameObject self;
        [HideInInspector]
        public Vector3 lPos;
        public Text coinText;
    }

    public GameObject creditsPanel;

    public GameObject secondChanceObj;
    public GameObject nextFruitBtn;
    public GameObject nextFruitBtnMask;

    public SkipGroup skipGroup;

	public GameObject bossBg;

    #region Boss Reward
    public GameObject bossRewardGroup;
    public Text bossRewardText;
    public GameObject bossRewardLight;
    public GameObject bossRewardItem;
    public GameObject bossRewardUseBtn;
    public GameObject bossRewardTapToUseTextObj;
    #endregion

    #region StageNumber
    [Space]
    public GameObject stageNumScrollPanel;
    public List<Text> stageNumTextList;
    public List<GameObject> stageNumObjList;
    [HideInInspector]
    public List<RectTransform> stageNumTextRTList;
    [HideInInspector]
    public List<RectTransform> stageNumObjRTList;
    [HideInInspector]
    public List<Vector3> stageNumLPosList;
    #endregion

    #region BossRibbon
    [System.Serializable]
    public class BossRibbon
    {
        public GameObject group;
        public GameObject ribbon;
        public GameObject face;
        public GameObject titleText;
        public GameObject dialogText;
        public GameObject btnShadow;
        public GameObject btn;
    }
    public BossRibbon bossRibbon;
    #endregion

    public GameObject baseLineObj;

    public GameObject storeBtnTutorialMask;
    public GameObject storeBtnLight;

    public GameObject iAPGroup;
    public GameObject giftPanelGroup;
    public GameObject stageIntroGroup;

    public GameObject alertGroup;

    [Space]
    public GameObject UIGroup;
    public GameObject rootGroup;
    public List<GameObject> bgImgList;
    public GameObject shapeWallImgGroup;
    public GameObject tutorialFinger;
    public Text tutorialText;
    public GameObject fruitPanel;
    public GameObject rewardGroup;
    public GameObject fruitShowMask;
    public GameObject fruitShow;
    public GameObject nextFruitShow;
    public Transform fruitShowPos;
    public Transform fruitShowLeftPos;
    public GameObject rewardPanel;
    public GameObject replayPanel;
    public GameObject replayGemObj;
    public GameObject mioNefFullBodyObj;
    public DragonBones.UnityArmatureComponent echoMobileImage;
    public GameObject riskImgGroup;
    public GameObject textboardGroup;
    public GameObject starGroup;
    public GameObject star;
    public GameObject speedUpObj;
    public GameObject speedUpBoard;
    public GameObject speedUpPanel;
    public Sprite[] speedUpImgArray;
    public Sprite[] graybucketImgArray;
    public RectTransform addmoney;
    public Text GoldBoard;
    public Text scoreBoard;
    public Image timeBar;
    public Image particleLayer;
    public Button stageButton;
    [HideInInspector]
    public Texture screenShotTexture;
    [HideInInspector]
    public bool playerKnifeIsFireing;
    public Sprite[] clockSprite;
    public GameObject crateGunImg;
    public Animator enterCoinAnimator;
    public List<GameObject> heartIconGroup;

    public static class PhotoMgr
    {
        public static Texture intervalTexture;
    }

    private int _score;
    /// <summary>
    /// The setter writes the raw number into scoreBoard, for example 120 becomes "120", with no
    /// formatting.
    /// </summary>
    public int Score
    {
        get
        {
            return _score;
        }
        set
        {
            _score = value;
            scoreBoard.text = value.ToString();
        }
    }

    /// <summary>
    /// Starts as white; the UITextColor setter replaces it.
    /// </summary>
    private Color _uiTextColor = UnityEngine.Color.white;

    // 인앱인 때문에 파괴되는 버그 방지 위해 변수 대체 
    public static TargetGroup _targetGroup = new TargetGroup();

    /// <summary>
    /// The setter copies the full color, alpha included, to most targets, but leftCountText and
    /// clockGroup.rotateImg get alpha 0.75: for (1, 0, 0, 1) they get (1, 0, 0, 0.75).
    /// leftCountText, stageNumberText and rotateImg are assigned in Init, and IapManager.instance
    /// must exist.
    /// </summary>
    public Color UITextColor
    {
        get
        {
            return _uiTextColor;
        }
        set
        {
            _uiTextColor = value;
            timerText.color = value;
            coinText.color = value;
            leftCountText.color = new Color(value.r, value.g, value.b, 0.75f);
            stageTextObj.GetComponent<Text>().color = value;
            stageNumberText.color = value;
            clockGroup.rotateImg.color = new Color(value.r, value.g, value.b, 0.75f);
            clockGroup.fastTextObj.GetComponent<Text>().color = value;

            clockGroup.leftTextObj.GetComponent<Text>().color = value;
            clockGroup.rightTextObj.GetComponent<Text>().color = value;
            clockGroup.rotateTextObj.GetComponent<Text>().color = value;

            menuGroup.enterImg.color = value;
            menuGroup.closeImg.color = value;

            secondChanceObj.GetComponent<Text>().color = value;

            IapManager.instance.btn.GetComponent<Image>().color = value;

           

            shareGroup.dialogTextUp.color = value;
            shareGroup.dialogTextDown.color = value;
            shareGroup.coinText.color = value;
        }
    }

    /// <summary>
    /// Sets up the screen in a fixed order: layout for ads, cached components and positions, then
    /// the fruit, knife and wall objects, then the effect ring, music and saved-progress checks,
    /// and at the end it fills the static target group copy.
    /// </summary>
    public void Init()
    {
        if (TechMgr.Datastore.GameDb.enableAds)
        {
            // Removing the handler before adding it keeps a repeated Init from subscribing
            // OnBannerLoaded twice.
            TechMgr.Ad.OnBannerLoaded -= OnBannerLoaded;
            TechMgr.Ad.OnBannerLoaded += OnBannerLoaded;

            // With ads on, the bottom baseline and the sticker group's lower edge move up to 8% of
            // the screen height.
            baseLineObj.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.08f);
            baseLineObj.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.08f);

            stickerGroup.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.08f);

            // The attempt group sits at 10% of the viewport height with ads and at 5% without
            // them, always centered horizontally.
            attemptGroup.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.1f, 0));
        }
        else
        {
            attemptGroup.transform.position = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0.05f, 0));
        }

        // ViewportToWorldPoint with z 0 gives the camera's z, so the local z is reset to 0 to keep
        // the group in its parent's plane.
        attemptGroup.transform.localPosition = new Vector3(attemptGroup.transform.localPosition.x, attemptGroup.transform.localPosition.y, 0);

        skipGroup.lPos = skipGroup.self.transform.localPosition;
        // Shows the skip cost with an "x" prefix; a cost of 3 reads "x3".
        skipGroup.coinText.text = "x" + GameStatus.skipCost.ToString();
        coinImgLPos = coinImgObj.transform.localPosition;

        clockGroup.speedObj1Img = clockGroup.speedObj.GetComponent<Image>();
        clockGroup.speedObj1Img2 = clockGroup.speedBaseObj.GetComponent<Image>();
        clockGroup.speedObj2Img = clockGroup.speedObj2.GetComponent<Image>();
        clockGroup.speedObj2Img2 = clockGroup.speedBaseObj2.GetComponent<Image>();
        clockGroup.rotateImg = clockGroup.rotateObj.GetComponent<Image>();

        stageText = stageTextObj.GetComponent<UnityEngine.UI.Text>();
		stageNumberText = stageNumber.GetComponent<UnityEngine.UI.Text>();
		leftCountText = leftCount.GetComponent<UnityEngine.UI.Text>();


		// A share reward of 50 coins reads "Free     x 50", keeping the spaces as written.
		shareGroup.coinText.text = "Free     x " + OGTuner.globalParam.ShareRewardCoins.ToString();
		
		// 커팅 칼 색깔 게임오브젝트 정보 넣기
		foreach (var item in knifeSetList)
		{
			// Each knife set's group is the shared parent of its color variants; Init activates
			// only the selected one.
			item.group = item.color[0].transform.parent.gameObject;
		}

		// 포지션이 움직일 부분들 캐시 처리
		targetGroup.rotateTransform = targetGroup.rotate.transform;
		targetGroup.imgGroupTransform = targetGroup.imgGroup.transform;

		stageNumLPosList = new List<Vector3>();

		// The loop runs over stageNumObjList.Count and indexes stageNumTextList with the same i,
		// so the text list must be at least as long.
		for (int i = 0; i < stageNumObjList.Count; i++)
		{
			stageNumLPosList.Add(stageNumObjList[i].transform.localPosition);

			stageNumTextRTList.Add(stageNumTextList[i].GetComponent<RectTransform>());
			stageNumObjRTList.Add(stageNumObjList[i].GetComponent<RectTransform>());
		}

		menuGroup.dialogLPos = menuGroup.dialog.transform.localPosition;

		// target 오브젝트 리스트 & col 리스트 생성
		for (var i = 0; i < targetSetList.Count; i++)
		{
            // One instance per TargetSet is created and named after its main sprite, so mainSprite
            // must be set or the name assignment throws.
            var target = Instantiate(targetDefaultObj, targetGroup.imgGroupTransform).gameObject;
            targetSetList[i].mainObj = target;
            targetSetList[i].mainObj.GetComponent<SpriteRenderer>().sprite = targetSetList[i].mainSprite;
            targetSetList[i].mainObj.name = targetSetList[i].mainSprite.name;

            // Only the set whose index equals the saved fruit order is shown; with nowFruitOrder 2
            // only the third fruit is visible.
            targetSetList[i].mainObj.SetActive(i == TechMgr.Datastore.GameDb.nowFruitOrder);
            
            var shadow = Instantiate(shadowDefaultObj, targetGroup.shadowImgGroup.transform).gameObject;
            targetSetList[i].shadowObj = shadow;
            // With no shadowSprite, the shadow keeps whatever sprite the default shadow object
            // already has.
            if (targetSetList[i].shadowSprite != null)
            {
                targetSetList[i].shadowObj.GetComponent<SpriteRenderer>().sprite = targetSetList[i].shadowSprite;
            }

            targetSetList[i].shadowObj.name = targetSetList[i].mainObj.name + " Shadow";

            // The shadow uses the same index check as its fruit, so each visible fruit has a
            // visible shadow.
            targetSetList[i].shadowObj.SetActive(i == TechMgr.Datastore.GameDb.nowFruitOrder);
        }

        // knife 그룹 중에 하나 노출시키기
        knifeSetList[GameStatus.nowKnifeType].group.SetActive(true);
        knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor].SetActive(true);

		// Later code reaches the chosen knife through playerKnife, playerKnifeStaticShadow and
		// playerKnifeSpriteRenderer.
		playerKnife = knifeSetList[GameStatus.nowKnifeType].color[GameStatus.nowKnifeColor];
        playerKnifeStaticShadow = knifeSetList[GameStatus.nowKnifeType].shadow;

		playerKnifeSpriteRenderer = playerKnife.GetComponent<SpriteRenderer>();

		// 벽 오브젝트 1개 가져오기
		wallObj = new List<GameObject>() { wallCanvasTransform.GetChild(0).gameObject };

		// 벽 오브젝트 생성
		for (int i = 1; i < wallSetList.Count; i++)
		{
			wallObj.Add(Instantiate (wallDefaultObj, wallCanvasTransform));
            wallObj[i].GetComponent<Image>().sprite = wallSetList[i];
            wallObj[i].name = wallSetList[i].name;
            // With nowWallOrder 3 only wallObj[3] among the created walls is active.
            wallObj[i].SetActive(i == TechMgr.Datastore.GameDb.nowWallOrder);
        }

        // 벽 보스 배경 보다 위에 나오게 순서를 올림
        wallCanvasTransform.GetChild(1).SetAsLastSibling();

        // 보스 배경이 effect In 보다 위에 나옴
        bossBg.transform.SetAsLastSibling();

        {
            // Ten copies of the effect's parent are made under its grandparent, each holding one
            // new effect instance.
            GameObject[] tmpEffectInClone = new GameObject[10];
            effectInClone = new EffectIn[]{
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn(),
                new EffectIn()
            };

            for (int i = 0; i < 10; i++)
            {
                // 자리 카운트 만큼 게임오브젝트 생성
                tmpEffectInClone[i] = Instantiate(effectIn.transform.parent.gameObject, effectIn.transform.parent.parent);
                effectInClone[i].obj = Instantiate(effectIn, tmpEffectInClone[i].transform);
                effectInClone[i]._transform = effectInClone[i].obj.transform;
                effectInClone[i]._rectTransform = effectInClone[i].obj.GetComponent<RectTransform>();

                // Each copy is turned by i times 36 degrees (0, 36, 72 up to 324), which spreads
                // the ten effects evenly around a full circle.
                tmpEffectInClone[i].transform.localRotation = Quaternion.Euler(0, 0, i * 360 * 0.1f);
            }

            // 원본 삭제
            Destroy(effectIn);


            // 첫 스테이지는 파스텔 느낌의 배경 색깔을 사용
            wallObj[0].GetComponent<Image>().color = Scenes.NewColor.Bg[GameStatus.nowBgColorOrder];
        
        }
        
            // 메인 BGM Start
            Singleton<GameMgr>.Instance.Audios.StopBgm();
        // Stopping first makes the main BGM start over when Init runs again.
        Singleton<GameMgr>.Instance.Audios.PlayBgm(Singleton<GameMgr>.Instance.Audios.BGM, true);

        // closeText and coinImgTrans are cached once here for later use.
        closeText = closeObj.GetComponent<Text> ();
		coinImgTrans = coinImgObj.GetComponent<Transform>();

		// 튜토리얼 한번 했었으면 삭제 후 실행하지 않도록 함
		if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 1) {
			// The tutorial is removed once the player has reached stage order 1 or higher, so it
			// only appears before that.
			Destroy (GameScene.view.tutorialGroup.self);
		}

		// 프리팹에서는 포지션값을 미리 세팅할 수 없어서, 오브젝트가 생성된 후에 포지션 값을 가져오게 함
		videoCoinPanel.coinPosList = new List<Vector3> ();
		// World positions are stored, not local ones, and they are read only after the panel's
		// coins exist in the scene.
		foreach (var item in videoCoinPanel.coinList) {
			videoCoinPanel.coinPosList.Add (item.transform.position);
		}

        // Copies references only; the static group points at the same scene objects as
        // targetGroup.
        _targetGroup.self = targetGroup.self;
        _targetGroup.shadowImgGroup = targetGroup.shadowImgGroup;
        _targetGroup.target = targetGroup.target;
        _targetGroup.rotate = targetGroup.rotate;
        _targetGroup.imgGroup = targetGroup.imgGroup;
        _targetGroup.rotateTransform = targetGroup.rotateTransform;
        _targetGroup.imgGroupTransform = targetGroup.imgGroupTransform;
    }

    /// <summary>
    /// Starts the "ShowBanner" coroutine by name on GameScene.model, so it runs on that component
    /// rather than on this view.
    /// </summary>
    private void OnBannerLoaded()
    {
        GameScene.model.StartCoroutine("ShowBanner");
    }

    /// <summary>
    /// The condition reduces to "hiding, or store enabled": hiding always passes, while showing
    /// needs GameStatus.enableStore. Showing turns on StoreCanvas when it is off; hiding leaves the
    /// canvas active and only hides the store panel and the coin text group.
    /// </summary>
    public void ActiveStoreUI(bool isActive)
	{
        if (!isActive || (isActive && GameStatus.enableStore))
        {
            if (!GameScene.instance.StoreCanvas.gameObject.activeSelf)
            {
                if (isActive) {
                    GameScene.instance.StoreCanvas.gameObject.SetActive(true);
                }   
            }

            GameScene.storeView.panel.SetActive(isActive);
            coinTextGroup.SetActive(isActive);
        }
    }

    /// <summary>
    /// 오브젝트 흔들리게 하기(최대 0.5초 지연시간 필요, 0.5초 이내에 Play함수 다시 실행하면 흔들림 계산 깨짐)
    /// </summary>
    /// <param name="second">흔들리는 시간</param>
    /// <param name="value">흔들리는 강도</param>
    public void Shake(GameObject obj, float value, float second, bool isScreenLock = false)
    {
        if(isScreenLock)
        Scenes.ScreenLock(true);

        // The starting position is kept so the locked variant can snap back to it once the Y chain
        // ends.
        Vector3 tmpV3 = obj.transform.localPosition;

        LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
        (
            () =>
            {
                LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
                (
                    () =>
                    {
                        LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
                        (
                            () =>
                            {
                                LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
                                (
                                    () =>
                                    {
                                        // Unlocking the screen and restoring the position happen
                                        // only when isScreenLock was true; otherwise the object
                                        // stays wherever its last tweens leave it.
                                        if (isScreenLock)
                                        {
                                            Scenes.ScreenLock(false);
                                            obj.transform.localPosition = tmpV3;
                                        }
                                    }
                                );
                            }
                        );
                    }
                );
            }
         );

        // The X chain has no completion handler and uses second/16, /8, /16, /16, so it can still
        // be running after the Y chain has restored the position.
        LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
               (
                   () =>
                   {
                       LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value, second / 8f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
                       (
                           () =>
                           {
                               LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
                               (
                                   () =>
                                       {
                                           LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value / 2, second / 16f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                                       }
                                );
                           }
                       );
                   }
                );
    }

    /// <summary>
    /// 오브젝트 한번 흔들리게 하기
    /// </summary>
    /// <param name="second">흔들리는 시간</param>
    /// <param name="value">흔들리는 강도</param>
    public void ShakeOnce(GameObject obj, float value, float second)
    {
        LeanTween.moveLocalY(obj, obj.transform.localPosition.y + value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
        (
            () =>
            {
                LeanTween.moveLocalY(obj, obj.transform.localPosition.y - value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
            }
         );

        LeanTween.moveLocalX(obj, obj.transform.localPosition.x + value, second / 6f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete
            (
                () =>
                {
                    LeanTween.moveLocalX(obj, obj.transform.localPosition.x - value, second / 4f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
                }
            );
    }

    /// <summary>
    /// 윗부분 빛이 돌게 하기
    /// </summary>
    public void StartLightRotate(Transform objTransform)
    {
        // Started by name so that StopLightRotate can stop it by the same name; that stops every
        // LightRotate started this way on this component at once.
        StartCoroutine("LightRotate", objTransform);
    }

    public void StopLightRotate()
    {
        StopCoroutine("LightRotate");
    }

    /// <summary>
    /// 코인 아이콘 크기 바꾸기 (1이 아니면 튀었다가 원래 크기로 돌아옴)
    /// </summary>
    public void CoinScale(Vector2 scale)
    {
        // Cancelling first stops an earlier bounce from fighting the new scale.
        LeanTween.cancel(coinImgObj);
        coinImgObj.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        // For (1.3, 1.3) the icon jumps to 1.3 and eases back to 1 over 0.2 s with an overshoot;
        // for Vector2.one it just stays at 1 with z forced to 1.
        if (scale != Vector2.one)
        {
            LeanTween.scale(coinImgObj, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
        }
    }

    /// <summary>
    /// 전신 캐릭터를 화면 오른쪽 밖에 두기 (이후 안으로 들어옴)
    /// </summary>
    public void MioFullInit()
    {
        LeanTween.cancel(mioNefFullBodyObj);
        // The x offset is 660 plus the default canvas width, so with a width of 720 the character
        // sits at x 1380, off the right edge.
        mioNefFullBodyObj.transform.localPosition = new Vector3(660f + GameStatus.canvasDefaultWidth, mioNefFullBodyObj.transform.localPosition.y, mioNefFullBodyObj.transform.localPosition.z);
    }

    /// <summary>
    /// 하트 아이콘 흔들기
    /// </summary>
    public void StartShakeHeart(int order, float second)
    {
        // Uses strength 10 with no screen lock, so the heart is not snapped back afterwards; order
        // must be a valid index into heartIconGroup.
        Shake(heartIconGroup[order], 10f, second);
    }

    /// <summary>
    /// Turns the transform 100 degrees per second about z, scaled by frame time, and loops until it
    /// is stopped or this behaviour's object is disabled or destroyed.
    /// </summary>
    private IEnumerator LightRotate(Transform objTransform)
    {
        while (true)
        {
            objTransform.Rotate(0, 0, Time.deltaTime * 100);
            yield return null;
        }
    }
}
