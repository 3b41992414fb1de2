/*
 * Handles the store screen's button, tab, frame, buy, select, exit and scroll events, plus the
 * worm free-coin dialog opened from the store. The handlers read and write shared state through
 * the View and Model properties (the static GameScene.storeView and storeModel), through
 * GameStatus flags, and through the GameDb in TechMgr.Datastore. Model.nowTag is set by OnTagDown
 * and decides which category list (fruit, knife or wall) every later branch and isSoldNowFrame
 * use. OnFrameDown stores the tapped index in Model.clickedNowFrameOrder, and OnBuyBtnDown and
 * OnSelectBtnDown act on that index. Session logging always writes to the last entry of
 * storeSessionList or wormSession, so those lists must not be empty when these handlers run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoreController : MonoBehaviour {

	#region shortcut reference

	/// <summary>
	/// Forwards to the static GameScene.storeView, so assigning through it replaces the reference
	/// for the whole scene.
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
	/// Forwards to the static GameScene.storeModel in the same way as View.
	/// </summary>
	StoreModel Model
	{
		get
		{
			return GameScene.storeModel;
		}
		set
		{
			GameScene.storeModel = value;
		}
	}

	/// <summary>
	/// Picks the persisted sold-flag list that matches the current tab. The getter returns the wall
	/// list for any tag other than Fruit or Knife. The setter writes only for the three named tags
	/// and ignores any other value.
	/// </summary>
	List<bool> isSoldNowFrame
	{
		get
		{
			switch(Model.nowTag)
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
			switch(Model.nowTag)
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

	#endregion

	/// <summary>
	/// Runs only when the intro is not showing and both the global flag and the model flag allow
	/// the store to open. It locks the screen before opening the store.
	/// </summary>
	public void OnStoreBtnDown()
	{
		if(!GameStatus.isIntroShowing && GameStatus.canOpenStore && Model.canOpenStore)
		{
			Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
			Scenes.ScreenLock(true);

			View.btnNotice.SetActive(false);

			// Cancels any running tween on the enter button first, then resets its rect offsets to
			// fixed values, so an interrupted animation cannot leave the button mid-size.
			LeanTween.cancel(View.enterBtn);
			View.enterBtn.GetComponent<RectTransform>().offsetMax = new Vector2(229f, 222f);
			View.enterBtn.GetComponent<RectTransform>().offsetMin = new Vector2(-5f, 0f);

			// The entry point is passed to OpenStore as the int value of Entry.StoreBtn.
			Model.OpenStore((int)Entry.StoreBtn);
			GameStatus.isStoreShowing = true;
		}
	}
 
	public void OnNewItemPointerDown()
	{
		// Only raises a flag here; the model decides when to act on it.
		Model.canHideNewItem = true;
	}

	/// <summary>
	/// selectTag is used both as an index into storeTab and as a NowStoreTag value, so it must be
	/// in range for both. The loop activates only the selected tab's base object, colours its text
	/// with selectTabColor and turns every other tab's text white.
	/// </summary>
	public void OnTagDown(int selectTag)
	{
		Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

		for(int i = 0; i < View.storeTab.Length; i++)
		{
			View.storeTab[i].baseObj.SetActive(i == selectTag);
			View.storeTab[i].tagText.color = i != selectTag ? Color.white : View.selectTabColor;
		}
		Model.nowTag = (NowStoreTag)selectTag;

		// All three panels are hidden first and then one is shown. The scroll view's content is
		// pointed at the shown panel's RectTransform, so dragging scrolls the visible panel.
		View.fruitPanel.SetActive(false);
		View.knifePanel.SetActive(false);
		View.wallPanel.SetActive(false);

		switch(Model.nowTag)
		{
			case NowStoreTag.Fruit:
				View.fruitPanel.SetActive(true);
				View.scrollView.content = View.fruitPanelRT;
				break;

			case NowStoreTag.Knife:
				View.knifePanel.SetActive(true);
				View.scrollView.content = View.knifePanelRT;
				break;

			case NowStoreTag.Wall:
				View.wallPanel.SetActive(true);
				View.scrollView.content = View.wallPanelRT;
				break;
		}

		// Moves the highlight to the frame at Model.selectedNowFrame, which must be a valid index
		// into nowFrameList, and hides the action buttons.
		Model.SelectFrameSwitch(Model.nowFrameList[Model.selectedNowFrame].self.transform);
		Model.HideBtn();

		// Shows or removes the "new" badge. On tab 1 the badge is placed at world x 3, keeping its
		// stored y values, as long as tab 1 has never been visited; otherwise it is destroyed, and
		// tab 0 is marked as visited. On tab 2, tab 1 is marked as visited and the badge is
		// destroyed once tab 0 has been visited.
		if(selectTag == 1)
		{
			if(!Model.isStoreTagActived[1])
			{
				View.newTag.transform.position = new Vector3(3f, Model.newTagPos.y, 0f);
				View.newTagShadow.transform.position = new Vector3(3f, Model.newTagShadowPos.y, 0f);
				View.newTag.SetActive(true);
				View.newTagShadow.SetActive(true);
			}
			else
			{
				// Unity's == null check is true for a destroyed object, so later visits skip the
				// cancel and Destroy calls.
				if(View.newTag != null)
				{
					LeanTween.cancel(View.newTag);
					LeanTween.cancel(View.newTagShadow);
					Destroy(View.newTag);
					Destroy(View.newTagShadow);
				}
			}

			if(!Model.isStoreTagActived[0])
			{
				Model.isStoreTagActived[0] = true;
			}
		}
		else if(selectTag == 2)
		{
			if(!Model.isStoreTagActived[1])
			{
				Model.isStoreTagActived[1] = true;
			}

			if(Model.isStoreTagActived[0])
			{
				if(View.newTag != null)
				{
					LeanTween.cancel(View.newTag);
					LeanTween.cancel(View.newTagShadow);
					Destroy(View.newTag);
					Destroy(View.newTagShadow);
				}
			}
		}

		// Flags the latest store session as having had a tab change. An empty storeSessionList
		// would make the index -1 and throw.
		StoreSession session = TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1];
		session.isChangedTag = true;
		
		// Resets the clicked index to the current selection, so the next tap on the already
		// selected frame counts as a second tap (for a sold frame that closes the store).
		Model.clickedNowFrameOrder = Model.selectedNowFrame;
		Model.SwitchTick();
	}
	
	public void OnFrameDown(int clickedFrameOrder)
	{
		// Frames whose sku is the literal string "Null" ignore taps entirely.
		if(Model.nowFrameList[clickedFrameOrder].sku != "Null")
		{
            // The highlight moves only to a frame other than the last tapped one. Frame 0 gets the
            // highlight only if its persisted sold flag for the current tab is set.
            if((clickedFrameOrder > 0 || isSoldNowFrame[0]) && clickedFrameOrder != Model.clickedNowFrameOrder)
            {
                Model.SelectFrameSwitch(Model.nowFrameList[clickedFrameOrder].self.transform);
            }

            Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);
			// A first tap on an owned frame shows the select button; a second tap on the same
			// frame closes the store. In both cases the clicked and selected indices are updated
			// and the change is logged for the current tab.
			if(Model.nowFrameList[clickedFrameOrder].isSold)
			{
				if(clickedFrameOrder == Model.clickedNowFrameOrder)
				{
                    Scenes.ScreenLock(true);
					// The coroutine is started by its string name, so a method named CloseStore
					// must exist on the model.
					Model.StartCoroutine("CloseStore");
					Model.SwitchTick();
				}
				else
				{
					Model.ShowSelectBtn();
				}
				Model.clickedNowFrameOrder = clickedFrameOrder;
				Model.selectedNowFrame = clickedFrameOrder;
				Model.SelectAnimation(Model.nowFrameList[clickedFrameOrder].self.transform);

				// Writes to the newest store session; only the fields of the current tab are
				// overwritten.
				StoreSession session = TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1];
				switch(Model.nowTag)
				{
					case NowStoreTag.Fruit:
						session.fruitFrame_ChangeOrder = Model.selectedNowFrame;
						session.fruitFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
						break;

					case NowStoreTag.Knife:
						session.knifeFrame_ChangeOrder = Model.selectedNowFrame;
						session.knifeFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
						break;

					case NowStoreTag.Wall:
						session.wallFrame_ChangeOrder = Model.selectedNowFrame;
						session.wallFrame_ChangeSku = Model.nowFrameList[clickedFrameOrder].sku;
						break;
				}
            }
            else if(clickedFrameOrder > 0)
            {
				// Knife frames at multiples of 3 are unlocked by special levels rather than
				// bought. The frame-to-level mapping is not sequential: for example, frame 6 shows
				// BossShowInStageNumList[5] (Special Level 6) and frame 9 shows index 1 (Special
				// Level 2). A multiple of 3 with no case just hides the buttons.
				if(Model.nowTag == NowStoreTag.Knife && clickedFrameOrder % 3 == 0)
				{
					Model.HideBtn();
					switch (clickedFrameOrder)
                    {
                        case 3:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[0] + " (Special Level 1) to unlock this knife for free!", "Okay");
                            break;

                        case 9:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[1] + " (Special Level 2) to unlock this knife for free!", "Okay");
                            break;

                        case 12:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[2] + " (Special Level 3) to unlock this knife for free!", "Okay");
                            break;

                        case 21:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[3] + " (Special Level 4) to unlock this knife for free!", "Okay");
                            break;

                        case 27:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[4] + " (Special Level 5) to unlock this knife for free!", "Okay");
                            break;

                        case 6:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[5] + " (Special Level 6) to unlock this knife for free!", "Okay");
                            break;

                        case 24:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[6] + " (Special Level 7) to unlock this knife for free!", "Okay");
                            break;

                        case 18:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[7] + " (Special Level 8) to unlock this knife for free!", "Okay");
                            break;

                        case 15:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[8] + " (Special Level 9) to unlock this knife for free!", "Okay");
                            break;

                        case 30:
							Alert.instance.Show("Locked", "Clear level " + OGTuner.globalParam.BossShowInStageNumList[9] + " (Special Level 10) to unlock this knife for free!", "Okay");
                            break;

                        case 28:
							break;

                        case 29:
							break;
                    }
				}
				else if(clickedFrameOrder == Model.clickedNowFrameOrder)
				{
                    OnBuyBtnDown();
                }
                else if(clickedFrameOrder > 0)
                {
                    // Places the hint bubble 1.2 world units above the tapped frame. It fades in
                    // to 0.8 alpha over 0.5 s only while the combined held count of fruits, knives
                    // and walls is 3 or less.
                    View.dialogBox.transform.position = new Vector3(Model.nowFrameList[clickedFrameOrder].self.transform.position.x,
                                                                    Model.nowFrameList[clickedFrameOrder].self.transform.position.y + 1.2f,
                                                                    0);
                    if((TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount) <= 3)
                    {
                        LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0.8f, 0.5f);
                        LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0.8f, 0.5f);
                    }

                    Model.ShowBuyBtn();
                }
                else
                {
                    Model.HideBtn();
                }

                // Recording the index here is what makes the next tap on the same frame trigger
                // OnBuyBtnDown.
                Model.clickedNowFrameOrder = clickedFrameOrder;
            }
		}
	}
    
	public void OnBuyBtnDown()
	{
        // The screen is locked before the coin check. The failure branch releases it through a
        // tween callback, and the success branch leaves it to the code that runs afterwards.
        Scenes.ScreenLock(true);

		// Cancels the hint's fade-in tweens before fading it out over 0.4 s, so the two fades do
		// not fight. This uses the same held-count limit of 3 as the fade-in.
		if((TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount) <= 3)
		{
			LeanTween.cancel(View.dialogBox);
			LeanTween.cancel(View.dialogText);
			LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0f, 0.4f);
			LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0f, 0.4f);
		}

		// Not enough coins: the buy button pulses from 1.4 back to 1.3 scale, and the coin text
		// and coin base shake in chained ping-pong moves of 12 and then 6 units. Each step offsets
		// from the position read when that step starts.
		if(GameScene.model.coinHoldCount < Model.nowFrameList[Model.clickedNowFrameOrder].price)
		{
			Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Fail);
			LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.4f, 1.4f, 1f), 0.05f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
				LeanTween.scale(View.BuyBtnGroupObj, new Vector3(1.3f, 1.3f, 1f), 0.1f).setEase(LeanTweenType.easeInSine);
			});

			LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y + 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
				LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y - 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
					LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y + 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
						LeanTween.moveLocalY(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.y - 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
                            // Only the final callback of the coin text's Y-axis chain releases the
                            // screen lock; the other chains end without a callback.
                            Scenes.ScreenLock(false);
                        });
					});
				});
			});

			LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x + 12f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
				LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x - 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
					LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x + 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
						LeanTween.moveLocalX(GameScene.view.coinTextGroup, GameScene.view.coinTextGroup.transform.localPosition.x - 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
					});
				});
			});

			LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y - 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
				LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y + 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
					LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y - 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
						LeanTween.moveLocalY(View.coinBase, View.coinBase.transform.localPosition.y + 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
					});
				});
			});

			LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x - 12f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
				LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x + 12f, 0.04f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
					LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x - 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1).setOnComplete(() => {
						LeanTween.moveLocalX(View.coinBase, View.coinBase.transform.localPosition.x + 6f, 0.02f).setEase(LeanTweenType.easeOutSine).setLoopPingPong(1);
					});
				});
			});
            
            Scenes.ScreenLock(true);

            // After 0.4 s the coin purchase or reward screen opens with videoRewardType set to
            // "Coin". The screen is locked again just before this.
            LeanTween.delayedCall(0.4f, () => 
		    {
                GameStatus.videoRewardType = "Coin";
                IapManager.instance.OnOpenBtnDown();
            });
        }
		else
		{
            // Removes only the first locked-price entry equal to the item's price. If no entry
            // matches, the list is unchanged.
            for(int i = 0; i < Model.lockedItemPriceList.Count; i++)
            {
                if(Model.lockedItemPriceList[i] == Model.nowFrameList[Model.clickedNowFrameOrder].price)
                {
                    Model.lockedItemPriceList.RemoveAt(i);
                    break;
                }
            }

			// Each category repeats the same order of steps: bump the held and unlock counts,
			// clear the icon material, mark the frame sold, log analytics, reset usage counters,
			// select the frame, deduct coins, set the persisted flag, rename the object to its
			// sku, play the reveal and record the purchase in the session.
			switch(Model.nowTag)
			{
				case NowStoreTag.Fruit:
					TechMgr.Datastore.GameDb.holdFruitCount++;

					// Setting the icon's material to null makes it render with the default
					// material. For fruits and knives the icon is child 1 of itemObj, and for
					// walls it is itemObj itself.
					View.fruitFrameList[Model.clickedNowFrameOrder].itemObj.transform.GetChild(1).GetComponent<Image>().material = null;
					View.fruitFrameList[Model.clickedNowFrameOrder].isSold = true;
					
					TechMgr.Datastore.GameDb.fruitUnlockCount++;

					// unlockOnCoinBalanceBefore is read before the deduction further down. For
					// example, a balance of 500 and a price of 200 logs 500 and leaves 300. The
					// sku comes from nowFrameList and the price from fruitFrameList, so both must
					// describe the same frame at this index.
					TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics() { itemType = "Fruit", sku = Model.nowFrameList[Model.clickedNowFrameOrder].sku, price = View.fruitFrameList[Model.clickedNowFrameOrder].price, unlockOnAppTime = (int)(TechMgr.Stats.AppTimeInSeconds), unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder, unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount, unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count - 1 });

					// Links the frame data to the analytics entry just added; Count - 1 is that
					// entry's index.
					TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count - 1;
					TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
					TechMgr.Datastore.GameDb.fruitFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;

					Model.SetSoldFrame(View.fruitFrameList[Model.clickedNowFrameOrder]);
					Model.selectedNowFrame = Model.clickedNowFrameOrder;

					GameScene.model.coinHoldCount -= View.fruitFrameList[Model.clickedNowFrameOrder].price;
					TechMgr.Datastore.GameDb.isSoldFruitFrame[Model.clickedNowFrameOrder] = true;
					View.fruitFrameList[Model.clickedNowFrameOrder].itemObj.name = View.fruitFrameList[Model.clickedNowFrameOrder].sku;
					Model.StartCoroutine("ShowNewItem", View.fruitFrameList[Model.clickedNowFrameOrder]);

					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].fruitFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].fruitFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);

					break;

				case NowStoreTag.Knife:
					TechMgr.Datastore.GameDb.holdKnifeCount++;

					View.knifeFrameList[Model.clickedNowFrameOrder].itemObj.transform.GetChild(1).GetComponent<Image>().material = null;
					View.knifeFrameList[Model.clickedNowFrameOrder].isSold = true;

					TechMgr.Datastore.GameDb.knifeUnlockCount++;

					TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics() { itemType = "Knife", sku = Model.nowFrameList[Model.clickedNowFrameOrder].sku, price = View.knifeFrameList[Model.clickedNowFrameOrder].price, unlockOnAppTime = (int)(TechMgr.Stats.AppTimeInSeconds), unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder, unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount, unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count - 1 });
					
					TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count - 1;
					TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
					TechMgr.Datastore.GameDb.knifeFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;
					
					Model.SetSoldFrame(View.knifeFrameList[Model.clickedNowFrameOrder]);
					Model.selectedNowFrame = Model.clickedNowFrameOrder;

					GameScene.model.coinHoldCount -= View.knifeFrameList[Model.clickedNowFrameOrder].price;
					TechMgr.Datastore.GameDb.isSoldKnifeFrame[Model.clickedNowFrameOrder] = true;
					View.knifeFrameList[Model.clickedNowFrameOrder].itemObj.name = View.knifeFrameList[Model.clickedNowFrameOrder].sku;
					Model.StartCoroutine("ShowNewItem", View.knifeFrameList[Model.clickedNowFrameOrder]);

					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].knifeFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].knifeFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);

					break;

				case NowStoreTag.Wall:
					TechMgr.Datastore.GameDb.holdWallCount++;

					View.wallFrameList[Model.clickedNowFrameOrder].itemObj.GetComponent<Image>().material = null;
					View.wallFrameList[Model.clickedNowFrameOrder].isSold = true;

					TechMgr.Datastore.GameDb.wallUnlockCount++;

					TechMgr.Datastore.GameDb.itemAnalyticsList.Add(new ItemAnalytics() { itemType = "Wall", sku = Model.nowFrameList[Model.clickedNowFrameOrder].sku, price = View.wallFrameList[Model.clickedNowFrameOrder].price, unlockOnAppTime = (int)(TechMgr.Stats.AppTimeInSeconds), unlockOnStageOrder = TechMgr.Datastore.GameDb.nowStageOrder, unlockOnCoinBalanceBefore = GameScene.model.coinHoldCount, unlockOnStoreSessionNum = TechMgr.Datastore.GameDb.storeSessionList.Count - 1 });

					TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemAnalyticsOrder = TechMgr.Datastore.GameDb.itemAnalyticsList.Count - 1;
					TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemUsageDuration = 0;
					TechMgr.Datastore.GameDb.wallFrameDataList[Model.clickedNowFrameOrder].itemUsageNumOfStages = 0;

					Model.SetSoldFrame(View.wallFrameList[Model.clickedNowFrameOrder]);
					Model.selectedNowFrame = Model.clickedNowFrameOrder;

					GameScene.model.coinHoldCount -= View.wallFrameList[Model.clickedNowFrameOrder].price;
					TechMgr.Datastore.GameDb.isSoldWallFrame[Model.clickedNowFrameOrder] = true;
					View.wallFrameList[Model.clickedNowFrameOrder].itemObj.name = View.wallFrameList[Model.clickedNowFrameOrder].sku;
					Model.StartCoroutine("ShowNewItem", View.wallFrameList[Model.clickedNowFrameOrder]);

					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].wallFrame_BuyOrderList.Add(Model.clickedNowFrameOrder);
					TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].wallFrame_BuySkuList.Add(Model.nowFrameList[Model.clickedNowFrameOrder].sku);

					break;
			}

			if((TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount) <= 3)
			{
				View.scrollView.onValueChanged.RemoveListener((v2) => { OnScrollValueChange(v2); });
			}

			Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Unlock);
			View.itemNameText.text = Model.selectedItem.name;
			// Saves GameDb only after the sold flags, counts, analytics and session lists have all
			// been updated.
			TechMgr.Datastore.SaveGameDbToDiskIfOk();
			Model.HideBtn();
        }
	}

	/// <summary>
	/// Confirms the current selection and closes the store. The logged order comes from
	/// selectedNowFrame and the sku from clickedNowFrameOrder, so the two are expected to match at
	/// this point.
	/// </summary>
	public void OnSelectBtnDown()
	{
		Model.StartCoroutine("CloseStore");
		Model.SwitchTick();

		switch(Model.nowTag)
		{
			case NowStoreTag.Fruit:
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].fruitFrame_ChangeOrder = Model.selectedNowFrame;
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].fruitFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
				break;

			case NowStoreTag.Knife:
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].knifeFrame_ChangeOrder = Model.selectedNowFrame;
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].knifeFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
				break;

			case NowStoreTag.Wall:
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].wallFrame_ChangeOrder = Model.selectedNowFrame;
				TechMgr.Datastore.GameDb.storeSessionList[TechMgr.Datastore.GameDb.storeSessionList.Count - 1].wallFrame_ChangeSku = Model.nowFrameList[Model.clickedNowFrameOrder].sku;
				break;
		}
	}

	/// <summary>
	/// Closes the store without logging a selection and clears isStoreShowing.
	/// </summary>
	public void OnExitBtnDown()
	{
		Model.StartCoroutine("CloseStore");
		GameStatus.isStoreShowing = false;
	}

	/// <summary>
	/// While the held count is 3 or less, scrolling fades the hint out over 0.1 s.
	/// isDialogBoxHiding keeps each scroll event from restarting the fade until the previous fade
	/// completes.
	/// </summary>
	public void OnScrollValueChange(Vector2 value)
	{
		if((TechMgr.Datastore.GameDb.holdFruitCount + TechMgr.Datastore.GameDb.holdKnifeCount + TechMgr.Datastore.GameDb.holdWallCount) <= 3 && !Model.isDialogBoxHiding)
		{
			Model.isDialogBoxHiding = true;
			LeanTween.alpha(View.dialogBox.GetComponent<RectTransform>(), 0f, 0.1f);
			LeanTween.textAlpha(View.dialogText.GetComponent<RectTransform>(), 0f, 0.1f).setOnComplete(() => 
		    {
                Model.isDialogBoxHiding = false;
            });
		}
	}

	/// <summary>
	/// Opens the worm reward dialog with the tuned coin amount, hides the free-coin button and
	/// scales the window in from zero over 0.5 s. The screen stays locked until the yes and no
	/// buttons finish scaling in.
	/// </summary>
	public void OnWormBtnDown()
	{
		Scenes.ScreenLock(true);
		GameScene.view.wormDialogPanel.coinText.text = OGTuner.globalParam.WormRewardCoins.ToString();

		// The delayed calls below are tied to the worm object, so cancelling its tweens here also
		// stops the wobble and blink loops left over from an earlier opening.
		LeanTween.cancel(GameScene.view.wormDialogPanel.worm);
		GameScene.view.wormDialogPanel.worm.transform.eulerAngles = Vector3.zero;

		Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Poke_Kiwi);

		GameScene.view.wormDialogPanel.self.SetActive(true);

		View.wormFreeCoinBtn.SetActive(false);

		GameScene.view.wormDialogPanel.window.transform.localScale = Vector2.zero;
		LeanTween.scale(GameScene.view.wormDialogPanel.window, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutSine);

		GameScene.view.wormDialogPanel.yesBtn.transform.localScale = Vector2.zero;
		GameScene.view.wormDialogPanel.noBtn.transform.localScale = Vector2.zero;

		// The worm starts at local x 1500. After 0.25 s it slides to 50 units left of its home
		// position and then eases back to home.
		Vector3 tmpV3 = GameScene.view.wormDialogPanel.worm.transform.localPosition;
		GameScene.view.wormDialogPanel.worm.transform.localPosition = new Vector3(1500f, tmpV3.y, tmpV3.z);
		GameScene.view.wormDialogPanel.worm_Face0.SetActive(true);
		GameScene.view.wormDialogPanel.worm_Face1.SetActive(false);
		LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.25f, delegate()
		{
			LeanTween.moveLocal(GameScene.view.wormDialogPanel.worm, new Vector3((tmpV3.x - 50f), tmpV3.y, tmpV3.z), 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => { LeanTween.moveLocal(GameScene.view.wormDialogPanel.worm, tmpV3, 0.2f).setEase(LeanTweenType.easeInOutSine); });

			// About 0.5 s after opening, the yes and no buttons scale in. When they finish, the
			// lock is released and stayInScene is set to Worm.
			LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.25f, () => 
		    {
                LeanTween.scale(GameScene.view.wormDialogPanel.yesBtn, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutSine);
			    LeanTween.scale(GameScene.view.wormDialogPanel.noBtn, Vector3.one, 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => {
                    Scenes.ScreenLock(false);
                    GameStatus.stayInScene = StayInScene.Worm;
                });
            });

			// A ping-pong loop count of -1 repeats the wobble to 3 degrees indefinitely.
			LeanTween.rotateZ(GameScene.view.wormDialogPanel.worm, 3f, 1f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
		});

		// A looping timer that, on each cycle of about 4 s, swaps the eye objects to blink twice:
		// closed for 0.1 s, open for 0.05 s, then closed for 0.1 s again.
		LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 4f, () =>
		{
			GameScene.view.wormDialogPanel.worm_Eye0.SetActive(false);
        	GameScene.view.wormDialogPanel.worm_Eye1.SetActive(true);
			LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.1f, () =>
			{
				GameScene.view.wormDialogPanel.worm_Eye0.SetActive(true);
        		GameScene.view.wormDialogPanel.worm_Eye1.SetActive(false);
				
				LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.05f, () =>
				{
					GameScene.view.wormDialogPanel.worm_Eye0.SetActive(false);
        			GameScene.view.wormDialogPanel.worm_Eye1.SetActive(true);
					LeanTween.delayedCall(GameScene.view.wormDialogPanel.worm, 0.1f, () =>
					{
						GameScene.view.wormDialogPanel.worm_Eye0.SetActive(true);
        				GameScene.view.wormDialogPanel.worm_Eye1.SetActive(false);
					});
				});
			});
		}).setLoopPingPong(-1);

        // Marks the latest worm session as tapped. An empty wormSession list would throw here.
        WormSession session = TechMgr.Datastore.GameDb.wormSession[TechMgr.Datastore.GameDb.wormSession.Count - 1];
        session.isTapped = true;
    }
}
