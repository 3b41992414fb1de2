// Stand-in for the AppLovin ad network's legacy Unity plug-in (static AppLovin): banners, interstitials and rewarded videos
// that load, show and report their events on later frames to the listener object (SendMessage "onAppLovinEventReceived").
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
	public const string AD_POSITION_TOP = "top";
	public const string AD_POSITION_BOTTOM = "bottom";

	/// <summary>Test switch: false makes every ad load fail (LOADBANNERFAILED / LOADINTERFAILED / LOADREWARDEDFAILED).</summary>
	public static bool adsAvailable = true;
	/// <summary>Test switch: false makes the next rewarded video be closed early (no reward); it is set back to true then.</summary>
	public static bool nextVideoCompletes = true;
	/// <summary>The reward a watched video grants, sent as "REWARDAPPROVEDINFO|amount|currency".</summary>
	public static double rewardAmount = 1;
	public static string rewardCurrency = "coins";
	/// <summary>Frames an ad takes to load, and frames an interstitial/video stays on screen.</summary>
	public static int loadFrames = 3;
	public static int showFrames = 5;

	/// <summary>True once InitializeSdk() has run.</summary>
	public static bool IsInitialized { get; private set; }
	/// <summary>The key given to SetSdkKey.</summary>
	public static string SdkKey { get; private set; }
	/// <summary>Name of the GameObject that gets the events.</summary>
	public static string ListenerName { get; private set; }
	/// <summary>True while a banner is on screen; BannerPosition is where.</summary>
	public static bool IsBannerShowing { get; private set; }
	public static string BannerPosition { get; private set; }

	enum State { None, Loading, Ready, Showing }

	static State banner, inter, rewarded;
	static bool bannerWanted, interWanted, rewardedWanted;

	/// <summary>Sets the SDK key (normally from the app's manifest).</summary>
	public static void SetSdkKey(string sdkKey)
	{
		SdkKey = sdkKey;
	}

	/// <summary>Starts the SDK.</summary>
	public static void InitializeSdk()
	{
		IsInitialized = true;
		Debug.Log("[AppLovin] SDK initialized");
	}

	/// <summary>Events are sent to GameObject.Find(gameObjectName).SendMessage("onAppLovinEventReceived", event): LOADEDBANNER, LOADBANNERFAILED,
	/// DISPLAYEDBANNER, HIDDENBANNER, LOADEDINTER, LOADINTERFAILED, DISPLAYEDINTER, HIDDENINTER, LOADEDREWARDED, LOADREWARDEDFAILED,
	/// DISPLAYEDREWARDED, VIDEOBEGAN, VIDEOSTOPPED, REWARDAPPROVEDINFO|amount|currency, USERCLOSEDEARLY, HIDDENREWARDED.</summary>
	public static void SetUnityAdListener(string gameObjectName)
	{
		ListenerName = gameObjectName;
	}

	/// <summary>Shows the banner at a position (AD_POSITION_*), loading it first if needed: LOADEDBANNER (or LOADBANNERFAILED), DISPLAYEDBANNER.</summary>
	public static void ShowAd(string position)
	{
		Runner.Ensure();
		BannerPosition = position;
		bannerWanted = true;
		if (banner == State.Ready) Later(1, DisplayBanner);
		else if (banner == State.None) Load(() => banner, s => banner = s, "BANNER", () => { if (bannerWanted) DisplayBanner(); });
	}

	/// <summary>Hides the banner (HIDDENBANNER); it stays loaded for the next ShowAd.</summary>
	public static void HideAd()
	{
		Runner.Ensure();
		bannerWanted = false;
		if (banner != State.Showing) return;
		banner = State.Ready;
		IsBannerShowing = false;
		Send("HIDDENBANNER");
	}

	/// <summary>Loads an interstitial: LOADEDINTER or LOADINTERFAILED a few frames later.</summary>
	public static void PreloadInterstitial()
	{
		Runner.Ensure();
		if (inter == State.None) Load(() => inter, s => inter = s, "INTER", () => { if (interWanted) DisplayInterstitial(); });
	}

	/// <summary>True when a loaded interstitial waits to be shown.</summary>
	public static bool HasPreloadedInterstitial()
	{
		return inter == State.Ready;
	}

	/// <summary>Shows the interstitial (loading it first if needed): DISPLAYEDINTER, then HIDDENINTER when the user closes it.</summary>
	public static void ShowInterstitial()
	{
		Runner.Ensure();
		if (inter == State.Showing) return;
		interWanted = true;
		if (inter == State.Ready) Later(1, DisplayInterstitial);
		else PreloadInterstitial();
	}

	/// <summary>Loads a rewarded video: LOADEDREWARDED or LOADREWARDEDFAILED a few frames later.</summary>
	public static void LoadRewardedInterstitial()
	{
		Runner.Ensure();
		if (rewarded == State.None) Load(() => rewarded, s => rewarded = s, "REWARDED", () => { if (rewardedWanted) DisplayRewarded(); });
	}

	/// <summary>True when a loaded rewarded video waits to be shown.</summary>
	public static bool IsIncentInterstitialReady()
	{
		return rewarded == State.Ready;
	}

	/// <summary>Shows the rewarded video (loading it first if needed): DISPLAYEDREWARDED, VIDEOBEGAN, then when it ends VIDEOSTOPPED,
	/// REWARDAPPROVEDINFO|amount|currency (or USERCLOSEDEARLY when closed early), HIDDENREWARDED.</summary>
	public static void ShowRewardedInterstitial()
	{
		Runner.Ensure();
		if (rewarded == State.Showing) return;
		rewardedWanted = true;
		if (rewarded == State.Ready) Later(1, DisplayRewarded);
		else LoadRewardedInterstitial();
	}

	static void Load(Func<State> get, Action<State> set, string kind, Action displayIfWanted)
	{
		set(State.Loading);
		Later(loadFrames, () =>
		{
			if (get() != State.Loading) return;
			if (!adsAvailable)
			{
				set(State.None);
				if (kind == "BANNER") bannerWanted = false;
				else if (kind == "INTER") interWanted = false;
				else rewardedWanted = false;
				Send("LOAD" + kind + "FAILED");
				return;
			}
			set(State.Ready);
			Send("LOADED" + kind);
			displayIfWanted();
		});
	}

	static void DisplayBanner()
	{
		if (banner != State.Ready || !bannerWanted) return;
		banner = State.Showing;
		IsBannerShowing = true;
		Send("DISPLAYEDBANNER");
	}

	static void DisplayInterstitial()
	{
		if (inter != State.Ready) return;
		inter = State.Showing;
		interWanted = false;
		Send("DISPLAYEDINTER");
		Later(showFrames, () =>
		{
			inter = State.None;
			Send("HIDDENINTER");
		});
	}

	static void DisplayRewarded()
	{
		if (rewarded != State.Ready) return;
		rewarded = State.Showing;
		rewardedWanted = false;
		bool completes = nextVideoCompletes;
		nextVideoCompletes = true;
		Send("DISPLAYEDREWARDED");
		Send("VIDEOBEGAN");
		Later(showFrames, () =>
		{
			rewarded = State.None;
			Send("VIDEOSTOPPED");
			Send(completes ? "REWARDAPPROVEDINFO|" + rewardAmount.ToString(System.Globalization.CultureInfo.InvariantCulture) + "|" + rewardCurrency : "USERCLOSEDEARLY");
			Send("HIDDENREWARDED");
		});
	}

	static void Send(string ev)
	{
		GameObject listener = string.IsNullOrEmpty(ListenerName) ? null : GameObject.Find(ListenerName);
		Debug.Log("[AppLovin] " + ev + (listener == null ? " (no listener)" : ""));
		if (listener != null) listener.SendMessage("onAppLovinEventReceived", ev);
	}

	static void Later(int frames, Action action)
	{
		Runner.Add(frames, action);
	}

	sealed class Runner : MonoBehaviour
	{
		static Runner runner;
		static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

		// Makes the frame runner if there is none (a new world): nothing is loading or showing then.
		internal static void Ensure()
		{
			if (runner != null) return;
			pending.Clear();
			banner = inter = rewarded = State.None;
			bannerWanted = interWanted = rewardedWanted = false;
			IsBannerShowing = false;
			GameObject host = new GameObject("~AppLovin");
			DontDestroyOnLoad(host);
			runner = host.AddComponent<Runner>();
		}

		internal static void Add(int frames, Action action)
		{
			Ensure();
			pending.Add(new KeyValuePair<int, Action>(Math.Max(1, frames), action));
		}

		void Update()
		{
			if (this != runner) return;
			KeyValuePair<int, Action>[] now = pending.ToArray();
			pending.Clear();
			foreach (KeyValuePair<int, Action> p in now)
			{
				if (p.Key > 1) pending.Add(new KeyValuePair<int, Action>(p.Key - 1, p.Value));
				else
				{
					try
					{
						p.Value();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}
}
