/*
 * Connects to Google Play Games through a plugin and handles leaderboards, saved-game snapshots
 * and achievements, using a lazily created singleton that survives scene loads. Init subscribes to
 * the connection result and connects once; Start subscribes the remaining plugin events, and
 * OnDestroy removes them. A connection failure sets failedLogin, which stops SendScore from
 * submitting. Saving needs PrepareData to fill androidData before a save request arrives, and a
 * loaded snapshot is written back into PlayerData before the garage is reloaded. On each
 * connection the achievements are loaded and three of them are brought in line with local
 * PlayerData.
 */
using UnityEngine;
using System.Collections;
using SA.Common.Pattern;

public class AndroidGameCenterManager : MonoBehaviour
{
	
	private static AndroidGameCenterManager _instance;
	public static AndroidGameCenterManager instance
	{
		get
		{
			if(_instance == null)
			{
				GameObject go = new GameObject("AndroidGameCenterManager");
				_instance = go.AddComponent<AndroidGameCenterManager>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// SendScore picks the leaderboard by position, so index 0 to 15 maps to these 16 IDs in order
	/// and any other index throws IndexOutOfRangeException.
	/// </summary>
	private readonly string[] LEADERBOARD_NAME = {
		"leaderboard_bumpy_backyard",
		"leaderboard_funny_footpath",
		"leaderboard_stinky_sewer",
		"leaderboard_frozen_hill",
		"leaderboard_rivers_edge",
		"leaderboard_nitrous_neighbour",
		"leaderboard_borneo",
		"leaderboard_route_66",
		"leaderboard_moab",
		"leaderboard_trappy_platform",
		"leaderboard_sahara_slope",
		"leaderboard_cross_country",
		"leaderboard_creepy_cave",
		"leaderboard_neighbours_roof",
		"leaderboard_nitrous_sewer",
		"leaderboard_mining_camp"
	};

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public static GPConnectionState state;
	public bool isInitialized;
	
	public string connectionStatus;
	public byte[] androidData;
	/// <summary>
	/// False until a connection result says otherwise, so scores are submitted before the first
	/// result arrives; a later successful connection sets it back to false.
	/// </summary>
	public bool failedLogin;
	public void Init()
	{
		Debug.Log("Init");
		// isInitialized makes repeated calls harmless, so the result handler is added and Connect
		// is called at most once per component; the handler is added before Connect so the result
		// cannot arrive unheard.
		if(!isInitialized)
		{
			isInitialized = true;
			GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
			//manual initialization
			GooglePlayConnection.Instance.Connect();
			Debug.Log("Connecting To GooglePlay");
		}
	}
	
	void Start() 
	{
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
		GooglePlayManager.ActionAchievementUpdated += OnAchievementUpdated;
		GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
		GooglePlayManager.ActionScoresListLoaded += OnScoreUpdated;
		GooglePlayManager.ActionOAuthTokenLoaded += ActionOAuthTokenLoaded;
		GooglePlayManager.ActionAvailableDeviceAccountsLoaded += ActionAvailableDeviceAccountsLoaded;
		GooglePlayManager.ActionAchievementsLoaded += OnAchievmnetsLoadedInfoListner;
		GooglePlaySavedGamesManager.ActionNewGameSaveRequest += ActionNewGameSaveRequest;
		GooglePlaySavedGamesManager.ActionGameSaveLoaded += ActionGameSaveLoaded;
		GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
		// Covers a connection that completed before this component started, whose connected event
		// would otherwise never reach OnPlayerConnected.
		if(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		}
	}
	
	void OnDestroy() {
		
		// Each group is removed only while its plugin singleton still exists, which avoids
		// reaching into a singleton that has already been destroyed during teardown.
		if(!Singleton<GooglePlayConnection>.IsDestroyed)  {
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
			GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		}
		
		if(!Singleton<GooglePlayManager>.IsDestroyed)  {
			GooglePlayManager.ActionAchievementUpdated -= OnAchievementUpdated;
			GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
			GooglePlayManager.ActionScoresListLoaded -= OnScoreUpdated;
			GooglePlayManager.ActionAvailableDeviceAccountsLoaded -= ActionAvailableDeviceAccountsLoaded;
			GooglePlayManager.ActionOAuthTokenLoaded -= ActionOAuthTokenLoaded;
			GooglePlayManager.ActionAchievementsLoaded -= OnAchievmnetsLoadedInfoListner;
		}

		if(Singleton<GooglePlaySavedGamesManager>.HasInstance)  {
			GooglePlaySavedGamesManager.ActionNewGameSaveRequest -= ActionNewGameSaveRequest;
			GooglePlaySavedGamesManager.ActionGameSaveLoaded -= ActionGameSaveLoaded;
			GooglePlaySavedGamesManager.ActionConflict -= ActionConflict;
		}
	}

	public void SendScore(int index,int score){
		if (!instance.failedLogin) {
			Debug.Log("Sending Score : " + score);
			GooglePlayManager.Instance.SubmitScore (LEADERBOARD_NAME[index], score, string.Empty);
		}
	}

	private void ActionConnectionResultReceived (GooglePlayConnectionResult result) {
		if(result.IsSuccess) {
			Debug.Log("Connected!");
			instance.failedLogin = false;
		} else {
			Debug.Log("Cnnection failed with code: " + result.code.ToString());
			instance.failedLogin = true;
			// A cancelled sign-in is recorded in PlayerPrefs under CancelLogin; nothing here
			// resets it after a later success.
			if(result.code == GP_ConnectionResultCode.SIGN_IN_CANCELED){
				Debug.Log ("USER CANCELED SIGN IN");
				PlayerPrefs.SetInt("CancelLogin",1);
			}
		}
	}

	void OnAchievmnetsLoadedInfoListner(GooglePlayResult res){
		Debug.Log("OnAchievmnetsLoadedInfoListner");
	}
	
	void OnPlayerDisconnected() {
		Debug.Log("Player Disconnected!");
	}
	
	void OnPlayerConnected() {
		Debug.Log("Player Connected! : " + GooglePlayManager.Instance.player.name + "("+GooglePlayManager.Instance.currentAccount+")");
		// OnAchievementsLoaded removes itself after one call, so adding it on each connection
		// gives one reconciliation pass per LoadAchievements; the info listener added in Start
		// receives the same event.
		GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
		Singleton<GooglePlayManager>.Instance.LoadAchievements();
	}
	
	void OnAchievementUpdated(GP_AchievementResult result) {
		Debug.Log("Achievment Updated: Id: " + result.achievementId + "\n status: " + result.Message);
	}
	
	void OnScoreSubmited(GP_LeaderboardResult result) {
		Debug.Log("Score Submited:  " + result.Message);
	}
	
	void OnScoreUpdated(GooglePlayResult res) {
			Debug.Log("Score Updated");
	}

	void ActionAvailableDeviceAccountsLoaded(System.Collections.Generic.List<string> accounts) {
		string text = "Device contains following google accounts:\n";
		
		
		// The text is built from the manager's deviceGoogleAccountList, not from the accounts
		// parameter.
		foreach(string acc in Singleton<GooglePlayManager>.Instance.deviceGoogleAccountList) {
			text += acc + "\n";
		}
		AndroidDialog dialog =  AndroidDialog.Create("Accounts Loaded", text, "Sign with the first one", "Do Nothing");
	}

	void ActionOAuthTokenLoaded(string token) {
		AN_PoupsProxy.showMessage("Token Loaded", Singleton<GooglePlayManager>.Instance.loadedAuthToken, AndroidDialogTheme.Holo_Dark);
	}
	
	void ActionNewGameSaveRequest() {
		Debug.Log("New  Game Save Requested, Creating new save..");
		// The coroutine reads androidData, so PrepareData must have been called first; a null
		// array throws at the Length log.
		StartCoroutine(MakeScreenshotAndSaveGameData());
		AndroidMessage.Create("Saving Data", "Please Wait...");
	}
	
	public void PrepareData(){
		Debug.Log("GOOGLE SAVEDGAMES : " + Singleton<GooglePlaySavedGamesManager>.HasInstance);
		androidData = PlayerData.GetAndroidData();
	}

	IEnumerator MakeScreenshotAndSaveGameData() {
		// Waiting for the end of the frame lets ReadPixels copy the finished frame from the screen
		// buffer.
		yield return new WaitForEndOfFrame();
		//make a screenshot
		int width = Screen.width;
		int height = Screen.height;
		// A screen-sized RGB24 texture without mipmaps; Apply uploads the copied pixels before the
		// texture is passed to the snapshot.
		Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false); 
		screenshot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		screenshot.Apply();
		
		long time = 20000; // 20 SECOND
		
		// The description holds a compact timestamp and the name a readable one, both taken from
		// local time at the moment of saving.
		string description = "MiniRacing" + System.DateTime.Now.ToString ("MMddyyyyHmmss");
		string name = "Modified data at: " + System.DateTime.Now.ToString ("MM/dd/yyyy H:mm:ss");
		Debug.Log ("Data Length : " + androidData.Length);
		Debug.Log ("Data : " + androidData);
		// Subscribed before the save starts so the result is not missed; ActionGameSaveResult
		// removes itself, which keeps one subscription per save.
		GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;
		//saving game progress
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot(description, name, screenshot, androidData, time);
		Debug.Log("Sending Data");
		//cleanup
		Destroy(screenshot);
	}
	
	private void ActionGameSaveLoaded(GP_SpanshotLoadResult result) {
		Debug.Log ("ActionGameSaveLoaded: " + result.Message);
		// Only a successful load changes state: the bytes are parsed into PlayerData, then the
		// Garage scene is loaded so it starts from the restored data; failures are only logged.
		if(result.IsSucceeded) {
			Debug.Log("Snapshot.Title: " + result.Snapshot.meta.Title);
			Debug.Log("Snapshot.Description: " + result.Snapshot.meta.Description);
			Debug.Log("Snapshot.CoverImageUrl): " + result.Snapshot.meta.CoverImageUrl);
			Debug.Log("Snapshot.LastModifiedTimestamp: " + result.Snapshot.meta.LastModifiedTimestamp);
			Debug.Log("Snapshot.stringData: " + result.Snapshot.stringData);
			Debug.Log("Snapshot.bytes.Length: " + result.Snapshot.bytes.Length);
			PlayerData.ParseAndroidData(result.Snapshot.bytes);
			AndroidMessage.Create("Congratulation", "Your Data Successfully Restored!");
			Application.LoadLevel("Garage");
		}
	}
	
	void ActionConflict(GP_SnapshotConflict result) {
		Debug.Log("Conflict Detected: ");
		GP_Snapshot currentSnapshot = result.Snapshot;
		GP_Snapshot conflictingSnapshot = result.ConflictingSnapshot;
        
		// Resolve between conflicts by selecting the newest of the conflicting snapshots.
		GP_Snapshot mResolvedSnapshot = currentSnapshot;
        
		// The newer timestamp wins and a tie keeps the current snapshot; for example, current 100
		// and conflicting 250 resolve to the conflicting one.
		if (currentSnapshot.meta.LastModifiedTimestamp < conflictingSnapshot.meta.LastModifiedTimestamp) {
			mResolvedSnapshot = conflictingSnapshot;
		}
        
		result.Resolve (mResolvedSnapshot);
	}

	void ActionGameSaveResult (GP_SpanshotLoadResult result) {
		GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
		Debug.Log ("ActionGameSaveResult: " + result.Message);
		
		string msg;
		if(result.IsSucceeded) {
			msg = "Data Saved";
		} else {
			msg =  "Saving Data Failed";
		}
		AndroidMessage.Create("Save Result", msg);
	}

	void OnAchievementsLoaded(GooglePlayResult result) {
		// Removing itself first means each LoadAchievements call made from OnPlayerConnected runs
		// exactly one pass.
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
		if(result.IsSucceeded) {
			foreach(GPAchievement ach in Singleton<GooglePlayManager>.Instance.Achievements){
				Debug.Log (ach.Id);
				Debug.Log (ach.Name);
				Debug.Log (ach.Description);
				Debug.Log (ach.Type);
				Debug.Log (ach.State);
				Debug.Log (ach.CurrentSteps);
				Debug.Log (ach.TotalSteps);
				// Compares Collector steps with the number of unlocked vehicles among the first
				// 45, with vehicle 0 always counted. For example, vehicles 0, 4 and 9 unlocked
				// with 1 step recorded gives count 3 and an increment of 2. A zero or negative
				// difference is never sent, so the steps only go up.
				if(ach.Name == "The Collector" && ach.CurrentSteps != ach.TotalSteps){
					int count = 0;
					for(int i=0;i<45;i++){
						if(PlayerData.unlockedVehicle[i] || i == 0){
							count += 1;
						}
					}
					int diff = count - ach.CurrentSteps;
					if(diff > 0){
						Debug.Log ("Deviation Collector : " + diff);
						Singleton<GooglePlayManager>.Instance.IncrementAchievement ("achievement_the_collector",diff);
					}
				}
				// Same reconciliation over the first 16 levels, with level 0 always counted.
				if(ach.Name == "The Explorer" && ach.CurrentSteps != ach.TotalSteps){
					int count = 0;
					for(int i=0;i<16;i++){
						if(PlayerData.unlockedLevel[i] || i == 0){
							count += 1;
						}
					}
					int diff = count - ach.CurrentSteps;
					if(diff > 0){
						Debug.Log ("Deviation Explorer : " + diff);
						Singleton<GooglePlayManager>.Instance.IncrementAchievement ("achievement_the_explorer",diff);
					}
				}
				// Unlocked as soon as any one of the 45 vehicles has all 5 upgrade slots at 15;
				// locked vehicles have no slots.
				if(ach.Name == "The Tuner" && ach.State != GPAchievementState.STATE_UNLOCKED){
					// Stops after the first fully upgraded vehicle, so UnlockAchievement is called
					// at most once per pass, and the state check above skips the scan once the
					// achievement is unlocked.
					for(int i=0;i < 45;i++){
						if(PlayerData.upgradeLevel[i] == null)
							continue;
						bool upgraded = true;
						for(int j=0;j < 5;j++){
							if(PlayerData.upgradeLevel[i][j] != 15){
								upgraded = false;
								break;
							}
						}
						if(upgraded){
							Debug.Log ("Unlock The Tuner");
							Singleton<GooglePlayManager>.Instance.UnlockAchievement ("achievement_the_tuner");
							break;
						}
					}
				}
			}
		}else {
			Debug.Log("Error Loading Achievements");
		}
	}

	public void ShowAchievement(){
		// Removing before adding keeps exactly one subscription however many times this is called,
		// since removing an absent handler does nothing.
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievmnetsLoadedInfoListner;
		GooglePlayManager.ActionAchievementsLoaded += OnAchievmnetsLoadedInfoListner;
		Singleton<GooglePlayManager>.Instance.LoadAchievements();//load achievements and add listener.
		Singleton<GooglePlayManager>.Instance.ShowAchievementsUI();//also loads achievements but doesn't require listener.
	}
}
