using System;
using UnityEngine;
using Xunit;
using static VehicleScene;

public class RideTests : EngineTest
{
	Rig r;
	Collider floor;

	void Ride(Action<Motorcycle_Controller> set = null) { r = Build(set); floor = Box("floor"); }
	static void Axes(float v, float h) { Input.SetAxis("Vertical", v); Input.SetAxis("Horizontal", h); }
	static void Frames(int n) => EngineHost.RunFrames(n);
	void Ground(bool on) => r.ground.gameObject.SendMessage(on ? "OnTriggerEnter" : "OnTriggerExit", floor);
	void Hit(Collider c) => r.head.gameObject.SendMessage("OnTriggerEnter", c);
	static int L(string n) => LayerMask.NameToLayer(n);
	void Tip(float z) { r.body.transform.rotation = Quaternion.Euler(0, 0, z); Frames(1); }
	// Touches ground, then stays in the air for the given fixed steps (and flips first), then lands.
	void Jump(int steps, params float[] flipExits)
	{
		Ground(true); Frames(1); Ground(false);
		foreach (float z in flipExits) { Tip(215f); Tip(z); steps -= 2; }
		Frames(steps); Ground(true); Frames(1);
	}
	static bool Unlocked(string id) => GooglePlayManager.Instance.Achievements.Exists(a => a.Id == id && a.State == GPAchievementState.STATE_UNLOCKED);
	AudioSource Fx(string n) => (AudioSource)typeof(GuiList).GetField(n + "FX").GetValue(r.gui);

	[Fact] // Keyboard throttle spins the rear wheel up, brake turns it back; the front wheel is not driven
	public void Throttle_and_brake_drive_the_rear_wheel()
	{
		Ride(); Ground(true);
		Axes(1, 0); Frames(10);
		float spun = r.rear.angularVelocity.x;
		Assert.True(spun > 5f);
		Assert.Equal(0f, r.front.angularVelocity.x);
		Axes(-1, 0); Frames(20);
		Assert.True(r.rear.angularVelocity.x < spun - 5f);
	}

	[Fact] // The drive type picks the driven wheels; spin is capped at the drive limits; no fuel, no drive
	public void Drive_type_limits_and_fuel()
	{
		foreach (var (type, rear, front) in new[] { (Motorcycle_Controller.eWheelDriveType.FRONT_WD, false, true), (Motorcycle_Controller.eWheelDriveType.FOUR_WD, true, true) })
		{
			EngineHost.Reset();
			Ride(m => m.wheelDriveType = type); Ground(true);
			Axes(1, 0); Frames(5);
			Assert.Equal((rear, front), (r.rear.angularVelocity.x > 0, r.front.angularVelocity.x > 0));
		}
		EngineHost.RunSeconds(3);
		Assert.InRange(r.rear.angularVelocity.x, 39.5f, 41.5f);
		Axes(-1, 0); EngineHost.RunSeconds(6);
		Assert.InRange(r.rear.angularVelocity.x, -41f, -39.5f);
		r.bike.SetHasFuel(false); Axes(1, 0); Frames(10);
		Assert.True(r.rear.angularVelocity.x < -39f);
	}

	[Fact] // In the air throttle, brake and tilt turn the body as the control scheme says; on the ground they don't
	public void Body_turns_in_the_air_by_control_scheme()
	{
		Ride();
		int Spin(CONTROL c, float v, float h)
		{
			Database.control = c; Axes(v, h); Frames(1);
			r.body.angularVelocity = Vector3.zero; Frames(2);
			return Math.Sign(r.body.angularVelocity.x);
		}
		Assert.Equal(new[] { -1, 1, 1, -1, 0, -1, 1 }, new[] {
			Spin(CONTROL.BUTTON, 1, 0), Spin(CONTROL.BUTTON, -1, 0), Spin(CONTROL.INVERSE_TILT, 1, 0), Spin(CONTROL.INVERSE_TILT, -1, 0),
			Spin(CONTROL.INDEPENDENT, 1, 0), Spin(CONTROL.BUTTON, 0, -1), Spin(CONTROL.BUTTON, 0, 1) });
		Ground(true);
		Assert.Equal(0, Spin(CONTROL.BUTTON, 1, -1));
	}

	[Fact] // Under ACCELERO a tilt beyond ±0.2 turns the body in the air once started and sets the bar to 0 / 0.5 / 1
	public void Accelerometer_tilts_in_the_air_and_sets_the_bar()
	{
		Database.control = CONTROL.ACCELERO;
		Ride();
		foreach (var (x, bar, sign, started) in new[] { (0.5f, 1f, 1, true), (-0.5f, 0f, -1, true), (0.1f, 0.5f, 0, true), (0.5f, 1f, 0, false) })
		{
			r.game.hasStart = started;
			Input.acceleration = new Vector3(x, 0, 0);
			r.body.angularVelocity = Vector3.zero; Frames(2);
			Assert.Equal((bar, sign), (r.game.acceleroBar.Value, Math.Sign(r.body.angularVelocity.x)));
		}
	}

