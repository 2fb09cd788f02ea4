/*
 * Drives a rigidbody vehicle with separate wheel rigidbodies from GameInput and pays coins for
 * stunts. Update turns the input axes into accelerate, brake, left and right flags, counts flips
 * from the body's z Euler angle, and sets engine pitch and exhaust smoke. FixedUpdate reads those
 * flags to apply wheel torque and body rotation, then uses the GroundDetect array to time airtime
 * and build a coin bonus that is paid on landing. Start must run before the other methods, since
 * it creates the dust and smoke instances and caches the audio source and bonus text. Dead,
 * Disable and WinState end a run, and Dead branches on GameManager's loseState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Motorcycle_Controller : MonoBehaviour
{
	/// <summary>
	/// Decides which index-0 wheel gets drive and brake torque in FixedUpdate; NONE drives neither,
	/// while wheels at index 1 and up are driven whatever this value is.
	/// </summary>
	public enum eWheelDriveType
	{
		NONE,
		REAR_WD,
		FRONT_WD,
		FOUR_WD
	}
	
	public int carIdx;
	public Rigidbody body;
	public List<Transform> frontForks = new List<Transform>();
	public List<Transform> rearForks = new List<Transform>();
	public List<Transform> frontWheels = new List<Transform>();
	public List<Transform> rearWheels = new List<Transform>();
	public eWheelDriveType wheelDriveType;
	
	public float driveTorque = 60;
	public float brakeTorque = 100;
	public float reverseTorque = 20;
	public float brakeConstant = 5;
	public float maxDriveWheelVelocity = 40;
	public float maxReverseDriveWheelVelocity = 40;
	private float maxDriveVelocitySquared;
	
	public float inAirRotationSpeed = 10;
	public float inGroundRotationSpeed;
	public float wheelieStrength = 15;
	
	public bool canReverse;
	
	RaycastHit hit;
	/// <summary>
	/// firstGround turns true on the first grounded physics step, and the airtime bonus is only
	/// built after that, so a fall before any contact earns nothing.
	/// </summary>
	bool onGround = false, firstGround = false;
	
	/// <summary>
	/// Seconds spent airborne, added up each physics step and reset to zero on every grounded step.
	/// </summary>
	float onAirTime = 0.0f;
	float bonus = 0.0f;
	/// <summary>
	/// True while the bonus text is shown for the current jump; because it starts true, the first
	/// landing only clears it and pays nothing, since bonus is still zero.
	/// </summary>
	private bool airFlag = true;
	
	public float fuelTank = 240.0f;
	public bool isPitching = true;
	private float minEmitSmoke = 6.0f;
	private float maxEmitSmoke = 16.0f;
	private float minSizeSmoke = 1.5f;
	private float maxSizeSmoke = 3.0f;
	
	public float pitchVelocity = 1.0f;
	public float minPitch = 1.0f;
	public float maxPitch = 2.2f;
	/// <summary>
	/// Engine audio pitch; it climbs by pitchVelocity per second while accelerating, up to
	/// maxPitch, and otherwise falls by 2 per second to minPitch, so with the defaults a climb from
	/// 1.0 to 2.2 takes 1.2 seconds.
	/// </summary>
	private float pitch;
	
	public Transform centerOfMass;
	SpriteText bonusText;
	bool groundFlag = false;
	
	public enum form
	{
		CAR,
		MOTORBIKE
	}
	
	public form formFactor;
	public Transform characterAttachPosition;
	public Animation driver;
	
	public ParticleSystem backflipParticle;
	public ParticleSystem frontflipParticle;
	GameObject dust;
	public GameObject smoke;
	public Transform exhaust;

	GameObject dustPS;
	GameObject smokePS;
	
	bool inAir = false;
	bool hasFuel = true;
	
	AudioSource audioSource;
	
	// Control
	private bool flip = false;
	/// <summary>
	/// Update rewrites these flags every frame and FixedUpdate reads them; accelerate and brake
	/// test opposite signs of ForwardBackward, so they are never both set by input.
	/// </summary>
	private bool accelerate = false;
	private bool brake = false;
	private bool left = false;
	private bool right = false;
	
	GroundDetect rearGroundDetect;
	/// <summary>
	/// The vehicle counts as grounded when any one of these reports onGround.
	/// </summary>
	public GroundDetect[] groundDetect;
	
	public bool isGround = false;
	/// <summary>
	/// isYeah is set when the awesome-airtime voice plays and makes the next landing play the crowd
	/// effect; isUhoh and isLaugh stop their voice lines from repeating until ResetLaugh clears
	/// them.
	/// </summary>
	private bool isYeah = false;
	private bool isUhoh = false;
	private bool isLaugh = false;

	/// <summary>
	/// Counts flips during a jump; it is reset only when a landing pays more than one coin, and a
	/// value of exactly 2 at that point unlocks the flip achievement.
	/// </summary>
	private int flipCount = 0;
	public int[] upgradesLevel;


	public Transform blobShadow;
	public Collider[] wheelColliders;

	public bool inStopper = false;
	public bool torqueAffected = false;
	public bool leanAffected = false;
	public bool tractionAffected = false;
	
	/// <summary>
	/// Start fills these from driveTorque and the static friction of each index-0 wheel collider,
	/// which keeps the starting values.
	/// </summary>
	public float defaultTorque = 0.0f;
	public float defaultFrontFriction = 0.0f;
	public float defaultRearFriction = 0.0f;
	
	void Awake()
	{
		// Replaces any array set in the inspector with five zeroed entries.
		upgradesLevel = new int[5];
		maxDriveVelocitySquared = maxDriveWheelVelocity * maxDriveWheelVelocity;
		// Needs a child named "driver" with an Animation under the body; Start and Dead use this
		// reference without a null check.
		driver = body.transform.FindChild("driver").GetComponent<Animation>();
	}
	
	void Start()
	{
		audioSource = body.GetComponent<AudioSource>();
		
		// Wheel colliders stay inactive for normal driving and are switched back on only in Dead's
		// crash branch.
		ActivateWheelCollider(false);
		
		foreach(Transform tran in frontWheels)
		{
			// Wheels ignore the body collider, and the constraints keep each wheel in the YZ plane
			// spinning only about X, the axis that all drive and brake torque uses; an infinite
			// maxAngularVelocity leaves the drive limit to maxDriveWheelVelocity alone.
			Physics.IgnoreCollision(tran.collider, body.collider);
			tran.rigidbody.maxAngularVelocity = float.PositiveInfinity;
			tran.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			
		}
		
		foreach(Transform tran in rearWheels)
		{
			Physics.IgnoreCollision(tran.collider, body.collider);
			tran.rigidbody.maxAngularVelocity = float.PositiveInfinity;
			tran.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		}
		
		SetCenterOfMass();
		
		bonus = 0.0f;
		// GameManager.instance and its HUDBonus must already exist when Start runs.
		bonusText = GameManager.instance.HUDBonus.GetComponent<SpriteText>();
		
		// rearWheels[0] must carry a GroundDetect; FixedUpdate reads it to decide whether dust is
		// emitted.
		rearGroundDetect = rearWheels[0].GetComponent<GroundDetect>();
		
		Debug.Log("TerrainParticle : " + GameManager.instance.terrainParticle);
		// The dust instance sits on the first rear fork and stays stopped until BrakeDust plays it
		// or FixedUpdate emits single particles.
		dustPS = Instantiate(GameManager.instance.terrainParticle.gameObject) as GameObject;
		Debug.Log("DustPS : " + dustPS);
		Debug.Log("Forks : " + rearForks[0]);
		dustPS.transform.parent = rearForks[0];
		dustPS.transform.localPosition = Vector3.zero;
		dustPS.particleSystem.Stop();

		// The exhaust smoke stays stopped until StartSmoke or SetHasFuel(true) plays it.
		smokePS = Instantiate(smoke) as GameObject;
		smokePS.transform.parent = exhaust;
		smokePS.transform.localPosition = Vector3.zero;
		smokePS.particleSystem.Stop();
		
		defaultTorque = driveTorque;
		defaultFrontFriction = frontWheels[0].collider.material.staticFriction;
		defaultRearFriction = rearWheels[0].collider.material.staticFriction;
		
		Debug.Log("FRICTION : " + defaultRearFriction + " | " + defaultFrontFriction);
		
		if(formFactor == form.CAR)
			driver.Play("car_idle");
		else
			driver.Play("motorcycle_idle");
		
		
		// Turns off every collider under the driver so the rider does not collide while riding.
		Collider[] childs = driver.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in childs)
		{
			c.enabled = false;
		}
	}

	public void StartSmoke()
	{
		smokePS.particleSystem.Play();
	}
	
	void Update()
	{
		if(GameInput.instance.isInputActive)
		{
			
			blobShadow.position = body.position;
			
			if(GameInput.instance.ForwardBackward > 0.0f)
				accelerate = true;
			else
				accelerate = false;

			if(GameInput.instance.ForwardBackward < 0.0f)
				brake = true;
			else
				brake = false;
			
			if(GameInput.instance.RightLeft < 0.0f)
				left = true;
			else
				left = false;
			
			if(GameInput.instance.RightLeft > 0.0f)
				right = true;
			else
				right = false;
			
			#region Flip Detection
			
			// Entering a z angle between 210 and 220 arms a flip; the flip then scores when the
			// angle passes above 320 (backflip) or below 30 (frontflip), so a full turn in either
			// direction adds 50 cash once.
			if(body.rotation.eulerAngles.z > 210.0f && body.rotation.eulerAngles.z < 220.0f)
			{
				flip = true;
			}
			
			if(body.rotation.eulerAngles.z > 320.0f && flip)
			{	
				flip = false;
				Debug.Log("BACKFLIP");
				GameManager.instance.backFlipParticle.Emit(1);
				GameManager.instance.cash = GameManager.instance.cash + 50;
				// The HUD shows cash plus balance, not cash alone.
				GameManager.instance.HUDCoin.Text = "" + (GameManager.instance.cash + GameManager.instance.balance);
				flipCount++;
				Debug.Log("FLIP COUNT : " + flipCount);
			}
			
			if(body.rotation.eulerAngles.z < 30.0f && flip)
			{
				flip = false;
				Debug.Log("FRONTFLIP");
				GameManager.instance.frontFlipParticle.Emit(1);
				GameManager.instance.cash = GameManager.instance.cash + 50;
				GameManager.instance.HUDCoin.Text = "" + (GameManager.instance.cash + GameManager.instance.balance);
				flipCount++;
				Debug.Log("FLIP COUNT : " + flipCount);
			}
			#endregion

			#region Pitching
			// With isPitching set, smoke is held at maximum and the audio pitch is not touched.
			if(isPitching)
			{
				smokePS.particleSystem.emissionRate = maxEmitSmoke;
				smokePS.particleSystem.startSize = maxSizeSmoke;
			}
			else
			{
				if(accelerate)
				{
					pitch += pitchVelocity * Time.deltaTime;
					if(pitch > maxPitch)
						pitch = maxPitch;
					smokePS.particleSystem.emissionRate = maxEmitSmoke;
					smokePS.particleSystem.startSize = maxSizeSmoke;
				}
				else
				{
					// Subtracts first and then clamps; pitch 1.5 with a 0.1 s frame becomes 1.3,
					// and the initial 0 is lifted to minPitch on the first frame without throttle.
					pitch = Mathf.Clamp(pitch -= Time.deltaTime * 2.0f, minPitch, maxPitch);
					smokePS.particleSystem.emissionRate = minEmitSmoke;
					smokePS.particleSystem.startSize = minSizeSmoke;
				}
			
				audioSource.pitch = pitch;
			}
			#endregion
		}
	}
	
	/// <summary>
	/// Plays or stops the rear dust from outside this class.
	/// </summary>
	public void BrakeDust(bool val)
	{
		if(val)
			dustPS.particleSystem.Play();
		else
			dustPS.particleSystem.Stop();
	}
	
	public void SetCenterOfMass()
	{
		body.rigidbody.centerOfMass = centerOfMass.localPosition;
	}
	
	/// <summary>
	/// Stops input, this component and both particle systems and marks GameManager as dead, but
	/// leaves the rigidbodies moving.
	/// </summary>
	public void Disable()
	{
		GameInput.instance.isInputActive = false;
		transform.GetComponent<Motorcycle_Controller>().enabled = false;
		smokePS.particleSystem.Stop();
		dustPS.particleSystem.Stop();
		GameManager.instance.isDead = true;
		audioSource.pitch = 1.0f;
	}
	
	/// <summary>
	/// Zeroes velocity, adds drag 1.5 and forces the brake flag so the vehicle settles where it is.
	/// </summary>
	private void StopMovement()
	{
		body.rigidbody.velocity = Vector3.zero;
		body.rigidbody.drag = 1.5f;
		brake = true;
	}
	
	public void WinState()
	{
		if(formFactor == form.CAR)
			driver.Play("car_win");
		else
			driver.Play("motorcycle_win");
		
		StopMovement();
	}
	
	/// <summary>
	/// hasFuel gates only the drive torque in FixedUpdate; braking and rotation still work without
	/// fuel, while smoke and engine audio follow the flag.
	/// </summary>
	public void SetHasFuel(bool value)
	{
		hasFuel = value;
		
		if(value)
		{
			smokePS.particleSystem.Play();
			audioSource.Play();
		}
		else
		{
			smokePS.particleSystem.Stop();
			audioSource.Stop();
		}
	}
	
	/// <summary>
	/// The Tutorial level is reloaded first, but the rest of the teardown still runs in the same
	/// call.
	/// </summary>
	public void Dead()
	{
		if(Application.loadedLevelName == "Tutorial")
		{
			Application.LoadLevel("Tutorial");
		}
		
		GameManager.instance.FinishGUI();
		GameInput.instance.isInputActive = false;
		transform.GetComponent<Motorcycle_Controller>().enabled = false;
		smokePS.particleSystem.Stop();
		body.GetComponent<CapsuleCollider>().enabled = true;
		smokePS.particleSystem.Stop();
		
		body.audio.maxDistance = 120.0f;
		
		bonusText.gameObject.SetActive(false);
		
		GameManager.instance.CameraZoom();
		
		// Looked up by name under the driver; it is only used by the crash branch, for the camera
		// and the spawned shadow.
		Transform target = driver.transform.FindChild("Driver_Bip001");

		BlobShadowFollow bloFol = blobShadow.gameObject.AddComponent<BlobShadowFollow>();
		bloFol.target = body.transform;
		
		audioSource.pitch = minPitch;

		// On a crash the camera follows the detached driver bone, the driver leaves the vehicle
		// hierarchy with animation off, and the wheel colliders become active.
		if(GameManager.instance.loseState == GameManager.LoseState.Crash)
		{
			CamMarker.instance.GetCameraFollow().target = target;

				driver.animation.enabled = false;
				driver.transform.parent = null;
			
			GameObject blo = Instantiate(GameManager.instance.blobPlayer, target.position, Quaternion.identity) as GameObject;
			blo.GetComponent<BlobShadowFollow>().target = target;
			blo.transform.eulerAngles = new Vector3(90f, 0f, 0f);
			
			// carIdx 28 selects the alternate set of voice effects here and for the uh-oh, laugh
			// and yeah lines.
			if(carIdx == 28)
				GameManager.instance.PlayFX("deadGirl");
			else
				GameManager.instance.PlayFX("dead");
			
			ActivateWheelCollider(true);
		}
		
		if(GameManager.instance.loseState == GameManager.LoseState.Drown)
		{
			CamMarker.instance.GetCameraFollow().target = null;
			// Lowers minPitch so the drowning engine sound plays at 0.4.
			minPitch = 0.4f;
			body.audio.pitch = minPitch;
			driver.transform.parent = null;
			driver.animation.enabled = false;
		}
		
		
		// Fuel and Lose end quietly by stopping the vehicle; every other loseState, Crash and
		// Drown included, turns on the ragdoll.
		if(GameManager.instance.loseState == GameManager.LoseState.Fuel || GameManager.instance.loseState == GameManager.LoseState.Lose)
		{
			audioSource.Stop();
			GameInput.instance.enabled = false;
			body.rigidbody.velocity = Vector3.zero;
			body.rigidbody.drag = 1.5f;
			brake = true;
		}
		else
		{
			transform.GetComponent<RagdollReference>().ActivateRagdoll();
			transform.GetComponent<RagdollReference>().ActivateVehicleRigidbody();
			transform.GetComponent<RagdollReference>().ActivateRigidbody();
			
			// Turns collisions back on between the Rider layer and these layers so the ragdoll
			// hits the vehicle, the wheels and itself.
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Rider"), LayerMask.NameToLayer("Vehicle"), false);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Rider"), LayerMask.NameToLayer("RiderCollider"), false);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Rider"), LayerMask.NameToLayer("Rider"), false);
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Rider"), LayerMask.NameToLayer("Wheel"), false);
			
			BlobShadowFollow blod = blobShadow.gameObject.AddComponent<BlobShadowFollow>();
			blod.target = body.transform;
		}
	}
	
	
	
	/// <summary>
	/// Invoked 7 seconds after an uh-oh or 10 seconds after a laugh; it clears both latches
	/// whichever one scheduled it.
	/// </summary>
	void ResetLaugh()
	{
		isLaugh = false;
		isUhoh = false;
	}
	
	/// <summary>
	/// Invoked 0.8 seconds after a paying landing; the next takeoff that shows the text cancels it.
	/// </summary>
	void HideBonus()
	{
		bonusText.gameObject.GetComponent<MeshRenderer>().enabled = false;
	}
	
	void ActivateWheelCollider(bool val)
	{
		foreach(Collider col in wheelColliders)
		{
			col.gameObject.SetActive(val);
		}
	}
	
	public bool GetIsAccelerate()
	{
		return accelerate;
	}
	
	/// <summary>
	/// Runs only while input is active, so Dead, Disable or a paused input freeze all steering and
	/// scoring.
	/// </summary>
	void FixedUpdate()
	{
		if(GameInput.instance.isInputActive)
		{
			#region Acceleration and Brake
			if(accelerate)
			{
				if(wheelDriveType == eWheelDriveType.REAR_WD || wheelDriveType == eWheelDriveType.FOUR_WD)
				{
					// Drive torque is an impulse about the world X axis scaled by deltaTime, added
					// only while the wheel spins slower than maxDriveWheelVelocity and fuel
					// remains.
					if(rearWheels[0].rigidbody.angularVelocity.x < maxDriveWheelVelocity && hasFuel)
					{
						rearWheels[0].rigidbody.AddTorque(Vector3.right * driveTorque * Time.deltaTime, ForceMode.Impulse);
					}
				}
				
				if(wheelDriveType == eWheelDriveType.FRONT_WD || wheelDriveType == eWheelDriveType.FOUR_WD)
				{
					if(frontWheels[0].rigidbody.angularVelocity.x < maxDriveWheelVelocity && hasFuel)
					{
						frontWheels[0].rigidbody.AddTorque(Vector3.right * driveTorque * Time.deltaTime, ForceMode.Impulse);
					}
				}
				
				// Wheels past index 0 are driven whatever wheelDriveType says.
				if(frontWheels.Count > 1)
				{
					for(int i = 1; i < frontWheels.Count; i++)
					{
						if(frontWheels[i].rigidbody.angularVelocity.x < maxDriveWheelVelocity && hasFuel)
						{
							frontWheels[i].rigidbody.AddTorque(Vector3.right * driveTorque * Time.deltaTime, ForceMode.Impulse);
						}
					}
				}
				
				if(rearWheels.Count > 1)
				{
					for(int i = 1; i < rearWheels.Count; i++)
					{
						if(rearWheels[i].rigidbody.angularVelocity.x < maxDriveWheelVelocity && hasFuel)
						{
							rearWheels[i].rigidbody.AddTorque(Vector3.right * driveTorque * Time.deltaTime, ForceMode.Impulse);
						}
					}
				}
				
				// In the air, accelerating pitches the body one way under BUTTON and the other way
				// under INVERSE_TILT; other control modes add no rotation here.
				if(inAir)
				{
					if(Database.control == CONTROL.BUTTON)
					{
						body.AddTorque(new Vector3(-inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
					else if(Database.control == CONTROL.INVERSE_TILT)
					{
						//Inverse
						body.AddTorque(new Vector3(-inAirRotationSpeed * 100 * Time.deltaTime * -1, 0f, 0f));
					}
						
				}
				else
				{
					body.AddTorque(new Vector3(-inGroundRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					
					// Lifts the nose with a force 0.5 below the front wheel, scaled by tilt,
					// wheelieStrength and squared speed over 100; at speed 10 with tilt 0.5 and
					// strength 15 that is 0.5 × 15 × 100 / 100 = 7.5.
					body.AddForceAtPosition(body.transform.up * Mathf.Abs(Input.acceleration.y) * wheelieStrength * body.velocity.sqrMagnitude / 100f, new Vector3(frontWheels[0].position.x, frontWheels[0].position.y - 0.5f, body.transform.position.z));
	
					// The integer Range(0,3) returns 0, 1 or 2, so dust is emitted on about one
					// step in three.
					if(rearGroundDetect.onGround && UnityEngine.Random.Range(0,3) == 1)
					{
						dustPS.particleSystem.Emit(1);
					}
				}
			}
			else if(brake)
			{
				// Braking pushes the wheels in reverse until they reach
				// -maxReverseDriveWheelVelocity, so holding brake first slows the vehicle and then
				// backs it up.
				float newBrakeTorque  = CalculateBrakeTorque();
				
				if(wheelDriveType == eWheelDriveType.REAR_WD || wheelDriveType == eWheelDriveType.FOUR_WD)
				{
					// Reapplies the same wheel constraints set in Start each braking step.
					rearWheels[0].rigidbody.constraints =  RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
					
					if(rearWheels[0].rigidbody.angularVelocity.x > -maxReverseDriveWheelVelocity)
					{
						rearWheels[0].rigidbody.AddTorque(Vector3.right * -newBrakeTorque * Time.deltaTime, ForceMode.Impulse);
					}
				}
				
				if(wheelDriveType == eWheelDriveType.FRONT_WD || wheelDriveType == eWheelDriveType.FOUR_WD)
				{
					frontWheels[0].rigidbody.constraints =  RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
					
					if(frontWheels[0].rigidbody.angularVelocity.x > -maxReverseDriveWheelVelocity)
					{
						frontWheels[0].rigidbody.AddTorque(Vector3.right * -newBrakeTorque * Time.deltaTime, ForceMode.Impulse);
					}
				}
				
				if(frontWheels.Count > 1)
				{
					for(int i = 1; i < frontWheels.Count; i++)
					{
						if(frontWheels[i].rigidbody.angularVelocity.x > -maxReverseDriveWheelVelocity)
						{
							frontWheels[i].rigidbody.AddTorque(Vector3.right * -newBrakeTorque * Time.deltaTime, ForceMode.Impulse);
						}
					}
				}
				
				if(rearWheels.Count > 1)
				{
					for(int i = 1; i < rearWheels.Count; i++)
					{
						if(rearWheels[i].rigidbody.angularVelocity.x > -maxReverseDriveWheelVelocity)
						{
							rearWheels[i].rigidbody.AddTorque(Vector3.right * -newBrakeTorque * Time.deltaTime, ForceMode.Impulse);
						}
					}
				}
				
				if(inAir)
				{
					if(Database.control == CONTROL.BUTTON)
					{
						body.AddTorque(new Vector3(inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
					else if(Database.control == CONTROL.INVERSE_TILT)
					{
						body.AddTorque(new Vector3(inAirRotationSpeed * 100 * Time.deltaTime * -1, 0f, 0f));
					}
					else if(Database.control == CONTROL.INDEPENDENT)
					{
						// Under INDEPENDENT, in-air rotation while braking follows the RightLeft
						// axis and its sign.
						body.AddTorque(new Vector3(GameInput.instance.RightLeft * inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
				}
				else
				{
					body.AddTorque(new Vector3(inGroundRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
				}
				
			}
			#endregion		
			
			#region With Accelerometer

			// Tilt past ±0.2 maps to -1 or 1 with a dead zone between, and the bar shows 0, 0.5 or
			// 1 to match.
			if(Database.control == CONTROL.ACCELERO)
			{
				float accelLR = 0f;
				if(Input.acceleration.x < -0.2f)
				{
					accelLR = -1f;
				}
				else if(Input.acceleration.x > 0.2f)
				{
					accelLR = 1f;
				}
				else
				{
					accelLR = 0f;
				}
				
				if(inAir && GameManager.instance.hasStart)
				{
					body.AddTorque(new Vector3(accelLR * inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
				}
				
				GameManager.instance.acceleroBar.Value = (accelLR + 1) / 2;
			}
			
			
			#endregion
			
			#region Left or Right
			// Left and right add their rotation on top of any acceleration or braking torque
			// above; left on the ground also applies the wheelie force.
			if(left)
			{
					Debug.Log("LEFT");
					if(inAir == false)
					{
						body.AddTorque(new Vector3(-inGroundRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
						body.AddForceAtPosition(body.transform.up * Mathf.Abs(Input.acceleration.y) * wheelieStrength * body.velocity.sqrMagnitude / 100f, new Vector3(frontWheels[0].position.x, frontWheels[0].position.y - 0.5f, body.transform.position.z));
					}
					else
					{
						Debug.Log("Torque Air : " + inAirRotationSpeed);
						body.AddTorque(new Vector3(-inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
			}
			else if(right)
			{
					Debug.Log("RIGHT");
					if(inAir == false)
					{
						body.AddTorque(new Vector3(inGroundRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
					else
					{
						body.AddTorque(new Vector3(inAirRotationSpeed * 100 * Time.deltaTime, 0f, 0f));
					}
			}
			#endregion
			
			#region Uh oh and laugh
			
			// The uh-oh line plays when the body is tipped between 50 and 90 degrees and moving
			// slower than 8 along z.
			if(body.transform.localEulerAngles.z < 90f && body.transform.localEulerAngles.z > 50f)
			{
				if(body.rigidbody.velocity.z < 8f && isUhoh == false)
				{
					isUhoh = true;
					
					if(carIdx == 28)
						GameManager.instance.PlayFX("uhohGirl");
					else
						GameManager.instance.PlayFX("uhoh");
					
					Invoke("ResetLaugh", 7f);
				}
			}
			
			// A forward z speed above 30 plays the laugh line.
			if(body.rigidbody.velocity.z > 30f && isLaugh == false)
			{
				isLaugh = true;
				
				if(carIdx == 28)
					GameManager.instance.PlayFX("laughGirl");
				else
					GameManager.instance.PlayFX("laugh");
				
				Invoke("ResetLaugh", 10f);
			}
			#endregion
			// True when no GroundDetect reports contact; an empty groundDetect array makes the
			// vehicle count as always in the air.
			bool isAirborne = true;
			foreach(GroundDetect g in groundDetect)
			{
				if(g.onGround)
					isAirborne = false;
			}
			
			isGround = !isAirborne;
			
			if(isAirborne)
			{
				inAir = true;
				onAirTime += 1.0f * Time.deltaTime;
				float x = 0, y = 0, z = 0;
				
				if(onAirTime > 1.0f && firstGround)
				{
					if(airFlag == false)
					{
						airFlag = true;
						bonusText.gameObject.GetComponent<MeshRenderer>().enabled = true;
						
						bonusText.transform.localScale = Vector3.zero;
						iTween.ScaleTo(bonusText.gameObject, iTween.Hash("x", 1.5f, "y", 1.5f, "time", 0.15, "easetype", "easeInSine"));
						iTween.ScaleTo(bonusText.gameObject, iTween.Hash("x", 1f, "y", 1f, "delay", 0.15, "time", 0.08, "easetype", "easeOutSine"));
						
						CancelInvoke("HideBonus");
					}
					
					// The bonus grows in stages: from 1 to 2 s it climbs to 50, from 2 to 3.5 s it
					// adds up to 97.5, and past that it adds 80 per second; 3 s gives 50 + 65 =
					// 115 and 4 s gives 147.5 + 40 = 187.5.
					if(onAirTime > 3.5f)
					{
						y = 50f;
						z = 97.5f;
						x = (onAirTime - 3.5f) * 80f;
					}
					else if(onAirTime > 2.0f && onAirTime <= 3.5f)
					{
						y = 50f;
						z = (onAirTime - 2.0f) * 65f;
					}
					else if(onAirTime <= 2.0f)
					{
						y = (onAirTime - 1.0f) * 50f;
					}
					
					bonus = y + z + x;
					
					// The plain AIRTIME text appears only once the whole-coin bonus is above zero.
					if(onAirTime <= 2.0f && (int) bonus > 0)
					{
						bonusText.Text = "AIRTIME\n+ " + (int) bonus + " coins";
					}
					else if(onAirTime > 2.0f && onAirTime <= 3.5f)
					{
						bonusText.Text = "AWESOME AIRTIME\n+ " + (int) bonus + " coins";
						if(isYeah == false)
						{
							if(carIdx == 28)
								GameManager.instance.PlayFX("yeahGirl");
							else
								GameManager.instance.PlayFX("yeah");
							isYeah = true;
							
							Debug.Log("LAUGH");
							
						}
					}
					else if(onAirTime > 3.5f)
					{
						bonusText.Text = "AMAZING AIRTIME\n+ " + (int) bonus + " coins";
					}
				}
			}
			else
			{
				inAir = false;
				firstGround = true;
				
				if(isYeah)
				{
					GameManager.instance.PlayFX("crowd");
					Debug.Log("Crowd");
					isYeah = false;
				}
				
				if(airFlag)
				{
					airFlag = false;
					
					// Only bonuses over 1 are paid, which needs a little over 1.02 s in the air;
					// the whole-coin part is added to cash.
					if(bonus > 1.0f)
					{
						Invoke("HideBonus", 0.8f);
						GameManager.instance.cash = GameManager.instance.cash + (int)bonus;
						GameManager.instance.HUDCoin.Text = "" + (GameManager.instance.cash + GameManager.instance.balance);
						
						// Check bonus
						if((int) bonus > 200)
						{
							Debug.Log("Unlocked Achievement : The Jumper");
							if(AndroidGameCenterManager.instance.failedLogin == false)
								GooglePlayManager.Instance.UnlockAchievement("achievement_the_jumper");
						}
						
						Debug.Log("FLIP COUNT : " + flipCount);
						// Check flip count
						if(flipCount == 2)
						{
							Debug.Log("Unlocked Achievement : Flip Master");
							if(AndroidGameCenterManager.instance.failedLogin == false)
								GooglePlayManager.Instance.UnlockAchievement("achievement_the_flip_master");
						}
						
						flipCount = 0;
					}
				}
				
				// Cleared on every grounded step, so each jump builds its bonus from zero.
				onAirTime = 0.0f;
				bonus = 0.0f;
			}
		}
	}
	
	#region Car Coroutines
	/// <summary>
	/// Waits the given number of seconds and then ends without any other effect.
	/// </summary>
	IEnumerator ReversingCoRtn(float secondsToReverse)
	{
		yield return new WaitForSeconds(secondsToReverse);
	}
	#endregion
	
	/// <summary>
	/// Brake torque is brakeTorque × e^(-brakeConstant / v) + reverseTorque; with the defaults, v =
	/// 5 gives about 36.8 + 20 = 56.8 and v = 50 about 90.5 + 20 = 110.5.
	/// </summary>
	float CalculateBrakeTorque()
	{
		float v = body.rigidbody.velocity.z;
		// A floor of 0.0001 prevents division by zero, and at zero or backward speed the
		// exponential is almost 0, leaving only reverseTorque.
		v = Mathf.Max(v, 0.0001f);
		
		float brakeTorqueAfterAddingPhysics = brakeTorque * Mathf.Exp(-1f * brakeConstant / v);
		brakeTorqueAfterAddingPhysics += reverseTorque;
		return brakeTorqueAfterAddingPhysics;
	}
}
