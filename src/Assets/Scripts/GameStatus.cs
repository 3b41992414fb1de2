/*
 * Holds the game's global runtime state as static fields shared by every scene script, with no
 * instance data. Some properties compute values from the saved GameDb and the tuner parameters,
 * and several setters also push the new value into GameScene.view text or stop a GameScene
 * coroutine, so those need the scene loaded. The interstitial check and the stage-data getter
 * change state while being read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameStatus : MonoBehaviour {
	
	public static  float canvasDefaultHeight = 2436;
	public static  float canvasDefaultWidth = 1125;
	
	public static bool isPause;
	public static bool isSuccess;
	public static bool isFail;
	public static bool isTopFail;
	public static bool isTimeUp;
	public static bool isMenuShowing;
	public static bool isHomeShowing;
	public static bool isMenuCallHome;
	public static bool isMenuSwitchStage = true;
	
	public static int nowBossRewardKnifeFrameOrder;
	public static bool isBossRewardShowing;
	public static bool isSkipping;
	public static bool isRateUsShowing;
	public static bool isSomeIntroShowing;
	public static bool canSkipIntro;
	public static bool canSkipBossRibbon = true;
	public static bool canSkipStoreTutorial = true;
	public static bool canUseAndroidBack = true;
	
	public static NoticeTag noticeTag ;
	public static CoinRewardType coinRewardType ;
	public static Entry entry ;
	
	public static bool canShotLight = true;
	public static bool canRotate;
	public static bool canTiming = true;
	public static bool canShot = true;
	public static bool canJudge ;
	public static bool enableStore = true;
	
	
	public static StayInScene _stayInScene;
	public static StayInScene stayInSceneLast;
	/// <summary>
	/// The setter copies the current scene into stayInSceneLast before overwriting, so
	/// stayInSceneLast is the scene before the latest assignment; assigning the same scene twice
	/// makes both equal.
	/// </summary>
	public static StayInScene stayInScene{
		
		get { return _stayInScene; }
		
		set {
			stayInSceneLast = _stayInScene;
			_stayInScene = value;
		}
		
	}
	
	public static bool isGiftBarShowing;
	public static bool isSharing;
	
	/// <summary>
	/// nowKnifeOrder packs type and colour three colours per type: order 7 gives type 7/3 = 2 and
	/// colour 7%3 = 1.
	/// </summary>
	public static int nowKnifeType{
		
		get{
			
			return Mathf.FloorToInt(TechMgr.Datastore.GameDb.nowKnifeOrder /3);
			
		}
		
	}
	
	public static int nowKnifeColor{
		
		get{
			
			return TechMgr.Datastore.GameDb.nowKnifeOrder %3;
			
		}
		
	}
	
	public static int skipCost {
		
		get
		{
			return TechMgr.Datastore.GameDb.SkipPriceCoins;
		}
		set
		{
			TechMgr.Datastore.GameDb.SkipPriceCoins = value;
			
			// Also updates the skip button's price label, e.g. 30 shows "x30".
			GameScene.view.skipGroup.coinText.text = "x"+value.ToString();
		}
	}
	
	public static int nowBgColorOrder;
	
	public static bool isStoreShowing;
	public static bool _canOpenStore = true;
	public static bool canOpenStore{
		get
		{
			// The store cannot open while the menu is showing, whatever the stored flag; the
			// setter writes only the stored flag.
			if(isMenuShowing == true)
			{
				return false;
			}
			return _canOpenStore;
		}
		set
		{
			_canOpenStore = value;
		}
	}
	
	public static bool startInCW{
		
		get{
			
			// Even stage orders start clockwise: order 0 gives true, order 1 false.
			return GameScene.model.nowStageOrder %2 == 0;
			
		}
		
	}
	
	public static float nowShotTime;
	
	public static float nowRotateSpeed; 
	
	public static float nowRotateMaxSpeed;
	
	public static float nowRotateMinSpeed;
	
	public static bool canShare = true;
	
	private static int _nowKnifeLeft;
	
	public static int nowKnifeLeft{
		
		get
		{
			return _nowKnifeLeft;
		}
		
		set
		{
			
			_nowKnifeLeft = value;
			
			GameScene.view.leftCountText.text = value.ToString();
			
			// Reaching zero knives stops the coroutine started by the name "Timer" on
			// GameScene.main.
			if(value == 0)
			{
				
				GameScene.main.StopCoroutine("Timer");
				
			}
			
			
		}
	}
	
	public static int nowKnifeShoted;
	
	public static int nowKnifePoked;
	
	
	
	public static bool isBossStage;
	
	public static bool canShowCoinEnterAnimation{
		get
		{
			// True for the first three counts, 0 to 2.
			return TechMgr.Datastore.GameDb.coinShowCount < 3;
		}
	}
	
	public static bool canShowInterstitial
	{
		get
		{
			
			// The config stage number is one-based against the zero-based stage order, so a value
			// of 5 allows interstitials from order 4 on.
			if(TechMgr.Datastore.GameDb.enableAds == true && TechMgr.Datastore.GameDb.highestStageOrderStay >=  TechMgr.Remote.Config.AdInterstitialShowFromStageNum-1)
			{
				// Three (try-count, seconds) pairs; any satisfied pair allows a show. With pair
				// [3, 60], a count of 4 and 70 seconds since the last show gives true.
				if(((InterstitialTryShowCount > OGTuner.globalParam.interstitialShowLogic[0]) && (TechMgr.Stats.AppTimeInSeconds - lastInterstitialShowTime >= OGTuner.globalParam.interstitialShowLogic[1]))
				   || ((InterstitialTryShowCount > OGTuner.globalParam.interstitialShowLogic[2]) && (TechMgr.Stats.AppTimeInSeconds - lastInterstitialShowTime >= OGTuner.globalParam.interstitialShowLogic[3]))
				   || ((InterstitialTryShowCount > OGTuner.globalParam.interstitialShowLogic[4]) && (TechMgr.Stats.AppTimeInSeconds - lastInterstitialShowTime >= OGTuner.globalParam.interstitialShowLogic[5])))
				{
					// Reading this property when it returns true stamps the show time and resets
					// the counter, so a second read right after returns false.
					lastInterstitialShowTime = (int)TechMgr.Stats.AppTimeInSeconds;
					InterstitialTryShowCount = -1;
					return true;
				}
				return false;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Starting at -1, the first elapsed time equals app seconds plus one.
	/// </summary>
	public static int lastInterstitialShowTime = -1;
	public static int InterstitialTryShowCount = -1; 
	
	public static List<StageData> stageDataList{
		
		get{
			
			// Only one entry is appended, for the current stage, so this assumes nowStageOrder is
			// at most one past the end.
			if(GameScene.model.nowStageOrder >= TechMgr.Datastore.GameDb.stageDataList.Count)
			{
				
				// Knives are capped at 6 and then at knifeLeft; fewer than 3 pay 3 coins each,
				// exactly 3 pay 2 and 4 or more pay 1. staticKnifeCount 9 with knifeLeft 5 gives 5
				// knives at 1 coin, coinLeft 5; staticKnifeCount 2 gives 6.
				int knifeCount = OGTuner.stageParam[GameScene.model.nowStageOrder].staticKnifeCount >= 7 ? 6 : OGTuner.stageParam[GameScene.model.nowStageOrder].staticKnifeCount;
				knifeCount = knifeCount >= OGTuner.stageParam[GameScene.model.nowStageOrder].knifeLeft ? OGTuner.stageParam[GameScene.model.nowStageOrder].knifeLeft : knifeCount;
				
				int coinsPerKnife = knifeCount >= 3 ? (knifeCount >=4 ? 1: 2) : 3;
				
				TechMgr.Datastore.GameDb.stageDataList.Add(new StageData
				                                           {
					stageTimer = 0,
					failCount = 0,
					coinLeft = knifeCount * coinsPerKnife,
					coinEarned = 0,
					storeEnterCount = 0
				});
			}
			
			return TechMgr.Datastore.GameDb.stageDataList;
			
		}
		
		set{
			
			
			if(GameScene.model.nowStageOrder >= TechMgr.Datastore.GameDb.stageDataList.Count)
			{
				
				int knifeCount = OGTuner.stageParam[GameScene.model.nowStageOrder].staticKnifeCount >= 7 ? 6 : OGTuner.stageParam[GameScene.model.nowStageOrder].staticKnifeCount;
				knifeCount = knifeCount >= OGTuner.stageParam[GameScene.model.nowStageOrder].knifeLeft ? OGTuner.stageParam[GameScene.model.nowStageOrder].knifeLeft : knifeCount;
				
				int coinsPerKnife = knifeCount >= 3 ? (knifeCount >=4 ? 1: 2) : 3;
				
				TechMgr.Datastore.GameDb.stageDataList.Add(new StageData
				                                           {
					stageTimer = 0,
					failCount = 0,
					coinLeft = knifeCount * coinsPerKnife,
					coinEarned = 0,
					storeEnterCount = 0
				});
				
			}
			
			
			// The stored list is padded first and then replaced by value, so the padded entry
			// stays only when value is that same list.
			TechMgr.Datastore.GameDb.stageDataList = value;
			
		}
		
	}
	
	
	public static string videoRewardType = string.Empty;
	
	public static bool isSharePhotoShowing;
	
	public static bool isIntroShowing;
	
	public static bool canRevive = true;
	
	public static bool isRevive;
	
	public static int nowTipOrder;
	
	public static bool canSkipTip;
	
	public static bool canEndWormAnimation;
	
	public static bool canShowWorm;
	
	public static bool canLoadBanner;
	
	public static bool isBannerShowing;
	
	public static bool activeTipTimer;

	public static bool isHidingBottomMenu;
	public static bool isUnlockShopShowing;
	public static bool canShowNotice;
	public static int roundCompleteCountFromRecover;
	public static bool isShowReviveButton;
	public static bool isSingleGame = true;
	public static bool isShowFirstTutorialOnEnterFrame;

	
}
