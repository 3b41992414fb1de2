/*
 * Coroutines for the share-photo panel, the first-play tutorial hand and the "Risky" popup.
 * ShowSharePhoto copies the board into the photo frame and hides the live board. ExitSharePhoto
 * then animates the panel in, records a ShareSession and waits on canCloseSharePanel.
 * ShareWithImage captures the framed area to a PNG, passes it to the native share call, marks the
 * newest session as answered, queues the coin reward and sets canCloseSharePanel so the panel can
 * close. ExitSharePhoto must add its session before ShareWithImage reads the list's last entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class GameModel : MonoBehaviour
{
	/// <summary>
	/// Blocks sharing for 300 seconds; if the coroutine is stopped or its object disabled first,
	/// canShare stays false.
	/// </summary>
	private IEnumerator disableShareCoroutine()
	{
		GameStatus.canShare = false;
		yield return new WaitForSeconds(300);
		GameStatus.canShare = true;
	}

	IEnumerator ShareWithImage()
	{
		// Capture size in canvas units is the frame size less fixed margins; ratio scales it to
		// pixels, e.g. a 630x547 frame gives 600x500, and at ratio 1.5 a 900x750 texture.
		float w = GameScene.view.shareGroup.frameRectTransform.sizeDelta.x - 30;
		float h = GameScene.view.shareGroup.frameRectTransform.sizeDelta.y - 47;
		float ratio = Screen.height / GameStatus.canvasDefaultHeight;

		Scenes.ScreenLock(true);
		// Stops the photo's sway and resets rotation and scale so the capture is upright and at
		// full size.
		LeanTween.cancel(GameScene.view.shareGroup.photo);
		GameScene.view.shareGroup.photo.transform.eulerAngles = Vector3.zero;
		GameScene.view.shareGroup.photo.transform.localScale = Vector3.one;
		Texture2D screenShotTexture = new Texture2D(
			(int)(w * ratio),
			(int)(h * ratio));
		// ReadPixels copies from what has been rendered, so it waits for the end of the frame
		// after the transform reset.
		yield return WaitFor.EndOfFrame;
		// The frame's lower-left anchor, turned into screen pixels, is the read origin, because
		// screen coordinates start at the bottom-left.
		Vector2 offset = Camera.main.WorldToScreenPoint(GameScene.view.shareGroup.shotPointLBTransform.position);
		screenShotTexture.ReadPixels(new Rect(offset.x, offset.y, w * ratio, h * ratio), 0, 0);
		screenShotTexture.Apply();
		byte[] byteScreenshot = screenShotTexture.EncodeToPNG();
		Destroy(screenShotTexture);
		File.WriteAllBytes(Application.persistentDataPath + "/Screenshot.png", byteScreenshot);
		yield return WaitFor.EndOfFrame;
		yield return new WaitForSeconds(1.0f);
		GameStatus.isSharing = true;
		TechMgr.NativeHelper.ShareCustomImage("I just passed the riskiest level in #Risky Shot\nTry beat me now!", TechMgr.Remote.Config.ShareLink_Android, Application.persistentDataPath + "/Screenshot.png");
		// Indexes Count - 1, so an empty list throws; the entry comes from ExitSharePhoto.
		TechMgr.Datastore.GameDb.shareSessionList[TechMgr.Datastore.GameDb.shareSessionList.Count - 1].response = true;

		yield return new WaitForSeconds(2.0f);

		// Adds the reward to the pending count, then restarts GetCoinActionIE by name so only one
		// instance runs.
		getCoinWaitCount += OGTuner.globalParam.ShareRewardCoins;
		StopCoroutine("GetCoinActionIE");
		StartCoroutine("GetCoinActionIE", false);
		// Releases the WaitUntil in ExitSharePhoto.
		canCloseSharePanel = true;
	}

	IEnumerator ExitSharePhoto()
	{
		// The banner is hidden while the panel is up and shown again at the end.
		if (TechMgr.Datastore.GameDb.enableAds)
		{
			TechMgr.Ad.HideBanner();
		}

		GameScene.view.menuGroup.self.SetActive(false);
		GameScene.view.shareGroup.photo.transform.localScale = new Vector3(0.9f, 0.9f, 0f);
		GameScene.view.shareGroup.photo.transform.eulerAngles = new Vector3(0f, 0, 0f);
		// The group starts tilted -45 degrees and swings upright. The photo then sways to -3
		// degrees with an endless ping-pong, and the share button pops from the 0.01 scale set in
		// ShowSharePhoto. The screen unlocks only when the pop is done.
		GameScene.view.shareGroup.photoGroup.transform.eulerAngles = new Vector3(0f, 0f, -45f);
		yield return new WaitForSeconds(0.5f);
		LeanTween.rotateLocal(GameScene.view.shareGroup.photoGroup, new Vector3(0f, 0f, 0f), 0.25f).setEase(LeanTweenType.easeOutCubic).setOnComplete(() =>
		{
			LeanTween.rotate(GameScene.view.shareGroup.photo, new Vector3(0, 0, -3), 1.0f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong(-1);
			LeanTween.scale(GameScene.view.shareGroup.shareBtnObj, new Vector3(1.2f, 1.2f, 1f), 0.4f).setEase(LeanTweenType.easeOutSine).setOnComplete(() =>
			{
				LeanTween.scale(GameScene.view.shareGroup.shareBtnObj, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutSine);
				Scenes.ScreenLock(false);
			});
		});

		// Stage 0 maps to index 99, otherwise the previous stage, e.g. nowStageOrder 5 records
		// stage 4; stageDataList needs an index 99.
		var shareSession = new ShareSession()
		{
			stageOrder = nowStageOrder == 0 ? 99 : nowStageOrder - 1,
			failCount = GameStatus.stageDataList[nowStageOrder == 0 ? 99 : nowStageOrder - 1].failCount
		};

		TechMgr.Datastore.GameDb.shareSessionList.Add(shareSession);

		yield return new WaitUntil(() => canCloseSharePanel);

		Scenes.ScreenLock(true);
		// Slides the panel 1440 units left, then puts it back at the centre so the next showing
		// starts in place.
		LeanTween.moveLocalX(GameScene.view.shareGroup.panel, -1440, 0.33f).setEase(LeanTweenType.easeInSine);
		yield return new WaitForSeconds(0.33f);
		GameScene.view.shareGroup.panel.transform.localPosition = Vector2.zero;
		LeanTween.cancel(GameScene.view.shareGroup.photoGroup);
		GameScene.view.shareGroup.photoGroup.transform.rotation = Quaternion.identity;
		// Cleared so the next panel waits again.
		canCloseSharePanel = false;
		Destroy(_fruitCloneObj);
		GameScene.view.shareGroup.panel.SetActive(false);
		GameScene.view.targetGroup.self.SetActive(true);
		GameScene.view.menuGroup.enterImgObj.SetActive(true);
		GameScene.storeView.enterBtn.SetActive(true);
		GameStatus.isSharePhotoShowing = false;
		// The menu group comes back one frame after the panel is gone.
		yield return WaitFor.EndOfFrame;
		GameScene.view.menuGroup.self.SetActive(true);
		if (TechMgr.Datastore.GameDb.enableAds)
		{
			TechMgr.Ad.ShowBanner();
		}
	}

	IEnumerator ShowSharePhoto()
	{
		GameStatus.isSharePhotoShowing = true;
		GameScene.view.shareGroup.panel.SetActive(true);
		Scenes.ScreenLock(true);

		// Clones the board under the photo so it shows in the picture.
		_fruitCloneObj = Instantiate(GameScene.view.targetGroup.self, GameScene.view.shareGroup.photo.transform);
		// Strips PolygonCollider2D from each piece and, in the second loop, from a piece's second
		// child, so the copy takes part in no physics; Destroy takes effect at the end of the
		// frame.
		foreach(Transform fruit in _fruitCloneObj.transform.GetChild(1).GetChild(0))
		{
			Destroy(fruit.GetComponent<PolygonCollider2D>());
		}
		foreach(Transform fruit in _fruitCloneObj.transform.GetChild(1).GetChild(0))
		{
			if (fruit.childCount > 1)
			{
				Destroy(fruit.GetChild(1).GetComponent<PolygonCollider2D>());
			}
		}
		GameScene.view.timerText.gameObject.SetActive(false);
		GameScene.view.targetGroup.self.SetActive(false);
		GameScene.view.menuGroup.enterImgObj.SetActive(false);
		GameScene.storeView.enterBtn.SetActive(false);


		// As first sibling it renders behind the frame's other UI.
		_fruitCloneObj.transform.SetAsFirstSibling();

		_fruitCloneObj.transform.localPosition = new Vector2(0f, 180f);
		_fruitCloneObj.transform.GetChild(0).localScale = new Vector3(0.9f, 0.9f, 1);
		_fruitCloneObj.transform.GetChild(1).localScale = new Vector3(0.9f, 0.9f, 1);

		GameScene.view.shareGroup.cancelBtnImg.color = GameScene.view.UITextColor;
		GameScene.view.shareGroup.stageNumberText.color = GameScene.view.UITextColor;
		GameScene.view.shareGroup.stageText.color = GameScene.view.UITextColor;
		GameScene.view.shareGroup.shareBtnText.color = GameScene.view.UITextColor;
		GameScene.view.shareGroup.exitBtnText.color = GameScene.view.UITextColor;
		GameScene.view.shareGroup.shareBtnImg.color = GameScene.view.UITextColor;

		GameScene.view.shareGroup.stageNumberText.text = GameScene.view.stageNumberText.text;
		GameScene.view.shareGroup.attemptCountText.text = failCount.ToString();
		GameScene.view.shareGroup.shareDialogText.text = "You took " + failCount.ToString() + " attempts to pass.";
		GameScene.view.shareGroup.attemptCountShadowText.text = GameScene.view.shareGroup.attemptCountText.text;
		// Nearly invisible until ExitSharePhoto pops it; the screen lock from above is released
		// there too.
		GameScene.view.shareGroup.shareBtnObj.transform.localScale = new Vector3(0.01f, 0.01f, 1);
		Scenes.ScreenFlash();

		yield return WaitFor.EndOfFrame;
	}

	IEnumerator StartTutorial()
	{
		GameScene.view.tutorialGroup.self.SetActive(true);
		LeanTween.alpha(GameScene.view.tutorialGroup.handObj.GetComponent<RectTransform>(), 1, 0.5f);
		LeanTween.alpha(GameScene.view.tutorialGroup.shadowObj.GetComponent<RectTransform>(), 1, 0.5f);
		LeanTween.alpha(GameScene.view.tutorialGroup.effectObj.GetComponent<RectTransform>(), 1, 0.5f);
		// Each cycle is press 0.4 s, effect 0.2 s, release 1.2 s, 1.8 s in all; the stage check
		// runs only between cycles, so the fade can lag by up to one cycle.
		while (TechMgr.Datastore.GameDb.highestStageOrderStay < 1)
		{
			LeanTween.moveLocal(GameScene.view.tutorialGroup.handObj, GameScene.view.tutorialGroup.shadowObj.transform.localPosition, 0.4f).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(GameScene.view.tutorialGroup.handObj, new Vector3(0.75f, 0.75f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(GameScene.view.tutorialGroup.shadowObj, new Vector3(0.75f, 0.75f, 1f), 0.4f).setEase(LeanTweenType.easeInOutSine);
			yield return new WaitForSeconds(0.4f);
			if (GameScene.view.tutorialGroup.effectObj != null)
			{
				GameScene.view.tutorialGroup.effectObj.SetActive(true);
			}
			yield return WaitFor.s0_2;
			if (GameScene.view.tutorialGroup.effectObj != null)
			{
				GameScene.view.tutorialGroup.effectObj.SetActive(false);
			}
			// The hand drifts back to 10 units left of and 40 above the shadow.
			LeanTween.moveLocal(GameScene.view.tutorialGroup.handObj, GameScene.view.tutorialGroup.shadowObj.transform.localPosition - new Vector3(10f, -40f, 0f), 1.2f).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(GameScene.view.tutorialGroup.handObj, Vector3.one, 1.2f).setEase(LeanTweenType.easeInOutSine);
			LeanTween.scale(GameScene.view.tutorialGroup.shadowObj, Vector3.one, 1.2f).setEase(LeanTweenType.easeInOutSine);
			yield return new WaitForSeconds(1.2f);
		}
		LeanTween.alpha(GameScene.view.tutorialGroup.handObj.GetComponent<RectTransform>(), 0, 0.5f);
		LeanTween.alpha(GameScene.view.tutorialGroup.shadowObj.GetComponent<RectTransform>(), 0, 0.5f);
		// The group is destroyed after the fade, so the tutorial cannot replay on this view.
		LeanTween.alpha(GameScene.view.tutorialGroup.effectObj.GetComponent<RectTransform>(), 0, 0.5f).setOnComplete(() =>
		{
			Destroy(GameScene.view.tutorialGroup.self);
		});
	}

	IEnumerator ButtonActionCoroutine()
	{
		// After 0.1 s, acts only while the round is live and rotation is allowed.
		yield return WaitFor.s0_1;

		if (GameStatus.isFail == false && GameStatus.isSuccess == false && GameStatus.canRotate == true)
		{
			// Cancels the previous popup's tweens, including its delayed hide, so that hide cannot
			// cut this popup short.
			LeanTween.cancel(GameScene.view.closeObj);
			riskyCount++;
			GameScene.view.closeText.text = "Risky";
			// E.g. riskyCount 1 gives "Risky!", riskyCount 3 gives "Risky x 3!".
			if (riskyCount > 1)
			{
				GameScene.view.closeText.text += " x " + riskyCount.ToString();
			}
			GameScene.view.closeText.text += "!";
			GameScene.view.closeChildText.text = GameScene.view.closeText.text;
			// A first popup drops from 300 at zero scale; if one is already showing it restarts
			// from 70 at 0.4 scale.
			if (isTextShowing == false)
			{
				isTextShowing = true;
				GameScene.view.closeObj.transform.localPosition = new Vector3(0f, 300f, 0f);
				GameScene.view.closeObj.transform.localScale = Vector3.zero;
			}
			else
			{
				GameScene.view.closeObj.transform.localPosition = new Vector3(0f, 70f, 0f);
				GameScene.view.closeObj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			}
			LeanTween.moveLocalY(GameScene.view.closeObj, -160f, 0.1f);
			LeanTween.scale(GameScene.view.closeObj, new Vector3(0.8f, 0.8f, 0.8f), 0.1f);

			// After one second it shrinks and fades; isTextShowing clears only when the fade ends,
			// and the text clears early if the round has ended.
			LeanTween.delayedCall(GameScene.view.closeObj, 1.0f, () =>
			{
				if (GameStatus.isFail || GameStatus.isSuccess)
				{
					GameScene.view.closeText.text = string.Empty;
				}
				LeanTween.scale(GameScene.view.closeObj, Vector3.zero, 0.2f);
				LeanTween.alpha(GameScene.view.closeObj, 0, 0.2f).setOnComplete(() =>
				{
					GameScene.view.closeText.text = string.Empty;
					isTextShowing = false;
				});
			});
		}
	}
}
