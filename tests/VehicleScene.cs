/*
 * Builds a race scene in code for tests. World creates the GameManager and everything it reads
 * under one inactive root, wires them to the manager, and activates the root last. Vehicle does
 * the same for a motorbike and registers it on that manager, so World must run first. While fields
 * are being set, both keep their roots inactive, so each component already has its references when
 * it wakes. Build runs World and Vehicle in order and, unless told not to, one frame.
 */
using System;
using UnityEngine;

// Builds a playable race scene: GameManager with its GuiList, input, cameras, buttons and one vehicle.
public static class VehicleScene
{
	/// <summary>
	/// Holds the built parts for tests: World fills game, gui, input and cams; Vehicle fills every
	/// other field.
	/// </summary>
	public sealed class Rig
	{
		public GameManager game; public GuiList gui; public GameInput input; public CamMarker cams;
		public Motorcycle_Controller bike; public RagdollReference ragdoll;
		public Rigidbody body, rear, front; public GroundDetect ground;
		public Transform driver, bone, blobShadow; public DeadTrigger head; public Collider crashWheel;
	}

	// World + Vehicle; the vehicle's fields can be set in setup before it wakes; start runs the first frame.
	public static Rig Build(Action<Motorcycle_Controller> setup = null, bool start = true)
	{
		Rig r = World();
		Vehicle(r, setup);
		// With start false, the caller can change more of the scene before the first frame runs.
		if (start) EngineHost.RunFrames(1);
		return r;
	}

