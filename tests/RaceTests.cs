using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;
using Obj = UnityEngine.Object;

public class RaceTests : EngineTest
{
	// Record a run, save it, race it as own ghost: replayed between samples, its end checks the loss.
	[Fact]
	public void GhostRecordsSavesAndReplaysTheRun()
	{
		GameManager gm = LightGm(100);
		gm.levelIdx = 3;
		gm.againstGhost = true;
		Ghost g = NewGhost();
		Transform body = new GameObject("body").AddComponent<Rigidbody>().transform, wheel = new GameObject("wheel").transform;
		var carGo = new GameObject("car");
		carGo.SetActive(false);
		var car = carGo.AddComponent<Motorcycle_Controller>();
		car.carIdx = 5;
		car.body = body.rigidbody;
		car.rearWheels.Add(wheel);
		body.position = new Vector3(0, 1, 0);
		g.SetVehicle(car);
		g.StartRecord();
		EngineHost.RunFrames(1);
		body.position = new Vector3(0, 3, 24);
		body.eulerAngles = wheel.eulerAngles = new Vector3(0, 0, 90);
		EngineHost.RunFrames(12);
		body.position = new Vector3(0, 3, 30);
		EngineHost.RunFrames(5);
		g.StopRecord();
		g.SaveData();
		Assert.True(File.Exists(Path.Combine(dataPath, "ghost3.txt")));
		g.LoadGhost(true);
		Assert.Equal(5, g.GetGhostType());
		Assert.Equal(30f, g.GhostDistance());
		g.StartPlay();
		EngineHost.RunFrames(6);
		Assert.Equal(new Vector3(-4, 2, 12), Round(g.transform.position));
		Assert.Equal(45f, g.transform.eulerAngles.z, 2);
		Assert.Equal(45f, g.transform.FindChild("rear_wheel").eulerAngles.z, 2);
		Assert.False(gm.GUIList.trophy.activeSelf);
		EngineHost.RunFrames(12);
		Assert.True(gm.GUIList.trophy.activeSelf);
		Assert.False(g.IsGhostDead());
	}

	// A bot's ghost from its TextAsset; its end in a battle kills it (ragdoll, knob) while the player is behind.
	[Fact]
	public void BotGhostEndInABattleKillsTheGhost()
	{
		Database.isBattle = true;
		GameManager gm = LightGm(10);
		gm.againstGhost = true;
		Ghost g = NewGhost();
		g.ghostData = new TextAsset(Bytes(Run(7, 0, 0, 0.1f, 30)));
		g.LoadGhost(false);
		Assert.Equal(7, g.GetGhostType());
		EngineHost.RunFrames(1);
		g.StartSmoke();
		g.StartPlay();
		Transform driver = g.transform.FindChild("driver"), bone = driver.FindChild("bone");
		bone.rigidbody.isKinematic = true;
		bone.collider.enabled = false;
		EngineHost.RunFrames(8);
		Assert.True(g.IsGhostDead());
		Assert.Null(driver.parent);
		Assert.Equal(new[] { false, false, true, false, false }, new[] { driver.animation.enabled, bone.rigidbody.isKinematic,
			bone.collider.enabled, g.smokePS.isPlaying, gm.GUIList.distanceBarEnemy.gameObject.activeSelf });
		Assert.False(gm.GUIList.trophy.activeSelf);
	}

	// A ghost without vehicle replays its run to the end, is marked out and hides the knob.
	[Fact]
	public void GhostWithoutVehicleReplaysToItsEnd()
	{
		Database.isBattle = true;
		GameManager gm = LightGm(10);
		gm.againstGhost = true;
		Enemies().LoadVehicle((VehicleType)(-1), Vector3.zero);
		Ghost g = Ghost.instance;
		g.ghostData = new TextAsset(Bytes(Run(-1, 0, 0, 0.1f, 30)));
		g.LoadGhost(false);
		EngineHost.RunFrames(1);
		g.StartPlay();
		EngineHost.RunFrames(8);
		Assert.True(g.IsGhostDead() && !gm.GUIList.distanceBarEnemy.gameObject.activeSelf);
		Assert.False(Logged("Exception"));
	}

