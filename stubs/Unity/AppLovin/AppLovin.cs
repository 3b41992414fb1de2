// Stand-in for the AppLovin ad network's legacy Unity plug-in (static AppLovin): banners, interstitials and rewarded videos
// that load, show and report their events on later frames to the listener object (SendMessage "onAppLovinEventReceived").
using System;
using UnityEngine;

public static class AppLovin
{
	public const string AD_POSITION_BOTTOM = "bottom";

	// The reward set up for the app on the ad network's dashboard, sent as "REWARDAPPROVEDINFO|amount|currency".
	const string Reward = "1|coins";
	// Frames an ad takes to load, and frames an interstitial/video stays on screen.
	const int LoadFrames = 3;
	const int ShowFrames = 5;

	/// <summary>True while a banner is on screen.</summary>
	public static bool IsBannerShowing { get; private set; }

	// Name of the GameObject that gets the events.
	static string listenerName;

	enum State { None, Loading, Ready, Showing }

	static State banner, inter, rewarded;
	static bool bannerWanted, interWanted, rewardedWanted;

	/// <summary>Sets the SDK key (normally from the app's manifest).</summary>
	public static void SetSdkKey(string sdkKey)
	{
		Debug.Log("[AppLovin] SDK key " + sdkKey);
	}

	/// <summary>Starts the SDK.</summary>
	public static void InitializeSdk()
	{
		Debug.Log("[AppLovin] SDK initialized");
	}

	/// <summary>Events are sent to GameObject.Find(gameObjectName).SendMessage("onAppLovinEventReceived", event): LOADEDBANNER,
	/// DISPLAYEDBANNER, HIDDENBANNER, LOADEDINTER, DISPLAYEDINTER, HIDDENINTER, LOADEDREWARDED,
	/// DISPLAYEDREWARDED, VIDEOBEGAN, VIDEOSTOPPED, REWARDAPPROVEDINFO|amount|currency, HIDDENREWARDED.</summary>
	public static void SetUnityAdListener(string gameObjectName)
	{
		listenerName = gameObjectName;
	}

	/// <summary>Shows the banner at a position (AD_POSITION_*), loading it first if needed: LOADEDBANNER, DISPLAYEDBANNER.</summary>
	public static void ShowAd(string position)
	{
		bannerWanted = true;
		if (banner == State.Ready) Later.Frames(1, DisplayBanner);
		else if (banner == State.None) Load(() => banner, s => banner = s, "BANNER", () => { if (bannerWanted) DisplayBanner(); });
	}

	/// <summary>Hides the banner (HIDDENBANNER); it stays loaded for the next ShowAd.</summary>
	public static void HideAd()
	{
		bannerWanted = false;
		if (banner != State.Showing) return;
		banner = State.Ready;
		IsBannerShowing = false;
		Send("HIDDENBANNER");
	}

	/// <summary>Loads an interstitial: LOADEDINTER a few frames later.</summary>
	public static void PreloadInterstitial()
	{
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
		if (inter == State.Showing) return;
		interWanted = true;
		if (inter == State.Ready) Later.Frames(1, DisplayInterstitial);
		else PreloadInterstitial();
	}

	/// <summary>Loads a rewarded video: LOADEDREWARDED a few frames later.</summary>
	public static void LoadRewardedInterstitial()
	{
		if (rewarded == State.None) Load(() => rewarded, s => rewarded = s, "REWARDED", () => { if (rewardedWanted) DisplayRewarded(); });
	}

	/// <summary>True when a loaded rewarded video waits to be shown.</summary>
	public static bool IsIncentInterstitialReady()
	{
		return rewarded == State.Ready;
	}

	/// <summary>Shows the rewarded video (loading it first if needed): DISPLAYEDREWARDED, VIDEOBEGAN, then when it ends VIDEOSTOPPED,
	/// REWARDAPPROVEDINFO|amount|currency, HIDDENREWARDED.</summary>
	public static void ShowRewardedInterstitial()
	{
		if (rewarded == State.Showing) return;
		rewardedWanted = true;
		if (rewarded == State.Ready) Later.Frames(1, DisplayRewarded);
		else LoadRewardedInterstitial();
	}

	static void Load(Func<State> get, Action<State> set, string kind, Action displayIfWanted)
	{
		set(State.Loading);
		Later.Frames(LoadFrames, () =>
		{
			if (get() != State.Loading) return;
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
		Later.Frames(ShowFrames, () =>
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
		Send("DISPLAYEDREWARDED");
		Send("VIDEOBEGAN");
		Later.Frames(ShowFrames, () =>
		{
			rewarded = State.None;
			Send("VIDEOSTOPPED");
			Send("REWARDAPPROVEDINFO|" + Reward);
			Send("HIDDENREWARDED");
		});
	}

	static void Send(string ev)
	{
		GameObject listener = string.IsNullOrEmpty(listenerName) ? null : GameObject.Find(listenerName);
		Debug.Log("[AppLovin] " + ev + (listener == null ? " (no listener)" : ""));
		if (listener != null) listener.SendMessage("onAppLovinEventReceived", ev);
	}

	// A new world (EngineLoop.Reset): nothing is loading or showing.
	internal static void ResetState()
	{
		banner = inter = rewarded = State.None;
		bannerWanted = interWanted = rewardedWanted = false;
		IsBannerShowing = false;
	}
}
