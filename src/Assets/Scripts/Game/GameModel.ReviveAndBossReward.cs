/*
 * Runs the revive countdown, the boss reward presentation, the banner display and the restore
 * after a revive, each as a coroutine. ShowRevivePanel opens the panel, logs a ReviveSession and
 * starts RevivePanel_EatFruitAnimation. That coroutine advances reviveAnimationOrder through
 * LeanTween delayed calls on the clock, steps the fruit through mask[0] to mask[8], then sets
 * canRevivePass. ShowRevivePanel waits for that flag before closing the panel and setting
 * stayInScene to Fail. ReviveSuccess stops both revive coroutines by name and restores play.
 * ShowBossRewardPanel waits for isBossRewardShowing to be cleared elsewhere, and ShowBanner waits
 * for canShowBanner.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using Vector3 = UnityEngine.Vector3;

/// <summary>
/// Generate and design/manage all the objects and variables in the game
/// </summary>
public partial class GameModel : MonoBehaviour
{
    /// <summary>
    /// When player revive, generate fruit slashing animation
    /// </summary>
    /// <returns>the animation of fruit cutting</returns>
    public IEnumerator RevivePanel_EatFruitAnimation()
    {
        // Each later step puts the clock back at this position before shaking it again, so the
        // shakes all start from the same resting point.
        Vector3 originClockPos = GameScene.view.revivePanel.clock.transform.localPosition;

        //Game pause
        reviveAnimationOrder = 0;
        // The counter links the LeanTween callbacks to this coroutine: each delayed call adds one
        // and the next WaitUntil waits for that new value. It is reset first so a count left from
        // an earlier run cannot satisfy the waits at once. The ten delays add up to
        // 1+0.4+0.4+1+0.6+0.6+1+0.8+0.8+1 = 7.6 seconds for the whole countdown.
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, 1f, () => { reviveAnimationOrder++; });
        yield return new WaitUntil(()=>reviveAnimationOrder>0);
        // Timer stop
        LeanTween.cancel(GameScene.view.revivePanel.clock);

        // Moving the fruit under the next mask is the visible tick of the countdown. Each later
        // step uses the next index, up to mask[8].
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[0].transform);

        GameScene.view.Shake(GameScene.view.revivePanel.clock, 8f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .4f, () => { reviveAnimationOrder++; });

        yield return new WaitUntil(()=>reviveAnimationOrder>1);
        // LeanTween.cancel on a GameObject removes every tween still running on the clock, so each
        // step's delayed call and shake start alone.
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[1].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 8f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .4f, () => { reviveAnimationOrder++; });

        yield return new WaitUntil(()=>reviveAnimationOrder>2);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[2].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 10f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, 1f, () => { reviveAnimationOrder++; });

        yield return new WaitUntil(()=>reviveAnimationOrder>3);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[3].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 8f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        
        // The No button appears only once mask[3] is reached, after waiting 1+0.4+0.4+1 = 2.8
        // seconds.
        GameScene.view.revivePanel.noBtnObj.SetActive(true);

        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .6f, () => { reviveAnimationOrder++; });

        yield return new WaitUntil(()=>reviveAnimationOrder>4);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[4].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 8f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .6f, () => { reviveAnimationOrder++; });

        yield return new WaitUntil(()=>reviveAnimationOrder>5);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[5].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 10f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, 1f, () => { reviveAnimationOrder++; });


        yield return new WaitUntil(()=>reviveAnimationOrder>6);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[6].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 10f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .8f, () => { reviveAnimationOrder++; });


        yield return new WaitUntil(()=>reviveAnimationOrder>7);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[7].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 10f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);

        LeanTween.delayedCall(GameScene.view.revivePanel.clock, .8f, () => { reviveAnimationOrder++; });



        yield return new WaitUntil(()=>reviveAnimationOrder>8);
        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[8].transform);

        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        GameScene.view.Shake(GameScene.view.revivePanel.clock, 10f, 0.2f);

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
        LeanTween.delayedCall(GameScene.view.revivePanel.clock, 1f, () => { reviveAnimationOrder++; });



        // The tenth callback leaves the counter at 10, the value ShowRevivePanel's catch-up loop
        // treats as fully played.
        yield return new WaitUntil(()=>reviveAnimationOrder>9);
        GameScene.view.revivePanel.clock.transform.localPosition = originClockPos;
        LeanTween.cancel(GameScene.view.revivePanel.clock);

        // Releases the WaitUntil in ShowRevivePanel.
        canRevivePass = true;
        yield break;
    }
    
    /// <summary>
    /// Controls the display of revive panel
    /// </summary>
    /// <returns>animation that players eating fruit</returns>
    public IEnumerator ShowRevivePanel()
    {
        GameScene.view.revivePanel.self.SetActive(true);
        GameScene.view.revivePanel.fruit.SetActive(true);

        GameScene.view.revivePanel.yesBtnObj.SetActive(true);
        GameScene.view.revivePanel.noBtnObj.SetActive(false);

        // The panel shows the same sprite as the target fruit at the stored nowFruitOrder.
        GameScene.view.revivePanel.fruit.GetComponent<Image>().sprite = GameScene.view.targetSetList[TechMgr.Datastore.GameDb.nowFruitOrder].mainObj.GetComponent<SpriteRenderer>().sprite;

        // Requests a video load when none is ready, so an ad can be loaded while the countdown
        // runs.
        if (TechMgr.Ad.HasVideo() != true)
            TechMgr.Ad.LoadVideo();

        // Starting it by string name is what lets ReviveSuccess end it with
        // StopCoroutine("RevivePanel_EatFruitAnimation").
        StartCoroutine("RevivePanel_EatFruitAnimation");

        // A new ReviveSession is appended each time the panel opens. It records the app time, the
        // stage timer, the stage order and the fail count at that moment.
        var session = TechMgr.Datastore.GameDb.reviveSessionList;
        ReviveSession thisSession = new ReviveSession();
        thisSession.onAppTime = TechMgr.Stats.AccumAppTimeInSeconds;
        thisSession.onStageTime = GameStatus.stageDataList[nowStageOrder].stageTimer;
        thisSession.onStageOrder = nowStageOrder;
        thisSession.failCount = GameStatus.stageDataList[nowStageOrder].failCount;
        session.Add(thisSession);

        GameStatus.stayInScene = StayInScene.Revive;

        // The countdown sets canRevivePass when it ends. ReviveSuccess also calls
        // StopCoroutine("ShowRevivePanel"), which ends this wait only for a run started by that
        // string name.
        yield return new WaitUntil(()=>  canRevivePass == true);

        GameScene.view.revivePanel.yesBtnObj.SetActive(false);
        GameScene.view.revivePanel.noBtnObj.SetActive(false);

        Scenes.ScreenLock(true);

        // Cleared here so the next revive panel waits again.
        canRevivePass = false;

        LeanTween.cancel(GameScene.view.revivePanel.clock);
        // Catch-up loop over mask indices 2 to 8. The fruit jumps, 0.1 seconds apart, only to
        // masks the countdown has not reached yet. A counter of n means mask[n-1] was the last one
        // used. For example, with the counter at 5, masks 5 to 8 play in 0.4 seconds. With the
        // counter at 10, nothing plays.
        int i = 2;
        while(i<9)
        {
            if(reviveAnimationOrder < i+1)
            {
                GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.mask[i].transform);
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.EatFruit);
                yield return new WaitForSeconds(0.1f);
            }
            i+=1;
        }
        // Putting the fruit back under the clock gives the next showing the same starting parent
        // as ReviveSuccess leaves it with.
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.clock.transform);
        GameScene.view.revivePanel.fruit.SetActive(false);
        yield return new WaitForSeconds(1f);

        LeanTween.cancel(GameScene.view.revivePanel.clock);
        GameScene.view.revivePanel.self.SetActive(false);
        Scenes.ScreenLock(false);
        // Set only after the panel is hidden and the screen is unlocked.
        GameStatus.stayInScene = StayInScene.Fail;
        yield break;
    }
    
    /// <summary>
    /// Controls the display of boss reward panel
    /// </summary>
    /// <returns>animation of the rewarded knife</returns>
    public IEnumerator ShowBossRewardPanel()
    {
        // Unlocks the screen so the player can tap while the reward is shown.
        Scenes.ScreenLock(false);

        GameStatus.isBossRewardShowing = true;
        GameScene.view.bossRewardGroup.SetActive(true);
        GameScene.view.bossRewardGroup.transform.GetComponent<Image>().color = new Color(0f,0f,0f,0.9372549f);

        // -1 marks no match. The loop finds the index of nowStageOrder in BossShowInStageNumList.
        // That index, nowBossOrder, is later used to read rewardList, so the current stage is
        // expected to be in the list.
        nowBossOrder = -1;
        for(int i = 0; i<OGTuner.globalParam.BossShowInStageNumList.Count; i++)
        {
            if(OGTuner.globalParam.BossShowInStageNumList[i] == nowStageOrder)
            {
                nowBossStage = OGTuner.globalParam.BossShowInStageNumList[i];
                nowBossOrder = i;
                break;
            }
        }

        // The index is shown one-based: index 0 reads "Special Level 1 CLEARED".
        GameScene.view.bossRewardText.text = "Special Level " + (nowBossOrder+1).ToString() + " CLEARED";


        // Each boss index maps to a multiple of three. Dividing by three and subtracting one gives
        // the knife set index: boss 0 gives 3, so set 0; boss 2 gives 12, so set 3. The list has
        // ten entries, so nowBossOrder must be below 10.
        List<int> rewardList = new List<int> {3, 9, 12, 21, 27, 6, 24, 18, 15, 30};


        GameScene.view.bossRewardItem.transform.position = Vector3.zero;
        GameScene.view.bossRewardItem.transform.localScale = new Vector3(2,2,1);

        GameScene.view.bossRewardItem.GetComponent<Image>().color = Color.white;
        // The shown sprite comes from color[2] of the chosen knife set.
        GameScene.view.bossRewardItem.GetComponent<Image>().sprite = GameScene.view.knifeSetList[rewardList[nowBossOrder]/3 - 1].color[2].GetComponent<SpriteRenderer>().sprite;

        GameScene.view.StartCoroutine("LightRotate", GameScene.view.bossRewardLight.transform);

        // The world position was zeroed at the start, so this places the item 2000 units off to
        // the right. moveX then slides it back to x 0 in 0.25 seconds.
        GameScene.view.bossRewardItem.transform.localPosition = new Vector3(GameScene.view.bossRewardItem.transform.position.x + 2000, GameScene.view.bossRewardItem.transform.position.y, GameScene.view.bossRewardItem.transform.position.z);
        LeanTween.moveX(GameScene.view.bossRewardItem, 0, .25f).setEase(LeanTweenType.easeOutSine);
        // A loop count of -1 makes both ping-pong pulses repeat until they are cancelled after the
        // wait below.
        LeanTween.scale(GameScene.view.bossRewardTapToUseTextObj, new Vector3(1.1f,1.1f,1f), .25f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
        LeanTween.scale(GameScene.view.bossRewardItem, new Vector3(1.9f,1.9f,1f), .25f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);

        // Hides the store's boss item at the same knife index as the reward.
        GameScene.storeView.itemBossViewList[rewardList[nowBossOrder]/3 - 1].SetActive(false);

        GameStatus.stayInScene = StayInScene.BossReward;

        // Another part of the program must clear isBossRewardShowing, such as a tap handler, or
        // this coroutine waits forever.
        yield return new WaitUntil(() => !GameStatus.isBossRewardShowing);

        LeanTween.cancel(GameScene.view.bossRewardTapToUseTextObj);
        LeanTween.cancel(GameScene.view.bossRewardItem);

        // Reparenting to tempGroup keeps the item visible while bossRewardGroup is deactivated
        // below. The item flies to the store enter button, shrinks and fades over about half a
        // second.
        GameScene.view.bossRewardItem.transform.SetParent(GameScene.view.tempGroup);
        LeanTween.move(GameScene.view.bossRewardItem, GameScene.storeView.enterBtn.transform.position, .6f).setEase(LeanTweenType.easeOutSine);
        LeanTween.scale(GameScene.view.bossRewardItem, new Vector3(0.5f,0.5f,1f), .5f).setEase(LeanTweenType.easeOutSine);
        LeanTween.alpha(GameScene.view.bossRewardItem.GetComponent<RectTransform>(), 0f, .5f).setEase(LeanTweenType.easeInSine);
        GameScene.view.bossRewardGroup.transform.GetComponent<Image>().color = new Color(0f,0f,0f,0);
        GameScene.view.bossRewardGroup.SetActive(false);
        Scenes.ScreenLock(true);

        yield return new WaitForSeconds(.5f);

        // Returns the item to its group and resets the scales, so the next showing starts the same
        // way. Its alpha comes back through the white color set at the start.
        GameScene.view.bossRewardItem.transform.SetParent(GameScene.view.bossRewardGroup.transform);

        LeanTween.cancel(GameScene.view.bossRewardItem);
        GameScene.view.bossRewardTapToUseTextObj.transform.localScale = Vector3.one;
        GameScene.view.bossRewardItem.transform.localScale = new Vector3(2,2,1);
        GameScene.view.StopCoroutine("LightRotate");

        yield break;
    }
    
    /// <summary>
    /// Show banner
    /// </summary>
    public IEnumerator ShowBanner()
    {
        // Blocks until canShowBanner is set elsewhere, then shows the banner once and records that
        // it is showing.
        yield return new WaitUntil(()=> canShowBanner == true);

        TechMgr.Ad.ShowBanner();
        GameStatus.isBannerShowing = true;

        yield break;
    }
    
    /// <summary>
    /// After player reviving successfully, some initialization
    /// </summary>
    /// <returns>Resume some classes and variables</returns>
    public IEnumerator ReviveSuccess()
    {
        // The screen stays locked through the restore and is unlocked near the end.
        Scenes.ScreenLock(true);
        GameStatus.isRevive = true;

        // StopCoroutine with a string only stops coroutines started with that same string on this
        // component.
        StopCoroutine("ShowRevivePanel");
        StopCoroutine("RevivePanel_EatFruitAnimation");

        LeanTween.cancel(GameScene.view.revivePanel.clock);

        // The fruit goes back under the clock, the same parent ShowRevivePanel restores, in case
        // the countdown was cut off partway.
        GameScene.view.revivePanel.fruit.transform.SetParent(GameScene.view.revivePanel.clock.transform);
        GameScene.view.revivePanel.self.SetActive(false);

        InitSticker();
        
        // This half-second pause runs while the screen is still locked.
        yield return new WaitForSeconds(.5f);

        //Display shop
        if (TechMgr.Datastore.GameDb.highestStageOrderStay > 0)
            GameScene.view.ActiveStoreUI(true);

        GameStatus.isFail = false;
        GameStatus.canRotate = true;

        // Gives the player exactly one knife and takes one off the poked count.
        GameStatus.nowKnifeLeft = 1;
        GameStatus.nowKnifePoked--;

        riskyCount = 0;
        if (TechMgr.Datastore.GameDb.highestStageOrderStay > 0)
            GameScene.view.ActiveStoreUI(true);
        // Each timed behaviour restarts only when its parameter is non-zero. They run on
        // GameScene.main, not on this component. A zero timer also hides the timer text.
        if (nowParam.reverseTime != 0)
            GameScene.main.StartCoroutine("RotateReverse");
        if (nowParam.speedSwitchTime != 0)
            GameScene.main.StartCoroutine("RotateSpeedSwitch");
        if (nowParam.timer != 0)
            GameScene.main.StartCoroutine("Timer");
        else
            GameScene.view.timerText.gameObject.SetActive(false);
        if (nowParam.showingTime != 0)
            GameScene.main.StartCoroutine("ShowHide");

        GameScene.view.attemptGroup.SetActive(true);
        GameScene.view.leftCount.SetActive(true);
        GameScene.view.playerKnife.SetActive(true);
        GameScene.view.playerKnifeStaticShadow.SetActive(true);

        // Every child of the rotating target, and the player knife, gets the default material
        // back.
        for (int i = 0; i < targetGroup.rotateTransform.childCount; i++)
            targetGroup.rotateTransform.GetChild(i).GetComponent<SpriteRenderer>().material = GameScene.view.defaultMaterial;
        GameScene.view.playerKnifeSpriteRenderer.material = GameScene.view.defaultMaterial;

        // Resets the gray shader level and hides the dark background.
        GameScene.view.grayMaterial.SetFloat("_GrayLevel", 1.0f);
        GameScene.view.blackBg.SetActive(false);

        // touchPlayer holds the two knives that touched. Both get the default material, and
        // touchPlayer[0] is drawn one layer higher. The knife with the larger knifePokeOrder is
        // destroyed. On a tie, touchPlayer[1] is destroyed.
        touchPlayer[0].GetComponent<SpriteRenderer>().material = GameScene.view.defaultMaterial;
        touchPlayer[1].GetComponent<SpriteRenderer>().material = GameScene.view.defaultMaterial;

        touchPlayer[0].GetComponent<SpriteRenderer>().sortingOrder += 1;

        if(touchPlayer[0].GetComponent<Knife>().knifePokeOrder > touchPlayer[1].GetComponent<Knife>().knifePokeOrder)
            Destroy(touchPlayer[0]);
        else
            Destroy(touchPlayer[1]);

        GameScene.view.targetGroup.self.transform.localScale = Vector2.one;

        // Moves the target back to local y 300 at full scale, keeping its x.
        targetGroup.self.transform.localPosition = new Vector3(targetGroup.self.transform.localPosition.x, 300, 0);

        Scenes.ScreenFlash(1f, false);

        Scenes.ScreenLock(false);

        // Cleared only after the restore, together with switching the scene state back to Game.
        GameStatus.isRevive = false;
        GameStatus.stayInScene = StayInScene.Game;

        GameScene.view.secondChanceObj.SetActive(true);
        // The left-count text is made transparent while the second-chance text fades in over 2
        // seconds and out over 1.5 seconds. The text is then deactivated and the count fades to
        // 0.75 alpha over 0.5 seconds, 4 seconds in all.
        GameScene.view.leftCountText.color = new Color(GameScene.view.leftCountText.color.r, GameScene.view.leftCountText.color.g, GameScene.view.leftCountText.color.b, 0);
        LeanTween.textAlpha(GameScene.view.secondChanceObj.GetComponent<RectTransform>(), 1, 2f).setOnComplete(()=>{
            LeanTween.textAlpha(GameScene.view.secondChanceObj.GetComponent<RectTransform>(), 0, 1.5f).setOnComplete(() =>{
                GameScene.view.secondChanceObj.SetActive(false);
                LeanTween.textAlpha(GameScene.view.leftCountText.GetComponent<RectTransform>(), 0.75f, .5f);
            });
        });

        yield break;
    }
}