	// Bytes of a ghost received are kept and written to disk a second later.
	[Fact]
	public void ReceivedGhostBytesAreWrittenToDisk()
	{
		LightGm(0);
		Ghost g = NewGhost();
		g.WriteByteArrayToText(5, Bytes(Run(4, 0, 77)));
		string file = Path.Combine(dataPath, "ghost5.txt");
		EngineHost.RunSeconds(0.5f);
		Assert.False(File.Exists(file));
		EngineHost.RunSeconds(0.6f);
		using var s = File.OpenRead(file);
		var back = (Ghost.GhostingData)new BinaryFormatter().Deserialize(s);
		Assert.Equal(new[] { 4f, 77f }, new[] { back.vehicleType, back.bodyPosX[0] });
	}

	// A random bot is one of enemies 0..6 and carries that enemy's ghost data.
	[Fact]
	public void RandomBotIsOneOfTheFirstSevenEnemies()
	{
		EnemyManager m = Enemies();
		UnityEngine.Random.seed = 7;
		for (int i = 0; i < 100; i++)
			m.LoadRandomBot(Vector3.zero);
		var picked = Obj.FindObjectsOfType<Ghost>().Select(g =>
		{
			int k = int.Parse(g.name.Substring(1, g.name.IndexOf('(') - 1));
			Assert.Same(m.enemies[k].ghostData, g.ghostData);
			return k;
		}).Distinct().OrderBy(k => k);
		Assert.Equal(Enumerable.Range(0, 7), picked);
	}

	// A tiered enemy takes its bot ghost data only in a bot battle below tier 8.
	[Fact]
	public void EnemyTakesBotGhostDataOnlyInABotBattleBelowTier8()
	{
		EnemyManager m = Enemies();
		TextAsset Load(bool battle, bool vsGhost, int tier)
		{
			Database.isBattle = battle;
			Database.againstGhost = vsGhost;
			m.LoadEnemy(VehicleType.ATV, Vector3.zero, tier);
			return Newest().ghostData;
		}
		Assert.Same(m.enemies[7].ghostData, Load(true, false, 7));
		Assert.Null(Load(true, false, 8));
		Assert.Null(Load(true, true, 3));
		Assert.Null(Load(false, false, 3));
	}

	// Placement, idle animation by vehicle kind, frozen driver, a ghost without vehicle, one manager.
	[Fact]
	public void SpawnedVehicleIsPlacedWithAFrozenIdleDriver()
	{
		EnemyManager m = Enemies();
		m.LoadVehicle(VehicleType.Superbike, new Vector3(7, 2, 50));
		Transform bike = Newest().transform;
		Assert.Equal(new Vector3(-4, 2, 50), bike.position);
		Assert.Equal(270f, bike.eulerAngles.y, 3);
		Transform driver = bike.FindChild("driver");
		Assert.True(driver.animation.IsPlaying("motorcycle_idle"));
		Assert.True(driver.FindChild("bone").rigidbody.isKinematic);
		Assert.False(driver.FindChild("bone").collider.enabled);
		m.LoadVehicle(VehicleType.TowTruck, Vector3.zero);
		Assert.True(Newest().transform.FindChild("driver").animation.IsPlaying("car_idle"));
		m.LoadVehicle((VehicleType)(-1), new Vector3(7, 2, 50));
		Assert.Equal(Vector3.zero, Newest().transform.position);
		Assert.Null(Newest().transform.FindChild("driver"));
		EnemyManager second = Add<EnemyManager>("second");
		EngineHost.RunFrames(1);
		Assert.True(second == null);
		Assert.Same(m, EnemyManager.instance);
	}

