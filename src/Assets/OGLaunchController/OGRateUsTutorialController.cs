/*
 * Plays a scripted tutorial in which a finger graphic taps on a phone mock-up, then shows an
 * action panel that opens the app store unless Replay is pressed first. Awake calls Init to park
 * the background, phone and finger off screen. ShowAnimation (always the Android variant) or
 * ShowIOSAnimation resets that layout, swaps the phone sprites and starts a LeanTween-driven
 * coroutine that reveals review images step by step. Each platform coroutine ends by starting
 * ShowActionPanel by its string name, which is what lets the button handlers cancel it with
 * StopCoroutine("ShowActionPanel").
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

public class OGRateUsTutorialController : MonoBehaviour
{
    /// <summary>
    /// Root object switched on at the end of each Show method and off again right after the store
    /// is opened.
    /// </summary>
    public GameObject Canvas;
    public GameObject BgImage;
    public GameObject PhoneGroup;
    public GameObject PhoneShadow;
    public GameObject Phone;
    public GameObject FingerGroup;
    public GameObject Finger;

    public GameObject ActionPanel;
    public GameObject ActionPanelText;
    public GameObject ActionReplayBtn;
    public GameObject ActionGoAppStoreBtn;

    /// <summary>
    /// The six Android images are revealed one at a time by AnimateAndroidTutorial; image 1 slides
    /// up instead and is never hidden by Init.
    /// </summary>
    [Header("Android")] public Sprite AndroidPhoneSprite;
    public Sprite AndroidPhoneShadowSprite;
    public GameObject AndroidReviewGroup;
    public GameObject AndroidReviewImage1;
    public GameObject AndroidReviewImage2;
    public GameObject AndroidReviewImage3;
    public GameObject AndroidReviewImage4;
    public GameObject AndroidReviewImage5;
    public GameObject AndroidReviewImage6;

    /// <summary>
    /// IOSReviewSprite2 and IOSReviewSprite3 are swapped onto IOSReviewImage2 to show the tap
    /// taking effect; IOSReviewImage1 is only repositioned.
    /// </summary>
    [Header("IOS")] public Sprite IOSPhoneSprite;
    public Sprite IOSPhoneShadowSprite;
    public Sprite IOSReviewSprite2;
    public Sprite IOSReviewSprite3;
    public GameObject IOSReviewGroup;
    public GameObject IOSReviewImage1;
    public GameObject IOSReviewImage2;

    /**
     * ON CREATE
     */
    private void Awake()
    {
        // Running Init here keeps the first frame from showing the phone and background in their
        // final on-screen positions.
        Init();
    }

    /// <summary>
    /// Puts the background 3000 units below and the phone group 3000 units above their resting y of
    /// 0, and the finger off to the right at x 1100, so the coroutines only have to tween each one
    /// to its target. Both review groups and every image except image 1 are switched off.
    /// </summary>
    private void Init()
    {
        BgImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -3000f);
        PhoneGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 3000f);
        FingerGroup.GetComponent<RectTransform>().anchoredPosition = new Vector2(1100f, -475f);

        IOSReviewGroup.SetActive(false);
        IOSReviewImage2.SetActive(false);

        AndroidReviewGroup.SetActive(false);
        AndroidReviewImage2.SetActive(false);
        AndroidReviewImage3.SetActive(false);
        AndroidReviewImage4.SetActive(false);
        AndroidReviewImage5.SetActive(false);
        AndroidReviewImage6.SetActive(false);
    }

    /// <summary>
    /// Always takes the Android path; the iOS animation runs only when ShowIOSAnimation is called
    /// directly, and Replay also comes back through here.
    /// </summary>
    public void ShowAnimation()
    {
        ShowAndroidAnimation();

        Canvas.SetActive(true);
    }

    public void ShowAndroidAnimation()
    {
        // Init must run first so that a replay starts again from the off-screen positions rather
        // than from wherever the last run left the objects.
        Init();

        ActionPanel.SetActive(false);
        ActionPanelText.SetActive(false);

        // Only direct children of the group that carry the "Hide" tag are switched off; untagged
        // children keep their current state.
        foreach (Transform item in AndroidReviewGroup.transform)
        {
            if (item.tag == "Hide")
            {
                item.gameObject.SetActive(false);
            }
        }


        Phone.GetComponent<Image>().sprite = AndroidPhoneSprite;
        PhoneShadow.GetComponent<Image>().sprite = AndroidPhoneShadowSprite;

        // The image starts at -628.5 and is tweened to +628.5, a slide of 1257 units.
        AndroidReviewImage1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -628.5f);


        AndroidReviewGroup.SetActive(true);
        StartCoroutine(AnimateAndroidTutorial());
        Canvas.SetActive(true);
    }

    public void ShowIOSAnimation()
    {
        Init();

        ActionPanel.SetActive(false);
        ActionPanelText.SetActive(false);

        foreach (Transform item in IOSReviewGroup.transform)
        {
            if (item.tag == "Hide")
            {
                item.gameObject.SetActive(false);
            }
        }


        Phone.GetComponent<Image>().sprite = IOSPhoneSprite;
        PhoneShadow.GetComponent<Image>().sprite = IOSPhoneShadowSprite;

        IOSReviewImage1.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -827f);
        IOSReviewImage2.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1200f);
        IOSReviewImage2.GetComponent<Image>().sprite = IOSReviewSprite2;

        IOSReviewGroup.SetActive(true);
        IOSReviewImage2.SetActive(true);
        StartCoroutine(AnimateiOSTutorial());
        Canvas.SetActive(true);
    }

    private System.Collections.IEnumerator AnimateAndroidTutorial()
    {
        var time = 0.5f;
        // Both tweens take 0.5 s, but the wait below is 1.5 s, which leaves a 1 s pause before the
        // review image slides in.
        LeanTween.moveLocalY(BgImage, 0f, time).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveLocalY(PhoneGroup, 0f, time).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(1.5f);

        time = 0.8f;
        LeanTween.moveLocalY(AndroidReviewImage1, 628.5f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time + 0.3f);

        // move finger to 1st star
        time = (new Vector2(532f, -464f) - FingerGroup.GetComponent<RectTransform>().anchoredPosition).magnitude / 900;
        // The duration is the distance divided by 900, which gives a constant speed. From Init's
        // finger position (1100, -475) to (532, -464), the distance is about 568, so the move
        // takes about 0.63 s.
        LeanTween.moveLocal(FingerGroup, new Vector2(532f, -464f), time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // do finger click animation
        time = 0.35f;
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        // The image is revealed 0.2 s into the 0.35 s press, so it appears before the finger
        // lifts.
        yield return new WaitForSeconds(0.2f);
        AndroidReviewImage2.SetActive(true);
        LeanTween.moveLocalY(Finger, -68f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // move finger to 2nd star
        time = (new Vector2(707f, -628f) - FingerGroup.GetComponent<RectTransform>().anchoredPosition).magnitude / 600;
        // At 600 units per second, the move from (532, -464) to (707, -628) covers about 240 units
        // and takes about 0.40 s.
        LeanTween.moveLocal(FingerGroup, new Vector2(707f, -628f), time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // do finger click animation
        time = 0.35f;
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);
        AndroidReviewImage3.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        AndroidReviewImage4.SetActive(true);
        LeanTween.moveLocalY(Finger, -68f, time).setEase(LeanTweenType.easeInOutSine);
        // The finger stays down for two press lengths, 0.7 s, before it lifts again.
        yield return new WaitForSeconds(time * 2);

        // no action. Wait for finger back up
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        AndroidReviewImage5.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        AndroidReviewImage6.SetActive(true);

        // do finger click animation
        LeanTween.moveLocalY(Finger, -68f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // remove finger and finish anim
        LeanTween.moveLocal(FingerGroup, new Vector2(1100f, -450f), time).setEase(LeanTweenType.easeInOutSine);
        time = 0.4f;
        yield return new WaitForSeconds(time);

        // It is started by name because StopCoroutine(string) only stops coroutines that were
        // started with the string overload.
        StartCoroutine("ShowActionPanel");
    }

    private System.Collections.IEnumerator AnimateiOSTutorial()
    {
        var time = 0.5f;
        LeanTween.moveLocalY(BgImage, 0f, time).setEase(LeanTweenType.easeInOutSine);
        LeanTween.moveLocalY(PhoneGroup, 0f, time).setEase(LeanTweenType.easeInOutSine).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(1.2f);

        time = 0.4f;
        // IOSReviewImage2 slides from -1200, set in ShowIOSAnimation, up to 30.
        LeanTween.moveLocalY(IOSReviewImage2, 30f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time + 0.3f);

        // move finger to 1st star
        time = (new Vector2(530f, 255f) - FingerGroup.GetComponent<RectTransform>().anchoredPosition).magnitude / 900;
        // At 900 units per second from the off-screen finger position, as in the Android sequence.
        LeanTween.moveLocal(FingerGroup, new Vector2(530f, 255f), time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // do finger click animation
        time = 0.35f;
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);
        // The sprite swap happens once the press tween has had its full 0.35 s.
        IOSReviewImage2.GetComponent<Image>().sprite = IOSReviewSprite3;
        LeanTween.moveLocalY(Finger, -68f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time + 0.5f);

        // move finger to 2nd star
        time = (new Vector2(720f, 340f) - FingerGroup.GetComponent<RectTransform>().anchoredPosition).magnitude / 500;
        // At 500 units per second, the move from (530, 255) to (720, 340) covers about 208 units
        // and takes about 0.42 s.
        LeanTween.moveLocal(FingerGroup, new Vector2(720f, 340f), time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        // do finger click animation
        time = 0.35f;
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        LeanTween.moveLocalY(Finger, -68f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time + 0.2f);

        // remove finger and finish anim
        LeanTween.moveLocal(FingerGroup, new Vector2(720f, 0f), time).setEase(LeanTweenType.easeInOutSine);
        time = 0.4f;
        yield return new WaitForSeconds(time);

        StartCoroutine("ShowActionPanel");
    }

    /// <summary>
    /// Reveals the panel, then Replay, then the store button at 0.3 s steps, then counts down 3, 2,
    /// 1 at 1 s each and cycles the dots at 0.2 s. Without a button press, the store opens about
    /// 5.9 s after this starts.
    /// </summary>
    private System.Collections.IEnumerator ShowActionPanel()
    {
        ActionGoAppStoreBtn.SetActive(false);
        ActionReplayBtn.SetActive(false);

        yield return new WaitForSeconds(0.3f);
        ActionPanel.SetActive(true);

        yield return new WaitForSeconds(0.3f);
        ActionReplayBtn.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        ActionGoAppStoreBtn.SetActive(true);

        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store";
        yield return new WaitForSeconds(1f);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store (3)";
        yield return new WaitForSeconds(1f);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store (2)";
        yield return new WaitForSeconds(1f);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store (1)";
        yield return new WaitForSeconds(1f);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now .";

        var timeUnit = 0.2f;
        yield return new WaitForSeconds(timeUnit);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now ..";
        yield return new WaitForSeconds(timeUnit);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now ...";
        yield return new WaitForSeconds(timeUnit);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now .";
        yield return new WaitForSeconds(timeUnit);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now ..";
        yield return new WaitForSeconds(timeUnit);
        ActionGoAppStoreBtn.GetComponentInChildren<Text>().text = "Go to Store now ...";

        // Reached only when neither button handler stopped this coroutine first.
        TechMgr.RateUs.__OpenAppStore();
        Canvas.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Stopping the countdown first keeps it from opening the store a second time while
    /// ShowRedirectText runs.
    /// </summary>
    public void OnGoAppStoreBtnClicked()
    {
        StopCoroutine("ShowActionPanel");
        // This is started by reference, so StopCoroutine("ShowActionPanel") does not cancel it.
        StartCoroutine(ShowRedirectText());
    }

    public void OnReplayBtnClicked()
    {
        // Stops the pending countdown so it cannot open the store during the replay.
        StopCoroutine("ShowActionPanel");
        ShowAnimation();
    }

    private System.Collections.IEnumerator ShowRedirectText()
    {
        ActionGoAppStoreBtn.SetActive(false);
        ActionReplayBtn.SetActive(false);
        yield return new WaitForSeconds(0.2f);

        string platform;
        var timeUnit = 0.2f;
        // The label is fixed to this text whichever platform animation was shown.
        platform = "Google Play";

        ActionPanelText.GetComponent<Text>().text = string.Empty;

        ActionPanelText.SetActive(true);
        timeUnit = 0.2f;
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now .", platform);
        yield return new WaitForSeconds(timeUnit);
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now ..", platform);
        yield return new WaitForSeconds(timeUnit);
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now ...", platform);
        yield return new WaitForSeconds(timeUnit);
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now .", platform);
        yield return new WaitForSeconds(timeUnit);
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now ..", platform);
        yield return new WaitForSeconds(timeUnit);
        ActionPanelText.GetComponent<Text>().text = string.Format("Opening {0} now ...", platform);

        // Reached 1.2 s after the click: the first 0.2 s wait plus five dot steps of 0.2 s.
        TechMgr.RateUs.__OpenAppStore();
        Canvas.SetActive(false);
    }

    /// <summary>
    /// Moves the finger group at 400 units per second, then presses Finger to y 0 over 0.5 s. For
    /// example, a target 400 units away takes 1 s before the press begins.
    /// </summary>
    private System.Collections.IEnumerator FingerClickAnimation(Vector2 clickPosition)
    {
        var time = (clickPosition - FingerGroup.GetComponent<RectTransform>().anchoredPosition).magnitude / 400;
        LeanTween.moveLocal(FingerGroup, clickPosition, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);

        time = 0.5f;
        LeanTween.moveLocalY(Finger, 0f, time).setEase(LeanTweenType.easeInOutSine);
        yield return new WaitForSeconds(time);
    }
}
