/*
 * Shows a version and build label and detects a hidden knob gesture. The gesture is a press
 * followed by dragging the pointer a cumulative 1500 pixels before release, which calls
 * TechMgr.Backdoor.OnKnobGestureCompleted. The pointer down, drag and up handlers are expected to
 * fire in that order and share isPointerDown, totalDistanceMoved and lastPointerPosition. Start
 * and SetRemoteConfigVersion both write the label, the second adding the config source and
 * version. The other public methods let callers append text, recolor the label, toggle the panel
 * and pin the knob to a corner or an edge middle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OGBackdoorKnobScript : MonoBehaviour {
    private const string PointerDownString = "#";
    /// <summary>
    /// Summed over every drag step in Input.mousePosition pixels, so back-and-forth motion counts
    /// too; for example, 30 drag events of 50 px each reach it.
    /// </summary>
    private const float totalDistanceMovedRequired = 1500f;
    public Text text;
    public Button knobButton;
    public GameObject viewPanel;
    public Canvas canvas;
    private bool isPointerDown = false;
    private float totalDistanceMoved = 0f;
    private Vector3 lastPointerPosition;

    private static string UnityVersion {
        get {
            // This is a constant string, so the label never shows a real engine version.
            return "Not in Unity Editor";
        }
    }

    void Start () {
        CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();

        // The same 640x1136 size is used with width and height swapped, so the scaler matches the
        // screen orientation.
        if (OGKey.IsPortrait)
            canvasScaler.referenceResolution = new Vector2(640, 1136);
        else
            canvasScaler.referenceResolution = new Vector2(1136, 640);

        text.text = string.Format(
                "{0}Unity {1}, App v{2}\nOGEngine-v{3}",
                OGKey.IsDevMode ? "[IN DEV] :" : string.Empty,
                UnityVersion,
                OGKey.AppVersion,
                TechMgr.EngineVersion);

        if(OGPlatform.IsAndroid)
        {
            text.text += "\nAndroid Build Number: " + OGKey.AndroidBuildNumber;
        }
        else if(OGPlatform.IsIOS)
        {
            text.text += "\nIOS Build Number: " + OGKey.IOSBuildNumber;
        }
    }

    /// <summary>
    /// Shows the label for 3 seconds and then hides it.
    /// </summary>
    IEnumerator HideKnobButtonText() {
        text.gameObject.SetActive(true);
        yield return new WaitForSeconds(3);
        text.gameObject.SetActive(false);
    }

    // Knob gesture (EventTrigger on the knob button): pointer down, then drag a total of totalDistanceMovedRequired.
    public void OnKnobPointerDown() {
        isPointerDown = true;
        totalDistanceMoved = 0f;
        lastPointerPosition = Input.mousePosition;
        // Only one marker is appended, so repeated presses do not make the label grow.
        if (!text.text.EndsWith(PointerDownString))
            AddText(PointerDownString);
        // Stopping the coroutine by its string name works because it was started by name, so each
        // press restarts the 3-second timer.
        StopCoroutine("HideKnobButtonText");
        StartCoroutine("HideKnobButtonText");
    }

    // the finger's movement since the last pointer event, in pixels
    public void OnKnobDrag() {
        // Drags with no press before them, or after the gesture has completed, are ignored until
        // the next press.
        if (!isPointerDown)
            return;

        totalDistanceMoved += (Input.mousePosition - lastPointerPosition).magnitude;
        lastPointerPosition = Input.mousePosition;

        if (totalDistanceMoved >= totalDistanceMovedRequired) {
            // State is cleared before notifying the backdoor, so further dragging in the same
            // press cannot fire the gesture again.
            isPointerDown = false;
            totalDistanceMoved = 0f;
            TechMgr.Backdoor.OnKnobGestureCompleted();
        }
    }

    public void OnKnobPointerUp() {
        // Releasing early discards all progress, so the next press starts from zero.
        isPointerDown = false;
        totalDistanceMoved = 0f;
    }

    public void SetRemoteConfigVersion(string remoteConfigSource, int remoteConfigVersion) {
        // Replaces the whole label, dropping any "#" marker or text added through AddText.
        text.text = string.Format(
                "{0}Unity {1}, App v{2},\nOGEngine-v{3}, Config {4}-v{5}",
                OGKey.IsDevMode ? "[IN DEV] :" : string.Empty,
                UnityVersion,
                OGKey.AppVersion,
                TechMgr.EngineVersion,
                remoteConfigSource,
                remoteConfigVersion);

        if(OGPlatform.IsAndroid)
        {
            text.text += "\nAndroid Build Number: " + OGKey.AndroidBuildNumber;
        }
        else if(OGPlatform.IsIOS)
        {
            text.text += "\nIOS Build Number: " + OGKey.IOSBuildNumber;
        }

    }

    public void AddText(string addedText) {
        text.text += addedText;
    }

    public void SetTextColor(Color color) {
        text.color = color;
    }

    public void SetViewActive(bool active) {
        viewPanel.SetActive(active);
    }

    public void SetViewPanelPosition(BackdoorKnobPosition knobPosition) {
        RectTransform rt = knobButton.GetComponent<RectTransform>();
        // Values are normalized 0 to 1, so pivot and anchors coincide; for example, TopRight gives
        // (1,1). A value matching no branch keeps (0,0) and leaves the alignment unchanged.
        float viewPositionX = 0;
        float viewPositionY = 0;

        if (knobPosition == BackdoorKnobPosition.BottomLeft) {
            viewPositionX = 0;
            viewPositionY = 0;
            text.alignment = TextAnchor.MiddleLeft;
        }
        else if (knobPosition == BackdoorKnobPosition.BottomMiddle) {
            viewPositionX = 0.5f;
            viewPositionY = 0;
            text.alignment = TextAnchor.MiddleCenter;
        }
        else if (knobPosition == BackdoorKnobPosition.BottomRight) {
            viewPositionX = 1;
            viewPositionY = 0;
            text.alignment = TextAnchor.MiddleRight;
        }
        else if (knobPosition == BackdoorKnobPosition.TopLeft) {
            viewPositionX = 0;
            viewPositionY = 1;
            text.alignment = TextAnchor.MiddleLeft;
        }
        else if (knobPosition == BackdoorKnobPosition.TopMiddle) {
            viewPositionX = 0.5f;
            viewPositionY = 1;
            text.alignment = TextAnchor.MiddleCenter;
        }
        else if (knobPosition == BackdoorKnobPosition.TopRight) {
            viewPositionX = 1;
            viewPositionY = 1;
            text.alignment = TextAnchor.MiddleRight;
        }

        rt.pivot = new Vector2(viewPositionX, viewPositionY);
        rt.anchorMin = new Vector2(viewPositionX, viewPositionY);
        rt.anchorMax = new Vector2(viewPositionX, viewPositionY);
    }
}
