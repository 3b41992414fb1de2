/*
 * Builds a runtime debug menu on a Unity canvas. Callers add a title first, then buttons, input
 * fields and spacers, each made from a Resources prefab and placed under contentPanel. Each item
 * added after a title starts hidden and joins that title's OGBackdoorTitleScript list, so clicking
 * the title toggles the whole group. Every button press or finished edit clears the local status
 * line, sends "Command Sent" to TechMgr.Backdoor, then runs the caller's callback.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//---------------------------------------------------------------------------
// OGBackdoorPanelScript
//---------------------------------------------------------------------------
public class OGBackdoorPanelScript : MonoBehaviour {
    public delegate void OnClickEvent();
    public delegate void OnEndEditEvent(string str);
    public Canvas canvas;
    public Transform contentPanel;
    public GameObject view;
    public Text statusText;
    private OGBackdoorTitleScript m_currTitle = null;

    /// <summary>
    /// Picks a portrait or landscape reference resolution so the CanvasScaler scales the same
    /// 640x1136 layout in either orientation.
    /// </summary>
    void Start () {
        CanvasScaler canvasScaler = canvas.GetComponent<CanvasScaler>();

        if (OGKey.IsPortrait)
            canvasScaler.referenceResolution = new Vector2(640, 1136);
        else
            canvasScaler.referenceResolution = new Vector2(1136, 640);
    }

    /// <summary>
    /// Walks every interface and keeps the last IPv4 unicast address seen, so with several adapters
    /// the result is whichever comes last; returns null when there is none or enumeration throws.
    /// </summary>
    string GetLocalIPv4() {
        string ipaddr = null;

        try {
            foreach(NetworkInterface netif in NetworkInterface.GetAllNetworkInterfaces()) {
                IPInterfaceProperties properties = netif.GetIPProperties();

                foreach(UnicastIPAddressInformation unicast in properties.UnicastAddresses) {
                    if (unicast.Address.AddressFamily == AddressFamily.InterNetwork) {
                        ipaddr = unicast.Address.ToString();
                    }
                }
            }
        } catch(System.Exception e) {
            Debug.Log("in GetLocalIPv4: Exception = " + e);
        }
        return ipaddr;
    }

    public void Show() {
        view.SetActive(true);
        // The address shown comes from Unity's Network.player, not from GetLocalIPv4.
        string ipaddr = Network.player.ipAddress;
        statusText.text = string.Format("Open [ http://{0}:8888 ] in Macbook", ipaddr);
    }

    public void Hide() {
        view.SetActive(false);
        TechMgr.Backdoor.OnBackdoorPanelHide();
    }

    /// <summary>
    /// Needs a prior AddTitle call, because m_currTitle is used without a null check; the button
    /// joins the most recently added title's group.
    /// </summary>
    public void AddButton(string label, OnClickEvent onClickMethod) {
        GameObject templateBtnView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorButton"));
        Button button = templateBtnView.GetComponent<Button>();
        button.GetComponentInChildren<Text>().text = label;

        // Status is cleared before the callback runs, so any SetStatus made inside the callback is
        // what stays shown.
        button.onClick.AddListener(
            delegate () {
                SetStatus(string.Empty);
                TechMgr.Backdoor.SetStatus("Command Sent");
                onClickMethod();
            }
        );

        // Passing false keeps the prefab's local layout values instead of preserving its world
        // position under the new parent.
        templateBtnView.transform.SetParent(contentPanel, false);
        templateBtnView.SetActive(false);
        m_currTitle.m_objs.Add(templateBtnView);
    }

    /// <summary>
    /// Works like AddButton but returns the label's Text so the caller can rewrite the caption
    /// later.
    /// </summary>
    public Text AddButtonAndGetText(string label, OnClickEvent onClickMethod) {
        GameObject templateBtnView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorButton"));
        Button button = templateBtnView.GetComponent<Button>();
        Text buttonText = button.GetComponentInChildren<Text>();
        buttonText.text = label;

        button.onClick.AddListener(
            delegate () {
                SetStatus(string.Empty);
                TechMgr.Backdoor.SetStatus("Command Sent");
                onClickMethod();
            }
        );

        templateBtnView.transform.SetParent(contentPanel, false);
        templateBtnView.SetActive(false);
        m_currTitle.m_objs.Add(templateBtnView);
        return buttonText;
    }

    public void AddTitle(string label) {
        GameObject templateTitleView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorTitle"));
        templateTitleView.GetComponent<Text>().text = label;
        templateTitleView.transform.SetParent(contentPanel, false);
        // Later buttons, fields and spacers attach to this title until the next AddTitle call; the
        // title itself stays visible.
        m_currTitle = templateTitleView.GetComponent<OGBackdoorTitleScript>();
    }

    public void AddSpacing() {
        GameObject spacingView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorSpacing"));
        spacingView.transform.SetParent(contentPanel, false);
        // Spacing added before any title stays visible and belongs to no group.
        if (m_currTitle != null) {
            m_currTitle.m_objs.Add(spacingView);
            spacingView.SetActive(false);
        }
    }

    public void AddInputField(string placeholderStr, string defaultText, OnEndEditEvent onEndEditMethod) {
        GameObject templateInputFieldView = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("OGBackdoorInputField"));
        InputField inputField = templateInputFieldView.GetComponent<InputField>();
        // The prefab needs a child named "Placeholder" with a Text component, or Find returns null
        // here.
        templateInputFieldView.transform.Find("Placeholder").GetComponent<Text>().text = placeholderStr;
        inputField.text = defaultText;

        // onEndEdit passes the final text once editing ends, not on each keystroke.
        inputField.onEndEdit.AddListener(
            delegate (string str) {
                SetStatus(string.Empty);
                TechMgr.Backdoor.SetStatus("Command Sent");
                onEndEditMethod(str);
            }
        );

        templateInputFieldView.transform.SetParent(contentPanel, false);
        templateInputFieldView.SetActive(false);
        m_currTitle.m_objs.Add(templateInputFieldView);
    }

    public void SetStatus(string text) {
        // String-based StopCoroutine halts only a coroutine started with that same name on this
        // behaviour.
        StopCoroutine("SetStatusWaitingCoroutine");
        statusText.text = text;
    }
}
