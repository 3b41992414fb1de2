/*
 * Builds the store screen's three item grids (fruit, knife, wall) and prices them. InitStore sizes
 * the grid cells to the screen. It then handles each category in turn: it sets nowTag, which
 * repoints nowPanelTransform and nowItemList, and walks that category's frames. For each frame it
 * creates any missing frame box, fills the frame entry through SetFrameBase, adds an item prefab
 * with its sprites, and applies the sold or locked look and rank badge through SetSold and
 * SetFrameTag. ResortItem then sets display order and tiered prices and feeds totals and locked
 * prices into the shared StoreModel, while sold flags and hold counts are read from
 * TechMgr.Datastore.GameDb according to the current tag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreView : MonoBehaviour
{

    #region Vars
    /// <summary>
    /// Tab data; tabTransform is cached from tabObj in InitStore instead of being set in the
    /// Inspector.
    /// </summary>
    [Serializable] public class StoreTab
    {
        public GameObject tabObj;
        [HideInInspector] public Transform tabTransform;
        public GameObject baseObj;
        public Text tagText;
    }

    [HeaderAttribute("Panel")]
    public GameObject panel;
    public StoreTab[] storeTab;
    public GameObject newTag;
    public GameObject newTagShadow;
    public Color selectTabColor;

    [HeaderAttribute("-ScrollView")]
    public ScrollRect scrollView;

    public GameObject fruitPanel;
    [HideInInspector] public Transform fruitPanelTransform;
    [HideInInspector] public RectTransform fruitPanelRT;
    public List<FrameList> fruitFrameList = new List<FrameList>();

    public GameObject knifePanel;
    [HideInInspector] public Transform knifePanelTransform;
    [HideInInspector] public RectTransform knifePanelRT;
    public List<FrameList> knifeFrameList = new List<FrameList>();

    public GameObject wallPanel;
    [HideInInspector] public Transform wallPanelTransform;
    [HideInInspector] public RectTransform wallPanelRT;
    public List<FrameList> wallFrameList = new List<FrameList>();

    public GameObject selectFrameObj;
    public Transform selectFrameTransform;
    public RectTransform selectFrameRectTransform;
    /// <summary>
    /// Starts at 280, but InitStore replaces it with the screen-scaled cell width that all three
    /// grids share.
    /// </summary>
    [HideInInspector] public float fixedCellSizeX = 280f;
    public GameObject selectBase;

    /// <summary>
    /// One set of rank and hot badge objects per category; SetFrameTag moves each badge onto the
    /// frame whose tag names it.
    /// </summary>
    [Serializable]
    public class FrameTag
    {
        public GameObject no1;
        public GameObject no2;
        public GameObject no3;
        public GameObject hot;
    }

    public FrameTag fruitFrameTag;
    public FrameTag knifeFrameTag;
    public FrameTag wallFrameTag;

    [SpaceAttribute]
    public GameObject enterBtn;

    public GameObject noticeObj;
    [HideInInspector] public RectTransform noticeRT;
    /// <summary>
    /// Starting local positions of the notice and its shadow, captured in InitStore.
    /// </summary>
    [HideInInspector] public Vector3 noticeLPos;
    public GameObject noticeShadowObj;
    [HideInInspector] public RectTransform noticeShadowRT;
    [HideInInspector] public Vector3 noticeShadowLPos;
    public Text noticeText;

    [Serializable]
    public class NewItemAnime
    {
        public GameObject groupObj;
        public GameObject lightObj;
        public Text bannerText;
    }

    public NewItemAnime newItemAnime;

    public GameObject itemNameLineObj;
    public Text itemNameText;

    public GameObject SelectBtnGroupObj;
    public GameObject BuyBtnGroupObj;

    public GameObject dialogBox;
    public GameObject dialogText;
    public GameObject tick;

    [HeaderAttribute("TopGroup")]
    public GameObject topGroup;
    public GameObject coinBase;

    [HeaderAttribute("Resources")]
    public Material LockItemMaterial;
    public Material LockItemWallMaterial;
    public List<Sprite> wallItemSetList;
    public GameObject frameBoxDefaultObj;
    public GameObject fruitItemDefaultObj;
    public GameObject knifeItemDefaultObj;
    public GameObject wallItemDefaultObj;
    public GameObject itemBossView;
    public GameObject itemBossViewObj;
    /// <summary>
    /// Panel and item list of the category being built or shown; only the nowTag setter reassigns
    /// them.
    /// </summary>
    private Transform nowPanelTransform;
    private List<FrameList> nowItemList;


    public GameObject wormFreeCoinBtn;

    public List<GameObject> wormList;

    public GameObject btnNotice;



    /// <summary>
    /// Model and controller live on GameScene, so every reader of these properties gets the same
    /// instances.
    /// </summary>
    private StoreModel Model { get { return GameScene.storeModel; } set { GameScene.storeModel = value; } }
    private StoreController Ctrl { get { return GameScene.storeCtrl; } set { GameScene.storeCtrl = value; } }

    /// <summary>
    /// Setting the tag also repoints nowPanelTransform and nowItemList, so it must happen before
    /// SetNewFrameBox or SetFrameBase run for a category.
    /// </summary>
    private NowStoreTag nowTag
    {
        get { return Model.nowTag; }
        set
        {
            Model.nowTag = value;

            switch (Model.nowTag)
            {
                case NowStoreTag.Fruit:
                    nowPanelTransform = fruitPanelTransform;
                    nowItemList = OGTuner.globalParam.fruitItemList;
                    break;
                case NowStoreTag.Knife:
                    nowPanelTransform = knifePanelTransform;
                    nowItemList = OGTuner.globalParam.knifeItemList;
                    break;
                case NowStoreTag.Wall:
                    nowPanelTransform = wallPanelTransform;
                    nowItemList = OGTuner.globalParam.wallItemList;
                    break;
            }
        }
    }

    /// <summary>
    /// Routes to the saved sold flags of the current category; any tag other than Fruit or Knife
    /// reads the wall list, while the setter writes only for the three named tags.
    /// </summary>
    private List<bool> isSoldNowFrame
    {
        get
        {
            switch (Model.nowTag)
            {
                case NowStoreTag.Fruit:
                    return TechMgr.Datastore.GameDb.isSoldFruitFrame;
                case NowStoreTag.Knife:
                    return TechMgr.Datastore.GameDb.isSoldKnifeFrame;
                default:
                    return TechMgr.Datastore.GameDb.isSoldWallFrame;
            }
        }
        set
        {
            switch (Model.nowTag)
            {
                case NowStoreTag.Fruit:
                    TechMgr.Datastore.GameDb.isSoldFruitFrame = value;
                    break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.isSoldKnifeFrame = value;
                    break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.isSoldWallFrame = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Same routing as isSoldNowFrame, applied to the saved hold count of the current category.
    /// </summary>
    private int holdNowItemCount
    {
        get
        {
            switch (Model.nowTag)
            {
                case NowStoreTag.Fruit:
                    return TechMgr.Datastore.GameDb.holdFruitCount;
                case NowStoreTag.Knife:
                    return TechMgr.Datastore.GameDb.holdKnifeCount;
                default:
                    return TechMgr.Datastore.GameDb.holdWallCount;
            }
        }
        set
        {
            switch (Model.nowTag)
            {
                case NowStoreTag.Fruit:
                    TechMgr.Datastore.GameDb.holdFruitCount = value;
                    break;
                case NowStoreTag.Knife:
                    TechMgr.Datastore.GameDb.holdKnifeCount = value;
                    break;
                case NowStoreTag.Wall:
                    TechMgr.Datastore.GameDb.holdWallCount = value;
                    break;
            }
        }
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Activates all three panels while their frames are built, fills every category, then leaves
    /// only the fruit panel visible and scrollable.
    /// </summary>
    public void InitStore()
    {
        #region Initialize a bunch of things
        panel.SetActive(true);

        fruitPanel.SetActive(true);
        knifePanel.SetActive(true);
        wallPanel.SetActive(true);

        fruitPanelTransform = fruitPanel.transform;
        knifePanelTransform = knifePanel.transform;
        wallPanelTransform = wallPanel.transform;

        fruitPanelRT = fruitPanel.GetComponent<RectTransform>();
        knifePanelRT = knifePanel.GetComponent<RectTransform>();
        wallPanelRT = wallPanel.GetComponent<RectTransform>();

        selectFrameTransform = selectFrameObj.transform;
        selectFrameRectTransform = selectFrameObj.GetComponent<RectTransform>();

        noticeRT = noticeObj.GetComponent<RectTransform>();
        noticeShadowRT = noticeShadowObj.GetComponent<RectTransform>();

        noticeLPos = noticeRT.localPosition;
        noticeShadowLPos = noticeShadowRT.localPosition;

        // Collects the boss overlays that SetFrameBase creates for knife frames.
        itemBossViewList = new List<GameObject>();
        #endregion

        #region Frame Size and ContentSize Mgr
        // Scales the layout cell width by how the screen's width-to-height ratio compares with the
        // default canvas ratio; a 280 cell on a screen 10% wider in ratio than the default becomes
        // 308, and square cells of that size go to all three grids.
        fixedCellSizeX = fruitPanel.GetComponent<GridLayoutGroup>().cellSize.x * (((float)Screen.width / (float)Screen.height) / (GameStatus.canvasDefaultWidth / GameStatus.canvasDefaultHeight));

        Vector2 size = new Vector2(fixedCellSizeX, fixedCellSizeX);
        fruitPanel.GetComponent<GridLayoutGroup>().cellSize = size;
        knifePanel.GetComponent<GridLayoutGroup>().cellSize = size;
        wallPanel.GetComponent<GridLayoutGroup>().cellSize = size;

        // Stretches each content panel downward to fit its rows, each one cell plus 60 of spacing;
        // with a 280 cell a row is 340, so the fruit and wall panels reach 1700 below and the
        // knife panel, with ten rows, 3400.
        fruitPanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, -(fixedCellSizeX + 60) * 5);
        knifePanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, -(fixedCellSizeX + 60) * 10);
        wallPanel.GetComponent<RectTransform>().offsetMin = new Vector2(0, -(fixedCellSizeX + 60) * 5);
        #endregion

        #region TabGroup
        for (int i = 0; i < storeTab.Length; i++)
        {
            storeTab[i].tabTransform = storeTab[i].tabObj.transform;
        }
        #endregion

        Model.Init();

        #region Visual info setting
        // Item lists line up with frame numbers, and frame 0 carries no item, so the saved wall
        // order is looked up one entry further on; a light wall gets black UI text, any other
        // white.
        if (OGTuner.globalParam.wallItemList[TechMgr.Datastore.GameDb.nowWallOrder + 1].isLight)
        {
            GameScene.view.UITextColor = Color.black;
        }
        else
        {
            GameScene.view.UITextColor = Color.white;
        }
        #endregion

        nowTag = NowStoreTag.Fruit; // 수박 물품 리스트는 nowItemList
        // Frame 0 exists in every category but gets no item; frames 1 to Count use targetSetList[i
        // - 1]. The first three frame boxes must already be children of the panel, because new
        // boxes are only made for i > 2, before SetFrameBase reads child i.
        for (int i = 0; i < GameScene.view.targetSetList.Count + 1; i++)
        {
            fruitFrameList.Add(new FrameList());
            if (i > 2) SetNewFrameBox(i);
            if (i != 0)
            {
                // SetFrameBase fills Model.nowFrameList[i], and the next line reads
                // fruitFrameList[i].self, so the two must hold the same entries while nowTag is
                // Fruit.
                SetFrameBase(i);// Frame Base Set; button, Price Group
                fruitFrameList[i].itemObj = Instantiate(fruitItemDefaultObj, fruitFrameList[i].self.transform).gameObject;
                // Child 1 of the item prefab shows the main sprite and child 0 the shadow; making
                // the item the first sibling draws it beneath the frame's price text and badges.
                fruitFrameList[i].itemObj.transform.GetChild(1).GetComponent<Image>().sprite = GameScene.view.targetSetList[i - 1].mainSprite;
                fruitFrameList[i].itemObj.transform.GetChild(1).name = GameScene.view.targetSetList[i - 1].mainSprite.name;
                fruitFrameList[i].itemObj.transform.SetAsFirstSibling();
                fruitFrameList[i].itemObj.name = fruitFrameList[i].sku;
                fruitFrameList[i].order = i;
                if (GameScene.view.targetSetList[i - 1].shadowSprite != null)
                {
                    fruitFrameList[i].itemObj.transform.GetChild(0).GetComponent<Image>().sprite = GameScene.view.targetSetList[i - 1].shadowSprite;
                }
                SetSold(i);
                // Locked fruits are renamed after SetSold, replacing the sku name set above.
                if (!fruitFrameList[i].isSold)
                {
                    fruitFrameList[i].itemObj.name = "Mysterious";
                }
            }
            SetFrameTag(fruitFrameList[i], fruitFrameTag);
        }

        nowTag = NowStoreTag.Knife; // 나이프 물품 리스트는 nowItemList
        // sId picks the knife set and cId its color, so every three frames move on one set. Frames
        // 1, 2 and 3 use set 0 colors 0, 1 and 2, and frame 4 starts set 1. Frames divisible by
        // three therefore land on a set's last color, the slot that SetFrameBase and SetSold treat
        // as the boss item.
        int sId = 0;
        int cId = 0;
        // Three frames per knife set, plus the empty frame 0.
        for (int i = 0; i < GameScene.view.knifeSetList.Count * 3 + 1; i++)
        {
            knifeFrameList.Add(new FrameList());
            if (i > 2) SetNewFrameBox(i);
            if (i != 0)
            {
                #region Set Frames(self, itemObj, color order)
                SetFrameBase(i);// Frame Base Set; button, Price Group
                knifeFrameList[i].itemObj = Instantiate(knifeItemDefaultObj, knifeFrameList[i].self.transform).gameObject;
                knifeFrameList[i].itemObj.transform.GetChild(1).GetComponent<Image>().sprite = GameScene.view.knifeSetList[sId].color[cId].GetComponent<SpriteRenderer>().sprite;
                knifeFrameList[i].itemObj.transform.GetChild(1).name = knifeFrameList[i].sku;
                knifeFrameList[i].itemObj.transform.SetAsFirstSibling();
                knifeFrameList[i].itemObj.name = knifeFrameList[i].sku;
                knifeFrameList[i].order = i;
                // The shadow belongs to the set, so all three colors of a set share it.
                if (GameScene.view.knifeSetList[sId].shadow.GetComponent<SpriteRenderer>().sprite != null)
                {
                    knifeFrameList[i].itemObj.transform.GetChild(0).GetComponent<Image>().sprite = GameScene.view.knifeSetList[sId].shadow.GetComponent<SpriteRenderer>().sprite;
                }
                #endregion

                SetSold(i);

                cId++;
                if (cId > 2)
                {
                    cId = 0;
                    sId++;
                }
            }
            SetFrameTag(knifeFrameList[i], knifeFrameTag);
        }

        nowTag = NowStoreTag.Wall; // 벽지 물품 리스트는 nowItemList
        // Wall sprites come from wallItemSetList, which needs at least as many entries as
        // wallSetList has.
        for (int i = 0; i < GameScene.view.wallSetList.Count + 1; i++)
        {
            wallFrameList.Add(new FrameList());
            if (i > 2) SetNewFrameBox(i);
            if (i != 0)
            {
                SetFrameBase(i);// Frame Base Set; button, Price Group
                wallFrameList[i].itemObj = Instantiate(wallItemDefaultObj, wallFrameList[i].self.transform).gameObject;
                wallFrameList[i].itemObj.GetComponent<Image>().sprite = wallItemSetList[i - 1];
                // This sprite name is replaced by the sku two lines below.
                wallFrameList[i].itemObj.name = wallItemSetList[i-1].name;
                wallFrameList[i].itemObj.transform.SetAsFirstSibling();
                wallFrameList[i].itemObj.name = wallFrameList[i].sku;
                wallFrameList[i].order = i;
                // SetSold chooses the wall lock material when the item object has at most one
                // child.
                SetSold(i);
            }
            SetFrameTag(wallFrameList[i], wallFrameTag);
        }

        #region BaseVarSetting
        // Leaves the fruit tab as the starting view; the scroll view must point at the visible
        // panel's RectTransform to scroll it.
        nowTag = NowStoreTag.Fruit;
        fruitPanel.SetActive(true);
        knifePanel.SetActive(false);
        wallPanel.SetActive(false);
        scrollView.content = fruitPanelRT;
        #endregion
        
        // Runs after every frame exists, since ResortItem reorders and reprices by fixed frame
        // numbers.
        ResortItem();

        // Ascending, so the cheapest locked price comes first.
        Model.lockedItemPriceList.Sort();

        #region CoinSetting
        // Copies the saved coin balance into the game model.
        GameScene.model.coinHoldCount = TechMgr.Datastore.GameDb.coinHoldCount;
        #endregion
    }

    /// <summary>
    /// Each call moves one frame to the end of its panel, so the call order becomes the display
    /// order, and the price rises with position. The counter is reset per category, so each grid
    /// starts at the base price. Frames 1 to 14 for fruit, 1 to 30 for knives and 1 to 15 for walls
    /// each appear exactly once. Frame 0 is never moved and stays first.
    /// </summary>
    private void ResortItem()
    {
        itemPriceAreaCount = 0;
        ResetItemOrder(fruitFrameList, 1);
        ResetItemOrder(fruitFrameList, 7);
        ResetItemOrder(fruitFrameList, 10);
        ResetItemOrder(fruitFrameList, 12);
        ResetItemOrder(fruitFrameList, 9);
        ResetItemOrder(fruitFrameList, 4);
        ResetItemOrder(fruitFrameList, 5);
        ResetItemOrder(fruitFrameList, 13);
        ResetItemOrder(fruitFrameList, 8);
        ResetItemOrder(fruitFrameList, 6);
        ResetItemOrder(fruitFrameList, 3);
        ResetItemOrder(fruitFrameList, 2);
        ResetItemOrder(fruitFrameList, 14);
        ResetItemOrder(fruitFrameList, 11);
        #region Knife
        // Knives move in groups of three so that each set's colors stay side by side.
        itemPriceAreaCount = 0;
        ResetItemOrder(knifeFrameList, 1);
        ResetItemOrder(knifeFrameList, 2);
        ResetItemOrder(knifeFrameList, 3);
        ResetItemOrder(knifeFrameList, 7);
        ResetItemOrder(knifeFrameList, 8);
        ResetItemOrder(knifeFrameList, 9);
        ResetItemOrder(knifeFrameList, 10);
        ResetItemOrder(knifeFrameList, 11);
        ResetItemOrder(knifeFrameList, 12);
        ResetItemOrder(knifeFrameList, 19);
        ResetItemOrder(knifeFrameList, 20);
        ResetItemOrder(knifeFrameList, 21);
        ResetItemOrder(knifeFrameList, 25);
        ResetItemOrder(knifeFrameList, 26);
        ResetItemOrder(knifeFrameList, 27);
        ResetItemOrder(knifeFrameList, 4);
        ResetItemOrder(knifeFrameList, 5);
        ResetItemOrder(knifeFrameList, 6);
        ResetItemOrder(knifeFrameList, 22);
        ResetItemOrder(knifeFrameList, 23);
        ResetItemOrder(knifeFrameList, 24);
        ResetItemOrder(knifeFrameList, 16);
        ResetItemOrder(knifeFrameList, 17);
        ResetItemOrder(knifeFrameList, 18);
        ResetItemOrder(knifeFrameList, 13);
        ResetItemOrder(knifeFrameList, 14);
        ResetItemOrder(knifeFrameList, 15);
        ResetItemOrder(knifeFrameList, 28);
        ResetItemOrder(knifeFrameList, 29);
        ResetItemOrder(knifeFrameList, 30);
        #endregion
        itemPriceAreaCount = 0;
        ResetItemOrder(wallFrameList, 1);
        ResetItemOrder(wallFrameList, 6);
        ResetItemOrder(wallFrameList, 8);
        ResetItemOrder(wallFrameList, 11);
        ResetItemOrder(wallFrameList, 7);
        ResetItemOrder(wallFrameList, 3);
        ResetItemOrder(wallFrameList, 9);
        ResetItemOrder(wallFrameList, 13);
        ResetItemOrder(wallFrameList, 15);
        ResetItemOrder(wallFrameList, 5);
        ResetItemOrder(wallFrameList, 12);
        ResetItemOrder(wallFrameList, 2);
        ResetItemOrder(wallFrameList, 10);
        ResetItemOrder(wallFrameList, 4);
        ResetItemOrder(wallFrameList, 14);

    }

    private void ResetItemOrder(List<FrameList> frameList, int oldOrder)
    {
        frameList[oldOrder].self.transform.SetAsLastSibling();
        // The price depends on the position in the sorted order rather than on the item list,
        // adding 10 for every three items placed before it. With a base of 100, positions 0 to 2
        // cost 100, 3 to 5 cost 110 and position 13 costs 140. This overwrites the price that
        // SetFrameBase copied from the item list.
        frameList[oldOrder].price = (int)(TechMgr.Remote.Config.StoreBasePrice + System.Math.Floor((float)itemPriceAreaCount / 3) * 10);
        itemPriceAreaCount ++;
        frameList[oldOrder].priceText.text = frameList[oldOrder].price.ToString();
        #region Setting Counting Logic
        // These totals accumulate across all three categories.
        Model.totalItemPrice += frameList[oldOrder].price;
        Model.totalItemCount++;
        #endregion
        #region Add Unlock Price Area List
        // Only locked items add their price to the locked price list.
        if (!frameList[oldOrder].isSold)
        {
            Model.lockedItemPriceList.Add(frameList[oldOrder].price);
        }
        #endregion
    }

    /// <summary>
    /// Links panel child i to frame entry i. The button reports i to the controller, and sku,
    /// price, sold flag and tag are copied from the current item list and the saved sold flags.
    /// Frame 0 gets no price text.
    /// </summary>
    private void SetFrameBase(int i)
    {
        #region Button Add Listener
        int triggerInt = i;
        nowPanelTransform.GetChild(i).GetComponent<Button>().onClick.AddListener(() =>
        {
            Ctrl.OnFrameDown(triggerInt);
        });
        #endregion
        #region Frame 계열 변수 관리
        Model.nowFrameList[i].self = nowPanelTransform.GetChild(i).gameObject;
        Model.nowFrameList[i].sku = nowItemList[i].sku;
        Model.nowFrameList[i].price = nowItemList[i].price;
        Model.nowFrameList[i].isSold = isSoldNowFrame[i];
        Model.nowFrameList[i].tag = nowItemList[i].tag;
        if (i != 0) Model.nowFrameList[i].priceText = nowPanelTransform.GetChild(i).GetChild(1).GetComponent<Text>();
        #endregion

        #region BossItem Setting
        // Every third knife frame is a boss item. Its saved sold flag is ignored, and only the
        // matching bossRewardUnlockList entry can unlock it. The frame's position in
        // bossKnifeOrders is that index, so frame 21 reads entry 3.
        if (nowTag == NowStoreTag.Knife && i % 3 == 0)
        {
            Model.nowFrameList[i].isSold = false;
            List<int> bossKnifeOrders = new List<int>() { 3, 9, 12, 21, 27, 6, 24, 18, 15, 30 };
            for (int j = 0; j < bossKnifeOrders.Count; j++)
            {
                if (i == bossKnifeOrders[j])
                {
                    Model.nowFrameList[i].isSold = TechMgr.Datastore.GameDb.bossRewardUnlockList[j];
                    break;
                }
            }
            // Each boss frame gets an overlay, appended to itemBossViewList so that the newest one
            // can be edited below.
            itemBossViewList.Add(Instantiate(itemBossViewObj, Model.nowFrameList[i].self.transform));

            if (!Model.nowFrameList[i].isSold)
            {
                // A locked boss item's overlay shows a stage number. The switch maps i / 3 to the
                // frame's position in bossKnifeOrders plus one: frame 21 gives 7, so showStage is
                // 4 and the label reads BossShowInStageNumList[3], the same index as its unlock
                // flag. The value is printed with three digits, so 7 shows as 007.
                int showStage = 0;
                switch (i / 3)
                {
                    case 1:
                        showStage = 1;
                        break;
                    case 2:
                        showStage = 6;
                        break;
                    case 3:
                        showStage = 2;
                        break;
                    case 4:
                        showStage = 3;
                        break;
                    case 5:
                        showStage = 9;
                        break;
                    case 6:
                        showStage = 8;
                        break;
                    case 7:
                        showStage = 4;
                        break;
                    case 8:
                        showStage = 7;
                        break;
                    case 9:
                        showStage = 5;
                        break;
                    case 10:
                        showStage = 10;
                        break;
                    default:
                        break;
                }
                itemBossViewList[itemBossViewList.Count - 1].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = OGTuner.globalParam.BossShowInStageNumList[showStage - 1].ToString("000");
            }
            else
            {
                // Unlocked boss items hide their overlay.
                itemBossViewList[itemBossViewList.Count - 1].SetActive(false);
            }
        }
        #endregion
    }

    /// <summary>
    /// Appends frame box i to the current panel; frame 0 never gets a new one.
    /// </summary>
    private void SetNewFrameBox(int i)
    {
        if (i != 0)
        {
            var b = Instantiate(frameBoxDefaultObj, nowPanelTransform).gameObject;
            b.name = "Frame " + i.ToString();
        }
    }

    /// <summary>
    /// Sold frames are handed to the model; locked ones get a lock material. Items with more than
    /// one child take it on the main sprite at child 1, and others on their own Image, as wall
    /// items do.
    /// </summary>
    private void SetSold(int i)
    {
        if (Model.nowFrameList[i].isSold) Model.SetSoldFrame(Model.nowFrameList[i]);
        else
        {
            if (Model.nowFrameList[i].itemObj.transform.childCount > 1)
            {
                Model.nowFrameList[i].itemObj.transform.GetChild(1).GetComponent<Image>().material = LockItemMaterial;
            }
            else
            {
                Model.nowFrameList[i].itemObj.GetComponent<Image>().material = LockItemWallMaterial;
            }


            #region Knife BossItem
            // Locked boss knives unlock through bossRewardUnlockList rather than a price, so their
            // price text is hidden.
            if (nowTag == NowStoreTag.Knife && i % 3 == 0)
            {
                Model.nowFrameList[i].priceText.gameObject.SetActive(false);
            }
            #endregion
        }
    }

    /// <summary>
    /// Turns a frame into an empty placeholder with an out-of-reach price; it needs priceText,
    /// which SetFrameBase assigns only to frames other than 0.
    /// </summary>
    private void SetNull(int i)
    {
        Model.nowFrameList[i].sku = "Null";
        Model.nowFrameList[i].price = 99999;
        Model.nowFrameList[i].isSold = false;
        Model.nowFrameList[i].priceText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Each badge is a single shared object, so reparenting moves it, and if two frames carry the
    /// same tag the later call wins. Zeroed offsets fit the badge to its anchors inside the new
    /// frame. Any other tag, including frame 0's unset one, gets no badge.
    /// </summary>
    private void SetFrameTag(FrameList frameList, FrameTag frameTag)
    {
        RectTransform setTag = null;
        switch (frameList.tag)
        {
            case "hot":
                frameTag.hot.transform.SetParent(frameList.self.transform);
                setTag = frameTag.hot.GetComponent<RectTransform>();
                break;
            case "1":
                frameTag.no1.transform.SetParent(frameList.self.transform);
                setTag = frameTag.no1.GetComponent<RectTransform>();
                break;
            case "2":
                frameTag.no2.transform.SetParent(frameList.self.transform);
                setTag = frameTag.no2.GetComponent<RectTransform>();
                break;
            case "3":
                frameTag.no3.transform.SetParent(frameList.self.transform);
                setTag = frameTag.no3.GetComponent<RectTransform>();
                break;
        }

        if (setTag != null)
        {
            setTag.offsetMax = Vector2.zero;
            setTag.offsetMin = Vector2.zero;
        }
    }

    /// <summary>
    /// Per-frame state shared by the view and StoreModel: the panel child, its item object, the
    /// price label and store data copied from the item list.
    /// </summary>
    public class FrameList
    {
        public GameObject self;
        public GameObject itemObj;
        public Text priceText;
        public bool isLight;
        public int order;
        public string sku;
        public int price;
        public bool isSold;
        public string tag;
        public bool IsNeedRate;
        public int knifeCount;
        public string upPosition;
        public string downDastance;
    }

    #endregion

    /// <summary>
    /// Boss overlays in creation order; SetFrameBase edits the last one right after adding it.
    /// </summary>
    [HideInInspector] public List<GameObject> itemBossViewList;

    /// <summary>
    /// Position counter for tier pricing within one category; ResortItem zeroes it before each
    /// category.
    /// </summary>
    int itemPriceAreaCount;
}
