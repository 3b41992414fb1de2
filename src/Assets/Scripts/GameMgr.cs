/*
 * Wires the game's manager to tuner, billing, cross-sell, ad and datastore callbacks and turns
 * their events into saved game data and UI changes. Init must run once its Audios reference is
 * set; it seeds first-run values, applies stored sound settings and subscribes every handler.
 * Purchase callbacks grant coins or remove ads, flag the item in the newest IAP session and save
 * to disk. Cross-sell handlers append one session record per popup and then update that last
 * record. OnBackdoorAuthorizedDelegate adds buttons that edit the same GameDb and GameScene state
 * directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Constructed only through Singleton&lt;GameMgr&gt;; the private constructor blocks `new
/// GameMgr()` elsewhere.
/// </summary>
public class GameMgr : Singleton<GameMgr>
{

		public Audios Audios;
		public Scenes Scenes;
		public bool isCrossSellEnd = false;
		
		private GameMgr()
		{
		}

		public void Init ()
		{
				Audios.Init ();

				// Each handler is removed before it is added, so calling Init again (as the reset
				// button does) leaves exactly one subscription rather than stacking duplicates
				// that would fire twice.
				TechMgr.Tuner.OnTunerLoadedDelegate -= OnTunerLoadedDelegate;
				TechMgr.Tuner.OnTunerLoadedDelegate += OnTunerLoadedDelegate;

				// Delegate.Remove matches a fresh delegate by target and method, so this removes
				// the handler that an earlier Init call added.
				TechMgr.Billing.OnPurchaseProductFailedDelegate = (OGBillingPurchaseFailedDelegate)Delegate.Remove (TechMgr.Billing.OnPurchaseProductFailedDelegate, new OGBillingPurchaseFailedDelegate (OnPurchaseProductFailedDelegate));
				TechMgr.Billing.OnPurchaseProductFailedDelegate = (OGBillingPurchaseFailedDelegate)Delegate.Combine (TechMgr.Billing.OnPurchaseProductFailedDelegate, new OGBillingPurchaseFailedDelegate (OnPurchaseProductFailedDelegate));

				TechMgr.Billing.OnPurchaseProductSucceedDelegate = (OGBillingPurchaseSucceedDelegate)Delegate.Remove (TechMgr.Billing.OnPurchaseProductSucceedDelegate, new OGBillingPurchaseSucceedDelegate (OnPurchaseProductSucceedDelegate));
				TechMgr.Billing.OnPurchaseProductSucceedDelegate = (OGBillingPurchaseSucceedDelegate)Delegate.Combine (TechMgr.Billing.OnPurchaseProductSucceedDelegate, new OGBillingPurchaseSucceedDelegate (OnPurchaseProductSucceedDelegate));

				TechMgr.Billing.OnRestoreCompletedDelegate = (OGBillingRestoreCompletedDelegate)Delegate.Remove (TechMgr.Billing.OnRestoreCompletedDelegate, new OGBillingRestoreCompletedDelegate (OnRestoreCompletedDelegate));
				TechMgr.Billing.OnRestoreCompletedDelegate = (OGBillingRestoreCompletedDelegate)Delegate.Combine (TechMgr.Billing.OnRestoreCompletedDelegate, new OGBillingRestoreCompletedDelegate (OnRestoreCompletedDelegate));

				TechMgr.CrossSell.onAdPopupDelegate -= OnAdPopupDelegate;
				TechMgr.CrossSell.onAdPopupDelegate += OnAdPopupDelegate;         //CrossSell 팝업(YES or NO)이 뜨면 호출

				TechMgr.CrossSell.onCrossButtonClickedDelegate -= OnCrossButtonClickedDelegate;
				TechMgr.CrossSell.onCrossButtonClickedDelegate += OnCrossButtonClickedDelegate;   //CrossSell 팝업에서 No 누르면 호출
				
				TechMgr.CrossSell.onTickButtonClickedDelegate -= OnTickButtonClickedDelegate;
				TechMgr.CrossSell.onTickButtonClickedDelegate += OnTickButtonClickedDelegate;     //CrossSell 팝업에서 Yes 누르면 호출

				TechMgr.CrossSell.onAppInstalledDelegate -= OnAppInstalledDelegate;
				TechMgr.CrossSell.onAppInstalledDelegate += OnAppInstalledDelegate;

				
				// A count of -1 marks a GameDb that has never been seeded; the tuner's skip price,
				// gift reward and share threshold are copied in only then, so values changed later
				// are not overwritten.
				if(TechMgr.Datastore.GameDb.ShareShowFailCount == -1)
				{
						TechMgr.Datastore.GameDb.ShareShowFailCount = OGTuner.globalParam.ShareShowFromFailCount;
						TechMgr.Datastore.GameDb.SkipPriceCoins = OGTuner.globalParam.SkipBasePriceCoins;
						TechMgr.Datastore.GameDb.GiftRewardCoins = OGTuner.globalParam.GiftBaseRewardCoins;
				}
				
				// Runs after Audios.Init so the stored on/off settings apply to initialised audio.
				Singleton<GameMgr>.Instance.Audios.EnabledBgm (TechMgr.Datastore.GameDb.enableBgm);
				Singleton<GameMgr>.Instance.Audios.EnabledSfx (TechMgr.Datastore.GameDb.enableSfx);

				DetectCountry ();
		}

		private void DetectCountry ()
		{
				TechMgr.Geoip.DetectCountry (delegate(bool isDetectSuccess, string iso_code, string geoname_id, GeoipData.Names names) {
				});
		}

		public void OnBackdoorAuthorizedDelegate ()
		{
				TechMgr.Backdoor.AddTitle ("[ GameMgr ]");
				// Stops music, deletes the saved models, re-runs Init on empty data, then quits
				// the application.
				TechMgr.Backdoor.AddButton ("Reset all Game Data & Reload", delegate {
						Singleton<GameMgr>.Instance.Audios.StopBgm ();
						TechMgr.Datastore.__DeleteAllModelsFromDisk ();
						Singleton<GameMgr>.Instance.Init ();
						TechMgr.Backdoor.SetStatus ("[OGDatastore] All data reset. Init GameMgr.");
						Application.Quit ();
				});
				TechMgr.Backdoor.AddButton ("Enable Ads", delegate {
						TechMgr.Datastore.GameDb.enableAds = true;
						TechMgr.Ad.LoadBanner ();
						TechMgr.Ad.LoadInterstitial ();
				});
				TechMgr.Backdoor.AddButton ("Add 500 Coins", delegate {
						GameScene.model.coinHoldCount += 500;
				});
				TechMgr.Backdoor.AddButton ("Unlock All Stage", delegate {
						// The stage order is zero-based, so with stageMaxNum of 100 the highest
						// order becomes 99 and the list below is padded to 100 entries.
						TechMgr.Datastore.GameDb.highestStageOrderStay = OGTuner.globalParam.stageMaxNum-1;
						AddStageDataUpToHighestStage ();
				});
				TechMgr.Backdoor.AddButton ("jump to final Stage", delegate {
						GameScene.model.nowStageOrder = TechMgr.Datastore.GameDb.highestStageOrderStay;
				});
				TechMgr.Backdoor.AddButton ("Unlock All Item", delegate {
					for(int i = 0; i < TechMgr.Datastore.GameDb.isSoldFruitFrame.Count; i++)
					{
						TechMgr.Datastore.GameDb.isSoldFruitFrame[i] = true;
					}
					for(int i = 0; i < TechMgr.Datastore.GameDb.isSoldKnifeFrame.Count; i++)
					{
						TechMgr.Datastore.GameDb.isSoldKnifeFrame[i] = true;
					}
					for(int i = 0; i < TechMgr.Datastore.GameDb.isSoldWallFrame.Count; i++)
					{
						TechMgr.Datastore.GameDb.isSoldWallFrame[i] = true;
					}
					for(int i = 0; i < TechMgr.Datastore.GameDb.bossRewardUnlockList.Length; i++)
					{
						TechMgr.Datastore.GameDb.bossRewardUnlockList[i] = true;
					}
				});
			
				// Applies the same layout and store-button changes as a real remove_ads purchase,
				// but records no IAP session item and does not move attemptGroup.
				TechMgr.Backdoor.AddButton ("remove_ads", delegate {
						TechMgr.Ad.HideBanner();
						GameScene.view.baseLineObj.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GameScene.view.baseLineObj.GetComponent<RectTransform>().anchorMax = Vector2.right;
						GameScene.view.stickerGroup.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GiftMgr.instance.self.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GiftMgr.instance.giftLPos = GiftMgr.instance.gift.transform.localPosition;
					
						IapManager.instance.itemBtnList[4].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
						IapManager.instance.itemBtnList[4].transform.GetChild(0).GetComponent<Text>().color = new Color(0.75f, 0.75f, 0.75f, 1);
						IapManager.instance.itemBtnList[4].transform.parent.GetChild(2).gameObject.SetActive(false);
						TechMgr.Datastore.GameDb.enableAds = false;
				});
		}

		// the data of every reached stage, as GameScene.Start adds it
		void AddStageDataUpToHighestStage ()
		{
				// Reading GameStatus.stageDataList may first append an entry for the current
				// stage; the loop then appends placeholders with coinLeft -1 until index
				// highestStageOrderStay exists.
				while (GameStatus.stageDataList.Count <= TechMgr.Datastore.GameDb.highestStageOrderStay) {
						GameStatus.stageDataList.Add (new StageData { coinLeft = -1 });
				}
		}

		public void OnTunerLoadedDelegate ()
		{
				TechMgr.NativeHelper.ShowAlert ("tuner load completed", "tuner load completed", "ok", null);
		}
		
		
		private void OnPurchaseProductSucceedDelegate (string productId)
		{
				// On non-Android platforms product ids arrive with an OGKey.Sku + "_" prefix;
				// stripping it lets a single switch match the bare ids, e.g. "<sku>_coin_pack_2"
				// becomes "coin_pack_2".
				if (!OGPlatform.IsAndroid) {
						productId = productId.Replace (OGKey.Sku + "_", string.Empty);
				}
			// Coin packs 1 to 3 map to index 0 to 2 of both IapCoinPackCoinsList and
			// itemPurchaseList; remove_ads uses purchase slot 3. Each case writes to the last
			// iapSessionList entry, so a session must already be open.
			switch (productId) {
				case "coin_pack_1":
					// The coroutine is started by name with the pack's coin amount as its single
					// argument.
					GameScene.model.StartCoroutine("ShowVideoCoin", OGTuner.globalParam.IapCoinPackCoinsList[0]);
					TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count-1].itemPurchaseList[0] = true;
					break;
				case "coin_pack_2":
					GameScene.model.StartCoroutine("ShowVideoCoin", OGTuner.globalParam.IapCoinPackCoinsList[1]);
					TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count-1].itemPurchaseList[1] = true;
					break;
				case "coin_pack_3":
					GameScene.model.StartCoroutine("ShowVideoCoin", OGTuner.globalParam.IapCoinPackCoinsList[2]);
					TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count-1].itemPurchaseList[2] = true;
					break;
				case "remove_ads":
					// When the backdoor has been opened, a remove_ads purchase changes nothing
					// here, though the save below still runs.
					if(TechMgr.Analytics.m_autoDb.hasOpenedBackdoor == false)
					{
						TechMgr.Ad.HideBanner();
						// anchorMin zero with anchorMax (1,0) pins the baseline across the bottom
						// edge, taking the space the hidden banner used.
						GameScene.view.baseLineObj.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GameScene.view.baseLineObj.GetComponent<RectTransform>().anchorMax = Vector2.right;
						GameScene.view.stickerGroup.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GiftMgr.instance.self.GetComponent<RectTransform>().anchorMin = Vector2.zero;
						GiftMgr.instance.giftLPos = GiftMgr.instance.gift.transform.localPosition;
					
						// Greys store button 4 and its label and hides the third child of its
						// parent.
						IapManager.instance.itemBtnList[4].GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1);
						IapManager.instance.itemBtnList[4].transform.GetChild(0).GetComponent<Text>().color = new Color(0.75f, 0.75f, 0.75f, 1);
						IapManager.instance.itemBtnList[4].transform.parent.GetChild(2).gameObject.SetActive(false);
						TechMgr.Datastore.GameDb.enableAds = false;
					
						TechMgr.Datastore.GameDb.iapSessionList[TechMgr.Datastore.GameDb.iapSessionList.Count-1].itemPurchaseList[3] = true;
						// Places attemptGroup centred horizontally and 5% above the screen bottom,
						// then resets its local z to 0 so the world-space conversion leaves no
						// depth offset.
						GameScene.view.attemptGroup.transform.position = Camera.main.ViewportToWorldPoint (new Vector3(0.5f, 0.05f,0));
						GameScene.view.attemptGroup.transform.localPosition = new Vector3(GameScene.view.attemptGroup.transform.localPosition.x, GameScene.view.attemptGroup.transform.localPosition.y, 0);
					}
					break;
			}

			
				// Saves for every product id, including ids matching no case.
				TechMgr.Datastore.SaveGameDbToDiskIfOk ();
		}


		private void OnPurchaseProductFailedDelegate (string error)
		{
				Alert.instance.Show ("Fail to Purchase", "Your purchase is not successful.\nPlease check if your network connection is available and try again later.", "Okay", null);
		}


		private void OnRestoreCompletedDelegate (bool isSucceed)
		{
				if (isSucceed) {
						Alert.instance.Show ("Restore Purchase Successful", "Your purchase is restored successfully.", "Okay", null);
				} else {
						Alert.instance.Show ("Fail to Restore Purchase", "Your purchase is not restored successfully.\nPlease check if your network connection is available and try again later.", "Okay", null);
				}
		}

		IEnumerator ShowCrossSell ()
		{
				// With no network or with ads disabled, the coroutine ends at once without showing
				// anything.
				if (Application.internetReachability != NetworkReachability.NotReachable)
				{
						if (TechMgr.Datastore.GameDb.enableAds == true) {
								// Sets a 2-second fallback that ends the wait if no popup appears;
								// OnAdPopupDelegate cancels it, after which only the No or Yes
								// button handlers end the wait.
								LeanTween.delayedCall(this.gameObject, 2f, delegate {
									Singleton<GameMgr>.Instance.isCrossSellEnd = true;
								});
								TechMgr.CrossSell.ShowFullAd ();
								// Cleared after ShowFullAd so the WaitUntil below holds until the
								// timer or a button handler sets it.
								Singleton<GameMgr>.Instance.isCrossSellEnd = false;

								yield return new WaitUntil (() => Singleton<GameMgr>.Instance.isCrossSellEnd);
						}
				}
		}

		
		private void OnAdPopupDelegate (string sku)
		{
				// Cancels the 2-second fallback from ShowCrossSell so the wait lasts until the
				// user answers.
				LeanTween.cancel(this.gameObject);
				// Appends the record that the tick and install handlers later update by taking the
				// list's last entry.
				TechMgr.Datastore.GameDb.crossSellSessionList.Add(new CrossSellSession
				                                                  {
						appSku = sku,	                                          
						onAppTime = (int)TechMgr.Stats.AppTimeInSeconds,
						onAppSession = TechMgr.Datastore.GameDb.appOpenCount,
						isSelectYes = false,
						isInstall = false
				});
		}

		private void OnAppInstalledDelegate(List<CsApp> newInstalledCsApps)
		{
				// Updates whichever record is last, so it relies on OnAdPopupDelegate having
				// appended one first.
				TechMgr.Datastore.GameDb.crossSellSessionList[TechMgr.Datastore.GameDb.crossSellSessionList.Count - 1].isInstall = true;
		}
		
		private void OnCrossButtonClickedDelegate (string sku)
		{
				isCrossSellEnd = true;
		}

		private void OnTickButtonClickedDelegate (string sku)
		{
			isCrossSellEnd = true;
			// Updates the record OnAdPopupDelegate appended; isCrossSellEnd is set first so the
			// waiting coroutine resumes.
			TechMgr.Datastore.GameDb.crossSellSessionList[TechMgr.Datastore.GameDb.crossSellSessionList.Count-1].isSelectYes = true;
	
		}
}
