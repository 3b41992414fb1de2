/*
 * Builds the developer panel: Init instantiates the knob and panel prefabs from Resources under
 * this object, with the panel hidden. A completed knob gesture hides the knob and shows the panel,
 * and closing the panel brings the knob back. Callers add titles, buttons and status text, which
 * are forwarded to the panel, so Init must run before them.
 */
using UnityEngine;

//---------------------------------------------------------------------------
// OGBackdoor : the developer panel behind the knob
//---------------------------------------------------------------------------
public class OGBackdoor : BasePlugin, IOGBackdoor {
    public OGBackdoorDelegate onBackdoorAuthorizedDelegate { get; set; }

    private OGBackdoorKnobScript m_knob;
    private OGBackdoorPanelScript m_panel;
    private bool m_isAuthorized = false;

    public override void Init() {
        GameObject knobView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorKnob"));
        // Renamed so the instance lacks Unity's "(Clone)" suffix.
        knobView.name = "OGBackdoorKnob";
        knobView.transform.SetParent(transform, false);
        m_knob = knobView.GetComponent<OGBackdoorKnobScript>();

        GameObject panelView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorPanel"));
        panelView.name = "OGBackdoorPanel";
        panelView.transform.SetParent(transform, false);
        m_panel = panelView.GetComponent<OGBackdoorPanelScript>();
        m_panel.view.SetActive(false);
    }

    // Called by the knob once its gesture is complete.
    public void OnKnobGestureCompleted() {
        // Only the first gesture per instance authorizes: it marks hasOpenedBackdoor in the
        // analytics model, saves it and fires onBackdoorAuthorizedDelegate. Later gestures just
        // reopen the panel.
        if (m_isAuthorized == false) {
            m_isAuthorized = true;

            // Skipped while the analytics model is not loaded.
            if (TechMgr.Analytics.m_autoDb != null) {
                TechMgr.Analytics.m_autoDb.hasOpenedBackdoor = true;
                TechMgr.Datastore.SaveModelToDisk<AnalyticsAutoDB>();
            }

            if (m_logEnabled)
                Debug.Log("[OGBackdoor] :: Backdoor authorized.");

            if (onBackdoorAuthorizedDelegate != null)
                onBackdoorAuthorizedDelegate();
        }

        DisableKnob();
        m_panel.Show();
    }

    // Called by the panel when it is closed.
    public void OnBackdoorPanelHide() {
        EnableKnob();
    }

    #region Panel
    public void AddTitle(string label) {
        m_panel.AddTitle(label);
    }

    public void AddButton(string label, OGBackdoorPanelScript.OnClickEvent onClickMethod) {
        m_panel.AddButton(label, onClickMethod);
    }

    public void AddSpacing() {
        m_panel.AddSpacing();
    }

    /// <summary>
    /// SetStatus and SetRemoteConfigVersion do nothing before Init; the other forwarders need the
    /// views in place.
    /// </summary>
    public void SetStatus(string text) {
        if (m_panel != null)
            m_panel.SetStatus(text);
    }
    #endregion

    #region Knob
    public void SetKnobPosition(BackdoorKnobPosition knobPosition) {
        m_knob.SetViewPanelPosition(knobPosition);
    }

    public void SetKnobTextColor(Color color) {
        m_knob.SetTextColor(color);
    }

    public void SetRemoteConfigVersion(string remoteConfigSource, int remoteConfigVersion) {
        if (m_knob != null)
            m_knob.SetRemoteConfigVersion(remoteConfigSource, remoteConfigVersion);
    }

    public void EnableKnob() {
        m_knob.SetViewActive(true);
    }

    public void DisableKnob() {
        m_knob.SetViewActive(false);
    }
    #endregion
}
