/*
 * Drives a full-page cross-sell ad overlay. Awake hides it and warns when the scene lacks an
 * EventSystem, and Start sizes the canvas and ad image for portrait or landscape. ShowAd pops the
 * ad in with a bounce tween. The open and close buttons report to TechMgr.CrossSell and then
 * shrink the ad away, and isOpenClicked blocks repeated open taps until the close animation has
 * finished.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class OGCrossSellPrefabScript : MonoBehaviour {

    public Canvas canvas;
    public GameObject view;
    public GameObject darkenPanel;
    public GameObject adImage;
    public Button closeBtn;
    public Button openBtn;

    private bool isOpenClicked;

    private const float adImagefinalScale = 0.8f;

	void Awake ()
	{
	    // The whole prefab starts inactive, so Start and its layout code run only once something
	    // activates it.
	    gameObject.SetActive(false);
        view.SetActive(false);
        //Check if there is an event system in the scene
        var eventSystem = UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.EventSystems.EventSystem));
        // An empty result means no EventSystem exists, and without one the UI buttons receive no
        // clicks.
        if (eventSystem == null || eventSystem.Length == 0)
        {
            Debug.LogError(
                @"You need to have an EventSystem (GameObject) added in your scene for touches in CrossSellFullPageAdPrefab to work.Please add a EventSystem from [ Menu > GameObject > UI > Event System ] before proceeding.");
        }

	}

    void Start()
    {
        CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();
        RectTransform advt = adImage.GetComponent<RectTransform>();
        
        // Portrait uses a 640x1136 reference and matches on height (1). Landscape swaps the axes
        // and matches on width (0). The ad image takes the same size so that it fills the canvas
        // before scaling.
        if (OGKey.IsPortrait)
        {
            canvasScaler.referenceResolution = new Vector2(640, 1136);
            canvasScaler.matchWidthOrHeight = 1;
            advt.sizeDelta = new Vector2(640,1136);
        }
        else
        {
            canvasScaler.referenceResolution = new Vector2(1136, 640);
            canvasScaler.matchWidthOrHeight = 0;
            advt.sizeDelta = new Vector2(1136, 640);
        }
        
    }

    public void SetAdImageSprite(Sprite sprite)
    {
        adImage.GetComponent<Image>().sprite = sprite;
    }
   
    public void ShowAd()
    {
        isOpenClicked = false;
        StartCoroutine(AnimateOpenAdImage());
    }

    IEnumerator AnimateOpenAdImage()
    {
        // Scale starts at zero so the tween grows the image from nothing. After a 0.3 s delay it
        // bounces up to 0.8, leaving a border of darkened background visible.
        adImage.transform.localScale = new Vector3(0f, 0f, 1f);
        view.SetActive(true);
        darkenPanel.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        float time = 0.5f;
        LeanTween.scale(adImage, new Vector3(adImagefinalScale, adImagefinalScale, 1f), time).setEase(LeanTweenType.easeOutBounce);
    }

    public void OpenButtonClicked()
    {
        // Repeat taps are ignored until AnimateCloseAdImage clears the flag, so TickButtonClicked
        // fires once per showing.
        if (!isOpenClicked)
        {
            isOpenClicked = true;
            TechMgr.CrossSell.TickButtonClicked();
            StartCoroutine(WaitAndCloseCanvas(0.5f));
        }
    }

    IEnumerator WaitAndCloseCanvas(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        StartCoroutine(AnimateCloseAdImage());
    }

    public void CloseButtonClicked()
    {
        TechMgr.CrossSell.CrossButtonClicked();
        StartCoroutine(AnimateCloseAdImage());
    }

    IEnumerator AnimateCloseAdImage()
    {
        // The darkening goes away at once while the image shrinks over 0.2 s. The view is hidden
        // and the flag reset only after that tween time has passed.
        darkenPanel.SetActive(false);

        float time = 0.2f;
        LeanTween.scale(adImage, new Vector3(0f, 0f, 1f), time).setEase(LeanTweenType.easeInSine);

        yield return new WaitForSeconds(time);

        isOpenClicked = false;
        view.SetActive(false);
    }
}
