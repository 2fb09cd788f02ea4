using System;
using System.Reflection;
using GoogleMobileAds.Api;
using SA.IOSNative.StoreKit;
using UnityEngine;

// Base and scene builders of BootAndDataTests and ServicesTests.
public abstract class ServiceTest : EngineTest
{
	// Handlers of earlier tests' destroyed managers stay on the plug-ins' static events: drop them.
	protected ServiceTest()
	{
		foreach (Type t in new[] { typeof(GooglePlayConnection), typeof(GooglePlayManager), typeof(GooglePlaySavedGamesManager), typeof(PaymentManager) })
			Unhook(t, null, BindingFlags.Static);
		Unhook(typeof(RewardBasedVideoAd), RewardBasedVideoAd.Instance, BindingFlags.Instance);
		IOSPaymentManager.IsInited = false;
		Database.firstTimer = false;
		PlayerData.LoadLocalData();
	}

	static void Unhook(Type t, object target, BindingFlags flags)
	{
		foreach (FieldInfo f in t.GetFields(flags | BindingFlags.NonPublic))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(target, null);
	}

	protected static int Count(string text) => Debug.log.FindAll(l => l.Contains(text)).Count;

	protected static void Level(string name) { Application.LoadLevel(name); EngineHost.RunFrames(1); }

	// As example/Program.cs puts a splash in.
	protected static SplashScreen Splash(bool studio) => Add<SplashScreen>(studio ? "StudioSplash" : "Splash", s =>
	{
		s.gameObject.AddComponent<AudioSource>();
		s.isSylanor = studio;
		s.blackScreen = new GameObject("BlackScreen");
		s.blackScreen.AddComponent<MeshRenderer>();
		s.sylanorFx = new GameObject("StudioFx").AddComponent<AudioSource>();
		s.inTime = 0.5f; s.onTime = 1f; s.outTime = 0.5f;
	});

	protected static GarageManager Garage() => Add<GarageManager>("Garage", g =>
	{
		g.buyCashPanel = new GameObject("BuyCash");
		g.showAdsButton = new GameObject("ShowAds");
	});

	// A race manager with only the watch-ads button; it never wakes or starts.
	protected static GameManager Race(int cash)
	{
		GameObject go = new GameObject("GameManager");
		go.SetActive(false);
		GameManager gm = GameManager.instance = go.AddComponent<GameManager>();
		gm.cash = cash;
		gm.GUIList = go.AddComponent<GuiList>();
		gm.GUIList.watchAds = new GameObject("WatchAds");
		return gm;
	}
}
