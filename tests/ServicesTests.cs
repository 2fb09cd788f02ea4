using System;
using System.IO;
using SA.IOSNative.StoreKit;
using UnityEngine;
using Xunit;

public class ServicesTests : ServiceTest
{
	static GPAchievement Ach(string id, string name, int steps, int total) =>
		new GPAchievement { Id = id, Name = name, CurrentSteps = steps, TotalSteps = total };

	// On connect the achievement sync pushes only the shortfall and unlocks the tuner past
	// locked vehicles; scores reach their board.
	[Fact]
	public void GooglePlay_ConnectSyncsAchievementsAndSubmitsScores()
	{
		PlayerData.SetUnlockedVehicle(3);
		PlayerData.SetUnlockedVehicle(4);
		PlayerData.UpdateUpgradeLevel(4, new[] { 15, 15, 15, 15, 15 });
		GooglePlayManager gp = GooglePlayManager.Instance;
		gp.Achievements.AddRange(new[] {
			Ach("achievement_the_explorer", "The Explorer", 5, 16),
			Ach("achievement_the_tuner", "The Tuner", 0, 0),
			Ach("achievement_the_collector", "The Collector", 1, 45) });
		AndroidGameCenterManager.instance.Init();
		EngineHost.RunFrames(1);
		Assert.True(gp.Achievements[0].CurrentSteps == 5 && gp.Achievements[2].CurrentSteps == 3);
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, gp.Achievements[1].State);
		PlayerData.SetHighscoreDistance(2, 300);
		Assert.Equal(300, gp.BestScores["leaderboard_stinky_sewer"]);
	}

	// A failed sign-in drops scores, only a cancel is remembered, a later success sends them again.
	[Fact]
	public void GooglePlay_FailedSignInDropsScoresAndCancelIsRemembered()
	{
		AndroidGameCenterManager gc = AndroidGameCenterManager.instance;
		foreach (GP_ConnectionResultCode code in new[] { GP_ConnectionResultCode.NETWORK_ERROR, GP_ConnectionResultCode.SIGN_IN_CANCELED })
		{
			Assert.False(PlayerPrefs.HasKey("CancelLogin"));
			GooglePlayConnection.nextResult = code;
			gc.isInitialized = false;
			gc.Init();
			gc.SendScore(0, 100);
			Assert.True(gc.failedLogin && GooglePlayManager.Instance.BestScores.Count == 0);
		}
		Assert.Equal(1, PlayerPrefs.GetInt("CancelLogin"));
		gc.failedLogin = false; // the next start remembers the cancel and does not connect
		gc.SendScore(0, 100);
		Assert.Empty(GooglePlayManager.Instance.BestScores);
		gc.isInitialized = false;
		gc.Init();
		gc.SendScore(0, 100);
		Assert.Single(GooglePlayManager.Instance.BestScores);
	}

	// The prepared data is saved as a new snapshot; loading it restores the data and opens the Garage.
	[Fact]
	public void GooglePlay_SavesAndLoadsSnapshot()
	{
		AndroidGameCenterManager gc = AndroidGameCenterManager.instance;
		EngineHost.RunFrames(1);
		PlayerData.SetCoins(777);
		PlayerData.SetCoinMultiplier(2);
		gc.PrepareData();
		PlayerData.SetCoins(5);
		PlayerData.SetCoinMultiplier(0);
		gc.SendMessage("ActionNewGameSaveRequest");
		EngineHost.RunFrames(1);
		GooglePlaySavedGamesManager saves = GooglePlaySavedGamesManager.Instance;
		Assert.Equal(gc.androidData, saves.LastSnapshot.bytes);
		Assert.True(Logged("Save Result: Data Saved"));
		saves.LoadSnapshot();
		EngineHost.RunFrames(1);
		Assert.True(PlayerData.coins == 777 && PlayerData.coinMultiplier == 2);
		Assert.Equal("Garage", Application.loadedLevelName);
	}

	// A conflict resolves to the newer snapshot, to the current one on equal times.
	[Fact]
	public void GooglePlay_ConflictKeepsNewerOrCurrent()
	{
		AndroidGameCenterManager gc = AndroidGameCenterManager.instance;
		EngineHost.RunFrames(1);
		GP_Snapshot Snap(int coins, long time)
		{
			PlayerData.SetCoins(coins);
			GP_Snapshot s = new GP_Snapshot { bytes = PlayerData.GetAndroidData() };
			s.meta.LastModifiedTimestamp = time;
			return s;
		}
		GP_Snapshot current = Snap(10, 100), newer = Snap(20, 200);
		gc.SendMessage("ActionConflict", new GP_SnapshotConflict(current, newer));
		Assert.Equal(20, PlayerData.coins);
		Assert.Same(newer, GooglePlaySavedGamesManager.Instance.LastSnapshot);
		gc.SendMessage("ActionConflict", new GP_SnapshotConflict(current, Snap(30, 100)));
		Assert.Equal(10, PlayerData.coins);
	}

	// The rewarded video loaded in a splash; in the Garage: banner, interstitial, video interstitial
	// (reloaded when closed), then, with none loaded, its fallback to the rewarded video paying once.
	[Fact]
	public void Ads_GarageFlowPaysRewardedVideoAndRemovalStopsAds()
	{
		Level("Splash");
		AndroidAdsManager ads = AndroidAdsManager.instance;
		ads.RequestBanner();
		ads.InitAdmob();
		Level("Garage");
		GarageManager garage = Garage();
		garage.showAdsButton.SetActive(false);
		EngineHost.RunFrames(1);
		Assert.True(ads.bannerView.IsVisible && garage.showAdsButton.activeSelf);
		ads.ShowInterstitial();
		ads.ShowVideoInterstitial();
		ads.ShowVideoInterstitial();
		Assert.True(Count("shown: YOUR_INTERSTITIAL") == 1 && Count("shown: YOUR_VIDEO_INTERSTITIAL") == 2);
		Assert.Equal(0, PlayerData.coins);
		ads.videoInterstitial = new GoogleMobileAds.Api.InterstitialAd("unfilled");
		ads.ShowVideoInterstitial();
		Assert.Equal(400, PlayerPrefs.GetInt("Cash"));
		Assert.True(Count("rewarded video shown") == 1 && garage.showAdsButton.activeSelf);
		PlayerData.SetAdRemoved();
		Database.ShowInterstitials();
		Assert.True(ads.bannerView.IsDestroyed && Count("shown: YOUR_INTERSTITIAL") == 1);
	}

	// In a race the rewarded video pays the run's coins once more.
	[Fact]
	public void Ads_RaceRewardPaysRunCoins()
	{
		Level("Race");
		GameManager race = Race(150);
		AndroidAdsManager.instance.InitAdmob();
		Assert.True(race.GUIList.watchAds.activeSelf);
		AndroidAdsManager.instance.ShowRewardedVideo();
		Assert.Equal(150, PlayerData.coins);
	}

	// Init loads the products, a buy fails unpaid, a restore unlocks the registered car but pays no coin pack.
	[Fact]
	public void IOSStore_BuyFailsUnpaidAndRestoreUnlocksCar()
	{
		GarageManager garage = Garage();
		IOSPaymentManager.init();
		Assert.Equal(13, PaymentManager.Instance.Products.FindAll(p => p.IsAvailable).Count);
		IOSPaymentManager.buyItem(IOSPaymentManager.CASH_10000);
		Assert.True(Logged("Check Your Internet: Purchase Failed!") && !garage.buyCashPanel.activeSelf);
		PaymentManager.Instance.AddRestorableProduct(IOSPaymentManager.RAPTOR);
		PaymentManager.Instance.AddRestorableProduct(IOSPaymentManager.CASH_10000);
		IOSPaymentManager.RestorePurchases();
		Assert.True(PlayerData.unlockedVehicle[(int)VehicleType.Raptor] && Logged("Success: Restore Completed"));
		Assert.Equal(0, PlayerData.coins);
		Assert.Equal(new int[5], PlayerData.upgradeLevel[(int)VehicleType.Raptor]);
		PlayerData.GetAndroidData();
	}

	GiftManager Gift()
	{
		GameObject shelf = new GameObject("Shelf"), box = new GameObject("Box"), model = new GameObject("Model");
		shelf.AddComponent<AudioSource>();
		box.AddComponent<Animation>();
		box.transform.parent = shelf.transform;
		model.transform.parent = box.transform;
		GiftManager gift = Add<GiftManager>("Gift", g =>
		{
			g.giftbox = box;
			g.giftAnim = model.AddComponent<Animation>();
			for (int i = 0; i < 5; i++) g.spawnpoints.Add(new GameObject("Spawn").transform);
		});
		EngineHost.RunFrames(1);
		return gift;
	}

	// No gift on the first visit nor 2 h later; 3 h later a gift box that pays 400 coins once.
	[Fact]
	public void Gift_EveryThreeHoursPaysOnce()
	{
		Garage();
		Assert.False(Gift().giftbox.activeSelf);
		Assert.True(PlayerPrefs.HasKey("PlayHour"));
		PlayerPrefs.SetString("PlayHour", Convert.ToString(DateTime.Now.AddHours(-2)));
		Assert.False(Gift().giftbox.activeSelf);
		PlayerPrefs.SetString("PlayHour", Convert.ToString(DateTime.Now.AddHours(-3)));
		GiftManager gift = Gift();
		Assert.True(gift.giftbox.activeSelf && gift.giftAnim.IsPlaying("Idle"));
		gift.OpenGift();
		gift.OpenGift();
		Assert.True(PlayerPrefs.GetInt("Cash") == 400 && PlayerPrefs.GetInt("GiftAvailable") == 0);
	}

	// Watch ads, the replay interstitial on play counts 2 and 4 only, reload outside multiplayer, rate us.
	[Fact]
	public void MenuButtons_WatchAdsReplayCadenceAndRateUs()
	{
		Level("Race");
		Race(0);
		AndroidAdsManager.instance.InitAdmob();
		GUIScript gui = Add<GUIScript>("Menu");
		EngineHost.RunFrames(1);
		gui.SendMessage("WatchAds");
		gui.SendMessage("RateUs");
		Assert.True(Logged("ShowAd zone=rewardedVideo rewarded=True"));
		Assert.StartsWith("market://details?id=", Assert.Single(Application.openedURLs));
		Database.racemode = RaceMode.Multiplayer;
		foreach (int count in new[] { 2, 3, 4, 6 })
		{
			Database.playCount = count;
			gui.SendMessage("ShowInterstitial");
		}
		EngineHost.RunFrames(1);
		Assert.True(Count("shown: YOUR_INTERSTITIAL") == 2 && gui != null);
		Database.racemode = RaceMode.SinglePlayer;
		gui.SendMessage("ShowInterstitial");
		EngineHost.RunFrames(1);
		Assert.True(gui == null && Application.loadedLevelName == "Race");
	}

	// A test build shows the time-out after 600 s of real time, across a level load; a release build hides it.
	[Fact]
	public void TimeOut_ShowsAfterTenMinutes()
	{
		float frame = EngineHost.frameTime;
		EngineHost.frameTime = 1f;
		try
		{
			GameObject root = new GameObject("Root"), screen = new GameObject("TimeOutScreen");
			screen.transform.parent = root.transform;
			Add<TimeOut>("TimeOut", t => { t.transform.parent = root.transform; t.timeOut = screen; });
			EngineHost.RunSeconds(300);
			Level("Garage");
			EngineHost.RunSeconds(290);
			Assert.False(screen.activeSelf);
			EngineHost.RunSeconds(15);
			Assert.True(screen.activeSelf);
			Database.isTestBuild = false;
			GameObject release = new GameObject("Release");
			Add<TimeOut>("TimeOut", t => { t.transform.parent = release.transform; t.timeOut = new GameObject("Screen"); });
			EngineHost.RunFrames(1);
			Assert.False(release.activeSelf);
		}
		finally { EngineHost.frameTime = frame; Database.isTestBuild = true; }
	}

	// Play-session calls reach the Android side, log wrappers keep their level (a release
	// build drops them), the iOS interstitial call logs.
	[Fact]
	public void AndroidBridgeLogWrappersAndIOSInterstitial()
	{
		Assert.Equal(0, AndroidBridge.TrackPlaySession() + AndroidBridge.StopTrackPlaySession());
		Assert.True(Logged(".Bridge.TrackPlaySession") && Logged(".Bridge.StopTrackPlaySession") && Logged("StopTrackPlaySession : 0"));
		IOSGameCenterManager.instance.ShowInterstitialAd();
		Assert.True(Logged("Show Interstitial"));
		TextWriter console = Console.Out;
		StringWriter written = new StringWriter();
		Console.SetOut(written);
		try
		{
			Utils.DebugLog("a");
			Utils.DebugLogWarning("b");
			Utils.DebugLogError("c");
			Utils.DebugLogException(new Exception("d"), null);
		}
		finally { Console.SetOut(console); }
		Assert.Equal("a\nWarning: b\nError: c\nException: System.Exception: d\n", written.ToString().Replace("\r", ""));
		Debug.isDebugBuild = false;
		int logged = Debug.log.Count;
		Utils.DebugLog("e");
		Utils.DebugLogWarning("e");
		Utils.DebugLogError("e");
		Utils.DebugLogException(new Exception("e"), null);
		Assert.Equal(logged, Debug.log.Count);
	}
}
