/*
 * Drives the slide-in pause menu of the game scene. Opening it pauses the model, slides the panel
 * and option strip in, and shows the stage number, skip button and reward hint. Closing saves the
 * data store, slides everything out and can resume play. While the menu is open, held arrow
 * buttons step through reachable stages, restarting the model's NewStage coroutine on each step,
 * while option buttons toggle music and sound, go home, open links or scroll credits. State is
 * shared through static GameStatus flags and the persisted GameDb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
  /// <summary>
  /// Set in Awake; the methods below reach their own fields through it as well as directly.
  /// </summary>
  public static Menu instance = null;

  public RectTransform menuRect;
  public GameObject[] menuImg;
  public GameObject cancelPanel;
  public GameObject stageSelectGroup;
  public GameObject stageNumberObj;
  public GameObject leftImg1;
  public GameObject rightImg1;

  public GameObject optionPanel;
  public GameObject bgmImg0;
  public GameObject bgmImg1;
  public GameObject sfxImg0;
  public GameObject sfxImg1;
  public List<GameObject> optionBtnList;

  public GameObject skipTutorialMask;
  public Text skipTutorialText;
  public GameObject FBHintObj;
  public Text FBHintText;
  /// <summary>
  /// Resting local position of the hint. Vector3.zero means it has not been captured yet, so it is
  /// read once on the first menu open and restored on close after the ping-pong tween has moved it.
  /// </summary>
  private Vector3 FBHintObjLP;

  /// <summary>
  /// Upper bound for stepping to the next stage; set on each next press and read again by
  /// JumpStage.
  /// </summary>
  private int maxStage;

  void Awake() {
    instance = this;
  }

  //================================================
  // menu
  //================================================

  public void OnMenuBtnDown() {
    // While in the failed state the menu button does nothing at all.
    if(GameStatus.isFail) { return; }

    // Input stays locked until the slide-in tween completes, or until OnCancel's slide-out
    // completes.
    Scenes.ScreenLock(true);

    Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

    // Each icon pair mirrors its saved flag: the 0 image is visible when the channel is enabled.
    // OnBgmBtnDown and OnSfxBtnDown read these icons to learn the current state.
    instance.bgmImg0.SetActive(    TechMgr.Datastore.GameDb.enableBgm );
    instance.bgmImg1.SetActive(!   TechMgr.Datastore.GameDb.enableBgm );
    instance.sfxImg0.SetActive(    TechMgr.Datastore.GameDb.enableSfx );
    instance.sfxImg1.SetActive(!   TechMgr.Datastore.GameDb.enableSfx );

    if(FBHintObjLP == Vector3.zero) {
      FBHintObjLP = FBHintObj.transform.localPosition;
    }

    if(!stageSelectGroup.activeSelf) {
      stageSelectGroup.SetActive(true);
    }

    // menuImg[0] being visible means the menu is closed, so this press opens it; otherwise the
    // press closes the menu and resumes the game.
    if(menuImg[0].activeSelf) {
      GameScene.model.PauseAll();

      GameStatus.stayInScene = StayInScene.Null;
      GameStatus.isMenuShowing = true;

      GameScene.view.skipGroup.self.transform.localPosition = GameScene.view.skipGroup.lPos;

      // set stage number
      int sn = TechMgr.Datastore.GameDb.nowStageOrder;
      // Shown one-based: stored order 0 displays as 1.
      stageNumberObj.GetComponent<Text>().text = (sn + 1).ToString();

      // The menu slides to x 0 over 0.5 s. The option strip starts 0.2 s later, and its 0.4 s move
      // ends at 0.6 s, when input unlocks and the scene state becomes Menu.
      LeanTween.moveX(this.GetComponent<RectTransform>(), 0f, 0.5f).setEase(LeanTweenType.easeInOutSine);
      LeanTween.delayedCall(0.2f, ()=>{
          LeanTween.moveLocalX(optionPanel, 0f, 0.4f).setEase(LeanTweenType.easeInOutSine)
          .setOnComplete(()=>{
              Scenes.ScreenLock(false);
              GameStatus.stayInScene = StayInScene.Menu;

              // Until the reward is claimed, the hint shows the coin amount and bounces 20 units
              // right and back with no end; OnCancel and GetFBRewardCoins stop it.
              if(TechMgr.Datastore.GameDb.isAlreadyGetFBReward == false) {
                if(!FBHintObj.activeSelf) {
                  FBHintObj.SetActive(true);
                  FBHintText.text = "FREE " + OGTuner.globalParam.FBRewardCoins.ToString();
                }
                LeanTween.moveLocalX(FBHintObj, FBHintObjLP.x + 20f, 0.25f)
                         .setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
              }
              else {
                if(FBHintObj.activeSelf) {
                  FBHintObj.SetActive(false);
                }
              }
          });

          // The skip button is hidden while replaying an earlier stage and shown at the highest
          // stage reached. It then slides 250 units right of its stored position.
          if(GameScene.model.nowStageOrder < TechMgr.Datastore.GameDb.highestStageOrderStay) {
            if(GameScene.view.skipGroup.self.activeSelf) {
              GameScene.view.skipGroup.self.SetActive(false);
            }
          }
          else {
            if(!GameScene.view.skipGroup.self.activeSelf) {
              GameScene.view.skipGroup.self.SetActive(true);
            }
          }

          LeanTween.moveLocalX(GameScene.view.skipGroup.self, GameScene.view.skipGroup.lPos.x + 250f, 0.4f).setEase(LeanTweenType.easeInOutSine);
      });


      cancelPanel.SetActive(true);

      menuImg[0].SetActive(false);
      menuImg[1].SetActive(true);

      // Fades out the menu-button dialog when past the second stage, when it has been shown fewer
      // than four times, and when the previous stage still has coins left. For example, order 3
      // checks stageDataList[2].
      if(TechMgr.Datastore.GameDb.nowStageOrder > 1 &&
         TechMgr.Datastore.GameDb.menuBtnDialogShowCount < 4 &&
         GameStatus.stageDataList[ TechMgr.Datastore.GameDb.nowStageOrder - 1 ].coinLeft > 0) {

        LeanTween.cancel(GameScene.view.menuGroup.enterImgObj);
        GameScene.view.menuGroup.enterImgObj.transform.localScale = new Vector3(1f, 1f, 1f);

        LeanTween.alpha(GameScene.view.menuGroup.dialog.GetComponent<RectTransform>(), 0f, 0.5f);
        LeanTween.textAlpha(GameScene.view.menuGroup.dialogText.GetComponent<RectTransform>(), 0f, 0.5f).setOnComplete(()=>{ GameScene.view.menuGroup.dialog.SetActive(false); });
      }


      // menuShowCount
      if(TechMgr.Datastore.GameDb.menuShowCount == 0) {
        // On the first-ever open, once the 0.6 s slide-in is done, a mask is raised and the skip
        // group is put above it, nudging back and forth until OnSkipBtnDown or
        // OnSkipTutorialOkBtnDown.
        LeanTween.delayedCall(0.6f, ()=>{
            skipTutorialMask.SetActive(true);
            skipTutorialMask.transform.SetAsLastSibling();
            GameScene.view.skipGroup.self.transform.SetAsLastSibling();
            skipTutorialText.text = "You can skip this level for " + GameStatus.skipCost.ToString() + " coins";

            LeanTween.moveLocalX(GameScene.view.skipGroup.self, GameScene.view.skipGroup.self.transform.localPosition.x + 20f, 0.25f)
            .setEase(LeanTweenType.easeOutSine).setLoopPingPong(-1);
        });
      }

      // Counted after the check, so the tutorial appears only when the count was zero.
      TechMgr.Datastore.GameDb.menuShowCount += 1;
    }
    else {
      OnCancel(true);
    }

  }

  /// <summary>
  /// Closes the menu. resume is false when another action, such as going home or skipping, takes
  /// over instead of continuing play.
  /// </summary>
  public void OnCancel(bool resume) {
    Scenes.ScreenLock(true);

    GameStatus.stayInScene = StayInScene.Game;

    // Menu toggles may have changed GameDb, so it is saved on every close.
    TechMgr.Datastore.SaveGameDbToDiskIfOk();

    cancelPanel.SetActive(false);

    // Stops the ping-pong tween and snaps the hint back to its captured position, so the next open
    // starts from rest.
    LeanTween.cancel(FBHintObj);
    FBHintObj.transform.localPosition = FBHintObjLP;
    if(FBHintObj.activeSelf) {
      FBHintObj.SetActive(false);
    }

    // 550 and 200 are the closed positions; OnHomeBtnDown snaps to the same values without
    // tweening.
    LeanTween.moveX(instance.gameObject.GetComponent<RectTransform>(), 550f, 0.5f).setEase(LeanTweenType.easeInOutSine)
    .setOnComplete(()=>{
        Scenes.ScreenLock(false);
        GameStatus.isMenuShowing = false;
    });
    LeanTween.moveLocalX(optionPanel, 200f, 0.4f).setEase(LeanTweenType.easeInSine);
    LeanTween.moveLocalX(GameScene.view.skipGroup.self, GameScene.view.skipGroup.lPos.x, 0.4f).setEase(LeanTweenType.easeInSine)
    .setOnComplete(()=>{
        GameScene.view.skipGroup.self.SetActive(false);
    });

    menuImg[0].SetActive(true);
    menuImg[1].SetActive(false);

    if(resume) {
      // Resumes once the 0.5 s slide-out has finished, clearing the revive flag first.
      LeanTween.delayedCall(0.5f, ()=>{ GameStatus.isRevive = false; GameScene.model.ResumeAll(); });
    }
  }


  //================================================
  // menu - stage select
  //================================================

  public void OnStageBtnDown(bool isNext) {
    if(isNext) {
      rightImg1.SetActive(true);
      // Next is capped at the highest stage reached, or at the last configured stage in dev mode;
      // previous is capped at 0. At a bound the fail sound plays and nothing changes.
      maxStage = OGKey.IsDevMode ? OGTuner.stageParam.Count - 1 : TechMgr.Datastore.GameDb.highestStageOrderStay;  
      if(GameScene.model.nowStageOrder < maxStage) {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.nowStageOrder += 1;
        int sn = TechMgr.Datastore.GameDb.nowStageOrder;
        stageNumberObj.GetComponent<Text>().text = (sn + 1).ToString();
        // NewStage is stopped before it is restarted, so one stage load runs at a time. JumpStage
        // then keeps stepping while the button stays held.
        GameScene.model.StopCoroutine("NewStage");
        GameScene.model.StartCoroutine("NewStage", false);
        StartCoroutine("JumpStage", isNext);
        GameStatus.isMenuSwitchStage = true;
      }
      else {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
      }
    }
    else {
      leftImg1.SetActive(true);
      if(GameScene.model.nowStageOrder > 0) {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.nowStageOrder -= 1;
        int sn = TechMgr.Datastore.GameDb.nowStageOrder;
        stageNumberObj.GetComponent<Text>().text = (sn + 1).ToString();
        GameScene.model.StopCoroutine("NewStage");
        GameScene.model.StartCoroutine("NewStage", false);
        StartCoroutine("JumpStage", isNext);
        GameStatus.isMenuSwitchStage = true;
      }
      else {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
      }
    }
  }

  /// <summary>
  /// After a 0.5 s hold it steps one stage per WaitFor.s0_05, up to 50 times, and stops with the
  /// fail sound at a bound. After 50 steps it takes one final step of two, or of one if only one
  /// remains. For example, at order 8 with maxStage 9, the last step adds 1.
  /// </summary>
  IEnumerator JumpStage(bool isNext) {
    yield return new WaitForSeconds(0.5f);

    int i;
    for(i = 0 ; i < 50 ; i++) {
      if(isNext) {
        if(GameScene.model.nowStageOrder < maxStage) {
          GameScene.model.nowStageOrder += 1;
        }
        else {
          Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
          break;
        }
      }
      else {
        if(GameScene.model.nowStageOrder > 0) {
          GameScene.model.nowStageOrder -= 1;
        }
        else {
          Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
          break;
        }
      }

      Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

      int sn = TechMgr.Datastore.GameDb.nowStageOrder;
      stageNumberObj.GetComponent<Text>().text = (sn + 1).ToString();
      GameScene.model.StopCoroutine("NewStage");
      GameScene.model.StartCoroutine("NewStage", false);

      yield return WaitFor.s0_05;
    }

    if(isNext) {
      if(GameScene.model.nowStageOrder + 1 < maxStage) {
        GameScene.model.nowStageOrder += 2;
      }
      else if(GameScene.model.nowStageOrder < maxStage) {
        GameScene.model.nowStageOrder += 1;
      }
      else {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
        yield break;
      }
    }
    else {
      if(GameScene.model.nowStageOrder - 1  > 0) {
        GameScene.model.nowStageOrder -= 2;
      }
      else if(GameScene.model.nowStageOrder > 0) {
        GameScene.model.nowStageOrder -= 1;
      }
      else {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
        yield break;
      }
    }

    Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

    int sn2 = TechMgr.Datastore.GameDb.nowStageOrder;
    stageNumberObj.GetComponent<Text>().text = (sn2 + 1).ToString();
    GameScene.model.StopCoroutine("NewStage");
    GameScene.model.StartCoroutine("NewStage", false);

    yield return WaitFor.s0_02;
  }

  public void OnStageBtnUp(bool isNext) {
    if(isNext) {
      rightImg1.SetActive(false);
    }
    else {
      leftImg1.SetActive(false);
    }

    // Stopped by name, which is why JumpStage is started with the string overload.
    StopCoroutine("JumpStage");
  }

  //================================================
  // menu - option
  //================================================

  public void OnOptionBtnDown(int order) {
    // Presses the button's children down to y -10 and 90% scale. Orders 1 and 2 act on press,
    // while 0, 3, 4 and 5 act on release in OnOptionBtnUp.
    Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

    // animation
    foreach(Transform trans in optionBtnList[order].transform) {
      trans.localPosition = new Vector3(trans.localPosition.x, -10f, 0f);
      trans.localScale = new Vector3(0.9f, 0.9f, 1f);
    }

    switch(order) {
      case 0: break;
      case 1: OnBgmBtnDown(); break;
      case 2: OnSfxBtnDown(); break;
      case 3: break;
      case 4: break;
      case 5: break;
    }
  }


  /// <summary>
  /// Restores the children to y 0 and full scale, then runs the actions triggered on release.
  /// </summary>
  public void OnOptionBtnUp(int order) {
    // animation
    foreach(Transform trans in optionBtnList[order].transform) {
      trans.localPosition = new Vector3(trans.localPosition.x, 0f, 0f);
      trans.localScale = new Vector3(1f, 1f, 1f);
    }

    switch(order) {
      case 0: OnHomeBtnDown(); break;
      case 3: OnRateUsBtnDown(); break;
      case 4: OnFbBtnDown(); break;
      case 5: OnCreditsBtnDown(); break;
    }
  }


  /// <summary>
  /// Starts a fresh stage, flags the home call, snaps both panels to their closed positions and
  /// opens the home scene. OnCancel(false) then closes the menu without resuming.
  /// </summary>
  void OnHomeBtnDown() {
    GameScene.model.StartCoroutine("NewStage", false);
    GameStatus.isMenuCallHome = true;
    instance.transform.position = new Vector3(550, instance.transform.position.y, instance.transform.position.z);
    optionPanel.transform.localPosition = new Vector3(200, optionPanel.transform.localPosition.y, optionPanel.transform.localPosition.z);
    Singleton<GameMgr>.Instance.Scenes.PopupScene<HomeScene>();
    OnCancel(false);
  }

  void OnBgmBtnDown() {
    // The new state is the inverse of the visible enabled icon. Both reads happen before the icons
    // flip, so audio, saved flag and icons agree.
    Singleton<GameMgr>.Instance.Audios.EnabledBgm(!bgmImg0.activeSelf);
    TechMgr.Datastore.GameDb.enableBgm = !bgmImg0.activeSelf;
    bgmImg0.SetActive(!bgmImg0.activeSelf);
    bgmImg1.SetActive(!bgmImg1.activeSelf);
  }

  void OnSfxBtnDown() {
    // Same scheme as OnBgmBtnDown, for sound effects.
    Singleton<GameMgr>.Instance.Audios.EnabledSfx(!sfxImg0.activeSelf);
    TechMgr.Datastore.GameDb.enableSfx = !sfxImg0.activeSelf;
    sfxImg0.SetActive(!sfxImg0.activeSelf);
    sfxImg1.SetActive(!sfxImg1.activeSelf);
  }

  void OnRateUsBtnDown() {
    // Opens the store page outside the app.
    Application.OpenURL("https://market.android.com/details?id=com.example.game");
  }

  void OnFbBtnDown() {
    // Every tap is counted; the reward coroutine starts only while the reward is still unclaimed.
    TechMgr.Datastore.GameDb.fbBtnTapCount += 1;

    Application.OpenURL("https://www.facebook.com/ExamplePage/");

    if(TechMgr.Datastore.GameDb.isAlreadyGetFBReward == false) {
      StartCoroutine("GetFBRewardCoins");
    }
  }

  IEnumerator GetFBRewardCoins() {
    // Yields for end of frame, WaitFor.s0_01 and end of frame again, then grants the coins through
    // the model, marks the reward claimed and hides the hint for good.
    yield return WaitFor.EndOfFrame;

    yield return WaitFor.s0_01;

    yield return WaitFor.EndOfFrame;

    GameScene.model.StartCoroutine("ShowVideoCoin", OGTuner.globalParam.FBRewardCoins);

    TechMgr.Datastore.GameDb.isAlreadyGetFBReward = true;

    LeanTween.cancel(FBHintObj);
    FBHintObj.SetActive(false);
  }

  void OnCreditsBtnDown() {
    // Shows the credits with the inner image not catching raycasts, then auto-scrolls from top (1)
    // to bottom (0) over 20 s.
    GameScene.view.creditsPanel.SetActive(true);
    GameScene.view.creditsPanel.transform.GetChild(0)
              .GetChild(0).GetComponent<Image>().raycastTarget = false;

    GameStatus.stayInScene = StayInScene.Credits;

    LeanTween.value(GameScene.view.creditsPanel, (float value)=>{
      GameScene.view.creditsPanel.GetComponent<ScrollRect>().verticalNormalizedPosition = value;
    }, 1f, 0f, 20f);
  }

  public void OnCreditsBtnClick() {
    // Closes the credits and returns the scene state to Menu.
    LeanTween.cancel(GameScene.view.creditsPanel);
    GameScene.view.creditsPanel.SetActive(false);
    GameStatus.stayInScene = StayInScene.Menu;
  }

  public void OnCreditsPanelDown() {
    // Touching the panel stops the auto-scroll and lets the inner image take raycasts again.
    LeanTween.cancel(GameScene.view.creditsPanel);

    GameScene.view.creditsPanel.transform.GetChild(0)
              .GetChild(0).GetComponent<Image>().raycastTarget = true;
  }


  //================================================
  // menu - other
  //================================================

  public void OnSkipBtnDown() {
    Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

    // A skip press also ends the first-open tutorial, sending the mask and skip group back to the
    // bottom of the sibling order.
    LeanTween.cancel(GameScene.view.skipGroup.self);

    if(skipTutorialMask.activeSelf) {
      skipTutorialMask.SetActive(false);
      GameScene.view.skipGroup.self.transform.SetAsFirstSibling();
      skipTutorialMask.transform.SetAsFirstSibling();
    }

    // At the highest stage reached, a skip costs coins after confirmation; on an earlier stage it
    // happens at once and free.
    if(GameScene.model.nowStageOrder == TechMgr.Datastore.GameDb.highestStageOrderStay) {
      Alert.instance.Show("Skip Level", "Skip this level for " + GameStatus.skipCost.ToString() + " coins?", "No", "Skip",
      (int buttonIndex)=>{
        if(buttonIndex == 1) {
          if(GameScene.model.coinHoldCount >= GameStatus.skipCost) {
            OnCancel(false);
            GameScene.model.coinHoldCount -= GameStatus.skipCost;
            // The cost doubles, clamped to 99, then gains 2 to 5 by band. So 10 becomes 20 then
            // 22, 30 becomes 60 then 64, and 60 becomes 99 then 104.
            if(GameStatus.skipCost * 2 < 100) {
              GameStatus.skipCost *= 2;
            }
            else {
              GameStatus.skipCost = 99;
            }

            int plus = 1;
            if(GameStatus.skipCost < 40) {
                plus = 2;
            } else if(GameStatus.skipCost < 60) {
                plus = 3;
            } else if(GameStatus.skipCost < 80) {
                plus = 4;
            } else {
              plus = 5;
            }
            GameStatus.skipCost += plus;

            TechMgr.Datastore.GameDb.skipCount += 1;


            Scenes.ScreenLock(true);
            // The stage reloads in skip mode after 0.5 s, once the menu has slid out.
            LeanTween.delayedCall(0.5f, ()=>{
              GameStatus.isSkipping = true;
              GameScene.model.StopCoroutine("NewStage");
              GameScene.model.StartCoroutine("NewStage", true);
            });

            // -1 means not yet recorded, so only the first skip of a stage stores the fail count
            // at which it happened.
            if(GameStatus.stageDataList[GameScene.model.nowStageOrder].skipOnAttempt == -1) {
              GameStatus.stageDataList[GameScene.model.nowStageOrder].skipOnAttempt = GameStatus.stageDataList[GameScene.model.nowStageOrder].failCount;
            }
          }
          else {
            // Without enough coins, the coin panel opens instead and no skip happens.
            GameStatus.videoRewardType = "Coin";
            IapManager.instance.OnOpenBtnDown();
          }
        }
      });
    }
    else {
      // The current load is stopped before closing; the skip-mode load starts 0.6 s later.
      GameScene.model.StopCoroutine("NewStage");
      GameStatus.isSkipping = true;

      OnCancel(false);
      LeanTween.delayedCall(0.6f, ()=>{
        GameScene.model.StartCoroutine("NewStage", true);
      });
    }
  }

  public void OnSkipTutorialOkBtnDown() {
    // Dismisses the tutorial mask, restores the sibling order and stops the skip group's nudge
    // tween.
    skipTutorialMask.SetActive(false);
    GameScene.view.skipGroup.self.transform.SetAsFirstSibling();
    skipTutorialMask.transform.SetAsFirstSibling();

    LeanTween.cancel(GameScene.view.skipGroup.self);
  }
}