	public static GameObject Go(string name, Transform parent = null, bool active = true)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.parent = parent;
		// Activation comes after parenting. A child made active under an inactive root stays
		// inactive in the hierarchy and wakes only when that root does.
		g.SetActive(active);
		return g;
	}

	public static T Put<T>(this GameObject g, Action<T> set = null) where T : Component
	{
		T c = g.AddComponent<T>();
		// A null setter adds the component with its defaults.
		set?.Invoke(c);
		return c;
	}

	// A box collider to send as a contact or trigger.
	public static Collider Box(string name, string tag = "Untagged", int layer = 0, Vector3 at = default)
	{
		var g = Go(name);
		g.tag = tag; g.layer = layer; g.transform.position = at;
		return g.Put<BoxCollider>();
	}

	// GameManager (first, so it starts before the others), GuiList (every GameObject/Transform/AudioSource/GUI-kit
	// field filled), GameInput, CamMarker, buttons.
	public static Rig World()
	{
		// Every build starts with 1000 coins and a zeroed 16-entry highscore table.
		PlayerData.coins = 1000;
		PlayerData.highscoreLevel = new int[16];
		var r = new Rig();
		// Stays inactive until the end, so no component here or in its children wakes before its
		// fields are set.
		var g = Go("game", null, false);
		Transform t = g.transform;
		r.game = g.Put<GameManager>();
		var move = Go("move", t).Put<MoveButtonController>();
		// Each public UIButton field gets its own child button, so new fields of that type are
		// filled without edits here.
		foreach (var f in typeof(MoveButtonController).GetFields())
			if (f.FieldType == typeof(UIButton)) f.SetValue(move, Go(f.Name, move.transform).Put<UIButton>());
		g.Put<GamePlayButtonsController>(b => b.moveButtonFrame = move);
		r.input = g.Put<GameInput>();
		var main = Go("mainCam", t).Put<Camera>();
		main.gameObject.Put<Skybox>();
		r.cams = Go("cams", t).Put<CamMarker>(c => { c.mainCamera = main; c.introCamera = Go("introCam", t).Put<Camera>(); });
		r.cams.gameObject.Put<SmoothFollow>();
		r.gui = Go("gui", t).Put<GuiList>();
		// GameObject and Transform fields get inactive objects. AudioSource and SpriteRoot-derived
		// fields get a component of that exact type. Fields of other types stay unset.
		foreach (var f in typeof(GuiList).GetFields())
		{
			Type ft = f.FieldType;
			if (ft == typeof(GameObject)) f.SetValue(r.gui, Go(f.Name, t, false));
			else if (ft == typeof(Transform)) f.SetValue(r.gui, Go(f.Name, t, false).transform);
			else if (ft == typeof(AudioSource) || ft.IsSubclassOf(typeof(SpriteRoot))) f.SetValue(r.gui, Go(f.Name, t).AddComponent(ft));
		}
		var bonus = Go("bonus", t);
		bonus.Put<SpriteText>(); bonus.Put<MeshRenderer>(m => m.enabled = false);
		var splash = Go("splash", t).transform;
		Go("drops", splash).Put<ParticleSystem>(); Go("foam", splash).Put<ParticleSystem>();
		var blob = EngineHost.Prefab("blobPlayer");
		blob.Put<BlobShadowFollow>();
		GameManager m = r.game;
		// HUDCoin and acceleroBar are read from the GuiList filled above, so this wiring must
		// follow that loop.
		m.GUIList = r.gui; m.HUDCoin = r.gui.coinText; m.HUDBonus = bonus; m.acceleroBar = r.gui.acceleroBar;
		m.backFlipParticle = Go("backFlip", t).Put<ParticleSystem>();
		m.frontFlipParticle = Go("frontFlip", t).Put<ParticleSystem>();
		m.terrainParticle = Go("dust", t).Put<ParticleSystem>();
		m.waterSplash = splash; m.blobPlayer = blob;
		g.SetActive(true);
		return r;
	}

	// A motorbike (rear drive) at the origin, made the GameManager's player.
	public static Motorcycle_Controller Vehicle(Rig r, Action<Motorcycle_Controller> setup = null)
	{
		// The root stays inactive, so the controller and the caller's setup see every reference
		// before it wakes.
		var root = Go("vehicle", null, false);
		Transform v = root.transform;
		r.body = Go("body", v).Put<Rigidbody>();
		Transform b = r.body.transform;
		b.gameObject.layer = LayerMask.NameToLayer("Vehicle");
		b.gameObject.Put<CapsuleCollider>(); b.gameObject.Put<AudioSource>();
		var anim = Go("driver", b).Put<Animation>();
		r.driver = anim.transform;
		r.bone = Go("Driver_Bip001", r.driver).transform;
		var boneCol = r.bone.gameObject.Put<CapsuleCollider>();
		r.bone.gameObject.Put<Rigidbody>(k => k.isKinematic = true);
		var head = Go("head", r.bone);
		head.layer = LayerMask.NameToLayer("Rider");
		head.transform.localPosition = new Vector3(0, 1.5f, 0);
		var headCol = head.Put<SphereCollider>();
		head.Put<Rigidbody>(k => k.isKinematic = true);
		r.head = head.Put<DeadTrigger>();
		r.crashWheel = Go("crashWheel", b).Put<SphereCollider>();
		// The rear wheel sits one unit behind the root and the front one unit ahead; ground
		// detection goes on the rear wheel, the driven one.
		r.rear = Wheel("rearWheel", v, -1f);
		r.front = Wheel("frontWheel", v, 1f);
		r.ground = r.rear.gameObject.Put<GroundDetect>();
		r.blobShadow = Go("blobShadow").transform;
		var smoke = EngineHost.Prefab("smoke");
		smoke.Put<ParticleSystem>();
		r.ragdoll = root.Put<RagdollReference>(g => { g.colliders = new Collider[] { boneCol, headCol }; g.vehicleRigidbodies = new[] { r.rear, r.front }; });
		r.bike = root.Put<Motorcycle_Controller>(m =>
		{
			m.body = r.body; m.wheelDriveType = Motorcycle_Controller.eWheelDriveType.REAR_WD;
			m.formFactor = Motorcycle_Controller.form.MOTORBIKE;
			m.rearWheels.Add(r.rear.transform); m.frontWheels.Add(r.front.transform);
			m.rearForks.Add(Go("rearFork", v).transform); m.frontForks.Add(Go("frontFork", v).transform);
			m.centerOfMass = Go("com", b).transform; m.exhaust = Go("exhaust", b).transform; m.smoke = smoke;
			m.blobShadow = r.blobShadow; m.groundDetect = new[] { r.ground }; m.wheelColliders = new[] { r.crashWheel };
			// The caller's setup runs last, so it can override any default set above.
			setup?.Invoke(m);
		});
		// These are set before the root activates, so the manager and camera already point at this
		// body when the vehicle wakes.
		r.game.playerCar = b; r.game.playerController = r.bike; r.cams.GetCameraFollow().target = b;
		root.SetActive(true);
		return r.bike;
	}

	/// <summary>
	/// Returns a wheel on the Wheel layer at local (0, 0, z), with a sphere collider and the
	/// rigidbody the Rig keeps.
	/// </summary>
	static Rigidbody Wheel(string name, Transform parent, float z)
	{
		var w = Go(name, parent);
		w.layer = LayerMask.NameToLayer("Wheel");
		w.transform.localPosition = new Vector3(0, 0, z);
		w.Put<SphereCollider>();
		return w.Put<Rigidbody>();
	}
}
