/*
 * Runs an in-game coin shop panel. Init must run first: it records the start positions of the
 * button and the reward items, and fills labels from tuning values. OnOpenBtnDown then slides the
 * panel in, pauses the game model and appends a new purchase session to the game database.
 * OnItemBtnDown sends each button index to a video reward, a coin pack purchase, an ad-removal
 * purchase or a restore. OnCloseBtnDown slides the panel out and, once the fade ends, returns to
 * whichever of store, menu or game is still showing. Each transition locks the screen at its
 * start, and the tween or delayed call that finishes it unlocks the screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IapManager : MonoBehaviour
{
    public static IapManager instance;              //單例模式

    /// <summary>
    /// The panel is slid along X, group is faded through its Image alpha, and Init saves btn's
    /// starting local position.
    /// </summary>
    public GameObject group, panel, btn;                //group：物件群組，panel：面板物件
    [HideInInspector]
    public Vector3 btnLPos;                             //btn Pos紀錄

    /// <summary>
    /// Indices match itemOrder in OnItemBtnDown: 0 video, 1–3 coin packs, 4 remove ads, 5 restore,
    /// so Init needs at least six entries.
    /// </summary>
    public List<GameObject> itemBtnList;                //购买商品按钮列表
    /// <summary>
    /// Init writes only indices 1–3, taken from the first three coin-pack values in order.
    /// </summary>
    public List<Text> itemTextList;                     //购买商品文字列表

    /// <summary>
    /// Init needs at least four entries, because indices 2 and 3 show the reward's digits.
    /// </summary>
    public List<GameObject> videoItemList;              //免费金币UI物件列表
    /// <summary>
    /// Parallel to videoItemList by index, filled in Init and read on every open to undo the drift
    /// left by FreeCoinAnimation.
    /// </summary>
    private List<Vector3> videoItemLPosList = new List<Vector3> ();     //免费金币UI物件位置列表

    /// <summary>
    /// When false, OnOpenBtnDown returns at once; nothing in this class sets it.
    /// </summary>
    [HideInInspector]
    public bool canOpenPanel = true;
    /// <summary>
    /// Set on open and cleared only when the close fade completes, so a tap on open during closing
    /// does nothing.
    /// </summary>
    private bool isPanelShowing = false;             //是否正在顯示

    private static System.Action rewardCallback;
    private static System.Action closeCallback;
    private static System.Action freeCoinBtnShowCallback;

    /// <summary>
    /// Each access goes through TechMgr, so whatever store and config it currently holds are used.
    /// </summary>
    private static GameDb GameDb { get { return TechMgr.Datastore.GameDb; } }
    private static RemoteConfig Config { get { return TechMgr.Remote.Config; } }

    //初始化
    public void Init()
    {
        //如果当前為禁用廣告模式
        if (!GameDb.enableAds)
        {
            //處理物件
            itemBtnList[4].GetComponent<Image>().color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
            // When ads are already off, the remove-ads button and its label are greyed, and the
            // parent's third child is hidden.
            itemBtnList[4].transform.GetChild(0).GetComponent<Text>().color = new Color(0.75f, 0.75f, 0.75f, 1.0f);
            itemBtnList[4].transform.parent.GetChild(2).gameObject.SetActive(false);
        }

        //按鈕初始位置
        btnLPos = btn.transform.localPosition;

        // The restore button at index 5 is shown only on iOS or in the editor.
        if (OGPlatform.IsIOS || OGPlatform.IsEditor)
        {
            itemBtnList[5].SetActive(true);
        }
        else
        {
            itemBtnList[5].SetActive(false);
        }

        //儲值金幣顯示文字
        itemTextList[1].text = OGTuner.globalParam.IapCoinPackCoinsList[0].ToString();
        itemTextList[2].text = OGTuner.globalParam.IapCoinPackCoinsList[1].ToString();
        itemTextList[3].text = OGTuner.globalParam.IapCoinPackCoinsList[2].ToString();

        //免費領取金幣後會隨機出現訊息的項目
        videoItemList[2].GetComponent<Text>().text = (OGTuner.globalParam.VideoRewardCoins / 10).ToString();
        videoItemList[3].GetComponent<Text>().text = (OGTuner.globalParam.VideoRewardCoins % 10).ToString();

        //記錄免費金幣後會隨機出現訊息的項目物件初始位置
        foreach (GameObject o in videoItemList)
        {
            // Added in list order, so the reset loop in OnOpenBtnDown can pair positions with
            // items by index.
            videoItemLPosList.Add (o.transform.localPosition);
        }
    }

    //免費金幣按鈕
    public void OnOpenBtnDown()
    {
        //如果當前不可以開啟就跳出
        if (!canOpenPanel)
        {
            return;
        }

        //如果當前可以開啟
        if (GameStatus.canSkipStoreTutorial && !isPanelShowing)
        {
            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

            // Set before the tweens start, so a second tap during the slide-in is ignored.
            isPanelShowing = true;

            //重置免費金幣後會隨機出現訊息的項目物件位置
            for (int i = 0; i < videoItemList.Count; i++)
            {
                // Each item goes back to its Init position, because the last FreeCoinAnimation
                // pushed items 500 units to the right.
                videoItemList[i].transform.localPosition = videoItemLPosList[i];
            }

            GameScene.view.iAPGroup.SetActive(true);
            // Input stays locked until the fade-in completion below unlocks it.
            Scenes.ScreenLock(true);

            GameStatus.stayInScene = StayInScene.Iap;

            //判斷是否暫停時間與Model runnning
            GameScene.model.PauseAll();

            // The panel starts 2000 units right of its current x and slides to x = 0, while the
            // group goes from transparent to 0.9 alpha over the same 0.25 s.
            panel.transform.localPosition = new Vector3(panel.transform.localPosition.x + 2000, panel.transform.localPosition.y, panel.transform.localPosition.z);
            group.GetComponent<Image>().color = new Color(0, 0, 0, 0);

            LeanTween.moveLocalX(panel, 0, 0.25f).setEase(LeanTweenType.easeOutSine);
            // The coroutine is started by name after the fade, so OnCloseBtnDown can stop it by
            // the same name.
            LeanTween.alpha(group.GetComponent<RectTransform>(), 0.9f, 0.25f).setOnComplete(() =>
            {
                Scenes.ScreenLock(false);

                //開啟免費金幣動畫
                StartCoroutine("FreeCoinAnimation");
            });

            //new object
            IapSession session = new IapSession()
            {
                openOnStageNum = GameScene.model.nowStageOrder,
                openOnHoldCoin = GameScene.model.coinHoldCount,
                itemPurchaseList = new List<bool>() { false, false, false, false }
            };

            //將session放回GameDb裡頭
            GameDb.iapSessionList.Add(session);
            // The coin counter turns white while the panel is open, and OnCloseBtnDown puts
            // UITextColor back.
            GameScene.view.coinText.GetComponent<Text> ().color = Color.white;
        }
    }

    //免費金幣按鈕的Enumertor
    private IEnumerator FreeCoinAnimation()
    {
        // Real-time waits ignore Time.timeScale, so the timing holds even when time is scaled.
        yield return new WaitForSecondsRealtime(1f);

        foreach (GameObject o in videoItemList)
        {
            // Each item drifts 500 units right over 15 s, starting 0.1 s after the previous one,
            // and the loop does not wait for the drifts to finish.
            LeanTween.moveLocalX(o, o.transform.localPosition.x + 500, 15f);
            yield return new WaitForSecondsRealtime(0.1f);
        }
    }

    //關閉面板的按鈕
    public void OnCloseBtnDown()
    {
        // Unlocked in the fade-out completion below.
        Scenes.ScreenLock(true);
        // Store wins if it is showing, then Menu, otherwise Game.
        GameStatus.stayInScene = GameStatus.isStoreShowing ? StayInScene.Store : GameStatus.isMenuShowing ? StayInScene.Menu : StayInScene.Game;

        // Stopping the coroutine keeps later items from starting their drift, but drifts that have
        // already begun keep running.
        StopCoroutine("FreeCoinAnimation");

        GameScene.view.coinText.GetComponent<Text> ().color = GameScene.view.UITextColor;
        // The panel slides 2000 units right while hidden, then is snapped back to x = 0, so the
        // next open's +2000 offset starts from zero.
        LeanTween.moveLocalX(panel, panel.transform.localPosition.x + 2000, 0.25f).setEase(LeanTweenType.easeInSine);
        LeanTween.alpha(group.GetComponent<RectTransform>(), 0f, 0.25f).setOnComplete(() =>
        {
            panel.transform.localPosition = new Vector3(0, panel.transform.localPosition.y, panel.transform.localPosition.z);
            Scenes.ScreenLock(false);

            GameScene.view.iAPGroup.SetActive(false);

            // The model resumes only when neither menu nor store is showing; with the store
            // showing, only its new-tag tweens resume, and with the menu showing, nothing resumes.
            if (!GameStatus.isMenuShowing)
            {
                if (!GameStatus.isStoreShowing)
                {
                    GameScene.model.ResumeAll();
                }
                else
                {
                    //resume new tag tween
                    if (GameScene.storeView.newTag != null)
                    {
                        LeanTween.resume(GameScene.storeView.newTag);
                        LeanTween.resume(GameScene.storeView.newTagShadow);
                    }
                }
            }

            // Cleared last, after the group is hidden, so the panel can be opened again.
            isPanelShowing = false;
        });

        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
    }

    //各按鈕購買儲值金幣與關閉廣告點擊後的動作
    public void OnItemBtnDown(int itemOrder)
    {
        Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
        Scenes.ScreenLock(true);

        // The y is captured before the press nudge, so the button springs back to its original
        // height.
        float nowLocalY = itemBtnList[itemOrder].transform.localPosition.y;

        switch (itemOrder)
        {
            //免費金幣
            case 0:
                // Marks the most recent session, which OnOpenBtnDown appended when it opened the
                // panel.
                GameDb.iapSessionList[GameDb.iapSessionList.Count - 1].isVideoBtnTapped = true;

                LeanTween.delayedCall(0.1f, () =>
                {
                    GameStatus.coinRewardType = CoinRewardType.Normal;
                    GameStatus.videoRewardType = "Coin";

                    // In the editor the reward coroutine runs directly with no ad; on devices the
                    // daily watch limit is checked before ad availability.
                    if (OGPlatform.IsEditor)
                    {
                        GameScene.model.StartCoroutine("ShowVideoCoin", OGTuner.globalParam.VideoRewardCoins);
                    }
                    else if (GameDb.todayVideoShowCount < Config.AdVideoWatchLimitPerDay)
                    {
                        if (TechMgr.Ad.HasVideo())
                        {
                            TechMgr.Ad.ShowVideo();
                        }
                        else
                        {
                            Alert.instance.Show("Video Unavailable", "Video is unavailable for now.\nPlease try again later.", "Okay", null);
                            // Requests a new video so that a later tap may find one ready.
                            TechMgr.Ad.LoadVideo();
                        }
                    }
                    else
                    {
                        Alert.instance.Show("Video Unavailable", "No video is available for today.\nPlease check again later.", "Okay", null);
                    }

                    // The lock is released in every branch, 0.1 s after the tap.
                    Scenes.ScreenLock(false);
                });
                break;
            
            //各種商品儲值
            case 1:
            case 2:
            case 3:
                // Press effect: the button drops 10 units and tweens back over 0.1 s, and the
                // purchase starts once that time has passed.
                itemBtnList[itemOrder].transform.localPosition = new Vector3(itemBtnList[itemOrder].transform.localPosition.x, itemBtnList[itemOrder].transform.localPosition.y - 10, itemBtnList[itemOrder].transform.localPosition.z);
                LeanTween.moveLocalY(itemBtnList[itemOrder], nowLocalY, 0.1f);

                LeanTween.delayedCall(0.1f, () =>
                {
                    // The product id has no prefix on Android and OGKey.Sku plus "_" elsewhere,
                    // then "coin_pack_" and the index, so index 2 on Android gives "coin_pack_2".
                    TechMgr.Billing.PurchaseProduct((OGPlatform.IsAndroid ? string.Empty : (OGKey.Sku + "_")) + "coin_pack_" + itemOrder.ToString());

                    Scenes.ScreenLock(false);
                });
                break;

            //去除廣告
            case 4:
                //指示性運動
                if (GameDb.enableAds)
                {
                    itemBtnList[4].transform.localPosition = new Vector3(itemBtnList[4].transform.localPosition.x, itemBtnList[4].transform.localPosition.y - 10, itemBtnList[4].transform.localPosition.z);
                    LeanTween.moveLocalY(itemBtnList[4], nowLocalY, 0.1f);

                    LeanTween.delayedCall(0.1f, () =>
                    {
                        TechMgr.Billing.PurchaseProduct((OGPlatform.IsAndroid ? string.Empty : (OGKey.Sku + "_")) + "remove_ads");

                        Scenes.ScreenLock(false);
                    });
                }
                else
                {
                    Scenes.ScreenLock(false);
                }
                break;

            // Restore, reached only when the button is visible on iOS or in the editor, follows
            // the same press effect and ad check as remove ads.
            case 5:
                if (GameDb.enableAds)
                {
                    itemBtnList[5].transform.localPosition = new Vector3(itemBtnList[5].transform.localPosition.x, itemBtnList[5].transform.localPosition.y - 10, itemBtnList[5].transform.localPosition.z);
                    LeanTween.moveLocalY(itemBtnList[5], nowLocalY, 0.1f);

                    LeanTween.delayedCall(0.1f, () =>
                    {
                        TechMgr.Billing.RestorePurchases();

                        Scenes.ScreenLock(false);
                    });
                }
                else
                {
                    Scenes.ScreenLock(false);
                }
                break;
        }
    }
}
