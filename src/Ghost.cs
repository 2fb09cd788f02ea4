/*
 * Records a vehicle's body pose and rear-wheel angle at intervals of physics steps and saves the
 * recording with BinaryFormatter to a per-level file. It replays a recording by interpolating
 * between neighbouring samples. Recording runs SetVehicle, then StartRecord; FixedUpdate then
 * samples through RecordData, and StopRecord adds a last sample before SaveData writes the file.
 * Playback runs LoadGhost, then StartPlay, after which Update drives PlayUpdate, but only if
 * GameManager reported againstGhost when Start ran. In multiplayer, SetObserver makes Update
 * follow a networked transform instead. KillGhost ends playback with a ragdoll, and only in battle
 * mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class Ghost : MonoBehaviour {

	/// <summary>
	/// Awake sets this to the first Ghost that wakes; any later Ghost destroys its own GameObject.
	/// </summary>
	public static Ghost instance;
	private Motorcycle_Controller car;

	[System.Serializable]
	public class GhostingData {
		public int vehicleType;
		public List<float> bodyPosX = new List<float>();
		public List<float> bodyPosY = new List<float>();
		public List<float> bodyRotX = new List<float>();
		public List<float> bodyRotY = new List<float>();
		public List<float> bodyRotZ = new List<float>();
		public List<float> bodyRotW = new List<float>();
		public List<float> wheelRotZ = new List<float>();
		public List<float> time = new List<float>();
	}
	private GhostingData ghostingData = new GhostingData();
	/// <summary>
	/// One slot per ghost index, 0 to 15. WriteByteArrayToText fills a slot and WriteBufferToDisk
	/// writes it out to ghost{index}.txt.
	/// </summary>
	public static GhostingData[] ghostingDataBuffer = new GhostingData[16];
	private GhostingData loadedGhostingData = new GhostingData();
	/// <summary>
	/// FixedUpdate records when counter % sampling is 0: counter 0 records, counts up to 12, resets
	/// and records again, so there is one sample every 12 physics steps.
	/// </summary>
	private int sampling = 12;
	private float timeSampling = 0.1f;
	private int dataIndex = 0;
	private bool ghostStart = false;
	private bool isRecording = false;
	private float timestamp = 0;
	private int counter = 0;
	private float startTime = 0;
	private float playStartTime = 0;
	public Transform driver;

	private int countUpdate = 0;
	public TextAsset ghostData;
	public ParticleSystem smokePS;

	private Transform rearWheel, frontWheel;

	private int ghostVehicleType = 0;

	void Awake (){
		if ( instance != null && instance != this ) {
			Destroy( this.gameObject );
			return;
		} else {
			instance = this;
		}
	}

	void Start() {

		// Skipped in the "Garage" scene. The child lookups are by name, and a missing child stays
		// null, which the later null checks rely on.
		if (Application.loadedLevelName != "Garage") {
			Debug.Log("DATAPATH : "+Application.persistentDataPath);
			rearWheel = transform.FindChild("rear_wheel");
			frontWheel = transform.FindChild("front_wheel");
			driver = transform.FindChild("driver");

			// Copied only once here. The LoadGhost parameter of the same name does not change this
			// field, and Update plays back only when this field is true.
			againstGhost = GameManager.instance.againstGhost;

			// A ghost without vehicle has no smoke, wheels, driver or ragdoll: those parts are skipped.
			if (smokePS != null)
				smokePS.Stop();
		}
	}

	public Animation GetGhostDriver() {
		return driver.animation;
	}

	public int GetGhostType() {
		return ghostVehicleType;
	}

	bool isDead = false;
	public bool IsGhostDead() {
		return isDead;
	}

	bool againstGhost = false;
	
	/// <summary>
	/// Returns the last recorded z, that is, where the ghost run ended. LoadGhost must have loaded
	/// at least one sample first.
	/// </summary>
	public float GhostDistance(){
		return loadedGhostingData.bodyPosX[loadedGhostingData.bodyPosX.Count -1];
	}

	/// <summary>
	/// Must be called before recording, because RecordData reads car's body and rear wheel.
	/// </summary>
	public void SetVehicle(Motorcycle_Controller mc) {
		car = mc;
		ghostingData.vehicleType = car.carIdx;
	}

	public void StartRecord() {
		isRecording = true;
		startTime = Time.time;
	}

	public void StartSmoke() {
		smokePS.Play();
	}

	/// <summary>
	/// Detaches the driver from the vehicle and turns on the ragdoll and rigidbodies. It then
	/// re-enables collisions of the Rider layer with Vehicle, RiderCollider and itself. Returns
	/// early for a ghost without a driver child.
	/// </summary>
	void ActivateRagdoll() {

		if (driver == null)
			return;
		driver.animation.enabled = false;
		driver.transform.parent = null;
		GetComponent<RagdollReference>().ActivateRagdoll();
		GetComponent<RagdollReference>().ActivateRigidbody ();
		GetComponent<RagdollReference>().ActivateVehicleRigidbody ();

		smokePS.Stop();

		Physics.IgnoreLayerCollision (LayerMask.NameToLayer ("Rider"),LayerMask.NameToLayer ("Vehicle"), false);
		Physics.IgnoreLayerCollision (LayerMask.NameToLayer ("Rider"),LayerMask.NameToLayer ("RiderCollider"), false);
		Physics.IgnoreLayerCollision (LayerMask.NameToLayer ("Rider"),LayerMask.NameToLayer ("Rider"), false);

	}

	/// <summary>
	/// Overwrites ghost{levelIdx}.txt in persistentDataPath, the same path that LoadGhost(true)
	/// reads.
	/// </summary>
	public void SaveData() {
		
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream file = File.Create (Application.persistentDataPath +"/ghost"+GameManager.instance.levelIdx+".txt");
		
		bf.Serialize (file, ghostingData);
		file.Close ();

		Debug.Log (Application.persistentDataPath);
	}

	/// <summary>
	/// Deserializes the bytes into ghostingDataBuffer[indexGhost], so indexGhost must be 0 to 15.
	/// The disk write then runs as a coroutine on the singleton.
	/// </summary>
	public void WriteByteArrayToText(int indexGhost,byte[] ghostBytes) {

		Debug.Log("WriteToBuffer");

		BinaryFormatter bf = new BinaryFormatter ();
		MemoryStream ms = new MemoryStream (ghostBytes);
		ghostingDataBuffer[indexGhost] = bf.Deserialize (ms) as GhostingData;

		StartCoroutine(instance.WriteBufferToDisk(indexGhost));

		Debug.Log("BufferDone : "+indexGhost);
	}

	/// <summary>
	/// For each of the 16 slots that has currentGhost[i] &gt;= 0 and an existing file, this
	/// deserializes the file and logs its sample count.
	/// </summary>
	public static void UploadGhost(){

		for(int i = 0; i < 16; i++) {
			if(PlayerData.currentGhost[i] >= 0) {
				if (File.Exists (Application.persistentDataPath+"/ghost"+i+".txt")) {
					BinaryFormatter bf = new BinaryFormatter ();

					Debug.Log("Loading to be uploaded Ghost Data : "+i);
					FileStream file = File.Open (Application.persistentDataPath+"/ghost"+i+".txt", FileMode.Open);
					GhostingData data = bf.Deserialize (file) as GhostingData;
				
					file.Close ();

					Debug.Log("Load Complete : "+i);
					Debug.Log("Data Length : "+data.bodyPosX.Count);

				}
			}
		}


	}

	public IEnumerator WriteBufferToDisk(int idx) {

			Debug.Log("Writing to Disk : "+idx);
			// Waits one second and then writes whatever the slot holds at that moment.
			yield return new WaitForSeconds(1f);
			BinaryFormatter bf = new BinaryFormatter ();
			FileStream file = File.Create (Application.persistentDataPath +"/ghost"+idx+".txt");
			bf.Serialize (file, ghostingDataBuffer[idx]);
			file.Close ();
			Debug.Log("Write to Disk Done : "+idx);

	}

	/// <summary>
	/// Copies the stream into memory in 16 KB chunks until Read returns 0.
	/// </summary>
	byte[] ReadFully(Stream input)
	{
		byte[] buffer = new byte[16*1024];
		using (MemoryStream ms = new MemoryStream())
		{
			int read;
			while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				ms.Write(buffer, 0, read);
			}
			return ms.ToArray();
		}
	}

	byte[] ObjectToByteArray(Object obj)
	{
		BinaryFormatter bf = new BinaryFormatter();
		using (var ms = new MemoryStream())
		{
			bf.Serialize(ms, obj);
			return ms.ToArray();
		}
	}

	private void RecordData() {

		// The first sample resets startTime, so time[0] is always 0. For example, startTime 5.0
		// and Time.time 5.24 store 0.24.
		if (ghostingData.time.Count == 0) {
			startTime = Time.time;
		}

		ghostingData.bodyPosX.Add(car.body.transform.position.z);
		ghostingData.bodyPosY.Add(car.body.transform.position.y);
		ghostingData.bodyRotX.Add(car.body.transform.rotation.x);
		ghostingData.bodyRotY.Add(car.body.transform.rotation.y);
		ghostingData.bodyRotZ.Add(car.body.transform.rotation.z);
		ghostingData.bodyRotW.Add(car.body.transform.rotation.w);
		ghostingData.wheelRotZ.Add(car.rearWheels[0].eulerAngles.z);

		float deltaTime = Time.time - startTime;

		ghostingData.time.Add(deltaTime);
	}

	/// <summary>
	/// With true, reads the per-level file that SaveData wrote; with false, reads the bundled
	/// ghostData asset. The final log indexes the last sample, so empty data throws here.
	/// </summary>
	public void LoadGhost(bool againstGhost) {

		BinaryFormatter bf = new BinaryFormatter ();

		if (againstGhost) {
			Debug.Log ("VERSUS SELF");
			FileStream file = File.Open (Application.persistentDataPath +"/ghost"+GameManager.instance.levelIdx+".txt", FileMode.Open);
			loadedGhostingData = bf.Deserialize (file) as GhostingData;
			file.Close ();


		} else {
			Debug.Log ("VERSUS CPU");
			MemoryStream ms = new MemoryStream (ghostData.bytes);
			loadedGhostingData = bf.Deserialize (ms) as GhostingData;
			Debug.Log("Ghost Loaded : "+ghostData.name);
		}

		ghostVehicleType = loadedGhostingData.vehicleType;
		Debug.Log("SIZE DATA : "+loadedGhostingData.time.Count);
		Debug.Log("Ghost END : "+loadedGhostingData.bodyPosX[loadedGhostingData.time.Count-1]);
	}

	/// <summary>
	/// PlayUpdate measures elapsed time from playStartTime.
	/// </summary>
	public void StartPlay() {
		startTime = Time.time;
		playStartTime = Time.time;
		ghostStart = true;
	}

	/// <summary>
	/// Outside battle mode this does nothing. In battle mode it stops playback and sets isDead,
	/// which also stops multiplayer following in Update.
	/// </summary>
	public void KillGhost() {
		
		Debug.Log("IS BATTLE : "+Database.isBattle);

		if(Database.isBattle) {

			Debug.Log("GHOST KILLED");
			ghostStart = false;

			ActivateRagdoll();

			isDead = true;

			GameManager.instance.KnobDead ();

		}

	}

	public void StopRecord() {
		RecordData();
		isRecording = false;
	}

	/// <summary>
	/// A linear scan finds the last sample whose time is at or before the elapsed time. Because
	/// time[0] is 0, indexCheck is at least 0 once playback has started.
	/// </summary>
	void PlayUpdate() {

		float deltaTime = Time.time - playStartTime;
		float scalar = 0;

		int indexCheck = -1;
		for(int i = 0; i < loadedGhostingData.time.Count; i++) {

			if(deltaTime >= loadedGhostingData.time[i]) {
				indexCheck = i;
			} else {
				break;
			}
		}

		// Reaching the last sample means the recorded run is over. Outside battle mode KillGhost
		// leaves ghostStart set, so this branch runs again on each frame.
		if(indexCheck == loadedGhostingData.time.Count-1) {

			GameManager.instance.CheckLose();
			KillGhost();

			return;

		}

		// For example, samples at 0.24 and 0.48 with 0.30 elapsed give timeLeft 0.24 and scalar
		// 0.25, a quarter of the way to the next sample.
		float timeLeft = loadedGhostingData.time[indexCheck+1] - loadedGhostingData.time[indexCheck];
		scalar = (deltaTime - loadedGhostingData.time[indexCheck]) / timeLeft;
		
		float posY = Mathf.Lerp(loadedGhostingData.bodyPosY[indexCheck], loadedGhostingData.bodyPosY[indexCheck+1],scalar);
		float posX = Mathf.Lerp(loadedGhostingData.bodyPosX[indexCheck], loadedGhostingData.bodyPosX[indexCheck+1],scalar);

		float rotX = Mathf.Lerp(loadedGhostingData.bodyRotX[indexCheck], loadedGhostingData.bodyRotX[indexCheck+1],scalar);
		float rotY = Mathf.Lerp(loadedGhostingData.bodyRotY[indexCheck], loadedGhostingData.bodyRotY[indexCheck+1],scalar);
		float rotZ = Mathf.Lerp(loadedGhostingData.bodyRotZ[indexCheck], loadedGhostingData.bodyRotZ[indexCheck+1],scalar);
		float rotW = Mathf.Lerp(loadedGhostingData.bodyRotW[indexCheck], loadedGhostingData.bodyRotW[indexCheck+1],scalar);

		// x is pinned to -4. The recorded y and z (stored in bodyPosX) map back to y and z.
		gameObject.transform.position = new Vector3 (-4, posY, posX);
		gameObject.transform.rotation = new Quaternion (rotX,rotY,rotZ,rotW);

		// A ghost with no wheels stops here. Both wheels get the rear wheel's recorded angle.
		if (rearWheel == null)
			return;
		float wheelRot = Mathf.Lerp(loadedGhostingData.wheelRotZ[indexCheck], loadedGhostingData.wheelRotZ[indexCheck+1],scalar);
		rearWheel.eulerAngles = new Vector3(rearWheel.eulerAngles.x, rearWheel.eulerAngles.y, wheelRot);
		frontWheel.eulerAngles = new Vector3(frontWheel.eulerAngles.x, frontWheel.eulerAngles.y, wheelRot);

	}

	Transform clientTransform;
	bool isMultiplayer = false;
	/// <summary>
	/// Parents the observed transform under the ghost and switches Update to follow it.
	/// </summary>
	public void SetObserver(Transform obs) {
		Debug.Log("SET OBSERVER");
		clientTransform = obs;
		obs.parent = transform;
		isMultiplayer = true;
	}

	Vector3 targetPos;
	/// <summary>
	/// Starts at float.MaxValue on both axes until SetDeathPoint replaces it.
	/// </summary>
	Vector2 deathPoint = new Vector2(float.MaxValue, float.MaxValue);

	public void SetDeathPoint(float pointX, float pointY) {
		Debug.Log ("SET DeathPoint");
		deathPoint = new Vector2 (pointX, pointY);
	}

	void FixedUpdate() {
		
		if(counter % sampling == 0) {
			counter = 0;
			if(isRecording) {
				RecordData();
			}
		}

		counter++;
	}
	
	/// <summary>
	/// Playback and multiplayer following are checked separately. Following moves Time.deltaTime*5
	/// of the gap each frame (about 0.083 at 60 fps), with x held at -4.
	/// </summary>
	void Update () {
		
		if(ghostStart && againstGhost) {
			PlayUpdate();
		}

		if (isMultiplayer && !isDead) {


			if (clientTransform != null) {
				float timeScalar = Time.deltaTime * 5f;
				targetPos = new Vector3 (-4f, clientTransform.position.y, clientTransform.position.z);
				transform.position = Vector3.Lerp(transform.position, targetPos, timeScalar);
				transform.rotation = Quaternion.Lerp(transform.rotation, clientTransform.rotation, timeScalar);

			}
 
		}

	}


}
