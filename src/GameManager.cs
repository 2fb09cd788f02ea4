using UnityEngine;
using System.IO;

/// <summary>
/// Scene singleton of the race: HUD and effect references, the lose state, and the race flow
/// (opponent spawn, intro sweep, start, finish with coins, best distance and ghost kept).
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;

	public enum LoseState { None, Crash, Drown, Fuel, Lose }
	public LoseState loseState = LoseState.None;

	public int levelIdx;
	public bool isDead = false;
	public bool hasStart = false;
	public bool againstGhost = false;
	public int cash;
	public int balance;

	// The player's vehicle body; its z position is the distance ridden.
	public Transform playerCar;
	public Motorcycle_Controller playerController;

	public GuiList GUIList;
	public SpriteText HUDCoin;
	public GameObject HUDBonus;
	public UISlider acceleroBar;
	public ParticleSystem backFlipParticle, frontFlipParticle, terrainParticle;
	public Transform waterSplash;
	public GameObject blobPlayer;
	public CinematicCam cinematicCam;

	// Where the opponent is spawned.
	public Vector3 enemySpawn;
	public float zoomFieldOfView = 40f;
	public float stuckTime = 3f;
	// Below this speed a vehicle that has stayed on the ground counts as stuck.
	public float stuckSpeed = 1f;

	private bool isFinished = false;
	private bool hasBeaten = false;
	private bool isChallenged = false;
	private float challengeDistance = 0;
	private bool stuckWatch = false;

	void Awake () {
		instance = this;
		// Set here, before any Start, because Ghost reads it in its own Start. A multiplayer
		// opponent is followed live, not replayed.
		againstGhost = Database.isBattle && Database.racemode != RaceMode.Multiplayer;
	}

	void Start () {
		balance = PlayerData.coins;
		HUDCoin.Text = "" + balance;
		if (AndroidAdsManager.instance.IsRewardedVideoReady)
			ActivateWatchAds();

		if (Database.racemode == RaceMode.Multiplayer) {
			// The race waits for the other player: NetworkReady runs the intro sweep.
			return;
		}

		if (Database.isBattle) {
			if (Database.againstGhost) {
				EnemyManager.instance.LoadEnemy((VehicleType)PlayerData.currentGhost[levelIdx], enemySpawn, PlayerData.currentEnemy[levelIdx]);
			} else {
				int tier = PlayerData.currentEnemy[levelIdx];
				if (tier < 8)
					EnemyManager.instance.LoadEnemy(EnemyManager.instance.enemies[tier].vehicle, enemySpawn, tier);
				else
					EnemyManager.instance.LoadRandomBot(enemySpawn);
			}

			Ghost.instance.LoadGhost(Database.againstGhost);

			// The sweep tweens ignore the time scale; CinematicCam.Done starts the race and sets it back to 1.
			Time.timeScale = 0f;
			cinematicCam.StrafeUp();
		} else {
			// After every object of the scene has started, whatever their order.
			Invoke("StartGame", 0f);
		}
	}

	void Update () {
		// A dead or finished opponent left a distance to pass.
		if (isChallenged && hasStart && !isDead && playerCar.position.z > challengeDistance) {
			isChallenged = false;
			Beating();
		}

		// The stuck count shows and runs only while the vehicle stands still.
		if (stuckWatch && hasStart && !isDead) {
			bool standing = playerController.body.velocity.magnitude < stuckSpeed;
			if (standing != GUIList.stuckCount.activeSelf) {
				GUIList.stuckCount.SetActive(standing);
				if (standing)
					Invoke("StuckOut", stuckTime);
				else
					CancelInvoke("StuckOut");
			}
		}
	}

	public Motorcycle_Controller GetMotorcyleController () {
		return playerController;
	}

	public void StartGame () {
		hasStart = true;
		CamMarker.instance.UseMainCamera();
		GamePlayButtonsController.instance.ActivateButton();

		if (Ghost.instance != null) {
			Ghost.instance.SetVehicle(playerController);
			Ghost.instance.StartRecord();
			if (againstGhost)
				Ghost.instance.StartPlay();
		}
	}

	public void Lose (LoseState state) {
		loseState = state;
		isDead = true;

		// The other player learns of the loss from the local player's stream.
		if (Database.racemode == RaceMode.Multiplayer) {
			foreach (NetworkMovement movement in FindObjectsOfType<NetworkMovement>())
				if (movement.photonView.isMine)
					movement.SetDead();
		}
	}

	public void FinishGUI () {
		if (isFinished)
			return;
		isFinished = true;
		hasStart = false;

		int distance = (int)playerCar.position.z;

		GUIList.finishBG.gameObject.SetActive(true);
		GUIList.distanceFin.Text = distance + " m";
		GUIList.coinFin.Text = "" + cash;

		PlayerData.SetCoins(balance + cash);

		if (distance > PlayerData.highscoreLevel[levelIdx])
			PlayerData.SetHighscoreDistance(levelIdx, distance);

		if (Ghost.instance != null) {
			Ghost.instance.StopRecord();
			Ghost.instance.SaveData();
			PlayerData.SetCurrentGhost(levelIdx, playerController.carIdx);
			PlayerData.SavePlayerGhost(levelIdx, File.ReadAllBytes(Application.persistentDataPath + "/ghost" + levelIdx + ".txt"));
		}

		Database.playCount++;
	}

	public void PlayFX (string name) {
		if (!Database.isSFXon)
			return;

		AudioSource fx = null;
		switch (name) {
			case "countdown": fx = GUIList.countDownFX; break;
			case "dead": fx = GUIList.deadFX; break;
			case "deadGirl": fx = GUIList.deadGirlFX; break;
			case "uhoh": fx = GUIList.uhohFX; break;
			case "uhohGirl": fx = GUIList.uhohGirlFX; break;
			case "laugh": fx = GUIList.laughFX; break;
			case "laughGirl": fx = GUIList.laughGirlFX; break;
			case "yeah": fx = GUIList.yeahFX; break;
			case "yeahGirl": fx = GUIList.yeahGirlFX; break;
			case "crowd": fx = GUIList.crowdFX; break;
			default: break;
		}

		if (fx != null)
			fx.Play();
	}

	public void StartStuckCount () {
		stuckWatch = true;
	}

	public void CancelStuckCount () {
		stuckWatch = false;
		CancelInvoke("StuckOut");
		GUIList.stuckCount.SetActive(false);
	}

	private void StuckOut () {
		if (hasStart && !isDead) {
			Lose(LoseState.Lose);
			playerController.Dead();
		}
	}

	// The replayed ghost reached the end of its run: the opponent is out.
	public void CheckLose () {
		float ghostDistance = Ghost.instance.GhostDistance();

		if (playerCar.position.z < ghostDistance)
			BeatChallenge(ghostDistance);
		else
			Beating();
	}

	// The player still has to pass this distance to beat the opponent.
	public void BeatChallenge (float distance) {
		challengeDistance = distance;
		isChallenged = true;
	}

	public void Beating () {
		if (hasBeaten)
			return;
		hasBeaten = true;
		GUIList.trophy.SetActive(true);
	}

	public void KnobDead () {
		GUIList.distanceBarEnemy.gameObject.SetActive(false);
	}

	public void NetworkReady () {
		Time.timeScale = 0f;
		cinematicCam.StrafeUp();
	}

	// The remote player's vehicle; its Ghost then follows the network player.
	public void SetEnemyType (int type) {
		EnemyManager.instance.LoadVehicle((VehicleType)type, enemySpawn);
	}

	public void CameraZoom () {
		CamMarker.instance.mainCamera.fieldOfView = zoomFieldOfView;
	}

	public void ActivateWatchAds () {
		GUIList.watchAds.SetActive(true);
	}

	public void DeactivateWatchAds () {
		GUIList.watchAds.SetActive(false);
	}

	// The rewarded video pays the run's coins once more.
	public void SuccessfulAds () {
		PlayerData.SetCoins(PlayerData.coins + cash);
		DeactivateWatchAds();
	}
}
