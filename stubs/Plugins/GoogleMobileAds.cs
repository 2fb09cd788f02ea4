// Stand-in for the mobile ads plug-in (banner, interstitial, rewarded video, request builder).
// No ad network is reached: loading an ad raises its loaded event at once, showing an
// interstitial raises opening then closed, showing the rewarded video raises opening, started,
// rewarded and closed, so the game's handlers run as they would on a device.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds
{
	// Log line shared by the ad stand-ins (also keeps this namespace, which the callers import).
	public static class AdsLog
	{
		public static void Write(string text) { Debug.Log("[Ads stand-in] " + text); }
	}
}

// Failed-to-load and leaving-application events exist for the callers' handlers; nothing here
// raises them (no network, no taps).
#pragma warning disable 67
namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom }

	public enum Gender { Unknown, Male }

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize(0, 0);

		public int Width { get; private set; }
		public int Height { get; private set; }

		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		public List<string> TestDevices { get; private set; }
		public List<string> Keywords { get; private set; }
		public Gender? Gender { get; private set; }
		public DateTime? Birthday { get; private set; }
		public bool? ChildDirectedTreatment { get; private set; }
		public Dictionary<string, string> Extras { get; private set; }

		public class Builder
		{
			readonly AdRequest r = new AdRequest
			{
				TestDevices = new List<string>(), Keywords = new List<string>(), Extras = new Dictionary<string, string>()
			};

			public Builder AddTestDevice(string deviceId) { r.TestDevices.Add(deviceId); return this; }
			public Builder AddKeyword(string keyword) { r.Keywords.Add(keyword); return this; }
			public Builder SetGender(Gender gender) { r.Gender = gender; return this; }
			public Builder SetBirthday(DateTime birthday) { r.Birthday = birthday; return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { r.ChildDirectedTreatment = tag; return this; }
			public Builder AddExtra(string key, string value) { r.Extras[key] = value; return this; }
			/// <summary>
			/// Build returns the builder's one request object, so calls made after Build change
			/// requests already built. The plug-in's Build makes a new AdRequest each time.
			/// </summary>
			public AdRequest Build() { return r; }
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public bool IsLoaded { get; private set; }
		public bool IsVisible { get; private set; }
		public bool IsDestroyed { get; private set; }

		public BannerView(string adUnitId, AdSize size, AdPosition position) { }

		public void LoadAd(AdRequest request)
		{
			if (IsDestroyed)
			{
				OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "banner destroyed" });
				return;
			}
			AdsLog.Write("banner loaded");
			IsLoaded = true;
			IsVisible = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public void Show() { if (!IsDestroyed) IsVisible = true; AdsLog.Write("banner shown"); }
		public void Hide() { IsVisible = false; AdsLog.Write("banner hidden"); }
		public void Destroy() { IsDestroyed = true; IsVisible = false; IsLoaded = false; AdsLog.Write("banner destroyed"); }
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		readonly string AdUnitId;
		bool loaded;

		public InterstitialAd(string adUnitId) { AdUnitId = adUnitId; }

		public void LoadAd(AdRequest request)
		{
			AdsLog.Write("interstitial loaded: " + AdUnitId);
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) { AdsLog.Write("interstitial not loaded: " + AdUnitId); return; }
			loaded = false;
			AdsLog.Write("interstitial shown: " + AdUnitId);
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<EventArgs> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		bool loaded;

		RewardBasedVideoAd() { }

		public void LoadAd(AdRequest request, string adUnitId)
		{
			AdsLog.Write("rewarded video loaded: " + adUnitId);
			loaded = true;
			OnAdLoaded?.Invoke(this, EventArgs.Empty);
		}

		public bool IsLoaded() { return loaded; }

		public void Show()
		{
			if (!loaded) { AdsLog.Write("rewarded video not loaded"); return; }
			loaded = false;
			AdsLog.Write("rewarded video shown");
			OnAdOpening?.Invoke(this, EventArgs.Empty);
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			// The reward event carries plain EventArgs, so no reward type or amount reaches the
			// handler. In the plug-in, the reward event passes a Reward with both.
			OnAdRewarded?.Invoke(this, EventArgs.Empty);
			OnAdClosed?.Invoke(this, EventArgs.Empty);
		}
	}
}