	// The marker starts on the intro camera with the HUD hidden; main camera, follow, skybox.
	[Fact]
	public void CamMarkerSwapsIntroAndMainCameraWithTheHud()
	{
		GuiList gui = LightGm(0).GUIList;
		Camera main = new GameObject("main").AddComponent<Camera>(), intro = new GameObject("intro").AddComponent<Camera>();
		Skybox sky = main.gameObject.AddComponent<Skybox>();
		SmoothFollow follow = null;
		CamMarker cm = Add<CamMarker>("cams", c => { c.mainCamera = main; c.introCamera = intro; follow = c.gameObject.AddComponent<SmoothFollow>(); });
		EngineHost.RunFrames(1);
		Assert.Equal(new[] { false, true, false, false }, new[] { main.enabled, intro.enabled, gui.topGUI.gameObject.activeSelf, gui.bottomGUI.gameObject.activeSelf });
		CamMarker.instance.UseMainCamera();
		Assert.Equal(new[] { true, false, true, true }, new[] { main.enabled, intro.enabled, gui.topGUI.gameObject.activeSelf, gui.bottomGUI.gameObject.activeSelf });
		Assert.Same(follow, cm.GetCameraFollow());
		var mat = new Material();
		cm.SetSkybox(mat);
		Assert.Same(mat, sky.material);
	}

	// Bridge and barks respawn from Resources in place, diamonds hide, clean-up removes the respawned.
	[Fact]
	public void TrackModuleRespawnsBridgeAndBarksAndCleansUp()
	{
		Transform track = new GameObject("track").transform;
		track.position = new Vector3(0, 0, 100);
		Transform Spot(string n, float z, float s)
		{
			Transform t = new GameObject(n).transform;
			t.parent = track;
			t.position = new Vector3(0, 1, z);
			t.localScale = Vector3.one * s;
			return t;
		}
		var diamond = new GameObject("diamond");
		ObjectReference r = Add<ObjectReference>("module", o =>
		{
			o.bridge = Spot("bridgeSpot", 110, 2);
			o.barks.Add(Spot("b1", 120, 3));
			o.barks.Add(Spot("b2", 130, 4));
			o.diamonds.Add(diamond);
		});
		r.InitObjects();
		var made = track.Cast<Transform>().Where(t => t.name.EndsWith("(Clone)")).ToList();
		Assert.Equal(new[] { "bridge(Clone) 110 2", "05_bark(Clone) 120 3", "05_bark(Clone) 130 4" },
			made.Select(t => t.name + " " + t.position.z + " " + t.localScale.x));
		Assert.False(diamond.activeSelf);
		r.CleanUp();
		EngineHost.RunFrames(1);
		Assert.True(made.All(t => t == null));
		Assert.Equal(3, track.childCount);
	}

	// Coins become solid with the pickup box size.
	[Fact]
	public void CoinColliderBecomesSolid()
	{
		BoxCollider box = new GameObject("coin").AddComponent<BoxCollider>();
		box.isTrigger = true;
		Add<ObjectReference>("module", o => o.coins.Add(box.gameObject)).ActivateCoinCollider();
		Assert.False(box.isTrigger);
		Assert.Equal(new Vector3(0.55f, 0.15f, 0.55f), box.size);
	}

