/*
 * Checks the boot sequence and the player data store by driving the engine host. Boot tests attach
 * a level-load recorder, start the studio splash, run frames or seconds, then compare the loaded
 * level names and the services that came up. Data tests write through PlayerData's setters, then
 * call EngineHost.Reset and LoadLocalData, so each assert reads only what was saved; others check
 * the cloud snapshot and the iCloud upload. Values must be set before the reset and read after the
 * reload, or persistence goes unchecked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class BootAndDataTests : ServiceTest
{
	/// <summary>
	/// Level names in load order, appended by Boot's handler.
	/// </summary>
	readonly List<string> levels = new List<string>();

	/// <summary>
	/// Attaches a LevelLoaded handler that records each name and calls Splash(false) when "Splash"
	/// loads, so that level's splash runs too; the finally detaches it even when an assert inside
	/// run throws, so it cannot fire during another test.
	/// </summary>
	void Boot(Action run)
	{
		Action<string> onLevel = n => { levels.Add(n); if (n == "Splash") Splash(false); };
		EngineHost.LevelLoaded += onLevel;
		try { run(); } finally { EngineHost.LevelLoaded -= onLevel; }
	}

	// Studio splash (progress, store, ads, fade) -> "Splash" -> sign-in -> "Tutorial"; "Garage" on the next start.
	[Fact]
	public void Boot_ReachesTutorialThenGarageWithProgressKept() => Boot(() =>
	{
		SplashScreen studio = Splash(true);
		EngineHost.RunSeconds(1f);
		// One second in, the black screen's alpha is 0 to two decimals and no level has loaded
		// yet.
		Assert.Equal(0f, studio.blackScreen.renderer.material.color.a, 2);
		Assert.Empty(levels);
		// Another 3.5 seconds, 4.5 in all, carries a first start through "Splash" to "Tutorial".
		EngineHost.RunSeconds(3.5f);
		Assert.Equal(new[] { "Splash", "Tutorial" }, levels);
		Assert.True(Logged("Billing setup finished: success") && Logged("Init Play Service") && Database.firstTimer);
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.State);
		AndroidAdsManager ads = AndroidAdsManager.instance;
		Assert.True(ads.bannerView != null && ads.interstitial != null && ads.videoInterstitial != null && ads.rewardBasedVideo != null);
		PlayerData.SetCoins(250);
		// After the reset the coins field is zeroed and the list cleared, so 250 can only come
		// from saved data and the second boot's levels are checked alone.
		EngineHost.Reset();
		PlayerData.coins = 0;
		levels.Clear();
		Splash(true);
		EngineHost.RunSeconds(4.5f);
		Assert.Equal(new[] { "Splash", "Garage" }, levels);
		Assert.Equal(250, PlayerData.coins);
		Assert.False(Logged("Exception"));
	});

	// Taps skip both splashes; a remembered sign-in cancel skips sign-in; removed ads start no banner.
	[Fact]
	public void Boot_TapsSkipAndRememberedCancelAndRemovedAdsAreHonoured() => Boot(() =>
	{
		// Both prefs are set before the splash starts, so the boot sees them from its first frame.
		PlayerPrefs.SetInt("CancelLogin", 1);
		PlayerPrefs.SetInt("AdRemoved", 1);
		Splash(true);
		// One frame lets the studio splash start; the mouse-down on the next frame skips it to
		// "Splash".
		EngineHost.RunFrames(1);
		Input.SetMouseButtonDown(0);
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { "Splash" }, levels);
		// A second tap skips that splash, and with CancelLogin set "Tutorial" follows without the
		// Play sign-in.
		Input.SetMouseButtonDown(0);
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { "Splash", "Tutorial" }, levels);
		Assert.True(Logged("REMEMBER, PLAYER CANCELED LOGIN") && !Logged("Init Play Service"));
		Assert.Null(AndroidAdsManager.instance.bannerView);
	});

	// Defaults, Set* values kept in PlayerPrefs over a restart, the millionaire unlock, ghost bytes kept.
	[Fact]
	public void PlayerData_DefaultsAndSetValuesSurviveRestart()
	{
		Assert.True(PlayerData.unlockedVehicle[0] && PlayerData.unlockedLevel[0] && PlayerData.unlockedCharacter[0]);
		Assert.True(PlayerData.currentGhost[1] == -1 && PlayerData.upgradeLevel[1] == null && PlayerData.upgradeLevel[0] != null);
		// The connection is opened before SetCoins(1000000), the amount the assert below expects
		// to unlock the millionaire achievement.
		GooglePlayConnection.Instance.Connect();
		PlayerData.SetCoins(1000000);
		PlayerData.SetUnlockedVehicle(1);
		PlayerData.SetUpgradeLevel(1, new[] { 5, 4, 3, 2, 1 });
		PlayerData.SetUnlockedLevel(1);
		PlayerData.SetCurrentEnemy(1, 4);
		PlayerData.SetCurrentGhost(1, 2);
		// UpdateUpgradeLevel follows SetUpgradeLevel on vehicle 1; after the restart the array
		// reads the updated 1..5.
		PlayerData.UpdateUpgradeLevel(1, new[] { 1, 2, 3, 4, 5 });
		PlayerData.SavePlayerGhost(1, new byte[] { 7 });
		Assert.Equal(new byte[] { 7 }, PlayerData.ghostData[1]);
		Assert.Equal(GPAchievementState.STATE_UNLOCKED, GooglePlayManager.Instance.Achievements.Find(a => a.Id == "achievement_the_millionaire").State);
		// Reset then LoadLocalData rebuilds the fields from what was saved.
		EngineHost.Reset();
		PlayerData.LoadLocalData();
		Assert.Equal(1000000, PlayerData.coins);
		Assert.True(PlayerData.unlockedVehicle[1] && PlayerData.unlockedLevel[1]);
		Assert.True(PlayerData.currentEnemy[1] == 4 && PlayerData.currentGhost[1] == 2);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, PlayerData.upgradeLevel[1]);
	}

	// A cloud snapshot restored on another device is read back after a restart, ghost file included.
	[Fact]
	public void PlayerData_SnapshotRestoresEveryValueAfterRestart()
	{
		PlayerData.SetCoins(900);
		PlayerData.SetAdRemoved();
		PlayerData.SetUnlockedLevel(2);
		PlayerData.SetUnlockedVehicle(3);
		PlayerData.unlockedCharacter[1] = true;
		PlayerData.SetCurrentEnemy(2, 4);
		PlayerData.SetCurrentGhost(2, 3);
		PlayerData.UpdateUpgradeLevel(3, new[] { 1, 2, 3, 4, 5 });
		PlayerData.SetHighscoreDistance(2, 321);
		string ghost = "/ghost2.txt";
		// The ghost file is written under dataPath before GetAndroidData packs the state into
		// snapshot bytes.
		using (FileStream f = File.Create(dataPath + ghost))
			new BinaryFormatter().Serialize(f, new Ghost.GhostingData { vehicleType = 3 });
		byte[] snapshot = PlayerData.GetAndroidData();
		// A persistentDataPath in a subfolder acts as the other device, so the ghost file can
		// reach it only through the snapshot.
		Application.persistentDataPath = Path.Combine(dataPath, "other");
		EngineHost.Reset();
		PlayerData.LoadLocalData();
		// Level 5 is unlocked locally before parsing; it reads locked after the restart, so the
		// snapshot's values replace local ones.
		PlayerData.SetUnlockedLevel(5);
		PlayerData.ParseAndroidData(snapshot);
		// The second reset and reload show that ParseAndroidData saved the values rather than only
		// setting the fields.
		EngineHost.Reset();
		PlayerData.LoadLocalData();
		Assert.True(PlayerData.coins == 900 && PlayerData.adRemoved && PlayerData.highscoreLevel[2] == 321);
		Assert.True(PlayerData.unlockedLevel[2] && !PlayerData.unlockedLevel[5]);
		Assert.True(PlayerData.unlockedVehicle[3] && PlayerData.unlockedCharacter[1]);
		Assert.True(PlayerData.currentEnemy[2] == 4 && PlayerData.currentGhost[2] == 3);
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, PlayerData.upgradeLevel[3]);
		Assert.Equal(File.ReadAllBytes(dataPath + ghost), File.ReadAllBytes(Application.persistentDataPath + ghost));
	}

	// iCloud upload as floats and byte arrays that convert back; upgrades of unlocked vehicles only.
	[Fact]
	public void PlayerData_UploadsToICloudInConvertibleBytes()
	{
		// Unlocked2 goes straight into the prefs, so after LoadLocalData vehicle 2 is unlocked and
		// vehicle 1 is not, giving upgradeLevel2 and no upgradeLevel1 in the upload.
		PlayerPrefs.SetInt("Unlocked2", 1);
		PlayerData.LoadLocalData();
		PlayerData.SetCoins(42);
		// 70000 does not fit in 16 bits, so the round trip below covers more than two bytes per
		// int.
		PlayerData.SetHighscoreDistance(3, 70000);
		PlayerData.UploadLocalData();
		iCloudManager cloud = iCloudManager.Instance;
		Assert.Equal(42f, cloud.Floats["coins"]);
		Assert.Equal(PlayerData.highscoreLevel, PlayerData.ByteArrayToIntArray(cloud.Data["highscoreLevel"]));
		Assert.Equal(PlayerData.currentGhost, PlayerData.ByteArrayToIntArray(cloud.Data["currentGhost"]));
		Assert.Equal(PlayerData.unlockedVehicle, PlayerData.ByteArrayToBoolArray(cloud.Data["unlockedVehicle"]));
		Assert.True(cloud.Data.ContainsKey("upgradeLevel2") && !cloud.Data.ContainsKey("upgradeLevel1"));
	}
}
