/*
 * Wraps the Google Mobile Ads plugin for a bottom smart banner, two interstitials and a rewarded
 * video, all reached through a lazily created singleton that survives scene loads. InitAdmob
 * creates both interstitials and the rewarded video and starts their first loads. The banner is
 * built only by RequestBanner, which must run before ShowBanner or HideBanner. Each Show method
 * displays its ad when it is loaded and otherwise requests a new one, and the close and reward
 * handlers request the next ad so a load is usually pending. Rewarded-video events are forwarded
 * to GarageManager or GameManager by scene name, and readiness is exposed through two public
 * flags.
 */
using UnityEngine;
using System;

using GoogleMobileAds;
using GoogleMobileAds.Api;

public class AndroidAdsManager : MonoBehaviour
{
	private const string MY_BANNERS_AD_UNIT_ID = "YOUR_BANNER_AD_UNIT_ID"; // Banner
	private const string MY_INTERSTITIALS_AD_UNIT_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID"; // Interstitial

	/// <summary>
	/// Assigned only by the instance getter, which adds the component to a new GameObject on first
	/// access; Awake then keeps that object across scene loads, so the ad objects and their event
	/// subscriptions persist.
	/// </summary>
	private static AndroidAdsManager _instance;
	public static AndroidAdsManager instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = new GameObject("AndroidAdsManager");
				_instance = go.AddComponent<AndroidAdsManager>();
			}
			return _instance;
		}
	}

	public BannerView bannerView;
	public InterstitialAd interstitial;
	public InterstitialAd videoInterstitial;
	public RewardBasedVideoAd rewardBasedVideo;

	/// <summary>
	/// The standard and the video interstitial write this same flag, so it is true once either has
	/// loaded and false once either opens or closes; it does not say which one is ready.
	/// </summary>
	public bool IsInterstisialsAdReady;
	/// <summary>
	/// Set when a rewarded video loads and cleared when one opens; neither a failed load nor a
	/// close changes it.
	/// </summary>
	public bool IsRewardedVideoReady;
	private bool rewardBasedEventHandlersSet = false;

	/// <summary>
	/// Filled in by the Init methods just before the matching ad object is created from them.
	/// </summary>
	public string rewardedID;
	public string interstitialID;
	public string videoInterstitialID;

	void Awake()
	{
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Starts loading both interstitials and the rewarded video so they are ready before the first
	/// Show call.
	/// </summary>
	public void InitAdmob(){
		InitInterstitial ();
		InitVideoInterstitial ();
		Debug.Log("INIT INTERSTITIAL & REWARDED ADMOB");
		InitRewardedVideo ();
	}

	/// <summary>
	/// Each call replaces bannerView with a new bottom banner, wires its events and starts loading
	/// it with the shared request; only DestroyBanner calls Destroy on a banner.
	/// </summary>
	public void RequestBanner(){
		string adUnitId = MY_BANNERS_AD_UNIT_ID;

		bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

		// Register for ad events.
		bannerView.OnAdLoaded += HandleAdLoaded;
		bannerView.OnAdFailedToLoad += HandleAdFailedToLoad;
		bannerView.OnAdOpening += HandleAdOpened;
		bannerView.OnAdClosed += HandleAdClosed;
		bannerView.OnAdLeavingApplication += HandleAdLeftApplication;

		// Load a banner ad.
		bannerView.LoadAd(createAdRequest());
	}

	/// <summary>
	/// Does nothing before RequestBanner has run; the field keeps its reference after Destroy.
	/// </summary>
	public void DestroyBanner(){
		if (bannerView != null) {
			bannerView.Destroy ();
		}
	}

	/// <summary>
	/// RequestBanner must have run first, because bannerView is dereferenced without a null check
	/// here and in HideBanner.
	/// </summary>
	public void ShowBanner(){
		bannerView.Show ();
	}

	public void HideBanner(){
		bannerView.Hide ();
	}

	/// <summary>
	/// Copies the constant into interstitialID, builds the interstitial from it, wires its five
	/// events and starts the first load; calling it again creates a fresh object with new
	/// subscriptions.
	/// </summary>
	private void InitInterstitial(){
		instance.interstitialID = MY_INTERSTITIALS_AD_UNIT_ID;
		// Create an interstitial.
		interstitial = new InterstitialAd (interstitialID);
		interstitial.OnAdLoaded += HandleInterstitialLoaded;
		interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.OnAdOpening += HandleInterstitialOpened;
		interstitial.OnAdClosed += HandleInterstitialClosed;
		interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		RequestInterstitial ();
	}

	// Load Interstitial
	private void RequestInterstitial()
	{
		interstitial.LoadAd (createAdRequest());
	}

	/// <summary>
	/// Shared by the banner and both interstitials, while the rewarded video builds its own empty
	/// request. It registers the simulator and one device as test devices and adds targeting
	/// keywords, gender, a birthday, a false child-directed flag and a background-colour extra.
	/// </summary>
	private AdRequest createAdRequest(){
		AdRequest.Builder builder = new AdRequest.Builder();
		return builder.AddTestDevice(AdRequest.TestDeviceSimulator)
			.AddTestDevice("YOUR_TEST_DEVICE_ID")
			.AddKeyword("game")
			.AddKeyword("offroad")
			.AddKeyword("racing")
			.AddKeyword("automotive")
			.AddKeyword("car")
			.AddKeyword("motorcyle")
			.SetGender(Gender.Male)
			.SetBirthday(new DateTime(1985, 1, 1))
			.TagForChildDirectedTreatment(false)
			.AddExtra("color_bg", "9B30FF")
			.Build();
	}
	// Show Interstitial
	public void ShowInterstitial()
	{
		// When nothing is loaded, this starts a load and returns without showing, so the caller
		// must try again later; the analytics count is logged only for ads that are shown.
		if (interstitial.IsLoaded ()) {
			GoogleAnalyticsV3.instance.LogEvent ("Monetization", "AdmobInterstitial", "Count", 1);
			interstitial.Show ();
		} else {
			Debug.Log("Interstitial is not ready yet.");
			interstitial.LoadAd (createAdRequest());
		}
	}

	/// <summary>
	/// Same setup as InitInterstitial, but the failure, close and leave-application events reuse
	/// the standard interstitial handlers; HandleInterstitialClosed tells the two apart by sender.
	/// </summary>
	private void InitVideoInterstitial(){
		instance.videoInterstitialID = "YOUR_VIDEO_INTERSTITIAL_AD_UNIT_ID";
		// Create an interstitial.
		videoInterstitial = new InterstitialAd (videoInterstitialID);
		videoInterstitial.OnAdLoaded += HandleVideoInterstitialLoaded;
		videoInterstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
		videoInterstitial.OnAdOpening += HandleVideoInterstitialOpened;
		videoInterstitial.OnAdClosed += HandleInterstitialClosed;
		videoInterstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;
		RequestVideoInterstitial ();
	}

	// Load Interstitial
	private void RequestVideoInterstitial()
	{
		videoInterstitial.LoadAd (createAdRequest());
	}
	// Show Interstitial
	public void ShowVideoInterstitial()
	{
		// With no video interstitial loaded, this starts a reload and falls back to the rewarded
		// video, which itself shows only if loaded and otherwise just requests one.
		if (videoInterstitial.IsLoaded ()) {
			GoogleAnalyticsV3.instance.LogEvent ("Monetization", "VideoInterstitial", "Count", 1);
			videoInterstitial.Show ();
		} else {
			Debug.Log("VideoInterstitial is not ready yet.");
			videoInterstitial.LoadAd (createAdRequest());
			instance.ShowRewardedVideo();
		}
	}

	private void InitRewardedVideo(){
		instance.rewardedID = "YOUR_REWARDED_AD_UNIT_ID"; // Rewarded
		Debug.Log("REWARDED ANDROID");
		Debug.Log("REWARDED AD ID : " + instance.rewardedID);
		// Get singleton reward based video ad reference.
		instance.rewardBasedVideo = RewardBasedVideoAd.Instance;

		// This flag prevents the event handlers from being set more than once in case we
		// transfer to and from this particular scene multiple times.
		if (!rewardBasedEventHandlersSet) {
			// RewardBasedVideoAd is a singleton, so handlers should only be registered once.
			instance.rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
			instance.rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
			instance.rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
			instance.rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
			instance.rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
			instance.rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
			instance.rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
			rewardBasedEventHandlersSet = true;
		}
		RequestRewardBasedVideo ();
	}

	//RequestRewardBasedVideo
	public void RequestRewardBasedVideo()
	{
		Debug.Log("Request Video | AD : " + instance.rewardedID);
		// Unlike createAdRequest, this request has no test devices or keywords; the ad unit ID is
		// passed to LoadAd because the rewarded video object is shared.
		AdRequest.Builder builder = new AdRequest.Builder();
		AdRequest adRequest = builder.Build();
			
		//load rewarded
		instance.rewardBasedVideo.LoadAd(adRequest, instance.rewardedID);
	}

	public void ShowRewardedVideo()
	{
		// Logs an analytics count only when a video is actually shown; otherwise it requests one
		// and returns, so no reward follows from this call.
		if (rewardBasedVideo.IsLoaded ()) {
			GoogleAnalyticsV3.instance.LogEvent ("Monetization", "RewardedVideo", "Count", 1);
			instance.rewardBasedVideo.Show ();
		} else {
			Debug.Log ("Rewarded Video is not ready yet.");
			RequestRewardBasedVideo();
		}	
	}

	// Rewarded Video Event Handler
	public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleRewardBasedVideoLoaded event received.");
		IsRewardedVideoReady = true;
		// The scene name picks which manager owns the watch-ad button. Any scene other than
		// "Garage" is routed to GameManager when it has one; the splashes have neither, and the
		// managers read IsRewardedVideoReady when they start.
		if(Application.loadedLevelName == "Garage"){
			GarageManager.instance.ActivateShowAds();
		}else if(GameManager.instance != null){
			GameManager.instance.ActivateWatchAds();
		}
	}
	
	public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args) 
	{
		MonoBehaviour.print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
	}
	
	public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
		// Opening consumes the loaded video, so the flag is cleared and the watch-ad button is
		// hidden until the next load event re-enables it.
		IsRewardedVideoReady = false;
		if(Application.loadedLevelName == "Garage"){
			GarageManager.instance.DeactivateShowAds();
		}else{
			GameManager.instance.DeactivateWatchAds();
		}
	}
	
	public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
	}
	
	public void HandleRewardBasedVideoRewarded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleRewardBasedVideoRewarded event received");
		// The next video is requested before the reward is delivered; HandleRewardBasedVideoClosed
		// requests again, so a fully watched video normally leads to two requests.
		RequestRewardBasedVideo();
		if(Application.loadedLevelName == "Garage"){
			GarageManager.instance.SuccessfulAds ();
		}else{
			GameManager.instance.SuccessfulAds ();
		}
	}
	
	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
		// Also covers a video closed before any reward, which never reaches the rewarded handler,
		// so a new video is still requested.
		RequestRewardBasedVideo();
	}
	
	public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args) 
	{
		MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
	}

	// Banner Ads Event Handler
	public void HandleAdLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLoaded event received.");
	}
	
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " 
		                    + args.Message);
	}
	
	public void HandleAdOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdOpened event received");
	}

	public void HandleAdClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdClosed event received");
	}
	
	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleAdLeftApplication event received");
	}
	
	
	
	// Interstitial Event Handler
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialLoaded event received.");
		// HandleVideoInterstitialLoaded sets the same flag, so it turns true as soon as either
		// interstitial has loaded.
		IsInterstisialsAdReady = true;
	}
	public void HandleVideoInterstitialLoaded(object sender, EventArgs args)
	{
		MonoBehaviour.print("Handle Video InterstitialLoaded event received.");
		IsInterstisialsAdReady = true;
	}
	
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialFailedToLoad event received with message: "
		                    + args.Message);
	}
	
	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialOpened event received");
		IsInterstisialsAdReady = false;
	}
	public void HandleVideoInterstitialOpened(object sender, EventArgs args)
	{
		MonoBehaviour.print("Handle Video InterstitialOpened event received");
		IsInterstisialsAdReady = false;
	}
	
	/// <summary>
	/// Registered for both interstitials. It reloads the one that closed.
	/// </summary>
	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialClosed event received");
		IsInterstisialsAdReady = false;
		// Compares sender by reference with videoInterstitial to choose what to reload; any other
		// sender, including the standard interstitial, reloads the standard one.
		if (sender == videoInterstitial) {
			RequestVideoInterstitial ();
		} else {
			RequestInterstitial ();
		}
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		MonoBehaviour.print("HandleInterstitialLeftApplication event received");
	}
	
}
