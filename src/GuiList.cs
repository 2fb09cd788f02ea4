/*
 * Groups inspector-assigned references in one component: HUD bars and texts, pickup and flip
 * particles, end-of-race and pause panels, control layouts, multiplayer dialogs and sound effects.
 * Start and Update are empty, so the component only carries these references.
 */
using UnityEngine;

public class GuiList : MonoBehaviour {

	public Camera GUICamera;

	public UIProgressBar gasBar, gasBarRed;
	public SpriteText coinText;  

	public GameObject HUDBonus;
	public ParticleSystem backflipParticle, frontflipParticle;
	public MoveButtonController buttonController;
	public UISlider distanceBarPlayer, distanceBarEnemy;
	public SpriteText distanceText, maxDistanceText, bestDistanceText;
	public SpriteText nextFuelText;

	/// <summary>
	/// Each pickup effect is an array, so one pickup can have several particle systems.
	/// </summary>
	public ParticleSystem[] coin1, coin5, coin10, jerryCan, explosion;
	public ParticleSystem diamondPS;

	public Transform finishBG;
	public PackedSprite endStatus;
	public GameObject[] endVisual;
	public SpriteText distanceFin,coinFin, rewardFin;
	public Transform blackScreen, fuelLow;
	public GameObject loadingScreen;
	public Transform[] finishObjects;
	public ConfettiParticle confettiManager;

	public Transform bottomGUI;
	public Transform topGUI;

	public GameObject multiPlayerCam;
	public GameObject dialogDisconnected, dialogYouDisconnected;

	public UIButton retryBt;
	public LevelCompleteView levelCompleted;

	public GameObject introGo;
	public ThrottlePitch throttlePitch;
	public GameObject trophy;
	public GameObject watchAds;
	public GameObject dialogBox;

	//control
	public UISlider acceleroBar;
	public GameObject defaultControl;
	public GameObject independentControl;

	public GameObject stuckCount;
	public GameObject touchContinue;

	//pausePanel
	public UIButton replayBt;
	/// <summary>
	/// Pause-panel toggles for vibration, sound and sound effects.
	/// </summary>
	public UIStateToggleBtn toggleVibrate,toggleSound,toggleSFX;
	public UIButton pauseBt;
	public GameObject pauseParent;

	//audio
	public AudioSource deadFX, clickFX, ouchFX, gasFX, yeahFX, uhohFX, laughFX, crowdFX, diamondFX, 
		mockPlayerFX, mockEnemyFX,alarmFX,loseFX,countDownFX,countDownStartFX,successFX,clapsFX;
	
	//girlaudio	
	public AudioSource deadGirlFX, yeahGirlFX, uhohGirlFX, laughGirlFX, mockPlayerGirlFX, mockEnemyGirlFX;

	void Start () {

	}
	
	void Update () {
	
	}

}