	[Fact] // A back and a front flip pay 50 each, a 4.5 s jump pays its airtime on landing, achievements and voices follow
	public void Flips_and_airtime_pay_on_landing()
	{
		GooglePlayConnection.Instance.Connect();
		Ride();
		Jump(225, 330f, 10f);
		Assert.Equal(1, r.game.backFlipParticle.particleCount);
		Assert.Equal(1, r.game.frontFlipParticle.particleCount);
		Assert.Equal(100 + 227, r.game.cash);
		Assert.Equal("1327", r.game.HUDCoin.Text);
		Assert.Equal("AMAZING AIRTIME\n+ 227 coins", r.game.HUDBonus.GetComponent<SpriteText>().Text);
		Assert.True(Unlocked("achievement_the_jumper") && Unlocked("achievement_the_flip_master"));
		Assert.Equal((1, 1), (r.gui.yeahFX.playCount, r.gui.crowdFX.playCount));
	}

	[Fact] // Airtime counts only after a first ground contact and past 1 s, by tiers; the text hides after landing; achievements need a login
	public void Airtime_rules_and_achievement_conditions()
	{
		Ride();
		Ground(false); Frames(120); Ground(true); Frames(1);
		Jump(40);
		Assert.False(r.game.HUDBonus.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(0, r.game.cash);
		Jump(131);
		Assert.Equal("AWESOME AIRTIME\n+ 90 coins", r.game.HUDBonus.GetComponent<SpriteText>().Text);
		Assert.True(r.game.HUDBonus.GetComponent<MeshRenderer>().enabled);
		EngineHost.RunSeconds(1);
		Assert.False(r.game.HUDBonus.GetComponent<MeshRenderer>().enabled);
		Jump(75, 330f);
		int paid = r.game.cash - 90 - 50;
		Assert.Equal("AIRTIME\n+ " + paid + " coins", r.game.HUDBonus.GetComponent<SpriteText>().Text);
		Assert.InRange(paid, 24, 25);
		AndroidGameCenterManager.instance.failedLogin = true;
		Jump(225, 330f, 10f);
		Assert.Equal(140 + paid + 100 + 227, r.game.cash);
		Assert.Empty(GooglePlayManager.Instance.Achievements);
	}

	[Fact] // Tipping back slowly says uh-oh, speeding laughs, each once until re-armed; the girl rider has her own lines
	public void Voice_lines_by_rider()
	{
		foreach (var (car, s) in new[] { (0, ""), (28, "Girl") })
		{
			EngineHost.Reset();
			Ride(m => m.carIdx = car);
			Tip(60f); Frames(50);
			r.body.transform.rotation = Quaternion.identity;
			r.body.velocity = new Vector3(0, 0, 31); Frames(50);
			Jump(110);
			Assert.Equal((1, 1, 1), (Fx("uhoh" + s).playCount, Fx("laugh" + s).playCount, Fx("yeah" + s).playCount));
			r.body.velocity = Vector3.zero; EngineHost.RunSeconds(7); Tip(60f);
			Assert.Equal(2, Fx("uhoh" + s).playCount);
		}
		Assert.Equal(0, Fx("uhoh").playCount + Fx("laugh").playCount + Fx("yeah").playCount);
	}

	[Fact] // A rider part hitting the ground crashes: rider thrown, camera on the rider bone, ragdoll on, dead sound
	public void Rider_hitting_the_ground_crashes()
	{
		Ride();
		Hit(Box("rock"));
		Assert.Equal(GameManager.LoseState.Crash, r.game.loseState);
		Assert.True(r.game.isDead && !r.input.isInputActive && r.gui.finishBG.gameObject.activeSelf);
		Assert.Null(r.driver.parent);
		Assert.Same(r.bone, r.cams.GetCameraFollow().target);
		Assert.All(r.ragdoll.colliders, c => Assert.True(c.enabled && !c.isTrigger && !c.rigidbody.isKinematic));
		Assert.True(r.crashWheel.gameObject.activeSelf && r.gui.deadFX.isPlaying);
		Frames(1);
		Assert.True(r.head == null);
	}

	[Fact] // Pickups, the finish line and own layers never kill, nor anything once dead; any other layer does
	public void Only_foreign_objects_kill()
	{
		Ride(m => m.carIdx = 28);
		foreach (var c in new[] { Box("a", "Coin"), Box("b", "Gas"), Box("c", "Diamond"), Box("d", "Stopper"), Box("e", "Tutorial"), Box("FinishLine"),
			Box("f", layer: L("Rider")), Box("g", layer: L("Vehicle")), Box("h", layer: L("GUI")), Box("i", layer: L("Wheel")) })
			Hit(c);
		Assert.False(r.game.isDead);
		r.game.isDead = true; Hit(Box("rock"));
		Assert.Equal(GameManager.LoseState.None, r.game.loseState);
		r.game.isDead = false; Hit(Box("j", layer: L("RiderCollider")));
		Assert.Equal(GameManager.LoseState.Crash, r.game.loseState);
		Assert.True(r.gui.deadGirlFX.isPlaying && !r.gui.deadFX.isPlaying);
	}

	[Fact] // Water drowns: splash at the surface under the rider, its particles played, camera stops following
	public void Water_drowns_with_a_splash_at_the_surface()
	{
		foreach (string water in new[] { "waterTop", "waterMiddle" })
		{
			EngineHost.Reset();
			Ride();
			r.bike.transform.position = new Vector3(2, 5, 7);
			Hit(Box(water, at: new Vector3(0, -3, 40)));
			Assert.Equal(GameManager.LoseState.Drown, r.game.loseState);
			Assert.Equal(new Vector3(2, -3, 7), r.game.waterSplash.position);
			Assert.All(r.game.waterSplash.GetComponentsInChildren<ParticleSystem>(), p => Assert.True(p.isPlaying));
			Assert.Null(r.cams.GetCameraFollow().target);
			Assert.True(r.driver.parent == null && !r.gui.deadFX.isPlaying);
		}
	}

	void Stay(float seconds)
	{
		for (int i = 0; i < seconds / 0.02f; i++) { r.ground.gameObject.SendMessage("OnTriggerStay", floor); Frames(1); }
	}

	[Fact] // Untagged contact puts a wheel on ground, leaving lifts it; 3 s on ground starts the stuck count, leaving cancels it in the race level
	public void Ground_contact_and_stuck_count_in_the_race()
	{
		Application.LoadLevel("Race"); Frames(1);
		Ride();
		r.ground.gameObject.SendMessage("OnTriggerEnter", Box("coin", "Coin"));
		Assert.False(r.ground.onGround);
		Ground(true);
		Assert.True(r.ground.onGround);
		Stay(2.9f);
		Assert.False(r.gui.stuckCount.activeSelf);
		Stay(0.2f);
		Assert.True(r.gui.stuckCount.activeSelf);
		Ground(false);
		Assert.False(r.ground.onGround || r.gui.stuckCount.activeSelf);
		EngineHost.RunSeconds(r.game.stuckTime + 1);
		Assert.False(r.game.isDead);
	}

	[Fact] // Riding on along the ground is never stuck; standing still it is, below the race levels leaving
	// does not cancel, and the stuck time ends the run in place (no ragdoll)
	public void Stuck_count_ends_the_run_before_the_race_levels()
	{
		Ride();
		r.body.velocity = new Vector3(0, 0, 12);
		Ground(true); Stay(10f);
		Assert.False(r.game.isDead || r.gui.stuckCount.activeSelf);
		r.body.velocity = Vector3.zero; Frames(1);
		Assert.True(r.gui.stuckCount.activeSelf);
		Ground(false);
		EngineHost.RunSeconds(r.game.stuckTime + 0.1f);
		Assert.Equal(GameManager.LoseState.Lose, r.game.loseState);
		Assert.True(r.gui.finishBG.gameObject.activeSelf && !r.input.enabled);
		Assert.All(r.ragdoll.colliders, c => Assert.False(c.enabled));
	}

	[Fact] // Terrain detection: every wheel must be over a "Terrain" collider within reach
	public void Terrain_detection_under_wheels()
	{
		var car = Go("car", null, false);
		GroundDetection Wheel(float x)
		{
			var w = Go("wheel", car.transform);
			w.transform.localPosition = new Vector3(x, 1, 0);
			w.Put<SphereCollider>();
			return w.Put<GroundDetection>();
		}
		GroundDetection a = Wheel(0), b = Wheel(5);
		car.SetActive(true);
		Box("ground", "Terrain", at: new Vector3(0, 0.4f, 0));
		var rock = Box("rock", at: new Vector3(5, 0.4f, 0));
		Frames(1);
		Assert.Equal((true, false, false), (a.IsOnTerrain, b.IsOnTerrain, GroundDetection.IsAllWheelOnTerrain(car)));
		rock.tag = "Terrain"; rock.transform.position = new Vector3(5, -0.3f, 0);
		Frames(1);
		Assert.False(GroundDetection.IsAllWheelOnTerrain(car));
		rock.transform.position = new Vector3(5, 0.4f, 0);
		Frames(1);
		Assert.True(GroundDetection.IsAllWheelOnTerrain(car));
	}
}
