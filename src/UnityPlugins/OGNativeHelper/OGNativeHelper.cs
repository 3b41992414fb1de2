/*
 * Bridges the game to Android helper objects for native alerts, a one-time recommendation survey,
 * store and app launching, app detection, image sharing, the on-screen keyboard and the device ID,
 * and registers debug-menu buttons that exercise them. Init creates the two Java objects, and
 * every call on them is guarded by an editor check, so Init must run before any device-side call.
 * Alerts and the survey are asynchronous: a reply later arrives as a string in OnAlertDismissed or
 * OnViralSurveyDismissed, and alert replies are matched to stored delegates by a running index.
 * Screenshot and share flows are coroutine chains that wait for end of frame, write a PNG to
 * persistent storage and pass its path to the native share call.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class OGNativeHelper : BasePlugin, IOGNativeHelper
{
	/// <summary>
	/// Used for app detection, opening and image sharing; alerts and the survey go through m_jo_v2.
	/// </summary>
	AndroidJavaObject m_jo;
	AndroidJavaObject m_jo_v2;

	/// <summary>
	/// Both objects stay null in the editor; on device, callers dereference them with no null
	/// check, so this must run first.
	/// </summary>
	public override void Init()
	{
		if (Application.isEditor)
			return;

		m_jo = new AndroidJavaObject("com.rentelor.OGNativeHelper");
		m_jo_v2 = new AndroidJavaObject("com.rentelor.OGNativeHelper_v2");
	}
	
	#region IOGNativeHelper implementation

	/// <summary>
	/// Incremented before each alert, so the first alert gets 1; the value goes to Java and must
	/// come back in the dismissal reply to find the matching entry in Alerts.
	/// </summary>
	int alertIdx = 0;
	List<Alert> Alerts = new List<Alert>(); 
	public void ShowAlert(string title, string message, string positiveButtonTitle, OnAlertDismissedDelegate onAlertDismissedDelegate)
	{
		this.ShowAlert(title, message, string.Empty, positiveButtonTitle, onAlertDismissedDelegate);
	}

	public void ShowAlert(string title, string message, string negativeButtonTitle, string positiveButtonTitle, OnAlertDismissedDelegate onAlertDismissedDelegate)
	{
		alertIdx ++;
		// Entries are added even with a null delegate; OnAlertDismissed then finds them but
		// invokes nothing.
		Alerts.Add( new Alert(){ AlertIdx = alertIdx, del = onAlertDismissedDelegate} );

		Debug.Log("ShowAlert alertIdx " + alertIdx);

		// In the editor the alert is only recorded, so no dismissal reply arrives for it.
		if(!Application.isEditor){
			m_jo_v2.Call("ShowAlert", title, message, negativeButtonTitle, positiveButtonTitle, alertIdx);
		}
	}
	
	/// <summary>
	/// Pairs an alert's index with its callback; ButtonIndex is filled from the reply just before
	/// the callback runs.
	/// </summary>
	class Alert
	{
		public int AlertIdx{  get; set;}
		public OnAlertDismissedDelegate del{  get; set;}
		public int ButtonIndex {  get; set;}
	}

	/// <summary>
	/// Expects the string to parse into at least two ints: element 0 is the tapped button, element
	/// 1 the alert index. For example, a reply parsing to [1, 3] runs alert 3's delegate with 1.
	/// </summary>
	public void OnAlertDismissed(string callbackStr)
	{
		Debug.Log("OnAlertDismissed " + callbackStr);

		int[] intAry = OGTechUtil.ConvertStringtoIntArray(callbackStr);

		// Find returns the first entry with that index, or null, in which case the reply is
		// ignored.
		Alert alert = Alerts.Find(x => x.AlertIdx == intAry[1]);
		if(alert != null) {
			if(alert.del != null){
				alert.ButtonIndex = intAry[0];
				StartCoroutine(PerformAlertDismissedCallBack(alert));

			}
		}
	}

	/// <summary>
	/// Defers the delegate to the end of the current frame instead of running it inside the reply
	/// handler.
	/// </summary>
	IEnumerator PerformAlertDismissedCallBack(Alert alert){

		yield return new WaitForEndOfFrame ();

		alert.del(alert.ButtonIndex);

	}

	/// <summary>
	/// Shows the survey only on device, only while viralSurveyScore is -1 and only after more than
	/// 600 seconds of accumulated app time; at 599 seconds nothing happens.
	/// </summary>
	public void ShowViralSurvey()
	{
		if(!Application.isEditor){

			if( TechMgr.Analytics.m_autoDb.viralSurveyScore == -1 
			   && TechMgr.Stats.AccumAppTimeInSeconds > 600 ){
				m_jo_v2.Call("ShowViralSurvey", "Quick Survey : Will you recommend to your friend?", "1 - Least likely", "2", "3", "4", "5 - Most likely" );
			}
			
		}
	}

	/// <summary>
	/// Same native call without the score and play-time checks; the debug menu uses it.
	/// </summary>
	public void __ShowViralSurvey()
	{
		if(!Application.isEditor){
			m_jo_v2.Call("ShowViralSurvey", "Quick Survey : Will you recommend to your friend?", "1 - Least likely", "2", "3", "4", "5 - Most likely" );
			
		}
	}

	/// <summary>
	/// Adds one to the parsed reply, so 0 stores 1 and 4 stores 5; any reply of 0 or more moves the
	/// score off -1 and blocks later surveys. A non-numeric reply makes int.Parse throw before
	/// anything is stored.
	/// </summary>
	public void OnViralSurveyDismissed(string callbackStr)
	{
		TechMgr.Analytics.m_autoDb.viralSurveyScore = int.Parse(callbackStr) + 1;

		if (OGKey.EnableTechLogs) {
			Debug.Log("viralSurveyScore : " + TechMgr.Analytics.m_autoDb.viralSurveyScore);
		}

	}

	/// <summary>
	/// Set only on device when the store opens; it gates OnAppStoreClose so the close delegate
	/// fires once per store visit rather than on every resume.
	/// </summary>
	bool isAppStoreOpened;
	public OnAppStoreCloseDelegate onAppStoreCloseDelegate;

	public void OpenDeviceAppStore(string appleAppId, string androidPackageName)
	{
		if(Application.isEditor){
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + androidPackageName);
		}
		else{
			isAppStoreOpened = true;
			Application.OpenURL("market://details?id=" + androidPackageName);
		}
	}
	
	/// <summary>
	/// Also invoked by the resume handler with null; the message is never read.
	/// </summary>
	public void OnAppStoreClose(string message)
	{
		if(isAppStoreOpened)
		{
			if(LogEnabled)
				Debug.Log("<<<<< [CALLBACK] OGNativeAppStore.OnInAppAppStoreClosed() called received");
			
			isAppStoreOpened = false;
			
			if(onAppStoreCloseDelegate != null)
				onAppStoreCloseDelegate();
		}
	}

	/// <summary>
	/// Every resume is treated as a possible return from the store; OnAppStoreClose ignores it
	/// unless a visit is pending.
	/// </summary>
	public override void _OnApplicationPause(bool pauseStatus)
	{
		if(Application.isEditor)
			return;
        
		if(pauseStatus == false){
			OnAppStoreClose(null);
		}
	}	
	
	/// <summary>
	/// On device, a null or empty value in either argument returns false before the native call,
	/// even though only the package name is passed on; the editor always gets false.
	/// </summary>
	public bool DetectApp (string iOSDeepLink, string androidPackageName)
	{
		bool retVal = false;

		if (!Application.isEditor)
		{
			if(string.IsNullOrEmpty(iOSDeepLink) || string.IsNullOrEmpty(androidPackageName))
			{
				if(LogEnabled)
					Debug.Log("[ OGDeepLink ] DetectApp() :: Unable to detect game. iOSDeepLink or androidPackageName is null.");

				return false;
			}
		
			retVal = m_jo.Call<bool>("DetectGame", androidPackageName);

		}

		return retVal;
	}

	/// <summary>
	/// Unlike DetectApp, only null blocks the call here; empty strings still reach OpenGame.
	/// </summary>
	public void OpenApp (string iOSDeepLink, string androidPackageName)
	{
		if (!Application.isEditor)
		{
			if(iOSDeepLink == null || androidPackageName == null) {
				if(LogEnabled)
					Debug.Log("[ OGDeepLink ] OpenGame() :: Unable to open game. iOSDeepLink or androidPackageName is null.");

				return;
			}

			m_jo.Call("OpenGame", androidPackageName);
		}
	}

	/// <summary>
	/// Does nothing on either platform and always returns false.
	/// </summary>
	public bool ExcludeFilePathFromICloudBackup(string filePath)
	{
		if(!Application.isEditor)
		{
		}
		
		return false;
	}
    #endregion
	/// <summary>
	/// These fields hold one keyboard request at a time; a second OpenKeyboard call replaces both.
	/// </summary>
	OnKeyboardDoneEvent m_onKeyboardDoneEvent;
	TouchScreenKeyboard m_keyboard;
	public void OpenKeyboard(string text, OnKeyboardDoneEvent onKeyboardDoneEvent, 
	                         TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, 
	                         bool autocorrection = true, bool multiline = false, bool secure = false, 
	                         bool alert = false, string textPlaceholder = ""){
		
		m_onKeyboardDoneEvent = onKeyboardDoneEvent;
		
		this.m_keyboard = TouchScreenKeyboard.Open(text, keyboardType, autocorrection, multiline, secure, alert, textPlaceholder);
		
		// Started by name so the string-based StopCoroutine at the loop's end refers to it.
		StartCoroutine("OnOpenKeyboard");
	}
	/// <summary>
	/// Polls once per frame until the keyboard reports done, then passes its text to the stored
	/// delegate and clears both fields. If the delegate is null, m_keyboard is still cleared, so
	/// the while test ends the loop on the next pass.
	/// </summary>
	IEnumerator OnOpenKeyboard()
	{
		while(m_keyboard != null){
			if(m_keyboard.done) {

				string text = m_keyboard.text;
				m_keyboard = null;
				if(m_onKeyboardDoneEvent != null){
					m_onKeyboardDoneEvent(text);
					m_onKeyboardDoneEvent = null;
					break;
				}
			}

			yield return new WaitForEndOfFrame();
		}
		
		StopCoroutine("OnOpenKeyboard");
	}
	
#region Public Function

	/// <summary>
	/// Every capture overwrites this one file, so ShareWithLastScreenshot reuses whichever
	/// screenshot was written last.
	/// </summary>
	private string screenshotFilePath
	{
		get{
			return Application.persistentDataPath + "/Screenshot.png";
		}
	}

    public void TakeScreenshot()
    {
		StartCoroutine(TakeScreenshotCoroutine());
    }
    
    public void ShareWithLastScreenshot(string message, string link)
    {
		StartCoroutine(ShareWithLastScreenshotCoroutine(message, link));
    }
    
    public void TakeScreenshotAndShare(string message, string link)
    {
		StartCoroutine(TakeScreenshotAndShareCoroutine(message, link));
    }
    
    public void ShareCustomImage(string message, string link, string imageFilePath)
    {
        // Both checks run synchronously, so a failure returns before any coroutine starts; link is
        // not checked.
        if(File.Exists(imageFilePath) == false)
        {
			if(LogEnabled)
				Debug.LogError("Image file not found: " + imageFilePath + ", Share Terminated");
            
            return;
        }

        if(message == null)
        {
			if(LogEnabled)
				Debug.LogError("No message found,  Share Terminated");
            
            return;
        } 
        
        StartCoroutine(ShareCustomImageCoroutine(message, link, imageFilePath));
    }
    
#endregion

#region Private Coroutine Function

    /// <summary>
    /// Waiting for end of frame lets ReadPixels in TakeScreenshotImplement read the fully rendered
    /// frame.
    /// </summary>
    private IEnumerator TakeScreenshotCoroutine()
    {
        yield return new WaitForEndOfFrame();
        
        yield return StartCoroutine(TakeScreenshotImplement());
    }
    
	private IEnumerator ShareWithLastScreenshotCoroutine(string message, string link)
    {
        yield return new WaitForEndOfFrame();
        
        // Captures only when no screenshot file exists yet; otherwise the older file is shared.
        if(File.Exists(screenshotFilePath) == false)
        {
            yield return StartCoroutine(TakeScreenshotImplement());
        }
        
		// Routed back through ShareCustomImage so the file and message checks still apply.
		ShareCustomImage(message, link, screenshotFilePath);
    }
    
	private IEnumerator TakeScreenshotAndShareCoroutine(string message, string link)
    {
        yield return new WaitForEndOfFrame();
        
        // Yielding the nested coroutine makes the file write finish before the share starts.
        yield return StartCoroutine(TakeScreenshotImplement());
        
		ShareCustomImage(message, link, screenshotFilePath);
    }
    
	private IEnumerator ShareCustomImageCoroutine(string message, string link, string imageFilePath)
    {
        yield return new WaitForEndOfFrame();
        
        yield return StartCoroutine(ShareCustomImageImplement(message, link, imageFilePath));
    }

#endregion

#region Private Sub Coroutine Function

    /// <summary>
    /// Captures the full screen at its current size, encodes it as PNG, destroys the texture to
    /// release it, then writes the bytes synchronously; the final yield only makes this a
    /// coroutine.
    /// </summary>
    private IEnumerator TakeScreenshotImplement()
    {
        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();
        byte[] screenShotData = screenTexture.EncodeToPNG();

        Destroy(screenTexture);
		
		File.WriteAllBytes(screenshotFilePath, screenShotData);

		if(LogEnabled)
			Debug.Log("OGNativeHelper TakeScreenshotImplement screenshotFilePath " + screenshotFilePath);

        yield return null;
    }
    
	private IEnumerator ShareCustomImageImplement(string message, string link, string imageFilePath)
    {
        if(!Application.isEditor){

			m_jo.Call("ShareCustomImage", message, link, imageFilePath);
        }

        yield return null;
    }

#endregion

	#region Device
    
	/// <summary>
	/// Reads the secure android_id setting through the current activity's content resolver and
	/// disposes each Java reference afterwards. Its only caller here is a debug button added
	/// outside the editor.
	/// </summary>
	public string GetUniqueDeviceID(){
            AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unityClass.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
            AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
            string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
            secure.Dispose(); contentResolver.Dispose(); currentActivity.Dispose(); unityClass.Dispose();
            return android_id;
	}

	#endregion

	#region BackDoor
	/// <summary>
	/// Buttons that need native store, deep-link, detection, keyboard or device-ID support are
	/// added only outside the editor.
	/// </summary>
	public override void _RegisterBackdoor()
	{
		// Title
		TechMgr.Backdoor.AddTitle("[ OGNativeHelper ]");
		
		TechMgr.Backdoor.AddButton("Enable/Disable Logs", delegate{
			
			LogEnabled = !LogEnabled;
			
			TechMgr.Backdoor.SetStatus("OGNativeHelper Log Enabled = " + LogEnabled);
			
		});
		
		TechMgr.Backdoor.AddSpacing();
		
		TechMgr.Backdoor.AddButton("Show Alert", delegate{
			
			string button1Str = "No, thanks";
			string button2Str = "★Let's do it!★";

			// Nests three alerts, each callback opening the next; a nonzero button index is read
			// as the positive button. The last alert passes a null delegate, so its dismissal runs
			// nothing.
			ShowAlert("Title", "This is a sample message ★", button1Str, button2Str, delegate(int buttonIndex) {
				string subAlert1button1Str = "No";
				string subAlert1button2Str = "Yes";

				ShowAlert ("Alert Callback 1", string.Format ("You tap the [ {0} ] button", buttonIndex != 0 ? button2Str : button1Str), subAlert1button1Str, subAlert1button2Str, delegate(int buttonIndex2) {
					
					ShowAlert ("Alert Callback 2", string.Format ("You tap the [ {0} ] button", buttonIndex2 != 0 ? subAlert1button2Str : subAlert1button1Str), "OK", null);
					
				});
				
			});

		});

		TechMgr.Backdoor.AddButton("Show Viral Alert", delegate{
			__ShowViralSurvey();
		});
		
		TechMgr.Backdoor.AddSpacing();
		
		TechMgr.Backdoor.AddButton("Take Screenshot", delegate{
			
			TakeScreenshot();
			
			TechMgr.Backdoor.SetStatus("Screenshot Taken");
		});
		
		TechMgr.Backdoor.AddButton("Share", delegate{
			
			ShareWithLastScreenshot("Think you can do better? Download Toughest Game Ever 2! #Games", "http://share.example/game");
			
			TechMgr.Backdoor.SetStatus("Shared");
			
		});
		
		TechMgr.Backdoor.AddButton("Take Screenshot & Share", delegate{
			
			TakeScreenshotAndShare("Think you can do better? Download Toughest Game Ever 2! #Games", "http://share.example/game");
			
			TechMgr.Backdoor.SetStatus("Screenshot Taken and Shared");
			
		});
		
		TechMgr.Backdoor.AddSpacing();
		
		if(!Application.isEditor){
			
			
			TechMgr.Backdoor.AddButton("Open Device AppStore", delegate{
				
				// Version 1.0 uses fixed test identifiers; other versions use the configured IDs.
				if(OGKey.AppVersion == "1.0")
				{
					OpenDeviceAppStore("APPLE_APP_ID", "com.rentelor.noone");
				}
				else
				{
					OpenDeviceAppStore(OGKey.IOSAppID, OGKey.BundleID);
				}
				
			});
			
			
			TechMgr.Backdoor.AddButton("Deeplink Test", delegate {
				
				Application.OpenURL("http://www.studio.example/testdeeplink.html?deeplink="+OGKey.DeepLinkScheme);
				
			});


			
			TechMgr.Backdoor.AddButton("Detect App Installed (Tough2)", delegate{

				bool isInstalled = DetectApp("tough2sd", "com.rentelor.noone");

				string message = string.Format("Tough2 installed: [ {0} ]", !isInstalled ? "No" : "Yes");
				TechMgr.Backdoor.SetStatus(message);

			});
			
			TechMgr.Backdoor.AddButton("Open App (Tough2)", delegate{
				
				OpenApp("tough2sd", "com.rentelor.noone");
				
			});


			TechMgr.Backdoor.AddSpacing();

			TechMgr.Backdoor.AddButton("Show Keyboard", delegate {
				
				OpenKeyboard("Prefilled Text", delegate(string text) {
					
					if(LogEnabled)
						Debug.LogFormat("<<<<< [CALLBACK] OGNativeHelperSample :: OnKeyboardDone callback received\nText=[{0}]\n\n", text);

				});
			});
			
			TechMgr.Backdoor.AddSpacing();

			TechMgr.Backdoor.AddButton("Print Unique Device ID", delegate{

				Debug.Log("Unique Device ID = " + GetUniqueDeviceID());

			});
			
			TechMgr.Backdoor.AddSpacing();

		}
	}
	
	#endregion
}
