/*
 * Shows one modal alert at a time, with a title, a message and one or two buttons, and passes the
 * pressed button's index to a callback. A Show call made while an alert is up is queued and
 * replayed after the current alert is dismissed. While the alert is shown, GameStatus.stayInScene
 * is set to Alert, and the saved value is put back on dismissal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Alert : MonoBehaviour {

	public static Alert instance;

	public GameObject panel;
	public Text titleText;
	public Text messageText;
	public GameObject negativeBtn;
	public Text negativeBtnText;
	public GameObject positiveBtn;
	public Text positiveBtnText;

	private bool isShowing;
	private StayInScene stayInSceneBeforeAlert;
	private OnAlertDismissedDelegate onAlertDismissed;
	private Queue<System.Action> waitingAlerts = new Queue<System.Action>();

	void Awake ()
	{
		instance = this;
		panel.SetActive(false);
	}

	public void Show (string title, string message, string button)
	{
		Show(title, message, button, null);
	}

	public void Show (string title, string message, string button, OnAlertDismissedDelegate onAlertDismissedDelegate)
	{
		Show(title, message, string.Empty, button, onAlertDismissedDelegate);
	}

	// buttonIndex passed to the delegate: 0 = negative, 1 = positive
	public void Show (string title, string message, string negativeButton, string positiveButton, OnAlertDismissedDelegate onAlertDismissedDelegate)
	{
		if (isShowing)
		{
			waitingAlerts.Enqueue(() => Show(title, message, negativeButton, positiveButton, onAlertDismissedDelegate));
			return;
		}

		isShowing = true;
		onAlertDismissed = onAlertDismissedDelegate;

		titleText.text = title;
		messageText.text = message;
		negativeBtnText.text = negativeButton;
		positiveBtnText.text = positiveButton;
		// A one-button alert passes an empty negative label, which hides that button.
		negativeBtn.SetActive(!string.IsNullOrEmpty(negativeButton));
		positiveBtn.SetActive(true);

		stayInSceneBeforeAlert = GameStatus.stayInScene;
		GameStatus.stayInScene = StayInScene.Alert;

		panel.SetActive(true);
	}

	public void OnBtnDown (int buttonIndex)
	{
		if (!isShowing)
			return;

		Singleton<GameMgr>.Instance.Audios.PlaySfx(Singleton<GameMgr>.Instance.Audios.Button);

		isShowing = false;
		panel.SetActive(false);
		GameStatus.stayInScene = stayInSceneBeforeAlert;

		// The callback is cleared before it runs, so a Show call made inside the callback opens
		// its own alert right away.
		OnAlertDismissedDelegate dismissed = onAlertDismissed;
		onAlertDismissed = null;
		if (dismissed != null)
			dismissed(buttonIndex);

		// If the callback opened a new alert, the queued alert waits until that one is dismissed.
		if (!isShowing && waitingAlerts.Count > 0)
			waitingAlerts.Dequeue()();
	}
}