	// A battle: opponent and its ghost, intro sweep while time stands, start, finish keeping coins, distance and ghost.
	[Fact]
	public void BattleRaceSweepsStartsAndFinishes()
	{
		Database.isBattle = true;
		VehicleScene.Rig r = Race(4);
		PlayerData.currentEnemy[4] = 3;
		EngineHost.RunFrames(1);
		Ghost ghost = Ghost.instance;
		Assert.Equal("v3(Clone) -4 5 3", ghost.name + " " + ghost.transform.position.x + " " + ghost.transform.position.z + " " + ghost.GetGhostType());
		Assert.Equal(0f, Time.timeScale);
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(new[] { -4f, 3f, 0f }, new[] { r.game.cinematicCam.transform.localPosition.x, r.game.cinematicCam.transform.localPosition.z, Time.timeScale });
		Assert.False(r.game.hasStart || r.cams.mainCamera.enabled || r.gui.topGUI.gameObject.activeSelf);
		UIButton forward = r.game.GetComponentInChildren<MoveButtonController>().moveForwardButton;
		Assert.Equal(UIButton.CONTROL_STATE.DISABLED, forward.controlState);
		EngineHost.RunSeconds(1f);
		Assert.True(r.game.hasStart && r.cams.mainCamera.enabled && r.gui.topGUI.gameObject.activeSelf && !r.game.cinematicCam.gameObject.activeSelf);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, forward.controlState);
		Assert.Equal(1f, Time.timeScale);
		float z = ghost.transform.position.z;
		EngineHost.RunSeconds(1f);
		Assert.Equal(10f, ghost.transform.position.z - z, 2);
		r.body.position = new Vector3(0, 0, 42);
		r.game.cash = 150;
		r.game.Lose(GameManager.LoseState.Lose);
		r.bike.Dead();
		string file = Path.Combine(dataPath, "ghost4.txt");
		Assert.Equal(new[] { 1150, 42, 42, 2, 1 }, new[] { PlayerPrefs.GetInt("Cash"), PlayerPrefs.GetInt("Distance4"), PlayerData.highscoreLevel[4], PlayerPrefs.GetInt("VehicleGhost4"), Database.playCount });
		Assert.Equal(File.ReadAllBytes(file), PlayerData.ghostData[4]);
		var saved = (Ghost.GhostingData)new BinaryFormatter().Deserialize(new MemoryStream(PlayerData.ghostData[4]));
		Assert.Equal(new[] { 2f, 42f }, new[] { saved.vehicleType, saved.bodyPosX.Last() });
	}

	// A battle against the own ghost spawns the saved run's vehicle, replays the saved file, sweeps to it.
	[Fact]
	public void OwnGhostBattleLoadsTheSavedRun()
	{
		Database.isBattle = Database.againstGhost = true;
		VehicleScene.Rig r = Race(1);
		PlayerData.currentGhost[1] = 5;
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "ghost1.txt"), Bytes(Run(5, 0, 5, 10, 305)));
		EngineHost.RunFrames(1);
		Assert.Equal("v5(Clone) 305", Ghost.instance.name + " " + Ghost.instance.GhostDistance());
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(5f, r.game.cinematicCam.transform.localPosition.z);
	}

	// Outside a battle the race starts after every object of the scene has started (the GameManager
	// first here): main camera and HUD on, buttons on, the forward button drives the rear wheel; a rewarded
	// video loaded before shows the watch-ad button.
	[Fact]
	public void RaceStartsAfterTheWholeSceneHasStarted()
	{
		AndroidAdsManager.instance.IsRewardedVideoReady = true;
		VehicleScene.Rig r = VehicleScene.Build();
		r.input.useGUIasInput = true;
		UIButton forward = r.game.GetComponentInChildren<MoveButtonController>().moveForwardButton;
		Assert.True(r.game.hasStart && r.cams.mainCamera.enabled && r.gui.topGUI.gameObject.activeSelf && r.gui.watchAds.activeSelf);
		Assert.Equal(UIButton.CONTROL_STATE.NORMAL, forward.controlState);
		r.ground.gameObject.SendMessage("OnTriggerEnter", VehicleScene.Box("floor"));
		forward.OnInput(POINTER_INFO.INPUT_EVENT.PRESS);
		EngineHost.RunFrames(10);
		Assert.True(r.rear.angularVelocity.x > 5f);
		Assert.False(Logged("Exception"));
	}

	// A worse distance keeps the best; a second finish counts nothing.
	[Fact]
	public void FinishKeepsTheBetterDistanceAndCountsOnce()
	{
		PlayerData.LoadLocalData();
		VehicleScene.Rig r = VehicleScene.Build();
		PlayerData.highscoreLevel[0] = 100;
		r.body.position = new Vector3(0, 0, 42);
		r.game.FinishGUI();
		r.game.FinishGUI();
		Assert.Equal(new[] { 100, 0, 1, 1000 }, new[] { PlayerData.highscoreLevel[0], PlayerPrefs.GetInt("Distance0"), Database.playCount, PlayerData.coins });
	}

	// The four RPCs by name: the remote vehicle, the intro sweep, the flag, the loss.
	[Fact]
	public void NetworkRpcsDriveTheRace()
	{
		Database.racemode = RaceMode.Multiplayer;
		VehicleScene.Rig r = Race(0);
		EngineHost.RunFrames(1);
		GameObject net = GameObject.Find("net");
		net.SendMessage("VehicleInfo", 6);
		Assert.Equal("v6(Clone)", Ghost.instance.name);
		net.SendMessage("ClientReady");
		Assert.Equal(0f, Time.timeScale);
		EngineHost.RunSeconds(2.1f);
		Assert.True(r.game.hasStart);
		net.SendMessage("CountryInfo", "DE");
		Assert.Equal("de", GeoLocation.instance.enemyFlag.renderer.materials[0].mainTexture.name);
		net.SendMessage("YouLose");
		Assert.Equal(GameManager.LoseState.Lose, r.game.loseState);
		Assert.True(r.gui.finishBG.gameObject.activeSelf);
	}

	// Position and rotation sync (x offset -4), the ghost observes the remote, a remote death behind the player.
	[Fact]
	public void NetworkMovementSyncsAndReportsDeath()
	{
		Database.racemode = RaceMode.Multiplayer;
		VehicleScene.Rig r = Race(0);
		Ghost ghost = NewGhost();
		NetworkMovement local = VehicleScene.Go("local").Put<NetworkMovement>();
		GameObject remoteGo = VehicleScene.Go("remote");
		remoteGo.Put<PhotonView>().isMine = false;
		NetworkMovement remote = remoteGo.Put<NetworkMovement>();
		local.transform.position = new Vector3(10, 2, 50);
		local.transform.eulerAngles = new Vector3(0, 0, 30);
		EngineHost.RunFrames(1);
		Assert.Same(ghost.transform, remote.transform.parent);
		Sync(local, remote);
		EngineHost.RunFrames(1);
		Assert.Equal(new Vector3(6, 2, 50), Round(remote.transform.position));
		Assert.Equal(30f, remote.transform.eulerAngles.z, 2);
		r.game.StartGame();
		local.SetDead();
		Sync(local, remote);
		EngineHost.RunFrames(1);
		Assert.True(remoteGo.GetComponent<NetworkMovement>() == null);
		Assert.False(r.gui.trophy.activeSelf);
		r.body.position = new Vector3(0, 0, 51);
		EngineHost.RunFrames(1);
		Assert.True(r.gui.trophy.activeSelf);
	}

	// The player's crash goes out in the local stream; a remote death is ignored once the player is
	// out, and beats the player ahead at once.
	[Fact]
	public void CrashIsSentAndRemoteDeathAheadBeatsAtOnce()
	{
		Database.racemode = RaceMode.Multiplayer;
		VehicleScene.Rig r = Race(0);
		NewGhost();
		NetworkMovement local = VehicleScene.Go("local").Put<NetworkMovement>(), remote = VehicleScene.Go("remote").Put<NetworkMovement>();
		remote.photonView.isMine = false;
		EngineHost.RunFrames(1);
		r.body.position = new Vector3(0, 0, 60);
		r.head.gameObject.SendMessage("OnTriggerEnter", VehicleScene.Box("rock"));
		Assert.True(r.game.isDead);
		Assert.Equal(new object[] { false, true }, new[] { Third(remote), Third(local) });
		Sync(local, remote);
		Assert.False(r.gui.trophy.activeSelf);
		r.game.isDead = false;
		Sync(local, remote);
		Assert.True(r.gui.trophy.activeSelf);
	}

	static void Sync(NetworkMovement from, NetworkMovement to)
	{
		var w = new PhotonStream(true);
		Serialize(from, w);
		Serialize(to, w.ToReader());
	}

	static object Third(NetworkMovement n)
	{
		var w = new PhotonStream(true);
		Serialize(n, w);
		PhotonStream read = w.ToReader();
		read.ReceiveNext(); read.ReceiveNext();
		return read.ReceiveNext();
	}

	static void Serialize(NetworkMovement n, PhotonStream s) =>
		typeof(NetworkMovement).GetMethod("OnPhotonSerializeView", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(n, new object[] { s, new PhotonMessageInfo() });

	// ---- builders ----
	static GameObject Child(Transform parent, string name)
	{
		var g = new GameObject(name);
		g.transform.parent = parent;
		return g;
	}

	static byte[] Bytes(object o)
	{
		var ms = new MemoryStream();
		new BinaryFormatter().Serialize(ms, o);
		return ms.ToArray();
	}

	static Vector3 Round(Vector3 v) => new Vector3(Mathf.Round(v.x * 100) / 100, Mathf.Round(v.y * 100) / 100, Mathf.Round(v.z * 100) / 100);

	// Ghost data of a run: pairs of sample time and distance, level and upright.
	static Ghost.GhostingData Run(int type, params float[] timeAndZ)
	{
		var d = new Ghost.GhostingData { vehicleType = type };
		for (int i = 0; i < timeAndZ.Length; i += 2)
		{
			d.time.Add(timeAndZ[i]);
			d.bodyPosX.Add(timeAndZ[i + 1]);
			d.bodyPosY.Add(0);
			d.bodyRotX.Add(0);
			d.bodyRotY.Add(0);
			d.bodyRotZ.Add(0);
			d.bodyRotW.Add(1);
			d.wheelRotZ.Add(0);
		}
		return d;
	}

	static Ghost Newest() => Obj.FindObjectsOfType<Ghost>().Last();

	// A GameManager whose Start never runs: the HUD bits the ghost and camera code touch.
	static GameManager LightGm(float playerZ)
	{
		var go = new GameObject("gm");
		go.SetActive(false);
		GameManager gm = go.AddComponent<GameManager>();
		GuiList gui = gm.GUIList = go.AddComponent<GuiList>();
		gui.trophy = Child(go.transform, "trophy");
		gui.trophy.SetActive(false);
		gui.distanceBarEnemy = Child(go.transform, "bar").AddComponent<UISlider>();
		gui.topGUI = Child(go.transform, "top").transform;
		gui.bottomGUI = Child(go.transform, "bottom").transform;
		gm.playerCar = new GameObject("player").transform;
		gm.playerCar.position = new Vector3(0, 0, playerZ);
		GameManager.instance = gm;
		return gm;
	}

	// Replay ghost parts: wheels, smoke and a driver with one ragdoll bone.
	static void Parts(Ghost g)
	{
		Transform t = g.transform;
		Child(t, "rear_wheel");
		Child(t, "front_wheel");
		GameObject driver = Child(t, "driver"), bone = Child(driver.transform, "bone");
		driver.AddComponent<Animation>();
		bone.AddComponent<Rigidbody>();
		var rr = g.gameObject.AddComponent<RagdollReference>();
		rr.colliders = new Collider[] { bone.AddComponent<BoxCollider>() };
		rr.vehicleRigidbodies = new Rigidbody[0];
		g.smokePS = Child(t, "smoke").AddComponent<ParticleSystem>();
	}

	static Ghost NewGhost() => Add<Ghost>("ghost", Parts);

	// Opponent prefabs v0..v18 (ghost parts) and enemies 0..7, enemy i with a run of type i from z 5 to 105 in 10 s.
	static EnemyManager Enemies() => Add<EnemyManager>("enemies", m =>
	{
		m.vehicles = Enumerable.Range(0, 19).Select(i => EngineHost.Prefab("v" + i)).ToArray();
		foreach (GameObject p in m.vehicles)
			Parts(p.AddComponent<Ghost>());
		m.enemies = Enumerable.Range(0, 8).Select(i => new Enemy { vehicle = (VehicleType)i, ghostData = new TextAsset(Bytes(Run(i, 0, 5, 10, 105))) }).ToArray();
	});

	// The battle or network pieces beside the vehicle scene: opponents, intro camera, RPC receiver, flags.
	static VehicleScene.Rig Race(int level)
	{
		PlayerData.LoadLocalData();
		VehicleScene.Rig r = VehicleScene.Build(m => m.carIdx = 2, false);
		r.game.levelIdx = level;
		r.game.enemySpawn = new Vector3(0, 0, 5);
		Enemies();
		r.game.cinematicCam = VehicleScene.Go("cine", r.cams.transform).Put<CinematicCam>();
		VehicleScene.Go("net").Put<GameNetworkManager>();
		Add<GeoLocation>("geo", g => { g.flag = VehicleScene.Go("flag"); g.enemyFlag = VehicleScene.Go("enemyFlag"); g.enemyFlag.Put<MeshRenderer>(); });
		return r;
	}
}
