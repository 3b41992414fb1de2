/*
 * Plays the animation for coins rewarded by a video. It locks the screen, pops a row of coin
 * images in one at a time, and adds freeCoin to the pending total shown on the panel. It then
 * flies the coins to the score coin icon while fading them, and counts the panel number down to
 * zero. Each fade callback can start GetCoinActionIE while isGettingCoin is false, so the score
 * begins rising as the coins land. About a second later the panel closes; if the worm dialog was
 * open, it is closed and the latest worm session is marked as rewarded before the screen unlocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class GameModel : MonoBehaviour
{
    private IEnumerator ShowVideoCoin(int freeCoin)
    {
        Scenes.ScreenLock(true);
        GameScene.view.videoCoinPanel.self.SetActive(true);
        // The text and coins start at zero scale, and each coin goes back to its stored position
        // and plain white colour, so a repeat run starts from the same state as the first.
        GameScene.view.videoCoinPanel.textObj.transform.localScale = Vector3.zero;
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            GameScene.view.videoCoinPanel.coinList[i].GetComponent<Image>().color = Color.white;
            GameScene.view.videoCoinPanel.coinList[i].transform.position = GameScene.view.videoCoinPanel.coinPosList[i];
            GameScene.view.videoCoinPanel.coinList[i].transform.localScale = Vector3.zero;
        }
        int animationOrder = 0;
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            LeanTween.scale(GameScene.view.videoCoinPanel.coinList[i], new Vector3(0.6f, 0.6f, 1), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(()=>{
                // animationOrder is shared by every callback. Each pop-in lasts 0.2 s and starts
                // 0.05 s after the one before, so they finish in start order: coin 0 shrinks
                // first, then coin 1, and so on.
                LeanTween.scale(GameScene.view.videoCoinPanel.coinList[animationOrder++],new Vector3(0.4f,0.4f,1),0.1f).setEase(LeanTweenType.easeInSine);
                Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.CoinPlace);
            });
            yield return new WaitForSeconds(0.05f);
        }
        // getCoinWaitCount still holds coins pending from earlier rewards, so 30 pending plus
        // freeCoin 50 shows 80.
        getCoinWaitCount += freeCoin;
        GameScene.view.videoCoinPanel.textObj.GetComponent<Text>().text = getCoinWaitCount.ToString();
        LeanTween.scale(GameScene.view.videoCoinPanel.textObj, new Vector3(1.5f, 1.5f, 1), 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
        {
            LeanTween.scale(GameScene.view.videoCoinPanel.textObj, Vector3.one, 0.1f).setEase(LeanTweenType.easeInSine);
        });
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < OGTuner.globalParam.videoRewardCoinObjCount; i++)
        {
            LeanTween.move(GameScene.view.videoCoinPanel.coinList[i], GameScene.view.coinImgTrans.position, 0.4f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.scale(GameScene.view.videoCoinPanel.coinList[i], new Vector3(0.2f, 0.2f, 1), 0.4f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.alpha(GameScene.view.videoCoinPanel.coinList[i].GetComponent<RectTransform>(), 0f, 0.4f).setEase(LeanTweenType.easeInExpo).setOnComplete(()=>
            {
                //when coins disappear and hit score, increase number
                if (!isGettingCoin)
                {
                    // StopCoroutine by name halts a GetCoinActionIE started by that name before a
                    // new one starts with false.
                    StopCoroutine("GetCoinActionIE");
                    StartCoroutine("GetCoinActionIE", false);
                }
            });
            yield return new WaitForSeconds(0.01f);
        }
        // The panel number counts down from the new total to 0 over 0.5 s while the coins fly off.
        LeanTween.value(GameScene.view.videoCoinPanel.textObj, (value) =>
        {
            GameScene.view.videoCoinPanel.textObj.GetComponent<Text>().text = ((int)value).ToString();
        }, getCoinWaitCount, 0, 0.5f);
        yield return new WaitForSeconds(1);
        if (GameScene.view.wormDialogPanel.self.activeSelf)
        {
            GameStatus.canEndWormAnimation = true;
            GameStatus.canShowWorm = false;
            GameScene.view.wormDialogPanel.self.SetActive(false);
            GameScene.storeView.wormFreeCoinBtn.SetActive(true);
            TechMgr.Datastore.GameDb.wormSession[TechMgr.Datastore.GameDb.wormSession.Count - 1].gotRewarded = true;
        }
        GameScene.view.videoCoinPanel.self.SetActive(false);
        Scenes.ScreenLock(false);
    }
}
