/*
 * Wraps the AppLovin plugin, and every call does nothing while ads are switched off. Init sets the
 * key and this object as the listener, then preloads an interstitial and a rewarded video. SDK
 * events arrive as strings in onAppLovinEventReceived, which raises the C# events and preloads a
 * new interstitial after one closes.
 */
using System;
using System.Globalization;
using UnityEngine;

public class OGAd : BasePlugin, IOGAd {
	public event Action OnBannerLoaded;
	public event Action OnVideoClosed;
	public event Action<string, double> OnVideoRewarded;

	bool IsEnabled {
		get { return OGKey.EnableAllTech && OGKey.EnableOGAd; }
	}

	public override void Init () {
		if (!IsEnabled)
			return;

		AppLovin.SetSdkKey (OGKey.OGAdAppLovinSDKKey);
		// The SDK sends messages to this object by name, so it must keep that name while the SDK
		// is in use.
		AppLovin.SetUnityAdListener (gameObject.name);

		LoadInterstitial ();
		LoadVideo ();
	}

	#region Banner
	// The SDK loads a banner by showing it: it is kept hidden until ShowBanner.
	public void LoadBanner () {
		if (!IsEnabled)
			return;

		AppLovin.ShowAd (AppLovin.AD_POSITION_BOTTOM);
		AppLovin.HideAd ();
	}

	public void ShowBanner () {
		if (!IsEnabled)
			return;

		AppLovin.ShowAd (AppLovin.AD_POSITION_BOTTOM);
	}

	public void HideBanner () {
		if (!IsEnabled)
			return;

		AppLovin.HideAd ();
	}
	#endregion

	#region Interstitial
	public bool HasInterstitial () {
		// False whenever ads are off, whatever the SDK holds.
		return IsEnabled && AppLovin.HasPreloadedInterstitial ();
	}

	public void LoadInterstitial () {
		if (!IsEnabled)
			return;

		AppLovin.PreloadInterstitial ();
	}

	public void ShowInterstitial () {
		if (!IsEnabled)
			return;

		AppLovin.ShowInterstitial ();
	}
	#endregion

	#region Video
	public bool HasVideo () {
		return IsEnabled && AppLovin.IsIncentInterstitialReady ();
	}

	public void LoadVideo () {
		if (!IsEnabled)
			return;

		AppLovin.LoadRewardedInterstitial ();
	}

	public void ShowVideo () {
		if (!IsEnabled)
			return;

		AppLovin.ShowRewardedInterstitial ();
	}
	#endregion

	// AppLovin listener (UnitySendMessage to this object)
	public void onAppLovinEventReceived (string ev) {
		if (m_logEnabled)
			Debug.Log ("[OGAd] AppLovin event: " + ev);

		if (ev == "LOADEDBANNER") {
			if (OnBannerLoaded != null)
				OnBannerLoaded ();
		}
		else if (ev.StartsWith ("REWARDAPPROVEDINFO")) {
			// REWARDAPPROVEDINFO|amount|currency
			string[] info = ev.Split ('|');
			// "REWARDAPPROVEDINFO|10|coins" gives amount 10 and currency "coins"; missing parts
			// give 0 and an empty string. The invariant culture reads "2.5" the same way on any
			// device locale.
			double amount = info.Length > 1 ? double.Parse (info[1], CultureInfo.InvariantCulture) : 0;
			string currency = info.Length > 2 ? info[2] : string.Empty;

			if (OnVideoRewarded != null)
				OnVideoRewarded (currency, amount);
		}
		else if (ev == "HIDDENREWARDED") {
			if (OnVideoClosed != null)
				OnVideoClosed ();
		}
		else if (ev == "HIDDENINTER") {
			LoadInterstitial ();
		}
	}
}
