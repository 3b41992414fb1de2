/*
 * Runs the in-game store screen. It opens and closes the store with tweened panel and header
 * motion, tracks the active tab (fruit, knife or wall), moves the shared selection frame and item
 * name between cells, swaps buy and select buttons, and plays new-item, tab-hint and worm reward
 * animations. View and controller come from GameScene statics, while persisted choices, sold flags
 * and analytics live on TechMgr.Datastore.GameDb; Init must run first so InitNoData can seed those
 * lists. OpenStore appends a StoreSession and ticks its duration each second. CloseStore stops
 * that timer, applies the chosen frames to the game model and starts a per-second usage timer on
 * the chosen frame's data. Many members switch on nowTag, so the tag decides which list, order or
 * persisted field is read or written.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreModel : MonoBehaviour
{
    /// <summary>
    /// Has no storage of its own: it reads and writes the static GameScene.storeView, so every
    /// store component sees the same view.
    /// </summary>
    StoreView View
    {
        get
        {
            return GameScene.storeView;
        }
        set
        {
            GameScene.storeView = value;
        }
    }

    /// <summary>
    /// Forwards to the static GameScene.storeCtrl in the same way as View, so a reassignment here
    /// is visible through GameScene.
    /// </summary>
    StoreController Ctrl
    {
        get
        {
            return GameScene.storeCtrl;
        }
        set
        {
            GameScene.storeCtrl = value;
        }
    }

    public bool canOpenStore = true;

    public int totalItemCount;
    public int totalItemPrice;
    public List<int> lockedItemPriceList = new List<int>();
    /// <summary>
    /// ShowNewItem sets this false and waits until it becomes true. A delayed call sets it after 3
    /// seconds, and anything else that sets it true earlier ends the wait sooner.
    /// </summary>
    public bool canHideNewItem;
    public bool isReminderShowing;
    public float bannerObjX;

    /// <summary>
    /// Picks which side the item name slides out to. SelectFrameSwitch flips it after each swap, so
    /// consecutive selections alternate direction.
    /// </summary>
    bool textMoveRight = true;

    /// <summary>
    /// Holds child 1 of the selected cell, which is the object SelectAnimation loops. selectedItemQ
    /// and selectedItemScale keep its rest pose so SelectFrameSwitch can undo the loop before it
    /// moves to another cell.
    /// </summary>
    public GameObject selectedItem;
    Quaternion selectedItemQ;
    Vector3 selectedItemScale;

    /// <summary>
    /// TabTutorial treats Vector3.zero as "not captured yet". Its first call records the shadow's
    /// local position, and later calls put the shadow back there before rebuilding the bounce.
    /// </summary>
    Vector3 newTagShadowLPos = Vector3.zero;

    /// <summary>
    /// ShowBuyBtn, ShowSelectBtn and HideBtn keep at most one of these two flags true, so only one
    /// button group is grown at a time.
    /// </summary>
    bool isSelectBtnShowing;
    bool isBuyBtnShowing;

    /// <summary>
    /// Fixed lookup from 0 to 9 onto ten distinct values, for example 4 gives 27 and 9 gives 30.
    /// Any other input, negatives included, falls through to -1, which callers must handle before
    /// they use the result as an index.
    /// </summary>
    public int BossKnifeOrder(int originOrder)
    {
        switch (originOrder)
        {
            case 0:
                return 3;
            case 1:
                return 9;
            case 2:
                return 12;
            case 3:
                return 21;
            case 4:
                return 27;
            case 5:
                return 6;
            case 6:
                return 24;
            case 7:
                return 18;
            case 8:
                return 15;
            case 9:
                return 30;
        }
        return -1;
    }

    /// <summary>
    /// Per-tab order of the cell last clicked. OpenStore seeds each one from GameDb's persisted
    /// selection, and CloseStore uses the current tab's value to pick which FrameData gets the
    /// usage timer.
    /// </summary>
    public int _clickedFruitFrameOrder;
    public int _clickedKnifeFrameOrder;
    public int _clickedWallFrameOrder;
    /// <summary>
    /// Routes to the persisted selected-frame field of the current tab. When nowTag is none of the
    /// three, the getter returns 0 and the setter stores nothing.
    /// </summary>
    public int selectedNowFrame
    {
        get
        {
            switch(nowTag)
            {
                case NowStoreTag.Fruit:
                    return TechMgr.Datastore.GameDb.selectedFruitFrame;
                case NowStoreTag.Knife:
                    return TechMgr.Datastore.GameDb.selectedKnifeFrame;
                case NowStoreTag.Wall:
                    return TechMgr.Datastore.GameDb.selectedWallFrame;
            }
            return 0;
        }
        set
        {
            switch(nowTag)
            {
                case NowStoreTag.Fruit: 
                    TechMgr.Datastore.GameDb.selectedFruitFrame = value; break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.selectedKnifeFrame = value; break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.selectedWallFrame = value; break;
            }
        }
    }
    /// <summary>
    /// Same routing as selectedNowFrame, but it uses the local clicked-order fields instead of
    /// GameDb, so writes here are not persisted.
    /// </summary>
    public int clickedNowFrameOrder
    {
        get
        {
            switch(nowTag)
            {
                case NowStoreTag.Fruit:
                    return _clickedFruitFrameOrder;
                case NowStoreTag.Knife:
                    return _clickedKnifeFrameOrder;
                case NowStoreTag.Wall:
                    return _clickedWallFrameOrder;
            }
            return 0;
        }
        set
        {
            switch(nowTag)
            {
                case NowStoreTag.Fruit:
                    _clickedFruitFrameOrder = value; break;
                case NowStoreTag.Knife:
                    _clickedKnifeFrameOrder = value; break;
                case NowStoreTag.Wall:
                    _clickedWallFrameOrder = value; break;
            }
        }
    }
    /// <summary>
    /// The getter falls back to the wall list for any tag that is not Fruit or Knife. The setter,
    /// by contrast, ignores such tags, so a read after a write can come from a different list.
    /// </summary>
    public List<StoreView.FrameList> nowFrameList
    {
        get
        {
            switch (nowTag)
            {
                case NowStoreTag.Fruit:
                    return View.fruitFrameList;
                case NowStoreTag.Knife:
                    return View.knifeFrameList;
                default:
                    return View.wallFrameList;
            }
        }
        set
        {
            switch(nowTag)
            {
                case NowStoreTag.Fruit:
                    View.fruitFrameList = value;
                    break;
                case NowStoreTag.Knife:
                    View.knifeFrameList = value;
                    break;
                case NowStoreTag.Wall:
                    View.wallFrameList = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Backing field with no side effects. OpenStore assigns nowTag = _nowTag on purpose, to run
    /// the setter's tab-hint reset again without changing the tab.
    /// </summary>
    NowStoreTag _nowTag;
    public NowStoreTag nowTag
    {
        get
        {
            return _nowTag;
        }
        // Stores the tag, then rebuilds the hint bounce on all three tabs and finally cancels the
        // one for the new tag, so only the inactive tabs keep bouncing. storeTab is indexed by
        // (int)value, so tag values must map to 0, 1 and 2.
        set
        {
            _nowTag = value;

            // Cancels pending tweens and snaps the scale back to one first. Without this, repeated
            // tab switches would stack extra delayed loops and leave tabs stretched mid-bounce.
            LeanTween.cancel(View.storeTab[0].tabObj);
            View.storeTab[0].tabTransform.localScale = Vector3.one;
            LeanTween.cancel(View.storeTab[1].tabObj);
            View.storeTab[1].tabTransform.localScale = Vector3.one;
            LeanTween.cancel(View.storeTab[2].tabObj);
            View.storeTab[2].tabTransform.localScale = Vector3.one;

            // This delayed call repeats forever through setLoopPingPong(-1). Each time it fires,
            // the tab stretches to 1.2 in Y over 0.24 s and back, then to 1.1 over 0.2 s and back.
            // The 11, 10 and 9 second delays stagger the three tabs, and binding the call to
            // tabObj lets LeanTween.cancel(tabObj) stop it.
            LeanTween.delayedCall(View.storeTab[0].tabObj, 11f, () =>
            {
                LeanTween.scaleY(View.storeTab[0].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1).setOnComplete(() =>
                {
                    LeanTween.scaleY(View.storeTab[0].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                });
            }).setLoopPingPong(-1);
            LeanTween.delayedCall(View.storeTab[1].tabObj, 10f, () =>
            {
                LeanTween.scaleY(View.storeTab[1].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1).setOnComplete(() =>
                {
                    LeanTween.scaleY(View.storeTab[1].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                });
            }).setLoopPingPong(-1);
            LeanTween.delayedCall(View.storeTab[2].tabObj, 9f, () =>
            {
                LeanTween.scaleY(View.storeTab[2].tabObj, 1.2f, 0.24f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1).setOnComplete(() =>
                {
                    LeanTween.scaleY(View.storeTab[2].tabObj, 1.1f, 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(1);
                });
            }).setLoopPingPong(-1);

            // Removes the bounce just scheduled for the active tab, leaving it at unit scale.
            LeanTween.cancel(View.storeTab[(int)value].tabObj);
            View.storeTab[(int)value].tabTransform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Forwards to the persisted array in GameDb. OpenStore reads only indices 0 and 1 to decide
    /// where the new tag appears or whether it is destroyed.
    /// </summary>
    public bool[] isStoreTagActived
    {
        get
        {
            return TechMgr.Datastore.GameDb.isStoreTagActived;
        }
        set
        {
            TechMgr.Datastore.GameDb.isStoreTagActived = value;
        }
    }

    /// <summary>
    /// Must run before OpenStore. OpenStore and CloseStore return the item name line and the new
    /// tag to the rest positions captured here, so capturing after any tween has moved them would
    /// shift those anchors.
    /// </summary>
    public void Init()
    {
        itemNameLineLPos = View.itemNameLineObj.transform.localPosition;
        newTagPos = View.newTag.transform.position;
        newTagShadowPos = View.newTagShadow.transform.position;
        InitNoData();
        // The scroll listener is registered only if the combined held count is at most 3 when Init
        // runs. Later changes to the counts neither add nor remove it.
        if (TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3)
        {
            View.scrollView.onValueChanged.AddListener((value) =>
            {
                Ctrl.OnScrollValueChange(value);
            });
        }
        // GameDb keeps frame orders one above the index DirectSetWall takes, so a stored order of
        // 1 selects wall index 0. CloseStore uses the same offset for all three kinds.
        GameScene.model.DirectSetWall(TechMgr.Datastore.GameDb.selectedWallFrame - 1);
    }

    /// <summary>
    /// Seeds GameDb's sold flags and analytics frame data when a save lacks them. It is called from
    /// Init.
    /// </summary>
    void InitNoData()
    {
        // All three sold lists are rebuilt together, but only when the fruit list is null or
        // empty. Each starts with { false, true } and then gets one false per set, so 5 targets
        // give 7 fruit entries and 4 knife sets give 2 + 12 = 14 knife entries.
        if (TechMgr.Datastore.GameDb.isSoldFruitFrame == null || TechMgr.Datastore.GameDb.isSoldFruitFrame.Count == 0)
        {
            TechMgr.Datastore.GameDb.isSoldFruitFrame = new List<bool> { false, true };
            TechMgr.Datastore.GameDb.isSoldKnifeFrame = new List<bool> { false, true };
            TechMgr.Datastore.GameDb.isSoldWallFrame = new List<bool> { false, true };

            for (int i = 1; i <= GameScene.view.targetSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.isSoldFruitFrame.Add(false);
            }
            for (int i = 1; i <= GameScene.view.knifeSetList.Count*3; i++)
            {
                TechMgr.Datastore.GameDb.isSoldKnifeFrame.Add(false);
            }
            for (int i = 1; i <= GameScene.view.wallSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.isSoldWallFrame.Add(false);
            }
        }

        // Also rebuilds all three data lists, this time when the fruit data is missing or shorter
        // than the target set count. The loops run from 0 to Count inclusive, so 5 targets give 6
        // entries read from fruitItemList[0..5]. Each item list must therefore hold at least Count
        // + 1 entries (Count × 3 + 1 for knives), or indexing throws.
        if (TechMgr.Datastore.GameDb.fruitFrameDataList == null || TechMgr.Datastore.GameDb.fruitFrameDataList.Count < GameScene.view.targetSetList.Count)
        {
            TechMgr.Datastore.GameDb.fruitFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.targetSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.fruitFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.fruitItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }
            TechMgr.Datastore.GameDb.knifeFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.knifeSetList.Count*3; i++)
            {
                TechMgr.Datastore.GameDb.knifeFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.knifeItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }
            TechMgr.Datastore.GameDb.wallFrameDataList = new List<FrameData>();
            for (int i = 0; i <= GameScene.view.wallSetList.Count; i++)
            {
                TechMgr.Datastore.GameDb.wallFrameDataList.Add(new FrameData
                {
                    sku = OGTuner.globalParam.wallItemList[i].sku,
                    itemAnalyticsOrder = -1
                });
            }
        }
    }

    /// <summary>
    /// Runs until stopped by name, since it is started and stopped through the string overload.
    /// Each WaitFor.s1 yield adds one to the passed frameData's usage duration. OpenStore stops it
    /// and CloseStore starts a new one, so only one frame is counted while the game is shown.
    /// </summary>
    IEnumerator FrameUsedTimer(FrameData frameData)
    {
        while (true)
        {
            yield return WaitFor.s1;
            frameData.itemUsageDuration++;
        }
    }

    /// <summary>
    /// Adds one second per tick to the last session in the list, which OpenStore appends right
    /// before starting this coroutine. An empty list would make the index -1 and throw.
    /// </summary>
    IEnumerator StoreSessionTimer()
    {
        while (true)
        {
            yield return WaitFor.s1;
            TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].sessionDuration++;
        }
    }

    /// <summary>
    /// Moves the shared selection base and frame overlay into the chosen cell, restores the
    /// previously animated item, records the new one, and slides the item name text out and back in
    /// with its new value.
    /// </summary>
    public void SelectFrameSwitch(Transform parent)
    {
        View.selectBase.transform.SetParent(parent);
        // Putting the base first draws it behind the cell's content. It also makes GetChild(1)
        // below the cell's original first child.
        View.selectBase.transform.SetAsFirstSibling();
        View.selectFrameTransform.SetParent(parent);
        // childCount already includes the frame just reparented. A cell with 6 children puts the
        // frame at index 3, just before the last two children, while one with 4 children puts it
        // at index 2, just before the last one.
        if (View.selectFrameTransform.parent.childCount > 5)
        {
            View.selectFrameTransform.SetSiblingIndex(View.selectFrameTransform.parent.childCount - 3);
        }
        else
        {
            View.selectFrameTransform.SetSiblingIndex(View.selectFrameTransform.parent.childCount - 2);
        }
        // Zero offsets make both rects' edges coincide with their anchors inside the new parent,
        // removing any leftover size from the previous cell.
        View.selectBase.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        View.selectBase.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        View.selectFrameRectTransform.offsetMin = Vector2.zero;
        View.selectFrameRectTransform.offsetMax = Vector2.zero;

        // Stops the looping rotate or scale that SelectAnimation put on the old item and puts back
        // its stored pose. Without this the old cell would keep wobbling or stay enlarged.
        if (selectedItem != null)
        {
            LeanTween.cancel(selectedItem);
            selectedItem.transform.rotation = selectedItemQ;
            selectedItem.transform.localScale = selectedItemScale;
        }
        selectedItem = parent.GetChild(1).gameObject;
        selectedItemScale = selectedItem.transform.localScale;
        selectedItemQ = selectedItem.transform.rotation;
        
        // Closing is blocked until the name finishes re-entering, because CloseStore waits on this
        // flag before it cancels the text tween.
        canCloseStore = false;
        // moveX works in world units. With textMoveRight true, the text leaves toward x = -10, is
        // renamed, jumps to x = 10 and eases back to 0. The next call mirrors this.
        LeanTween.moveX(View.itemNameText.gameObject, textMoveRight ? -10 : 10, 0.2f).setEase(LeanTweenType.easeInSine).setOnComplete(() =>
        {
            View.itemNameText.text = selectedItem.name;
            View.itemNameText.transform.position = new Vector3(textMoveRight ? 10 : -10, View.itemNameText.transform.position.y, 0);
            LeanTween.moveX(View.itemNameText.gameObject, 0, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                canCloseStore = true;
            });
            textMoveRight = !textMoveRight;
        });
    }

    /// <summary>
    /// The flag is set immediately, before the 0.1 s delayed call runs, so repeated calls inside
    /// the delay do not schedule the grow twice. The group is reset to local y -95 with zero X
    /// scale, then grows to 1.3 over 0.2 s while the select group collapses to zero X scale.
    /// </summary>
    public void ShowBuyBtn()
    {
        if(!isBuyBtnShowing)
        {
            isBuyBtnShowing = true;
            LeanTween.delayedCall(0.1f, () =>
            {
                View.BuyBtnGroupObj.transform.localPosition = new Vector3(View.BuyBtnGroupObj.transform.localPosition.x, - 95f, 0);
                View.BuyBtnGroupObj.transform.localScale = new Vector3(0, 0.65f, 1);
                LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
            });
            if(isSelectBtnShowing)
            {
                LeanTween.scale(View.SelectBtnGroupObj, new Vector3(0, 0.65f, 1), 0.2f).setEase(LeanTweenType.easeInSine);
                isSelectBtnShowing = false;
            }
        }
    }

    /// <summary>
    /// Mirror of ShowBuyBtn with the roles of the two groups swapped.
    /// </summary>
    public void ShowSelectBtn()
    {
        if(!isSelectBtnShowing)
        {
            isSelectBtnShowing = true;
            LeanTween.delayedCall(0.1f, () =>
            {
                View.SelectBtnGroupObj.transform.localPosition = new Vector3(View.SelectBtnGroupObj.transform.localPosition.x, -95f, 0);
                View.SelectBtnGroupObj.transform.localScale = new Vector3(0, 0.65f, 1);
                LeanTween.scale(View.SelectBtnGroupObj, new Vector3(1.3f, 1.3f, 1f), 0.2f).setEase(LeanTweenType.easeInSine);
            });
            if(isBuyBtnShowing)
            {
                LeanTween.scale(View.BuyBtnGroupObj, new Vector3(0, 0.65f, 1), 0.2f).setEase(LeanTweenType.easeInSine);
                isBuyBtnShowing = false;
            }
        }
    }

    /// <summary>
    /// Slides whichever group is showing down to local y -560 instead of scaling it. Because both
    /// Show methods reset y to -95 first, a hidden group reappears in place.
    /// </summary>
    public void HideBtn()
    {
        if(isBuyBtnShowing)
        {
            LeanTween.moveLocalY(View.BuyBtnGroupObj, -560f, 0.3f).setEase(LeanTweenType.easeInSine);
            isBuyBtnShowing = false;
        }
        if(isSelectBtnShowing)
        {
            LeanTween.moveLocalY(View.SelectBtnGroupObj, -560f, 0.3f).setEase(LeanTweenType.easeInSine);
            isSelectBtnShowing = false;
        }
    }

    /// <summary>
    /// Reparents the tick to the selection frame and offsets it by fixedCellSizeX / 320 world
    /// units. Knives put it down and to the left, the other tabs down and to the right; a cell size
    /// of 160 gives an offset of 0.5 on each axis.
    /// </summary>
    public void SwitchTick()
    {
        View.tick.transform.SetParent(View.selectFrameTransform);
        switch (nowTag)
        {
                case NowStoreTag.Knife:
                    View.tick.transform.position = new Vector3(View.selectFrameTransform.position.x - View.fixedCellSizeX / 320f,
                                                                View.selectFrameTransform.position.y - View.fixedCellSizeX / 320f, 0f);
                    break;
                default:
                    View.tick.transform.position = new Vector3(View.selectFrameTransform.position.x + View.fixedCellSizeX / 320f,
                                                                View.selectFrameTransform.position.y - View.fixedCellSizeX / 320f, 0f);
                    break;
        }
    }
    Vector3 itemNameLineLPos;
    Vector3 itemBoxObjLPos;
    public bool isDialogBoxHiding;
    /// <summary>
    /// Opens the store from the given entry button. The panel slides in, the header drops, the name
    /// line bounces, and then game canvases hide and the scene is marked as Store. A StoreSession
    /// is logged and its timer started, and the persisted selection of the current tab is
    /// highlighted.
    /// </summary>
    public void OpenStore(int _entry)
    {
        View.topGroup.SetActive(true);
        // Integer Random.Range excludes its upper bound, so with a video reward of 20 this yields
        // 25 to 29 coins.
        OGTuner.globalParam.WormRewardCoins = Random.Range(OGTuner.globalParam.VideoRewardCoins + 5, OGTuner.globalParam.VideoRewardCoins + 10);
        nowTag = _nowTag;
        GameStatus.stayInScene = StayInScene.Null;
        GameScene.model.PauseAll();

        // Clicked orders begin at the persisted selections, so a store closed without clicking
        // times the frame already in use.
        _clickedFruitFrameOrder = TechMgr.Datastore.GameDb.selectedFruitFrame;
        _clickedKnifeFrameOrder = TechMgr.Datastore.GameDb.selectedKnifeFrame;
        _clickedWallFrameOrder = TechMgr.Datastore.GameDb.selectedWallFrame;
        foreach (Transform obj in GameScene.instance.StoreCanvas.transform.GetChild(0))
        {
            if (obj.name != "Enter Button" && obj.name != "New Item Anime")
            {
                obj.gameObject.SetActive(true);
            }
        }
        foreach (Transform obj in GameScene.instance.StoreCanvas.transform)
        {
            if (obj.name != "View.panel" && obj.name != "Coin Count Img" && obj.name != "Reminder Group" && obj.name != "Notice Box")
            {
                obj.gameObject.SetActive(true);
            }
        }
        GameStatus.stageDataList[TechMgr.Datastore.GameDb.nowStageOrder].storeEnterCount++;
        View.panel.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        View.itemNameLineObj.transform.localPosition = new Vector3(0f, itemNameLineLPos.y - 1500f, 1f);
        // The chained completions fix the order: the panel arrives in 0.4 s, the header top offset
        // runs from 360 to 0 and the name line rises, and only after that rise is the screen
        // unlocked and the scene switched to Store.
        LeanTween.moveLocalX(View.panel, 0f, 0.4f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
        {
            GameScene.view.coinText.color = Color.white;
            LeanTween.value (View.topGroup, (value) => {
                View.topGroup.GetComponent<RectTransform>().offsetMax = new Vector2(0, value);
            }, 360f, 0f, 0.2f).setEase(LeanTweenType.easeOutCubic);
            LeanTween.moveLocalY(View.itemNameLineObj, itemNameLineLPos.y + 40f, 0.3f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
            {
                Scenes.ScreenLock(false);
                GameScene.storeView.noticeObj.SetActive(false);
                GameScene.storeView.noticeShadowObj.SetActive(false);
                GameStatus.stayInScene = StayInScene.Store;
                GameScene.instance.MainCanvas.gameObject.SetActive(false);
                GameScene.instance.RotateCanvas.gameObject.SetActive(false);
                GameScene.instance.wallCanvas.gameObject.SetActive(false);
                LeanTween.moveLocalY(View.itemNameLineObj, itemNameLineLPos.y, 0.1f).setEase(LeanTweenType.easeInOutSine);
                // With tags 0 and 1 both active, the new tag is destroyed for good. With only tag
                // 0 active, it is shown at an aspect-scaled x. With tag 0 inactive, it is shown at
                // x = 0.
                if (isStoreTagActived[0])
                {
                    if (isStoreTagActived[1])
                    {
                        if (View.newTag != null)
                        {
                            LeanTween.cancel(View.newTag);
                            LeanTween.cancel(View.newTagShadow);
                            Destroy(View.newTag);
                            Destroy(View.newTagShadow);
                        }
                    }
                    else
                    {
                        // The x value is 3.5 scaled by the ratio of the height-fitted screen width
                        // to the reference canvas width. At 1080×1920 with a 1080×1920 reference,
                        // 1920 / 1920 = 1, 1080 / 1 = 1080, and 3.5 × 1080 / 1080 = 3.5.
                        View.newTag.transform.position = new Vector3((3.5f * ((float)Screen.width / ((float)Screen.height / GameStatus.canvasDefaultHeight))) / GameStatus.canvasDefaultWidth, newTagPos.y, 0);
                        View.newTagShadow.transform.position = new Vector3((3.5f * ((float)Screen.width / ((float)Screen.height / GameStatus.canvasDefaultHeight))) / GameStatus.canvasDefaultWidth, newTagShadowPos.y, 0);
                        View.newTag.SetActive(true);
                        View.newTagShadow.SetActive(true);
                    }
                }
                else
                {
                    View.newTag.transform.position = new Vector3(0, newTagPos.y, 0);
                    View.newTagShadow.transform.position = new Vector3(0, newTagShadowPos.y, 0);
                    View.newTag.SetActive(true);
                    View.newTagShadow.SetActive(true);
                }
                // The session for this opening was already added synchronously below, before this
                // tween completes, so a count of 3 means the third store visit, which always
                // allows the worm. Later visits allow it when Random.Range(0, 4) returns 0, one
                // chance in four. Earlier visits leave the flag as it was.
                if(TechMgr.Datastore.GameDb.storeSessionList.Count == 3)
                {
                    GameStatus.canShowWorm = true;
                } else if (TechMgr.Datastore.GameDb.storeSessionList.Count > 3)
                {
                    GameStatus.canShowWorm = Random.Range(0, 4) == 0;
                }
                
                // The worm also needs today's video count to be under the remote daily limit,
                // since its button leads to a rewarded video.
                if(GameStatus.canShowWorm && TechMgr.Datastore.GameDb.todayVideoShowCount < TechMgr.Remote.Config.AdVideoWatchLimitPerDay)
                {
                    StartCoroutine("WormAnimation");
                }
            });
            // Runs after the panel has slid in, so the selection frame's world position used for
            // the tick offset has settled.
            SwitchTick();
        });
        // Every per-session list starts empty and each change marker starts at -1 or an empty
        // string, so a later reader can tell "nothing bought or changed" from real values.
        TechMgr.Datastore.GameDb.storeSessionList.Add(new StoreSession
        {
            openOnStageNum = TechMgr.Datastore.GameDb.nowStageOrder,
            entryButton = _entry,
            isChangedTag = false,
            fruitFrame_BuyOrderList = new List<int>(),
            fruitFrame_BuySkuList = new List<string>(),
            knifeFrame_BuyOrderList = new List<int>(),
            knifeFrame_BuySkuList = new List<string>(),
            wallFrame_BuyOrderList = new List<int>(),
            wallFrame_BuySkuList = new List<string>(),
            fruitFrame_ChangeOrder = -1,
            fruitFrame_ChangeSku = string.Empty,
            knifeFrame_ChangeOrder = -1,
            knifeFrame_ChangeSku = string.Empty,
            wallFrame_ChangeOrder = -1,
            wallFrame_ChangeSku = string.Empty,
            sessionDuration = 0,
        });
        // Stopping FrameUsedTimer here pauses usage counting while the store is open; CloseStore
        // starts it again for the chosen frame.
        StartCoroutine("StoreSessionTimer");
        StopCoroutine("FrameUsedTimer");
        // The persisted selection is used directly as an index into the view's frame list, so it
        // has to stay within that list's range.
        SelectFrameSwitch(nowFrameList[selectedNowFrame].self.transform);

        // A destroyed tag compares equal to null in Unity, so once both tags are active and
        // OpenStore has destroyed it, the tutorial no longer runs.
        if (View.newTag != null)
        {
            LeanTween.cancel(View.newTag);
            LeanTween.cancel(View.newTagShadow);
            TabTutorial();
        }
        // Dims the IAP button to a dark grey while the store is open; CloseStore restores the UI
        // text color.
        IapManager.instance.btn.GetComponent<Image>().color = new Color(63f / 255f, 63f / 255f, 63f / 255f);
        if (!GameStatus.canSkipStoreTutorial)
        {
            GameStatus.canSkipStoreTutorial = true;
        }
    }
    public bool canCloseStore = true;

    /// <summary>
    /// Loops forever on selectedItem, not on the argument, so SelectFrameSwitch must already have
    /// recorded the item. Knives swing to their stored Z angle plus 15 and back; other items pulse
    /// to 1.2 times their current scale.
    /// </summary>
    public void SelectAnimation(Transform parent)
    {
        switch (nowTag)
        {
            case NowStoreTag.Knife:
                LeanTween.rotateZ(selectedItem, selectedItemQ.eulerAngles.z + 15, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                break;
            default:
                LeanTween.scale(selectedItem, selectedItem.transform.localScale * 1.2f, 0.5f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
                break;
        }
    }

    /// <summary>
    /// Marks a cell as owned: it hides the price and clears the Image material, which returns it to
    /// the default UI material. When the item object has no Image of its own, child 1's Image is
    /// changed instead.
    /// </summary>
    public void SetSoldFrame(StoreView.FrameList frameList)
    {
        frameList.priceText.gameObject.SetActive(false);
        if(frameList.itemObj.GetComponent<Image>() != null)
        {
            frameList.itemObj.GetComponent<Image>().material = null;
        }
        else
        {
            frameList.itemObj.transform.GetChild(1).GetComponent<Image>().material = null;
        }
        
    }

    public Vector3 newTagPos;
    public Vector3 newTagShadowPos;

    /// <summary>
    /// Pulls the item out into the new-item group and enlarges it with fixed offsets, behind a
    /// rotating light and a banner naming it. After at least 3 seconds it shrinks back, returns to
    /// its cell and starts the selection animation with the select button.
    /// </summary>
    IEnumerator ShowNewItem(StoreView.FrameList obj)
    {

        // The screen is locked only during the 0.5 s enlarge and the 0.5 s return, and unlocked
        // while the item is on display.
        Scenes.ScreenLock(true);

        View.scrollView.StopMovement();
        View.newItemAnime.groupObj.SetActive(true);
        foreach (Transform child in View.newItemAnime.groupObj.transform)
        {
            child.gameObject.SetActive(true);
        }
        StartCoroutine("LightRotate", View.newItemAnime.lightObj.transform);
        
        Transform itemTransform = obj.itemObj.transform;
        Transform parent = itemTransform.parent;
        // The original offsets are saved so the shrink can tween back to them. The parent is saved
        // so the item can return to its own cell afterwards.
        obj.itemObj.transform.SetParent(View.newItemAnime.groupObj.transform);
        RectTransform objRectTransform = obj.itemObj.GetComponent<RectTransform>();
        Vector2 origOffsetMin = objRectTransform.offsetMin;
        Vector2 origOffsetMax = objRectTransform.offsetMax;
        float origOffX1 = origOffsetMin.x;
        float origOffY1 = origOffsetMin.y;
        float origOffX2 = origOffsetMax.x;
        float origOffY2 = origOffsetMax.y;
        objRectTransform.offsetMin = new Vector2(300f, 600f);
        objRectTransform.offsetMax = new Vector2(-300f, -510f);
        View.newItemAnime.bannerText.text = obj.itemObj.name;
        yield return new WaitForSeconds(0.5f);
        
        Scenes.ScreenLock(false);

        canHideNewItem = false;
        LeanTween.delayedCall(3, () =>
        {
            canHideNewItem = true;
        });
        yield return new WaitUntil(() =>
        {
            return canHideNewItem;
        });

        Scenes.ScreenLock(true);
        // Each of the four value tweens writes a single offset component and reads the other
        // component live, so the four run side by side without overwriting each other, all over
        // 0.25 s.
        LeanTween.value(obj.itemObj, (value1) => {
            objRectTransform.offsetMin = new Vector2(value1, objRectTransform.offsetMin.y);
        }, 300, origOffX1, 0.25f);
        LeanTween.value(obj.itemObj, (value2) => {
            objRectTransform.offsetMax = new Vector2(value2, objRectTransform.offsetMax.y);
        }, -300, origOffX2, 0.25f);
        LeanTween.value(obj.itemObj, (value3) => {
            objRectTransform.offsetMin = new Vector2(objRectTransform.offsetMin.x, value3);
        }, 600, origOffY1, 0.25f);
        LeanTween.value(obj.itemObj, (value4) => {
            objRectTransform.offsetMax = new Vector2(objRectTransform.offsetMax.x, value4);
        }, -510, origOffY2, 0.25f);
        StopCoroutine("LightRotate");
        // Hides everything in the group except the item, which is still in the group while it
        // shrinks back.
        foreach (Transform child in View.newItemAnime.groupObj.transform)
        {
            if (child.gameObject != obj.itemObj)
            {
                child.gameObject.SetActive(false);
            }
        }
        yield return new WaitForSeconds(0.5f);

        Scenes.ScreenLock(false);
        
        // Returned as the first child. The 0.5 s wait above lets the shrink finish before the
        // reparent.
        obj.itemObj.transform.SetParent(parent);
        obj.itemObj.transform.SetAsFirstSibling();
        View.newItemAnime.groupObj.SetActive(false);

        SelectAnimation(obj.self.transform);
        ShowSelectBtn();
    }

    /// <summary>
    /// Turns by 100 degrees per second around Z, scaled by frame time, so the speed does not depend
    /// on frame rate. It is stopped by name from ShowNewItem.
    /// </summary>
    IEnumerator LightRotate(Transform objTransform)
    {
        while(true)
        {
            objTransform.Rotate(0,0,Time.deltaTime*100);
            yield return WaitFor.EndOfFrame;
        }
    }
    /// <summary>
    /// Places the new tag 10 units left of and 40 units above its shadow. After 1 s it shows both,
    /// drops the tag to the shadow while shrinking to 0.5 in 0.4 s, then 0.5 s later rises 40 units
    /// and grows to 0.75 in 1.2 s. A 1.7 s delayed call repeats that drop and rise forever.
    /// </summary>
    public void TabTutorial()
    {
        LeanTween.cancel(View.newTag);
        LeanTween.cancel(View.newTagShadow);
        if (newTagShadowLPos == Vector3.zero)
        {
            newTagShadowLPos = View.newTagShadow.transform.localPosition;
        }
        else
        {
            View.newTagShadow.transform.localPosition = newTagShadowLPos;
        }
        View.newTag.transform.localPosition = View.newTagShadow.transform.localPosition - new Vector3(10f, -40f, 0f);
        LeanTween.delayedCall(1, () =>
        {
            // Each step checks for null because OpenStore can destroy the tag while these delayed
            // calls are still pending.
            if (View.newTag != null)
            {
                View.newTag.SetActive(true);
                View.newTagShadow.SetActive(true);
                LeanTween.moveLocalY(View.newTag, View.newTagShadow.transform.localPosition.y, 0.4f).setEase(LeanTweenType.easeInOutSine);
                LeanTween.scale(View.newTag, new Vector3(0.5f, 0.5f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
                LeanTween.scale(View.newTagShadow, new Vector3(0.5f, 0.5f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
                LeanTween.delayedCall(0.5f, () =>
                {
                    if (View.newTag != null)
                    {
                        LeanTween.moveLocalY(View.newTag, View.newTagShadow.transform.localPosition.y + 40f, 1.2f).setEase(LeanTweenType.easeInOutSine);
                        LeanTween.scale(View.newTag, new Vector3(0.75f, 0.75f, 1f), 1.2f).setEase(LeanTweenType.easeInOutSine);
                        LeanTween.scale(View.newTagShadow, new Vector3(0.75f, 0.75f, 1f), 1.2f).setEase(LeanTweenType.easeInOutSine);
                    }
                });
                LeanTween.delayedCall(1.7f, () =>
                {
                    if (View.newTag != null)
                    {
                        LeanTween.moveLocalY(View.newTag, View.newTagShadow.transform.localPosition.y, 0.4f).setEase(LeanTweenType.easeInOutSine);
                        LeanTween.scale(View.newTag, new Vector3(0.5f, 0.5f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
                        LeanTween.scale(View.newTagShadow, new Vector3(0.5f, 0.5f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
                        LeanTween.delayedCall(0.5f, () =>
                        {
                            if (View.newTag != null)
                            {
                                LeanTween.moveLocalY(View.newTag, View.newTagShadow.transform.localPosition.y + 40f, 1.2f).setEase(LeanTweenType.easeInOutSine);
                                LeanTween.scale(View.newTag, new Vector3(0.75f, 0.75f, 1f), 1.2f).setEase(LeanTweenType.easeInOutSine);
                                LeanTween.scale(View.newTagShadow, new Vector3(0.75f, 0.75f, 1f), 1.2f).setEase(LeanTweenType.easeInOutSine);
                            }
                        });
                    }
                }).setLoopPingPong(-1);
            }
        });
    }

    /// <summary>
    /// Marks the store as not showing at once, but waits for any name-text slide to end before
    /// touching the UI. The frame chosen on each tab is applied to the game model and the usage
    /// timer starts on the current tab's clicked frame. The panel then slides out and the store's
    /// children are deactivated, unless a fruit change restarts the stage instead.
    /// </summary>
    IEnumerator CloseStore()
    {
        GameStatus.isStoreShowing = false;
        yield return new WaitUntil(() =>
        {
            return canCloseStore;
        });

        Scenes.ScreenLock(true);
        GameScene.instance.MainCanvas.gameObject.SetActive(true);
        GameScene.instance.RotateCanvas.gameObject.SetActive(true);
        GameScene.instance.wallCanvas.gameObject.SetActive(true);
        LeanTween.cancel(View.itemNameText.gameObject);
        HideBtn();
        // The same one-above offset as in Init: a stored order of 3 selects model index 2.
        GameScene.model.DirectSetFruit(TechMgr.Datastore.GameDb.selectedFruitFrame - 1);
        GameScene.model.DirectSetKnife(TechMgr.Datastore.GameDb.selectedKnifeFrame - 1);
        GameScene.model.DirectSetWall(TechMgr.Datastore.GameDb.selectedWallFrame - 1);
        yield return WaitFor.s0_1;
        StopCoroutine("StoreSessionTimer");
        // Only the current tab's clicked frame starts counting usage. Clicks on the other tabs in
        // this session are not timed.
        switch(nowTag)
        {
            case NowStoreTag.Fruit:
                StartCoroutine("FrameUsedTimer", TechMgr.Datastore.GameDb.fruitFrameDataList[clickedNowFrameOrder]);
                break;
            case NowStoreTag.Knife:
                StartCoroutine("FrameUsedTimer", TechMgr.Datastore.GameDb.knifeFrameDataList[clickedNowFrameOrder]);
                break;
            case NowStoreTag.Wall:
                StartCoroutine("FrameUsedTimer", TechMgr.Datastore.GameDb.wallFrameDataList[clickedNowFrameOrder]);
                break;
        }
        View.panel.GetComponent<RectTransform>().pivot = new Vector2(1.5f, 0.5f);
        // When the fruit changed, NewStage is restarted with false and this branch does no unlock,
        // resume or canvas cleanup; those are left to the stage flow. The other branch does that
        // cleanup itself.
        if (GameModel.isFruitChange)
        {
            GameScene.model.StopCoroutine("NewStage");
            GameScene.model.StartCoroutine("NewStage", false);
            LeanTween.moveLocalX(View.panel, 0f, 0.5f).setEase(LeanTweenType.easeInOutCubic);
        }
        else
        {
            if(GameScene.model.isTextShowing)
            {
                // Decrements riskyCount when the game model's text is showing.
                GameScene.model.riskyCount--;
            }
            LeanTween.moveLocalX(View.panel, 0f, 0.5f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
            {
                Scenes.ScreenLock(false);
                if (!GameStatus.isFail)
                {
                    // Rotation and timing come back only when the game is not in a failed state.
                    GameStatus.canRotate = true;
                    GameStatus.canTiming = true;
                }
                foreach (Transform obj in GameScene.instance.StoreCanvas.transform.GetChild(0))
                {
                    //おかしなグループ内をすべてSetActive(false)にする
                    //処理前は一気に見えることが無い用にViewを初期化する
                    if (obj.name != "Enter Button" && obj.name != "New Item Anime")
                    {
                        obj.gameObject.SetActive(false);
                    }
                }
                foreach (Transform obj in GameScene.instance.StoreCanvas.transform)
                {
                    //おかしなグループ内をすべてSetActive(false)にする
                    //処理前は一気に見えることが無い用にViewを初期化する
                    if (obj.name != "Panel" && obj.name != "Coin Group" && obj.name != "Reminder Group" && obj.name != "New Tag")
                    {
                        obj.gameObject.SetActive(false);
                    }
                }
            });
            // Resumes the game and sets the scene back to Game after 0.5 s, the same length as the
            // panel slide.
            LeanTween.delayedCall(0.5f, () =>
            {
                GameScene.model.ResumeAll();
                GameStatus.stayInScene = StayInScene.Game;
            });
        }
        // The reverse of the opening header tween: the top offset runs from 0 to 360 over 0.5 s.
        // The group is deactivated after 0.25 s, partway through that tween.
        LeanTween.value(View.topGroup, (value) => {
            View.topGroup.GetComponent<RectTransform>().offsetMax = new Vector2(0, value);
        }, 0f, 360f, 0.5f).setEase(LeanTweenType.easeOutCubic);
        IapManager.instance.btn.GetComponent<Image>().color = GameScene.view.UITextColor;

        yield return new WaitForSeconds(0.25f);
        View.topGroup.SetActive(false);
        GameScene.view.coinText.color = GameScene.view.UITextColor;

        // Puts the tag back at its captured Y position and hides it, so the next OpenStore starts
        // from the rest position.
        if(View.newTag != null)
        {
            LeanTween.cancel(View.newTag);
            LeanTween.cancel(View.newTagShadow);
            LeanTween.cancel(View.newTag);
            LeanTween.cancel(View.newTagShadow);

            View.newTag.transform.position = new Vector3(View.newTag.transform.position.x, newTagPos.y, 0);
            View.newTagShadow.transform.position = new Vector3(View.newTagShadow.transform.position.x, newTagShadowPos.y, 0);
            View.newTag.SetActive(false);
            View.newTagShadow.SetActive(false);
        }

        // Cancels the tab hint bounces that the nowTag setter scheduled, so they do not keep
        // firing while the game runs.
        LeanTween.cancel(View.storeTab[0].tabObj);
        View.storeTab[0].tabTransform.localScale = Vector3.one;
        LeanTween.cancel(View.storeTab[1].tabObj);
        View.storeTab[1].tabTransform.localScale = Vector3.one;
        LeanTween.cancel(View.storeTab[2].tabObj);
        View.storeTab[2].tabTransform.localScale = Vector3.one;
        // The same held-count test as in Init fades out the dialog box and its text in 0.1 s.
        if (TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount <= 3)
        {
            LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0f, 0.1f);
            LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0f, 0.1f);
        }
        // Stops the worm coroutine, cancels all its delayed calls through the button they are
        // bound to, and hides every worm frame.
        StopCoroutine("WormAnimation");
        LeanTween.cancel(View.wormFreeCoinBtn);
        View.wormFreeCoinBtn.SetActive(false);
        for(int i=0; i<View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }
        if(TechMgr.Datastore.GameDb.canShowStoreTutorial)
        {
            TechMgr.Datastore.GameDb.canShowStoreTutorial = false;
        }
    }
    #region Ad Video Method

    /// <summary>
    /// Shows a rewarded video if the ad system has one ready; otherwise it shows an alert with an
    /// Okay button.
    /// </summary>
    public void ShowAdVideo()
    {
        if (TechMgr.Ad.HasVideo())
        {
            TechMgr.Ad.ShowVideo();
        }
        else
        {
            Alert.instance.Show("Video Unavailable",
                                "Video is unavailable for now.\nPlease try again later.",
                                "Okay", null);
        }
    }

    /// <summary>
    /// Logs a worm showing against the current session index, which is Count - 1, and the app time.
    /// It then plays a frame sequence: frame 0 to 1 at 0.1 s, to 2 at 0.2 s and to 3 at 0.4 s.
    /// Every 3 s frames 4, 5, 4 and 3 follow. It waits for GameStatus.canEndWormAnimation before
    /// playing the exit.
    /// </summary>
    IEnumerator WormAnimation()
    {
        TechMgr.Datastore.GameDb.wormSession.Add(new WormSession
        {
            showOnAppTime = TechMgr.Stats.AccumAppTimeInSeconds,
            showOnStoreSession = TechMgr.Datastore.GameDb.storeSessionList.Count - 1
        });
        View.wormFreeCoinBtn.SetActive(true);
        View.wormList[0].SetActive(true);
        for(int i=1; i<View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }
        // Every delayed call is bound to wormFreeCoinBtn, so one cancel on that object stops the
        // whole chain, including the looping 3 s call.
        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
        {
            View.wormList[0].SetActive(false);
            View.wormList[1].SetActive(true);
            LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
            {
                View.wormList[1].SetActive(false);
                View.wormList[2].SetActive(true);
                LeanTween.delayedCall(View.wormFreeCoinBtn, 0.2f, () =>
                {
                    View.wormList[2].SetActive(false);
                    View.wormList[3].SetActive(true);
                });
            });
            LeanTween.delayedCall(View.wormFreeCoinBtn, 3f, () =>
            {
                View.wormList[3].SetActive(false);
                View.wormList[4].SetActive(true);
                LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
                {
                    View.wormList[4].SetActive(false);
                    View.wormList[5].SetActive(true);
                    LeanTween.delayedCall(View.wormFreeCoinBtn, 1f, () =>
                    {
                        View.wormList[5].SetActive(false);
                        View.wormList[4].SetActive(true);
                        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.1f, () =>
                        {
                            View.wormList[4].SetActive(false);
                            View.wormList[3].SetActive(true);
                        });
                    });
                });
            }).setLoopPingPong(-1);
        });
        // The flag is set elsewhere and reset to false right after, so the next worm waits for a
        // fresh signal.
        yield return new WaitUntil(() =>
        {
            return GameStatus.canEndWormAnimation;
        });
        Scenes.ScreenLock(true);
        GameStatus.canEndWormAnimation = false;
        LeanTween.cancel(View.wormFreeCoinBtn);
        for (int i = 0; i < View.wormList.Count; i++)
        {
            View.wormList[i].SetActive(false);
        }
        // The exit reverses the entry: frame 1 for 0.5 s, then frame 0 for 0.25 s. The button is
        // then hidden and the screen unlocked.
        View.wormList[1].SetActive(true);
        LeanTween.delayedCall(View.wormFreeCoinBtn, 0.5f, () =>
        {
            View.wormList[1].SetActive(false);
            View.wormList[0].SetActive(true);
            LeanTween.delayedCall(View.wormFreeCoinBtn, 0.25f, () =>
            {
                View.wormList[0].SetActive(false);
                View.wormFreeCoinBtn.SetActive(false);
                Scenes.ScreenLock(false);
            });
        });
    }
    #endregion
}
