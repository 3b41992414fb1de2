/*
 * Handles taps and button presses during play by reading and setting flags on GameStatus and
 * passing work to GameScene's model, view, store and main objects, mostly by starting their
 * coroutines by name. Several handlers play the button sound, hold Scenes.ScreenLock while a
 * LeanTween animation runs, and release the lock in its completion callback. canPlaySfx is the one
 * field shared between methods: the boss reward path clears it so that the exit handler it calls
 * skips its own sound once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    float firstY;
    float lastY;

    bool canPlaySfx = true;

    /// <summary>
    /// Branches are checked in priority order: an open menu is closed first, then a failed stage is
    /// restarted, and only otherwise does the tap shoot a knife.
    /// </summary>
    public void TapScreen()
    {
        if (Menu.instance.menuImg[1].activeSelf)
        {
            Scenes.ScreenLock(true);
            // The target X is read before the two SetActive calls below, so it uses the old state
            // of menuImg[0]: if that was inactive the menu slides to 450, and if active to 0, over
            // 0.5 s.
            LeanTween.moveX(Menu.instance.menuRect, Menu.instance.menuImg[0].activeSelf ? 0 : 450, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
            {
                Scenes.ScreenLock(false);
            });
            Menu.instance.menuImg[0].SetActive(true);
            Menu.instance.menuImg[1].SetActive(false);

        }
        else if (GameStatus.isFail)
        {
            // Taps are ignored while the gift bar is shown, so the stage does not restart
            // underneath it.
            if (GameStatus.isGiftBarShowing)
            {
                return;
            }
            // The store UI is shown only when highestStageOrderStay is above 0; NewStage(false)
            // runs either way.
            if (TechMgr.Datastore.GameDb.highestStageOrderStay > 0)
            {
                GameScene.view.ActiveStoreUI(true);
            }
            GameScene.model.StartCoroutine("NewStage", false);
        }
        else if (GameStatus.nowKnifeLeft > 0)
        {
            GameStatus.canJudge = true;
            GameScene.view.playerKnife.SetActive(true);
            GameScene.view.playerKnifeStaticShadow.SetActive(true);
            // canShot is cleared before Shot starts, so further taps do not shoot until something
            // sets it true again; stopping Shot by name first ends any run still active on main.
            if (GameStatus.canShot)
            {
                GameStatus.canShot = false;
                GameScene.main.StopCoroutine("Shot");
                GameScene.main.StartCoroutine("Shot");
            }
        }
    }

    public void OnReviveYesBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameStatus.videoRewardType = "Revive";
        if (OGPlatform.IsEditor)
        {
            // In the editor no ad is shown, and the reward callback is called at once with an
            // empty string and 0.
            GameScene.model.OnVideoRewarded(string.Empty, 0);
        }
        else
        {
            if (TechMgr.Ad.HasVideo())
            {
                TechMgr.Ad.ShowVideo();
            }
            else
            {
                Alert.instance.Show("Video Unavailable", "Video is unavailable for now.\nPlease try again later.", "Okay", null);
            }
        }
        // Marks the newest revive session as revived whether or not a video was available;
        // reviveSessionList must not be empty, or index Count - 1 is out of range.
        TechMgr.Datastore.GameDb.reviveSessionList[TechMgr.Datastore.GameDb.reviveSessionList.Count - 1].isRevive = true;
    }

    public void OnShareConfirmBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.model.StartCoroutine("ShareWithImage");
    }

    public void OnShareCancelBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // Only raises canCloseSharePanel; nothing is closed here.
        GameScene.model.canCloseSharePanel = true;
    }

    public void OnTipPointerDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // The sound plays on every press, but the skip is requested only while canSkipTip is true.
        if (GameStatus.canSkipTip)
        {
            GameModel.isSkipTip = true;
        }
    }

    public void OnReviveAnimationPointerDown()
    {
        // Each tap advances the revive animation by one step, with no sound and no upper bound
        // checked here.
        GameScene.model.reviveAnimationOrder++;
    }

    public void OnWormYesBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // Input stays locked for the 1.75 s heart animation and is released in the delayed call
        // below.
        Scenes.ScreenLock(true);
        LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
        GameScene.view.wormDialogPanel.worm_Face0.SetActive(false);
        GameScene.view.wormDialogPanel.worm_Face1.SetActive(true);
        // The heart's start position is saved so the delayed call can put it back for the next
        // time the dialog appears.
        var tmpV3 = GameScene.view.wormDialogPanel.heart.transform.position;
        // The colour is reset to opaque white because the fade below leaves its alpha at 0.
        GameScene.view.wormDialogPanel.heart.GetComponent<Image>().color = Color.white;
        // Timing: a 0.25 s move to world (0, 2, 0), a 0.25 s pause, then a 1.25 s fade, ending at
        // 1.75 s, the same moment as the delayed call below and after the 1.5 s scale-up.
        LeanTween.move(GameScene.view.wormDialogPanel.heart, new Vector3(0, 2, 0), 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.delayedCall(0.25f, () =>
            {
                LeanTween.alpha(GameScene.view.wormDialogPanel.heart.GetComponent<RectTransform>(), 0, 1.25f);
            });
        });
        LeanTween.scale(GameScene.view.wormDialogPanel.heart, Vector3.one, 1.5f).setEase(LeanTweenType.easeOutQuad);
        // At 1.75 s the reward is set to Coin from the Worm source, the store shows the ad video,
        // and the heart returns to zero scale and its saved position.
        LeanTween.delayedCall(1.75f, () =>
        {
            GameStatus.videoRewardType = "Coin";
            Scenes.ScreenLock(false);
            GameStatus.coinRewardType = CoinRewardType.Worm;
            GameScene.storeModel.ShowAdVideo();
            GameScene.view.wormDialogPanel.heart.transform.localScale = Vector3.zero;
            GameScene.view.wormDialogPanel.heart.transform.position = tmpV3;
        });
        // Runs at once, before the animation ends; wormSession must not be empty.
        TechMgr.Datastore.GameDb.wormSession[TechMgr.Datastore.GameDb.wormSession.Count - 1].tappedBtn = true;
    }

    public void OnWormNoBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        GameScene.view.wormDialogPanel.self.SetActive(false);
        GameScene.storeView.wormFreeCoinBtn.SetActive(true);
        LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
    }

    public void OnBossRewardBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // The store and the saved data get the frame order, while DirectSetKnife receives it minus
        // one: for example, frame order 3 passes 2.
        GameScene.storeModel._clickedKnifeFrameOrder = GameStatus.nowBossRewardKnifeFrameOrder;
        TechMgr.Datastore.GameDb.selectedKnifeFrame = GameStatus.nowBossRewardKnifeFrameOrder;
        GameScene.model.DirectSetKnife(TechMgr.Datastore.GameDb.selectedKnifeFrame - 1);
        Scenes.ScreenLock(true);
        // The button dips 20 units and returns in one ping-pong loop of 0.1 s legs, under the
        // screen lock, before the exit handler runs.
        LeanTween.moveLocalY(GameScene.view.bossRewardUseBtn, GameScene.view.bossRewardUseBtn.transform.localPosition.y - 20, 0.1f).setLoopPingPong(1).setOnComplete(() =>
        {
            Scenes.ScreenLock(false);
            // Clearing canPlaySfx makes OnBossExitBtnDown skip its button sound, since one already
            // played here, and that call sets the flag back to true.
            canPlaySfx = false;
            OnBossExitBtnDown();
        });
    }

    public void OnBossExitBtnDown()
    {
        // When the flag is false the sound is skipped once and the flag is reset, so a later
        // direct press plays it again.
        if (canPlaySfx)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        }
        else
        {
            canPlaySfx = true;
        }
        GameStatus.isBossRewardShowing = false;
    }

    public void OnBossGoShopBtnDown()
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        // The reward panel is marked hidden before the store opens.
        GameStatus.isBossRewardShowing = false;
        GameScene.storeCtrl.OnStoreBtnDown();
    }

    public void OnBossRibbonBtnDown()
    {
        // Only sets the skip flag and bounces the button 5 units, with no sound and no screen
        // lock.
        GameStatus.canSkipBossRibbon = true;
        LeanTween.moveLocalY(GameScene.view.bossRibbon.btn, GameScene.view.bossRibbon.btn.transform.localPosition.y - 5, 0.1f).setLoopPingPong(1);
    }
}
