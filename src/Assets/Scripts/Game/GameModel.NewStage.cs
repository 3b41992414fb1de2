/*
 * Builds the next stage after a clear, or rebuilds the current one on a retry, and then hands
 * control back to play. NewStage runs with the screen locked. It resets GameStatus flags, destroys
 * leftover spawned objects, clamps the nowParam values and lays out the target and the player
 * knife. It then runs transitions, save, rate-us, boss reward, intros and the gift bar one after
 * another, mostly by yielding on coroutines started by name. The isClearStage flag chooses between
 * advancing with a slide-in transition and retrying in place. ShowGiftBarIfConditionOk is awaited
 * near the end, and the coroutine finishes by enabling shooting and setting stayInScene to Game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
using DG.Tweening;
using Random = UnityEngine.Random;

public partial class GameModel: MonoBehaviour {
	/// <summary>
	/// Coroutine that NewStage's callers start. It must run to completion, because several flags
	/// (canShot, stayInScene, the screen lock) are only restored at its end.
	/// </summary>
	IEnumerator NewStage (bool isClearStage){
		
		#region Screen Lock
		// Blocks input for the whole setup. It is lifted briefly while waiting for the menu on a
		// retry and finally near the end, but only when the home screen isn't showing.
		Scenes.ScreenLock (true);
		#endregion
		
		// On a retry the save happens here, before any dialog; on a clear it happens later, after
		// the menu's last dialog, in the SaveOrPost call further down.
		if (!isClearStage && !GameStatus.isMenuShowing && !GameStatus.isHomeShowing) {//this will save/post before the 1st dialog
			yield return StartCoroutine ("SaveOrPost");
		}

		// The skip button is hidden while replaying stages below the highest one reached, and
		// shown once the current stage is at or past it.
		if (nowStageOrder < TechMgr.Datastore.GameDb.highestStageOrderStay) {
			if (GameScene.view.skipGroup.self.activeSelf) {
				GameScene.view.skipGroup.self.SetActive (false);
			}
		} else {
			if (!GameScene.view.skipGroup.self.activeSelf) {
				GameScene.view.skipGroup.self.SetActive (true);
			}
		}

		// Text colour is taken from the wall item at nowWallOrder + 1: a light wall gets black
		// text, otherwise white. The boss-stage branch below can override it to white.
		if (OGTuner.globalParam.wallItemList [TechMgr.Datastore.GameDb.nowWallOrder + 1].isLight) {//skin pre-calculate text color
			GameScene.view.UITextColor = Color.black;
		} else {
			GameScene.view.UITextColor = Color.white;
		}
		// Reparenting under BaseSecondCanvas and fixing sibling indices sets the draw order of
		// these labels; later siblings render on top.
		GameScene.view.stageTextObj.transform.SetParent (GameScene.instance.BaseSecondCanvas.transform);
		GameScene.view.stageTextObj.transform.SetAsFirstSibling ();

		GameScene.view.stageNumber.transform.SetParent (GameScene.instance.BaseSecondCanvas.transform);
		GameScene.view.stageNumber.transform.SetSiblingIndex (4);
		GameScene.view.leftCount.transform.SetParent (GameScene.instance.BaseSecondCanvas.transform);
		GameScene.view.leftCount.transform.SetSiblingIndex (4);

		// Running tweens are cancelled before the objects are hidden and repositioned, so an old
		// tween can't move them after the reset.
		LeanTween.cancel (clockGroup.rotateObj);
		LeanTween.cancel (clockGroup.speedObj);
		if (GameScene.view.stageTextObj.activeSelf) {
			LeanTween.cancel (GameScene.view.stageTextObj);
			GameScene.view.stageTextObj.SetActive (false);	
		}	
		GameStatus.canShotLight = true;
		// PauseAll is called only when not already paused, so pausing is not applied twice.
		if (!GameStatus.isPause) {
			PauseAll ();
		}
		GameStatus.isFail = false;
		GameStatus.isSuccess = false;
		GameStatus.canJudge = false;
		GameStatus.nowKnifeShoted = 0;
		GameStatus.nowKnifePoked = 0;
		GameStatus.isTopFail = false;
		GameStatus.isBossStage = false;

		// Destroy is deferred to the end of the frame, so childCount stays the same during the
		// loop and forward indexing reaches every child. The same holds for the clearing loops
		// further down.
		for (int i = 0; i < GameScene.view.coinTempGroup.childCount; i++) {//clear all coins
			LeanTween.cancel (GameScene.view.coinTempGroup.GetChild (i).gameObject);
			Destroy (GameScene.view.coinTempGroup.GetChild (i).gameObject);
		}
		ClearTmp ();

		GameScene.view.grayMaterial.SetFloat ("_GrayLevel", 1f);
		GameScene.view.playerKnifeSpriteRenderer.material = GameScene.view.defaultMaterial;
		
		targetGroup.self.transform.localScale = Vector2.one;
		
		clockGroup.rotateImg.fillAmount = 0f;
		clockGroup.speedObj1Img.fillAmount = 0f;
		GameScene.view.closeObj.transform.localPosition = _closeObjLPos;
		GameScene.view.closeObj.transform.localScale = Vector3.zero;

		// Copies the current background colour order into the saved GameDb.
		TechMgr.Datastore.GameDb.nowBgColorOrder = GameStatus.nowBgColorOrder;
		GameScene.view.blackBg.SetActive (false);

		clockGroup.rotateObj.SetActive (false);
		clockGroup.speedObj.SetActive (false);
		clockGroup.speedObj2.SetActive (false);
		clockGroup.speedBaseObj.SetActive (false);
		clockGroup.speedBaseObj2.SetActive (false);
		clockGroup.fastTextObj.SetActive (false);
		clockGroup.leftTextObj.SetActive (false);
		clockGroup.rightTextObj.SetActive (false);

		// Ads are preloaded only outside menu and home and with network access, and each kind only
		// if none is already loaded.
		if (!GameStatus.isMenuShowing && !GameStatus.isHomeShowing && Application.internetReachability != NetworkReachability.NotReachable) {
			if (!TechMgr.Ad.HasVideo ()){
				TechMgr.Ad.LoadVideo ();
			}
			if (!TechMgr.Ad.HasInterstitial()){
				TechMgr.Ad.LoadInterstitial ();
			}
		}

		GameStatus.canRevive = true;
		targetGroup.self.transform.localPosition = new Vector3 (0f, 300f, 0f);
		targetGroup.imgGroupTransform.localPosition = Vector3.zero;
		// riskyCount is reset only on a retry, so it carries across cleared stages.
		if (!isClearStage) {
			riskyCount = 0;
		}

		if (isClearStage) {
			// Advances with wraparound. For example, with 102 entries in stageParam, orders 0–99
			// step up to 100, and order 100 wraps back to 0, so Count - 2 is the highest order
			// reached.
			if (nowStageOrder < OGTuner.stageParam.Count - 2) {
				nowStageOrder += 1;
			} else {
				nowStageOrder = 0;
			}

			// Screen.width / (Screen.height / canvasDefaultHeight) is one screen width in canvas
			// units. With 1080×1920 and a default height of 960 it gives 1080 / 2 = 540. The stage
			// text starts one width to the right and slides to x = 0 over 0.3 s.
			GameScene.view.stageTextObj.transform.localPosition = new Vector2 (Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), GameScene.view.stageTextObj.transform.localPosition.y);
			LeanTween.moveLocalX (GameScene.view.stageTextObj, 0, 0.3f).setEase (LeanTweenType.easeInOutSine);

			// The old target slides one width to the left, out of view; it is brought back from
			// the right further down.
			LeanTween.moveLocalX (targetGroup.self, targetGroup.self.transform.localPosition.x - Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), 0.3f).setEase (LeanTweenType.easeInSine);//move stage
			
			// The knife and its shadow are first pushed one width right, then tweened back to
			// their original x, so they slide in from the right.
			GameScene.view.playerKnife.transform.localPosition = new Vector2 (GameScene.view.playerKnife.transform.localPosition.x + Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), GameScene.view.playerKnife.transform.localPosition.y);
			LeanTween.moveLocalX (GameScene.view.playerKnife, GameScene.view.playerKnife.transform.localPosition.x - Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), 0.3f).setEase (LeanTweenType.easeInOutSine);
			
			GameScene.view.playerKnifeStaticShadow.transform.localPosition = new Vector3 (GameScene.view.playerKnifeStaticShadow.transform.localPosition.x + Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), GameScene.view.playerKnifeStaticShadow.transform.localPosition.y, 1f);
			LeanTween.moveLocalX (GameScene.view.playerKnifeStaticShadow, GameScene.view.playerKnifeStaticShadow.transform.localPosition.x - Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), 0.3f).setEase (LeanTweenType.easeInOutSine);
			
			GameScene.view.leftCount.transform.localPosition = new Vector2 (Screen.width / (Screen.height / GameStatus.canvasDefaultHeight), GameScene.view.leftCount.transform.localPosition.y);
			LeanTween.moveLocalX (GameScene.view.leftCount.gameObject, 0, 0.3f).setEase (LeanTweenType.easeInOutSine);
			
			// The next step waits until the stage-number panel coroutine finishes.
			yield return StartCoroutine ("ShowStageNumPanel");
		} else if (!GameStatus.isMenuShowing && !GameStatus.isMenuShowing) {
			InitSticker ();
		}

		canShowBanner = true;

		if (isClearStage) {
			// StopCoroutine with a string only stops coroutines that were started with the same
			// string name.
			StopCoroutine ("ButtonActionCoroutine");
			GameScene.view.closeText.text = String.Empty;

			// While skipping, both the share-photo exit and the rate-us prompt are bypassed;
			// otherwise at most one of them runs.
			if (!GameStatus.isSkipping) {
				if (GameStatus.isSharePhotoShowing) {
					ResumeAll ();
					GameStatus.canRotate = false;
					GameStatus.canTiming = false;
					GameScene.view.stageNumScrollPanel.SetActive (false);

					yield return StartCoroutine ("ExitSharePhoto");
					GameScene.view.stageNumScrollPanel.SetActive (true);
				} else if (!TechMgr.Datastore.GameDb.isAlreadyRateUs && !TechMgr.Remote.Config.InReviewNewAppIOS && TechMgr.Datastore.GameDb.highestStageOrderStay > 14) {
					List<int> intList = new List<int> ();
					int[] intArray = OGTechUtil.ConvertStringtoIntArray(TechMgr.Remote.Config.OGRateUsShowInAppTimeMinuteList);
					for (int i = 0; i < intArray.Length; i++) {
						intList.Add (intArray [i]);
					}
					TechMgr.RateUs.ShowRateUsIfConditionOk (intList);

					// Waits until the rate-us dialog closes.
					yield return new WaitUntil (() => !GameStatus.isRateUsShowing);
				}
			}

			// The store UI is activated and initialised once, then one frame is awaited so it is
			// ready before later steps use it.
			if (GameStatus.enableStore) {
				if (!GameScene.instance.StoreCanvas.gameObject.activeSelf) {
					GameScene.view.ActiveStoreUI (true);

					GameScene.storeView.InitStore ();

					yield return WaitFor.EndOfFrame;
				}
			}

			if (!GameStatus.isSkipping) {
				// Boss entries are 1-based stage numbers, while nowStageOrder is 0-based and
				// already advanced. For example, entry 10 is the boss at order 9; clearing it
				// moves to order 10, which matches here and grants reward i.
				for (int i = 0; i < OGTuner.globalParam.BossShowInStageNumList.Count; i++) {
					if (OGTuner.globalParam.BossShowInStageNumList [i] == nowStageOrder) {
						// Each boss reward is granted once; bossRewardUnlockList[i] stops it from
						// being granted again. The break ends the search after the first match
						// whether or not a reward was given.
						if (!TechMgr.Datastore.GameDb.bossRewardUnlockList [i]) {//add peculiar reward
							TechMgr.Datastore.GameDb.bossRewardUnlockList [i] = true;
							int index = GameScene.storeModel.BossKnifeOrder (i);

							GameStatus.nowBossRewardKnifeFrameOrder = index;

							GameScene.storeModel.SetSoldFrame (GameScene.storeView.knifeFrameList [index]);
							GameScene.storeView.knifeFrameList [index].isSold = true;

							TechMgr.Datastore.GameDb.isSoldKnifeFrame [index] = true;
							GameScene.storeView.knifeFrameList [index].itemObj.name = GameScene.storeView.knifeFrameList [index].sku;
							
							// Shows the reward panel, hides the boss background, then waits until
							// the store that the reward's button may open is closed.
							yield return StartCoroutine ("ShowBossRewardPanel");
							GameScene.view.bossBg.SetActive (false);
							yield return new WaitUntil (() => !GameStatus.isStoreShowing); // the reward's shop button opens the store
						}
						break;
					}
				}
			}
		} else {
			// On a retry the stage text is shown in place, without a slide.
			GameScene.view.stageTextObj.SetActive (true);
		}
			
		// The menu becomes available once the highest stage reached is 2 or more.
		if (TechMgr.Datastore.GameDb.highestStageOrderStay >= 2) {
			GameScene.view.menuGroup.self.SetActive (true);
		}

		GameStatus.nowKnifeLeft = nowParam.knifeLeft;
		GameScene.view.stageNumberText.fontSize = 140;
		// The stage number is shown 1-based.
		GameScene.view.stageNumberText.text = (nowStageOrder + 1).ToString ();
		GameScene.view.stageText.text = "of " + OGTuner.globalParam.stageMaxNum.ToString ();
		GameScene.view.stageText.color = GameScene.view.UITextColor;

		GameScene.view.playerKnife.SetActive (true);
		targetGroup.self.SetActive (true);
		GameScene.view.playerKnifeStaticShadow.SetActive (true);
		GameScene.view.leftCount.SetActive (true);

		// A shot time of 0 in the tuning data falls back to 0.2.
		if (OGTuner.globalParam.shotTimeLength == 0) {
			GameStatus.nowShotTime = 0.2f;
		} else {
			GameStatus.nowShotTime = OGTuner.globalParam.shotTimeLength;			
		}

		targetGroup.self.transform.SetSiblingIndex (6);

		newCoin = new List<Coin> ();
		// The count text and knife holder are hidden here and re-enabled unconditionally after the
		// stage objects are built below.
		if (GameStatus.canShowCoinEnterAnimation) {
			GameScene.view.leftCountText.gameObject.SetActive (false);
			GameScene.view.playerKnife.transform.parent.gameObject.SetActive (false);
		}
		// These clamps write back into nowParam. A nonzero space drops static knives and caps
		// knifeLeft, for example space 5 with knifeLeft 8 gives 5.
		if (nowParam.space != 0) {
			nowParam.staticKnifeCount = 0;
			if (nowParam.knifeLeft > nowParam.space) {
				nowParam.knifeLeft = nowParam.space;
			}
		}
		// targetSize is kept within 0.5–2 because it drives the scales and the knife offset below.
		if (nowParam.targetSize > 2f) {
			nowParam.targetSize = 2f;
		} else if (nowParam.targetSize < 0.5f) {
			nowParam.targetSize = 0.5f;
		}
		if (nowParam.reverseTime < 0f) {
			nowParam.reverseTime = 0f;
		}

		#region Clear Old Stage

		for (int i = 0; i < targetGroup.rotateTransform.childCount; i++) {
			var child = targetGroup.rotateTransform.GetChild (i).gameObject;
			Destroy (child);
		}
		
		for (int i = 0; i < GameScene.view.effectTmp.transform.childCount; i++) {
			var child = GameScene.view.effectTmp.transform.GetChild (i).gameObject;
			Destroy (child);
		}

		// Only instantiated knife shadows are removed; Unity names copies with "(Clone)", so other
		// children stay.
		for (int i = 0; i < GameScene.view.targetGroup.shadowImgGroup.transform.childCount; i++) {
			var child = GameScene.view.targetGroup.shadowImgGroup.transform.GetChild (i).gameObject;
			if (child.name == "Knife Shadow(Clone)") {
				Destroy (child);
			}
		}
		
		foreach (Transform trans in GameScene.view.leftKnifeTempGroup.transform) {
			Destroy(trans.gameObject);
		}

		newKnifeList.Clear ();
		newKnifeCounter = 0;
		_newCoinCounter = 0;

		newShadow = new List<GameObject> ();

		// If the target was deactivated, it is reactivated and every targetGroup reference is
		// restored from GameView._targetGroup.
		if (!GameView._targetGroup.target.activeSelf) {
			GameView._targetGroup.target.SetActive (true);
			GameScene.view.targetGroup.self = GameView._targetGroup.self;
			GameScene.view.targetGroup.shadowImgGroup = GameView._targetGroup.shadowImgGroup;
			GameScene.view.targetGroup.target = GameView._targetGroup.target;
			GameScene.view.targetGroup.rotate = GameView._targetGroup.rotate;
			GameScene.view.targetGroup.imgGroup = GameView._targetGroup.imgGroup;
			GameScene.view.targetGroup.rotateTransform = GameView._targetGroup.rotateTransform;
			GameScene.view.targetGroup.imgGroupTransform = GameView._targetGroup.imgGroupTransform;
		}
		#endregion
		
		// The knife sits below the target by an amount that grows with its size: size 1 gives y =
		// -600, size 2 gives -700. The shadow sits 10 units lower.
		GameScene.view.playerKnife.transform.localPosition = new Vector2 (GameScene.view.playerKnife.transform.localPosition.x, -500 - (nowParam.targetSize * 100));
		GameScene.view.playerKnifeStaticShadow.transform.localPosition = new Vector3 (GameScene.view.playerKnifeStaticShadow.transform.localPosition.x, -510 - (nowParam.targetSize * 100), 1f);
		targetGroup.target.transform.localScale = new Vector2 (nowParam.targetSize, nowParam.targetSize);
		targetGroup.imgGroupTransform.localScale = new Vector2 (nowParam.targetSize, nowParam.targetSize);
		targetGroup.shadowImgGroup.transform.localScale = new Vector2 (nowParam.targetSize, nowParam.targetSize);
		
		// With a positive space the static object count is maxPlayer - space, for example 12 - 5 =
		// 7; otherwise staticKnifeCount is used.
		if (nowParam.space > 0) {
			SetStageStaticObj (maxPlayer - nowParam.space);
		} else {
			SetStageStaticObj (nowParam.staticKnifeCount);
		}
		
		if (isClearStage) {
			SetShotStaticKnife ();
		}

		GameScene.view.leftCountText.gameObject.SetActive (true);
		GameScene.view.playerKnife.transform.parent.gameObject.SetActive (true);

		// nowBossStage is the boss entry equal to the 1-based number of this stage, or -1 if there
		// is none. An entry of 0 never counts, because of the > 0 check.
		nowBossStage = -1;
		foreach (int index in OGTuner.globalParam.BossShowInStageNumList) {
			if (index == nowStageOrder + 1) {
				nowBossStage = index;
				break;
			}
		}
		
		// On a boss retry the boss background is enlarged, put on top and given white text; after
		// a clear it stays hidden here.
		if (nowBossStage > 0) {
			if (!isClearStage) {
				GameScene.view.bossBg.transform.localScale = new Vector3 (20, 20, 1f);
				GameStatus.isBossStage = true;
				GameScene.view.bossBg.SetActive (true);
				GameScene.view.bossBg.transform.SetAsLastSibling ();
				GameScene.view.UITextColor = Color.white;
			} else {
				GameScene.view.bossBg.SetActive (false);
			}
		} else {
			GameScene.view.bossBg.SetActive (false);
			GameScene.view.UITextColor = GameScene.view.UITextColor;
		}

		// Orders 7 and 89 get fixed starting angles. Every other order gets Random.Range(0, 5) *
		// 60, and the int overload excludes 5, so the angle is 0, 60, 120, 180 or 240.
		switch (nowStageOrder) {
			case 7:
				targetGroup.rotateTransform.rotation = Quaternion.Euler (0f, 0f, 100f);
				break;
			case 89:
				targetGroup.rotateTransform.rotation = Quaternion.Euler (0f, 0f, 140f);
				break;
			default:
				targetGroup.rotateTransform.rotation = Quaternion.Euler (0f, 0f, Random.Range (0, 5) * 60);
				break;
		}
		
		// The shadow and image groups copy the target's rotation so they line up.
		targetGroup.shadowImgGroup.transform.rotation = targetGroup.rotateTransform.rotation;
		targetGroup.imgGroupTransform.transform.rotation = targetGroup.rotateTransform.rotation;

		// On a retry the screen is unlocked while waiting for the menu to close, then locked
		// again. After a clear, saving happens here instead.
		if (!GameStatus.isHomeShowing) {
			if (!isClearStage) {
				#region Screen Unlock
				Scenes.ScreenLock (false);
				#endregion
				yield return waitUntilMenuNotShowing;
				#region Screen Lock
				Scenes.ScreenLock (true);
				#endregion
			} else {
				yield return StartCoroutine ("SaveOrPost");//after the last dialog in menu
			}
		}

		GameStatus.stayInScene = StayInScene.Null;
		// The backdoor knob is enabled only on the first two stages.
		if (nowStageOrder <= 1) {
			TechMgr.Backdoor.EnableKnob ();
		} else {
			TechMgr.Backdoor.DisableKnob ();
		}
		// Each cleared stage adds one use to the selected fruit, knife and wall frames.
		if (isClearStage) {
			TechMgr.Datastore.GameDb.fruitFrameDataList [TechMgr.Datastore.GameDb.selectedFruitFrame].itemUsageNumOfStages++;
			TechMgr.Datastore.GameDb.knifeFrameDataList [TechMgr.Datastore.GameDb.selectedKnifeFrame].itemUsageNumOfStages++;
			TechMgr.Datastore.GameDb.wallFrameDataList [TechMgr.Datastore.GameDb.selectedWallFrame].itemUsageNumOfStages++;
		}

		// The banner loads from the 0-based order AdBannerShowFromStageNum - 1, i.e. from the
		// configured 1-based stage number.
		if (TechMgr.Datastore.GameDb.enableAds && !GameStatus.isBannerShowing && GameStatus.canLoadBanner && TechMgr.Datastore.GameDb.highestStageOrderStay >= TechMgr.Remote.Config.AdBannerShowFromStageNum - 1) {
			TechMgr.Ad.LoadBanner ();
		}

		canShowBanner = false;

		if (!GameStatus.isHomeShowing) {
			// A fruit change takes priority over the clear and retry transitions, with rotation
			// and timing stopped while tmpIE runs.
			if (isFruitChange) {//change fruit, note the order here
				GameStatus.canRotate = false;
				GameStatus.canTiming = false;
				yield return StartCoroutine ("tmpIE");
			} else if (isClearStage) {
				// After a clear the coin animation runs alongside the slide-in without being
				// awaited; on a retry the next step waits for it.
				if (GameStatus.canShowCoinEnterAnimation) {
					if (newCoin.Count > 0) {
						TechMgr.Datastore.GameDb.coinShowCount++;
						StartCoroutine ("CoinScale", newCoin [0]._transform.localScale.x);
					}
				}
				// The target is placed two widths right of its current x. Once the earlier
				// slide-out has finished, this puts it one width right of centre, and it then
				// slides back to x = 0.
				targetGroup.self.transform.localPosition = new Vector2 (targetGroup.self.transform.localPosition.x + Screen.width / (Screen.height / GameStatus.canvasDefaultHeight) * 2, targetGroup.self.transform.localPosition.y);
				LeanTween.moveLocalX (targetGroup.self, 0, 0.3f).setEase (LeanTweenType.easeOutCubic);

				// ShotAppearKnife runs alongside, while the next step waits for ShowStageNumLabel.
				StartCoroutine ("ShotAppearKnife");

				yield return StartCoroutine ("ShowStageNumLabel");
			} else {
				if (GameStatus.canShowCoinEnterAnimation) {
					if (newCoin.Count > 0) {
						TechMgr.Datastore.GameDb.coinShowCount++;
						yield return StartCoroutine ("CoinScale", newCoin [0]._transform.localScale.x);
					}
				}
			}
		} else {
			// With the home screen up, the target snaps to x = 0 without animation.
			targetGroup.self.transform.localPosition = new Vector2 (0, targetGroup.self.transform.localPosition.y);
		}

		// Game logic is initialised, then everything is kept paused until the intros and gift bar
		// are done.
		GameScene.main.Init ();
		if (!GameStatus.isPause) {
			PauseAll ();
		}

		#region Menu Notice
		// After a clear past order 1, the menu notice is set to Select.
		if (isClearStage) {
			if (nowStageOrder > 1) {
				GameStatus.noticeTag = NoticeTag.Select;
				ShowMenuNotice ();
			}
		}
		#endregion

		#region Attempt
        if (!isClearStage) {
            if (!GameStatus.isHomeShowing) {
                 // Every tenth failure (10, 20, …) shows a label such as "20th attempt". It fades
                 // to half alpha over 1 s, and after 6 s fades out over 1 s and deactivates.
                 var count = GameStatus.stageDataList[nowStageOrder].failCount;
				 if (count > 0 && count % 10 == 0)
                 {
                     GameScene.view.attemptGroup.SetActive(true);
                     GameScene.view.attemptCountNumber.GetComponent<Text>().text = count + "th attempt";
                     LeanTween.alpha(GameScene.view.attemptCountPanelRT, 0.5f, 1f);
                     LeanTween.textAlpha(GameScene.view.attemptCountNumber.GetComponent<RectTransform>(), 0.5f, 1f);

                     LeanTween.delayedCall(6f, () => {
                         LeanTween.alpha(GameScene.view.attemptCountPanelRT, 0f, 1f);
                         LeanTween.textAlpha(GameScene.view.attemptCountNumber.GetComponent<RectTransform>(), 0f, 1f)
                             .setOnComplete(() => { GameScene.view.attemptGroup.SetActive(false); });
                     });
                 }
            }
        }
		#endregion

		// Intros play only for the listed orders. Each is awaited on StageIntro's own coroutine,
		// then the intro group is hidden.
		if (isClearStage) {
			PauseAll ();
			GameScene.view.stageIntroGroup.SetActive (true);
			switch (nowStageOrder) {
				case -1:
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.ShotLight1);
					break;
				case 4://5th
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.SpdSwitchTime);
					break;
				case 10://11th
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.ShotSpdSwitch2);
					break;
				case 22://23rd
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.ShotSpdSwitch1);
					break;
				case 61://62nd
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.Timer);
					break;
				case 72://73rd
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.ExtraKnife);
					break;
				case 78://79th
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.Hiding);
					break;
				case 87://88th
					yield return StageIntro.instance.StartCoroutine ("ShowIntro", StageIntro.IntroType.ShotLight2);
					break;
				default:
					// levels not part of introduce
					break;
			}
			GameScene.view.stageIntroGroup.SetActive (false);
		}

		// The gift bar is awaited before play resumes; resume and unlock are skipped while the
		// home screen is up.
		yield return StartCoroutine ("ShowGiftBarIfConditionOk");
		if (!GameStatus.isHomeShowing) {
			ResumeAll ();
			#region Screen Unlock
			Scenes.ScreenLock (false);
			#endregion
		}
		// The store tutorial runs paused, only at the first notice, when no intro is showing and
		// the saved flag allows it.
		if (noticeCount == 1 && !GameStatus.isSomeIntroShowing && TechMgr.Datastore.GameDb.canShowStoreTutorial) {
			PauseAll ();
			GameStatus.canSkipStoreTutorial = false;
			yield return StartCoroutine ("ShowStoreTutorialIE");
			ResumeAll ();
		}
		// The timer only counts on stages whose timer value is nonzero.
		if (nowParam.timer != 0) {
			GameStatus.canTiming = true;
		}

		if (GameScene.view.leftCountText.fontSize != 135) {
			GameScene.view.leftCountText.fontSize = 135;
		}
		// On a stage at or beyond the highest reached, the skip notice fires when the fail count
		// equals any configured retry count; it fires once for each matching entry.
		if (TechMgr.Datastore.GameDb.highestStageOrderStay <= nowStageOrder) {
			foreach (var failCount in OGTuner.globalParam.SkipPromptWhenRetryCountReachList) {
				if (GameStatus.stageDataList [nowStageOrder].failCount == failCount) {
					GameStatus.noticeTag = NoticeTag.Skip;
					ShowMenuNotice ();
				}
			}
		}

		// Shooting is enabled only here, after all dialogs and intros, and the transient flags are
		// cleared for the next call.
		GameStatus.canShot = true;
		GameStatus.isSkipping = false;
		GameStatus.isSomeIntroShowing = false;
		GameStatus.isMenuSwitchStage = false;

		GameStatus.stayInScene = StayInScene.Game;

		GameStatus.InterstitialTryShowCount++; // InterstitialTryShowCount + 1 when all load done

		HomeScene.instance.canStartAnimation = true;
	}

	/// <summary>
	/// Yields on GiftMgr's ShowGiftBar only when every nested condition holds; otherwise it
	/// finishes at once and adds no wait.
	/// </summary>
	IEnumerator ShowGiftBarIfConditionOk(){
		if (!GameStatus.isSomeIntroShowing) {
			// At least one second must have passed since the gift bar was last shown.
			if (TechMgr.Stats.AppTimeInSeconds >= GiftMgr.instance.giftLastShowTimeInSecond + 1) {
				// Within 5 s of the last showing, the bar waits until the poke goal is reached.
				// For example, with the last showing at 100 s and a goal of 3, at 103 s it shows
				// after 3 pokes but not after 2; from 105 s it shows regardless.
				if (!(TechMgr.Stats.AppTimeInSeconds < GiftMgr.instance.giftLastShowTimeInSecond + 5 && GiftMgr.instance.giftKnifePoke < GiftMgr.instance.giftPokeGoal)) {
					// GiftShowFromStageNum is compared against the 0-based highest order plus one.
					if (TechMgr.Datastore.GameDb.highestStageOrderStay >= OGTuner.globalParam.GiftShowFromStageNum + 1) {
						if (GiftMgr.instance.giftBarAddCount > 0) {//when the count = 0, addingcoin will appear in the next stage start
							if (!GameScene.view.giftPanelGroup.activeSelf) {
								GameScene.view.giftPanelGroup.SetActive (true);
							}

							yield return GiftMgr.instance.StartCoroutine ("ShowGiftBar");
						}
					}
				}
			}
		}
	}

}
