/*
 * Drives a knife-count progress bar toward a gift. Init captures the gift's rest position, zeroes
 * the counters and sets the first goal. The ShowGiftBar coroutine shows the group, adds the knives
 * gathered in giftBarAddCount, tweens the fill, then hides the group again. When the count reaches
 * the goal, it bounces the gift, adds the stored GiftRewardCoins to the scene model's coin queue
 * and moves to the next goal. It saves once the coin counting ends, and
 * GameStatus.isGiftBarShowing stays true for the whole coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GiftMgr : MonoBehaviour
{
    public static GiftMgr instance;

    public GameObject self;                 //gift bar group
    public GameObject gift;                 //gift box at the end of the bar
    public GameObject bar;                  //bar fill, scaled on x by the progress
    public Text countText;                  //"poke/goal"
    [HideInInspector] public Vector3 giftLPos;

    [HideInInspector] public float giftLastShowTimeInSecond;
    [HideInInspector] public int giftKnifePoke;     //knives counted in the bar
    [HideInInspector] public int giftPokeGoal;      //knives needed for the gift
    [HideInInspector] public int giftBarAddCount;   //knives poked since the bar was last shown

    /// <summary>
    /// Gifts paid since Init; it picks the entry of the goal list.
    /// </summary>
    int giftGotCount;

    public void Init()
    {
        giftLPos = gift.transform.localPosition;
        giftKnifePoke = 0;
        giftBarAddCount = 0;
        giftGotCount = 0;
        giftPokeGoal = NowGoal();
        SetBar(0);
    }

    /// <summary>
    /// Goals come from the tuner list by gifts paid and stick at the last entry. With goals 10, 15,
    /// 20, the first gift needs 10, the second 15 and the sixth still 20. The list must hold at
    /// least one goal.
    /// </summary>
    int NowGoal()
    {
        var goalList = OGTuner.globalParam.GiftBaseGoalShotCountReach;
        return goalList[Mathf.Min(giftGotCount, goalList.Count - 1)];
    }

    void SetBar(float value)
    {
        // The fill is the value as a share of the goal, kept within 0 to 1. The text truncates the
        // tweened float, so 7.8 shows as 7.
        bar.transform.localScale = new Vector3(Mathf.Clamp01(value / giftPokeGoal), 1f, 1f);
        countText.text = ((int)value).ToString() + "/" + giftPokeGoal.ToString();
    }

    IEnumerator ShowGiftBar()
    {
        GameStatus.isGiftBarShowing = true;
        giftLastShowTimeInSecond = TechMgr.Stats.AppTimeInSeconds;
        self.SetActive(true);

        // Example: knives 8, added 5 and goal 10 give from 8, knives 13 and to 10, so the fill
        // never tweens past the goal.
        int from = giftKnifePoke;
        giftKnifePoke += giftBarAddCount;
        giftBarAddCount = 0;
        int to = Mathf.Min(giftKnifePoke, giftPokeGoal);

        LeanTween.value(self, (value) =>
        {
            SetBar(value);
        }, from, to, 0.5f).setEase(LeanTweenType.easeOutSine);
        yield return new WaitForSeconds(0.5f);
        // Snaps to the exact end value after the 0.5 s tween.
        SetBar(to);

        if (giftKnifePoke >= giftPokeGoal)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Unlock);
            // Stops any earlier bounce and restores the rest position so offsets don't pile up;
            // the 0.2 s ping-pong up and back fits the 0.4 s wait.
            LeanTween.cancel(gift);
            gift.transform.localPosition = giftLPos;
            LeanTween.moveLocalY(gift, giftLPos.y + 30f, 0.2f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
            LeanTween.scale(gift, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
            yield return new WaitForSeconds(0.4f);
            gift.transform.localPosition = giftLPos;
            gift.transform.localScale = Vector3.one;

            //pay the gift through the coin counter
            GameScene.model.getCoinWaitCount += TechMgr.Datastore.GameDb.GiftRewardCoins;
            if (!GameScene.model.isGettingCoin)
            {
                GameScene.model.StopCoroutine("GetCoinActionIE");
                GameScene.model.StartCoroutine("GetCoinActionIE", false);
            }

            // Overflow carries into the next goal, capped at it: 13 against 10 leaves 3 toward 15.
            giftKnifePoke -= giftPokeGoal;
            giftGotCount++;
            giftPokeGoal = NowGoal();
            giftKnifePoke = Mathf.Min(giftKnifePoke, giftPokeGoal);

            // Saves only after the model's isGettingCoin turns false, then redraws the bar with
            // the carried count.
            yield return new WaitUntil(() => !GameScene.model.isGettingCoin);
            TechMgr.Datastore.SaveGameDbToDiskIfOk();
            SetBar(giftKnifePoke);
        }

        yield return new WaitForSeconds(0.5f);
        GameStatus.isGiftBarShowing = false;
        self.SetActive(false);
    }
}
