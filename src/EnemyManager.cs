/*
 * Singleton that spawns opponent vehicles and gives their Ghost component recorded data.
 * LoadRandomBot and LoadEnemy both call LoadVehicle first. LoadVehicle leaves the new object in
 * the shared enemy field, which they then read, so that call order is required.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour 
{
	public static EnemyManager instance;

	public GameObject[] vehicles;
	public Enemy[] enemies;
	
	private GameObject enemy;
	
	void Awake()
	{
		// The first instance wins, and any later duplicate destroys its whole GameObject.
		if(instance != null && instance != this) 
		{
			Destroy(this.gameObject);
		}
		else {
			instance = this;
		}
	}
	
	void Start () 
	{
	
	}
	
	public void LoadRandomBot (Vector3 spawnPosition) 
	{
		// The integer overload excludes the upper bound, so random is 0 to 6 and enemies needs at
		// least seven entries.
		int random = Random.Range(0, 7);
		
		Debug.Log("Load Random Bot  : " + random);
		
		LoadVehicle(instance.enemies[random].vehicle, spawnPosition);
		
		Ghost ghost = enemy.GetComponent<Ghost>();
		
		// Load GhostData
		ghost.ghostData = enemies[random].ghostData;
	}

	public void LoadEnemy (VehicleType vehicleType, Vector3 spawnPosition, int tier) 
	{
		LoadVehicle(vehicleType, spawnPosition);
		
		// Battle Enemy
		Ghost ghost = enemy.GetComponent<Ghost>();
		Debug.Log("GHOST NO : " + (int)vehicleType);
		
		Debug.Log("isBattle : " + Database.isBattle);
		Debug.Log("againstGhost : " + Database.againstGhost);
		
		// Ghost data is assigned only in battle mode when not racing a ghost, using the tier as
		// the index into enemies.
		if (Database.isBattle == true && tier < 8 && Database.againstGhost == false)
		{
			Debug.Log ("ENEMY DATA LOADING");
			// Load GhostData
			ghost.ghostData = enemies[tier].ghostData;
			Debug.Log("ENEMY DATA LOADED");
		}
	}
	
	public void LoadVehicle(VehicleType vehicleType, Vector3 spawnPosition)
	{
		Debug.Log ("GhostType : " + (int)vehicleType);
		
		// A value of -1 creates a bare object holding only a Ghost, with no vehicle, and
		// spawnPosition is not used.
		if ((int)vehicleType == -1) {
			// Ghost without Vehicle
			enemy = new GameObject();
			enemy.AddComponent<Ghost>();
		}
		else 
		{
			// Create Enemy GameObject
			enemy = Instantiate(vehicles[(int)vehicleType], spawnPosition, Quaternion.identity) as GameObject;

			// The x of spawnPosition is replaced by -4, and only y and z are kept.
			enemy.transform.position = new Vector3(-4.0f, enemy.transform.position.y, enemy.transform.position.z);
			enemy.transform.eulerAngles = new Vector3(enemy.transform.eulerAngles.x, 270.0f, enemy.transform.eulerAngles.z);

			// FindChild returns null when there is no child named driver, so every vehicle prefab
			// needs one.
			Transform driver = enemy.transform.FindChild("driver");

			Debug.Log("Vehicle Type : " + vehicleType);

			if (vehicleType == VehicleType.Motorcycle || 
				vehicleType == VehicleType.ATV || 
				vehicleType == VehicleType.MiniMX ||
				vehicleType == VehicleType.Scooter ||
				vehicleType == VehicleType.Superbike)
            {
				// Play Bot Animation
				driver.animation.Play("motorcycle_idle");
			}
			else 
			{
				driver.animation.Play("car_idle");
			}

			// The driver's ragdoll bodies are made kinematic with their colliders off, so physics
			// does not move them while the idle animation plays.
			foreach (var rigidbody in driver.GetComponentsInChildren<Rigidbody>()) {
				rigidbody.isKinematic = true;
				rigidbody.collider.enabled = false;
			}
		}
	}
}
