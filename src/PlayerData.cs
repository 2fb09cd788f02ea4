/*
 * Holds the player's progress in static fields and mirrors each change to PlayerPrefs.
 * LoadLocalData builds the arrays with fixed sizes of 16 levels, 45 vehicles and 3 characters. It
 * must run before any getter, setter or sync call, because those calls index the arrays.
 * GetAndroidData packs the fields and the ghost files on disk into one binary-serialized
 * AndroidData blob. ParseAndroidData unpacks such a blob, overwrites local state through the
 * Update methods and rewrites the ghost files. UploadLocalData pushes the same state to a cloud
 * key-value store as floats and as byte arrays made by the converters below.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


public class PlayerData : MonoBehaviour
{	
	/// <summary>
	/// This is the snapshot that GetAndroidData writes and ParseAndroidData reads. BinaryFormatter
	/// requires the attribute, and the field types must stay compatible for older blobs to
	/// deserialize.
	/// </summary>
	[Serializable]
	public class AndroidData{
		public int[] highscoreLevel;
		public bool[] unlockedVehicle;
		public bool[] unlockedLevel;
		public int[] currentEnemy;
		public int[] currentGhost;
		public int coins;
		public bool facebookLike;
		public bool twitterFollow;
		public bool adRemoved;
		public int coinMultiplier;
		public bool[] unlockedCharacter;
		/// <summary>
		/// Jagged array with one five-entry row per vehicle index (engine, suspension, wheel, wheel
		/// drive, gas). A row is null for a vehicle that has never been unlocked.
		/// </summary>
		public int[][] upgradeLevel;
		public Ghost.GhostingData[] ghostData;
	}
	public static int[] highscoreLevel;
	public static bool[] unlockedVehicle;
	public static int[][] upgradeLevel;
	public static bool[] unlockedLevel;
	public static int[] currentEnemy;
	public static int[] currentGhost;
	/// <summary>
	/// Filled only in memory by SavePlayerGhost. The snapshot takes its ghosts from the files on
	/// disk instead.
	/// </summary>
	public static byte[][] ghostData;
	public static int coins;
	public static bool facebookLike = false;
	public static bool twitterFollow = false;
	public static bool adRemoved = false;
	public static int coinMultiplier = 0;
	public static bool[] unlockedCharacter;	
	public static byte[] GetAndroidData(){
		Debug.Log("Save Android Data");
		AndroidData data = new AndroidData();
		// The snapshot refers to the static arrays themselves. Their contents are captured when
		// Serialize runs below.
		data.highscoreLevel = highscoreLevel;
		data.unlockedVehicle = unlockedVehicle;
		data.unlockedLevel = unlockedLevel;
		data.currentEnemy = currentEnemy;
		data.currentGhost = currentGhost;
		for(int x = 0; x < currentGhost.Length; x++){
			Debug.Log("Saving CurrentGhost #" + x + " : " + currentGhost[x]);
		}
		data.coins = coins;
		data.facebookLike = facebookLike;
		data.twitterFollow = twitterFollow;
		data.adRemoved = adRemoved;
		data.upgradeLevel = upgradeLevel;
		// Walks 45 vehicles. Each unlocked vehicle needs a non-null five-entry upgradeLevel row,
		// which LoadLocalData or SetUnlockedVehicle provides.
		for(int x = 0; x < 45;x++){
			if(unlockedVehicle[x]){
				Debug.Log("Save Stats " + x + " : [" + upgradeLevel[x][0] + "] [" + upgradeLevel[x][1] + "] [" + upgradeLevel[x][2] + "] [" + upgradeLevel[x][3] + "] [" + upgradeLevel[x][4] + "]");
			}
		}
		data.coinMultiplier = coinMultiplier;
		data.unlockedCharacter = unlockedCharacter;
		data.ghostData = new Ghost.GhostingData[16];
		for(int x = 0; x < 16; x++){
			// A slot holding -1 (the LoadLocalData default) has no ghost. Any other slot must have
			// its ghost file on disk, or File.Open throws.
			if(data.currentGhost[x] >= 0){
				Debug.Log("Loading to be uploaded Ghost Data : " + x);				

				var binFormatter = new BinaryFormatter();
				var file = File.Open(Application.persistentDataPath + "/ghost" + x + ".txt",FileMode.Open);
				var d = binFormatter.Deserialize(file) as Ghost.GhostingData;
				file.Close();	
				data.ghostData[x] = d;
			}
		}
		Debug.Log("Serializing Android Data");
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream();		
		Debug.Log("Serializing length : " + ms.Length);
		bf.Serialize(ms, data);
		Debug.Log("Serializing Done");
		Debug.Log("Serializing : " + ms.Length);
		// ToArray copies the whole stream whatever its position, so no rewind is needed after
		// Serialize.
		byte[] buffer = ms.ToArray();
		Debug.Log("Android Data Ready");
		return buffer;
	}
	public static void ParseAndroidData(byte[] incomingData){
		Debug.Log("Deserialize Data. Length : " + incomingData.Length);
		BinaryFormatter bf = new BinaryFormatter();
		MemoryStream ms = new MemoryStream(incomingData);		
		// Deserialize throws on a malformed blob. If the blob holds some other type, as yields
		// null and the next line throws.
		AndroidData data =  bf.Deserialize(ms) as AndroidData;
		SetCoins(data.coins);
		if(data.facebookLike){
			SetFacebookLike();
		}
		if(data.twitterFollow){
			SetTwitterFollow();
		}

		if(data.adRemoved){
			SetAdRemoved();
		}

		UpdateHighscoreLevel(data.highscoreLevel);		
		// UpdateUnlockedLevel writes PlayerPrefs only for true entries, so local unlocks are
		// cleared first. Otherwise a level unlocked here but locked in the incoming data would
		// stay unlocked in PlayerPrefs. Index 0 is skipped because it is always unlocked.
		for(int x = 1; x < 16; x++){
			unlockedLevel[x] = false;
			PlayerPrefs.SetInt("LevelUnlocked" + x, 0);
		}
		UpdateUnlockedLevel(data.unlockedLevel);

		// The same reset runs for vehicles 1 to 44. Characters are merged with no reset.
		for(int x = 1; x < 45; x++){
			unlockedVehicle[x] = false;
			PlayerPrefs.SetInt("Unlocked" + x, 0);
		}
		UpdateUnlockedVehicle(data.unlockedVehicle);		
		UpdateCurrentEnemy(data.currentEnemy);
		UpdateCurrentGhost(data.currentGhost);
		for(int x = 0; x < data.currentGhost.Length; x++){
			Debug.Log("Loading CurrentGhost #" + x + " : " + data.currentGhost[x] + " | PData : " + currentGhost[x]);
		}
		UpdateUnlockedCharacter(data.unlockedCharacter);
		SetCoinMultiplier(data.coinMultiplier);

		// Upgrades are restored only for vehicles unlocked in the incoming data, and each incoming
		// row needs at least five entries.
		for(int x = 0; x < data.unlockedVehicle.Length;x++){
			if(data.unlockedVehicle[x]){
				Debug.Log("Load Stats " + x + " : [" + data.upgradeLevel[x][0] + "] [" + data.upgradeLevel[x][1] + "] [" + data.upgradeLevel[x][2] + "] [" + data.upgradeLevel[x][3] + "] [" + data.upgradeLevel[x][4] + "]");
				UpdateUpgradeLevel(x, data.upgradeLevel[x]);				
			}
		}		
		// Recreates each referenced ghost file from the blob, overwriting the local file for that
		// slot, so GetAndroidData can read it back later.
		for(int x = 0; x < data.currentGhost.Length; x++){
			Debug.Log("Load GhostData " + x + " : " + data.currentGhost[x]);
			if(data.currentGhost[x] >= 0){
				BinaryFormatter binFormatter = new BinaryFormatter();
				FileStream stream = File.Create(Application.persistentDataPath + "/ghost" + x + ".txt");
				binFormatter.Serialize(stream, data.ghostData[x]);
				stream.Close();
				Debug.Log("Saving Ghostdata : " + x);
			}
		}
		Debug.Log("Finished Parsing Data");
	}
	public static void LoadLocalData(){
		Debug.Log("PlayerData LOADED");
		// Every key has a default, so a fresh install starts with zero coins, every flag false and
		// a multiplier of 0.
		coins = PlayerPrefs.GetInt("Cash",0);			
		facebookLike = (PlayerPrefs.GetInt("LikedFacebook",0)==1);
		twitterFollow = (PlayerPrefs.GetInt("FollowedTwitter",0)==1);
		adRemoved = (PlayerPrefs.GetInt("AdRemoved",0) == 1);
		coinMultiplier = PlayerPrefs.GetInt("CoinMultiplier",0);

		highscoreLevel = new int[16];
		for(int x = 0; x < 16; x++){
			highscoreLevel[x] = PlayerPrefs.GetInt("Distance" + x, 0);
		}
		Debug.Log("Local Data Highscore : " + highscoreLevel.Length);
		unlockedVehicle = new bool[45];
		for(int x = 0; x < 45; x++){
			unlockedVehicle[x] = (PlayerPrefs.GetInt("Unlocked" + x,0) == 1);
			// Vehicle 0 is forced unlocked whatever PlayerPrefs holds; level 0 and character 0 get
			// the same treatment below.
			if(x==0){unlockedVehicle[x] = true;}
		}
		unlockedLevel = new bool[16];		
		for(int x = 0; x < 16; x++){
			unlockedLevel[x] = (PlayerPrefs.GetInt("LevelUnlocked" + x,0) == 1);
			if(x==0){unlockedLevel[x] = true;}
		}
		currentEnemy = new int[16];
		for(int x = 0; x < 16; x++){
			currentEnemy[x] = PlayerPrefs.GetInt("GhostEnemy" + x, 0);
		}
		currentGhost = new int[16];
		for(int x = 0; x < 16; x++){
			// A value of -1 means no ghost for that level. The sync code checks for values >= 0
			// before it touches ghost files.
			currentGhost[x] = PlayerPrefs.GetInt("VehicleGhost" + x, -1);
		}
		unlockedCharacter = new bool[3];		
		for(int x = 0; x < 3; x++){
			unlockedCharacter[x] = (PlayerPrefs.GetInt("CharacterUnlocked" + x,0) == 1);
			if(x==0){unlockedCharacter[x] = true;}
		}
		ghostData = new byte[16][];
		upgradeLevel = new int[45][];
		// Rows are allocated only for unlocked vehicles. The rest stay null until
		// SetUnlockedVehicle or UpdateUpgradeLevel allocates them.
		for(int x = 0; x < 45; x++){
			if(unlockedVehicle[x]){
				int[] stats = new int[5];
				stats[0] = PlayerPrefs.GetInt("Engine"+x,0);
				stats[1] = PlayerPrefs.GetInt("Suspension"+x,0);
				stats[2] = PlayerPrefs.GetInt("Wheel"+x,0);
				stats[3] = PlayerPrefs.GetInt("WheelDrive"+x,0);
				stats[4] = PlayerPrefs.GetInt("Gas"+x,0);				
				upgradeLevel[x] = stats;
				Debug.Log("Upgrade Load : " + stats);
			}
		}		
		// Set last, once every array exists.
		Database.dataLoaded = true;
	}
	public static void UploadLocalData(){
		Debug.Log("Upload Local Data");
		// Scalars are uploaded as floats and booleans as 1 or 0. Arrays are uploaded as raw bytes,
		// one key per array plus one upgradeLevel key per unlocked vehicle.
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setFloat("coins",coins);
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setFloat("facebookLike",facebookLike?1:0);
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setFloat("twitterFollow",twitterFollow?1:0);
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setFloat("adRemoved",adRemoved?1:0);
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setFloat("coinMultiplier",coinMultiplier);

		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("highscoreLevel",IntArrayToByteArray(highscoreLevel));				
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("unlockedVehicle",BoolArrayToByteArray(unlockedVehicle));				
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("unlockedLevel",BoolArrayToByteArray(unlockedLevel));				
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("currentEnemy",IntArrayToByteArray(currentEnemy));				
		SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("currentGhost",IntArrayToByteArray(currentGhost));

		for(int x = 0; x < 45; x++){
			if(unlockedVehicle[x]){
				SA.Common.Pattern.Singleton<iCloudManager>.Instance.setData("upgradeLevel" + x, IntArrayToByteArray(upgradeLevel[x]));
			}
		}
	}	
	/// <summary>
	/// Reads four bytes per int in the platform's byte order, so 8 bytes give 2 ints. A length that
	/// is not a multiple of 4 throws.
	/// </summary>
	public static int[] ByteArrayToIntArray(byte[] byteArray) {
		int[] intArray = new int[byteArray.Length/4];
		
		for (int index = 0; index < byteArray.Length; index += 4) {
			intArray[index/4] = BitConverter.ToInt32(byteArray, index);
		}
		return intArray;
	}
	/// <summary>
	/// Inverse of ByteArrayToIntArray. On a little-endian device, {1, 256} becomes {1,0,0,0,
	/// 0,1,0,0}.
	/// </summary>
	public static byte[] IntArrayToByteArray(int[] intArray){
		byte[] byteArray = new byte[intArray.Length * 4];
		
		for (int index = 0; index < intArray.Length; index++){
			Array.Copy( BitConverter.GetBytes(intArray[index]), 0, byteArray, index * 4, 4 );
		}
		return byteArray;
	}
	public static byte[] BoolArrayToByteArray(bool[] boolArray){
		byte[] result = Array.ConvertAll(boolArray, new Converter<bool, byte>((bool b) => b == false ? (byte)0 : (byte)1));		
		return result;
	}	
	public static bool[] ByteArrayToBoolArray(byte[] byteArray){
		bool[] result = new bool[byteArray.Length];
		for (int index = 0; index < byteArray.Length; index++) {
			// Any nonzero byte reads as true, which inverts the 0 and 1 produced by
			// BoolArrayToByteArray.
			result[index] = BitConverter.ToBoolean(byteArray, index);
			Debug.Log("Bool Array [" + index + "] : " + result[index]);
		}
		return result;
	}
	public static int GetCoins(){
		return coins;
	}
	public static void SetCoins(int coin){
		coins = coin;
		PlayerPrefs.SetInt("Cash",coin);
		// Checked on every write, so the achievement is requested again each time the balance is
		// set at or above 1,000,000.
		if(coin >= 1000000){
			SA.Common.Pattern.Singleton<GooglePlayManager>.Instance.UnlockAchievement("achievement_the_millionaire");
		}
	}
	public static void SetFacebookLike(){
		facebookLike = true;
		PlayerPrefs.SetInt("LikedFacebook",1);
	}
	public static void SetCoinMultiplier(int value){
		coinMultiplier = value;
		PlayerPrefs.SetInt("CoinMultiplier",value);
	}
	public static void SetTwitterFollow(){
		twitterFollow = true;
		PlayerPrefs.SetInt("FollowedTwitter",1);
	}
	public static void SetAdRemoved(){
		// Tears down the banner only if one exists. Both the Database flag and this field are set,
		// so either one can be checked.
		if(AndroidAdsManager.instance.bannerView != null){
			Database.DestroyAdmob();
		}
		Database.adRemoved = true;
		adRemoved = true;		
		PlayerPrefs.SetInt("AdRemoved",1);
	}
	public static void SetHighscoreDistance(int level, int distance){
		// Overwrites unconditionally, so callers decide whether the distance beats the old one.
		// The score is also sent under that level index.
		highscoreLevel[level] = distance;
		PlayerPrefs.SetInt("Distance" + level, distance);
		AndroidGameCenterManager.instance.SendScore(level, distance);
	}
	public static void UpdateHighscoreLevel(byte[] byteArray){
		int[] newData = ByteArrayToIntArray(byteArray);
		// CopyTo needs the incoming array to fit in the 16-entry local array, or it throws.
		// Negative entries reach memory but are not written to PlayerPrefs.
		newData.CopyTo(highscoreLevel,0);		
		for(int x = 0; x < newData.Length; x++){
			if(newData[x] >= 0){
				PlayerPrefs.SetInt("Distance" + x, newData[x]);
			}
		}
	}
	public static void UpdateHighscoreLevel(int[] intArray){		
		intArray.CopyTo(highscoreLevel,0);			
		for(int x = 0; x < intArray.Length; x++){
			if(intArray[x] >= 0){
				PlayerPrefs.SetInt("Distance" + x, intArray[x]);				
			}
		}		
	}
	public static void UpdateUnlockedVehicle(byte[] byteArray){
		bool[] newData = ByteArrayToBoolArray(byteArray);
		// Overwrites the leading entries in memory. In PlayerPrefs this only adds unlocks and
		// never removes them.
		newData.CopyTo(unlockedVehicle,0);
		for(int x = 0; x < newData.Length; x++){
			Debug.Log("Unlocked Vehicle[" + x + "] : " + newData[x]);
			if(newData[x]){
				PlayerPrefs.SetInt("Unlocked" + x, 1);
			}
		}
	}
	public static void UpdateUnlockedVehicle(bool[] boolArray){
		boolArray.CopyTo(unlockedVehicle,0);
		for(int x = 0; x < boolArray.Length; x++){
			Debug.Log("Unlocked Vehicle[" + x + "] : " + boolArray[x]);
			if(boolArray[x]){
				PlayerPrefs.SetInt("Unlocked" + x, 1);
			}
		}
	}	
	public static void UpdateUnlockedLevel(byte[] byteArray){
		bool[] newData = ByteArrayToBoolArray(byteArray);
		newData.CopyTo(unlockedLevel,0);
		for(int x = 0; x < newData.Length; x++){
			Debug.Log("Level " + x + " Unlocked : " + newData[x]);
			if(newData[x]){
				PlayerPrefs.SetInt("LevelUnlocked" + x, 1);
			}
		}
	}
	public static void UpdateUnlockedLevel(bool[] boolArray){
		boolArray.CopyTo(unlockedLevel,0);
		for(int x = 0; x < boolArray.Length; x++){
			Debug.Log("Level " + x + " Unlocked : " + boolArray[x]);
			if(boolArray[x]){
				PlayerPrefs.SetInt("LevelUnlocked" + x, 1);
			}
		}
	}	
	public static void UpdateUnlockedCharacter(bool[] boolArray){
		boolArray.CopyTo(unlockedCharacter,0);
		for(int x = 0; x < boolArray.Length; x++){
			Debug.Log("Level " + x + " Unlocked : " + boolArray[x]);
			if(boolArray[x]){
				PlayerPrefs.SetInt("CharacterUnlocked" + x, 1);
			}
		}
	}
	public static void UpdateCurrentEnemy(byte[] byteArray){
		int[] newData = ByteArrayToIntArray(byteArray);
		newData.CopyTo(currentEnemy,0);		
		for(int x = 0; x < newData.Length; x++){
			if(newData[x] >= 0){
				PlayerPrefs.SetInt("GhostEnemy" + x, newData[x]);
			}
		}
	}
	public static void UpdateCurrentEnemy(int[] intArray){
		intArray.CopyTo(currentEnemy,0);			
		for(int x = 0; x < intArray.Length; x++){
			if(intArray[x] >= 0){
				PlayerPrefs.SetInt("GhostEnemy" + x, intArray[x]);				
			}
		}
	}
	public static void UpdateCurrentGhost(byte[] byteArray){
		int[] newData = ByteArrayToIntArray(byteArray);
		// A -1 slot is copied into memory but leaves its PlayerPrefs key as it was.
		newData.CopyTo(currentGhost,0);		
		for(int x = 0; x < newData.Length; x++){
			if(newData[x] >= 0){
				PlayerPrefs.SetInt("VehicleGhost" + x, newData[x]);
			}
		}
	}
	public static void UpdateCurrentGhost(int[] intArray){
		intArray.CopyTo(currentGhost,0);			
		for(int x = 0; x < intArray.Length; x++){
			if(intArray[x] >= 0){
				PlayerPrefs.SetInt("VehicleGhost" + x, intArray[x]);				
			}
		}
	}
	public static void UpdateUpgradeLevel(int idx, byte[] byteArray){
		Debug.Log("UpdateUpgradeLevel 1 : " + upgradeLevel[idx]);
		int[] newData = ByteArrayToIntArray(byteArray);
		Debug.Log("UpdateUpgradeLevel 2 : " + newData.Length);
		// Allocates a row for a vehicle that had none. newData must hold exactly five ints (20
		// bytes): more would overflow CopyTo, fewer would fail at newData[4].
		if(upgradeLevel[idx] == null){
			Debug.Log("PlayerData.upgradeLevel[" + idx + "] = NULL");
			upgradeLevel[idx] = new int[5];
		}
		newData.CopyTo(upgradeLevel[idx],0);
		Debug.Log("UpdateUpgradeLevel 3");
		PlayerPrefs.SetInt("Engine" + idx, newData[0]);
		PlayerPrefs.SetInt("Suspension" + idx, newData[1]);
		PlayerPrefs.SetInt("Wheel" + idx, newData[2]);
		PlayerPrefs.SetInt("WheelDrive" + idx, newData[3]);
		PlayerPrefs.SetInt("Gas" + idx, newData[4]);
	}
	public static void UpdateUpgradeLevel(int idx, int[] intArray){
		if(upgradeLevel[idx] == null){
			upgradeLevel[idx] = new int[5];
		}
		// Copies element by element into the existing row, so intArray may be longer than five
		// entries but not shorter.
		for(int x = 0; x < 5; x++){
			upgradeLevel[idx][x] = intArray[x];
		}
		PlayerPrefs.SetInt("Engine" + idx, intArray[0]);
		PlayerPrefs.SetInt("Suspension" + idx, intArray[1]);
		PlayerPrefs.SetInt("Wheel" + idx, intArray[2]);
		PlayerPrefs.SetInt("WheelDrive" + idx, intArray[3]);
		PlayerPrefs.SetInt("Gas" + idx, intArray[4]);
	}
	public static void SetUnlockedVehicle(int index){
		unlockedVehicle[index] = true;
		PlayerPrefs.SetInt("Unlocked" + index, 1);
		// Allocates a zeroed upgrade row so that later upgrade writes have a target.
		if(upgradeLevel[index] == null){
			upgradeLevel[index] = new int[5];
		}
	}
	public static void SetUnlockedLevel(int index){
		unlockedLevel[index] = true;
		PlayerPrefs.SetInt("LevelUnlocked" + index, 1);
	}
	public static void SetCurrentEnemy(int index, int val){
		currentEnemy[index] = val;
		PlayerPrefs.SetInt("GhostEnemy" + index, val);
	}
	public static void SetCurrentGhost(int index, int val){
		currentGhost[index] = val;
		PlayerPrefs.SetInt("VehicleGhost" + index, val);
	}
	/// <summary>
	/// Changes memory only and writes nothing to PlayerPrefs. The row must already exist, which
	/// SetUnlockedVehicle ensures.
	/// </summary>
	public static void SetUpgradeLevel(int index, int[] upgradeArray){
		for(int x = 0; x < 5; x++){
			upgradeLevel[index][x] = upgradeArray[x];
		}
	}
	public static void SavePlayerGhost(int levelIndex, byte[] ghostBytes){
		ghostData[levelIndex] = ghostBytes;
	}
}
