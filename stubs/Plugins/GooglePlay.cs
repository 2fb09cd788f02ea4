// Stand-in for the Android native plug-in's Google Play part (sign-in, leaderboards, achievements,
// saved games) and its native popups. No service is reached: Connect answers at once through the
// connection events (success unless the host set GooglePlayConnection.nextResult), scores,
// achievements and snapshots are kept in memory, popups only log. As the real service, scores and
// achievement updates need a connection: without one they store nothing and answer failed.
using System;
using System.Collections.Generic;
using System.Text;
using SA.Common.Pattern;
using UnityEngine;

// Events of the real service that this stand-in never raises (token, accounts, score lists).
#pragma warning disable 67

public enum GPConnectionState { STATE_UNCONFIGURED, STATE_DISCONNECTED, STATE_CONNECTING, STATE_CONNECTED }

public enum GP_ConnectionResultCode
{
	SUCCESS, NETWORK_ERROR, SIGN_IN_CANCELED
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public GooglePlayConnectionResult(GP_ConnectionResultCode code) { this.code = code; }

	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
	public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

	// Host-facing: the answer of the next Connect (then back to SUCCESS). Set it to e.g.
	// SIGN_IN_CANCELED before Connect to have the player cancel the sign-in.
	public static GP_ConnectionResultCode nextResult = GP_ConnectionResultCode.SUCCESS;

	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
	public static event Action ActionPlayerConnected;
	public static event Action ActionPlayerDisconnected;

	public void Connect()
	{
		if (State == GPConnectionState.STATE_CONNECTED) return;
		State = GPConnectionState.STATE_CONNECTING;
		GooglePlayConnectionResult result = new GooglePlayConnectionResult(nextResult);
		nextResult = GP_ConnectionResultCode.SUCCESS;
		Debug.Log("[Google Play stand-in] connect: " + result.code);
		State = result.IsSuccess ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
		ActionConnectionResultReceived?.Invoke(result);
		if (result.IsSuccess) ActionPlayerConnected?.Invoke();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		State = GPConnectionState.STATE_DISCONNECTED;
	}
}

public class GooglePlayResult
{
	public bool IsSucceeded;
	public string Message;

	public GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }
}

public class GP_AchievementResult : GooglePlayResult
{
	public string achievementId;

	public GP_AchievementResult(string id, bool succeeded, string message) : base(succeeded, message) { achievementId = id; }
}

public class GP_LeaderboardResult : GooglePlayResult
{
	public GP_LeaderboardResult(bool succeeded, string message) : base(succeeded, message) { }
}

public enum GPAchievementType { TYPE_STANDARD, TYPE_INCREMENTAL }

public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED }

public class GPAchievement
{
	public string Id;
	public string Name;
	public string Description = "";
	public GPAchievementType Type;
	public GPAchievementState State = GPAchievementState.STATE_REVEALED;
	public int CurrentSteps;
	public int TotalSteps;
}

public class GP_Player
{
	public string name = "Player";
}

public class GooglePlayManager : Singleton<GooglePlayManager>
{
	public static event Action<GP_AchievementResult> ActionAchievementUpdated;
	public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
	public static event Action<GooglePlayResult> ActionScoresListLoaded;
	public static event Action<string> ActionOAuthTokenLoaded;
	public static event Action<List<string>> ActionAvailableDeviceAccountsLoaded;
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	public GP_Player player = new GP_Player();
	public string currentAccount = "";
	public List<string> deviceGoogleAccountList = new List<string>();
	public string loadedAuthToken = "";

	// Kept in memory; the host may seed Achievements (Id as the game uses it, Name as shown).
	public List<GPAchievement> Achievements = new List<GPAchievement>();
	public Dictionary<string, long> BestScores = new Dictionary<string, long>();

	static bool Connected { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; } }

	public void SubmitScore(string leaderboardId, long score, string scoreTag)
	{
		if (!Connected)
		{
			ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(false, "not connected"));
			return;
		}
		long best;
		if (!BestScores.TryGetValue(leaderboardId, out best) || score > best) BestScores[leaderboardId] = score;
		ActionScoreSubmited?.Invoke(new GP_LeaderboardResult(true, "Score " + score + " submitted to " + leaderboardId));
	}

	GPAchievement Find(string id, GPAchievementType typeIfNew)
	{
		GPAchievement a = Achievements.Find(x => x.Id == id);
		if (a == null)
		{
			a = new GPAchievement { Id = id, Name = id, Type = typeIfNew };
			Achievements.Add(a);
		}
		return a;
	}

	bool Refused(string achievementId)
	{
		if (!Connected) ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId, false, "not connected"));
		return !Connected;
	}

	public void UnlockAchievement(string achievementId)
	{
		if (Refused(achievementId)) return;
		GPAchievement a = Find(achievementId, GPAchievementType.TYPE_STANDARD);
		a.State = GPAchievementState.STATE_UNLOCKED;
		if (a.Type == GPAchievementType.TYPE_INCREMENTAL) a.CurrentSteps = a.TotalSteps;
		ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId, true, "unlocked"));
	}

	// An achievement not seeded is created with no step limit (TotalSteps 0).
	public void IncrementAchievement(string achievementId, int numsteps)
	{
		if (Refused(achievementId)) return;
		GPAchievement a = Find(achievementId, GPAchievementType.TYPE_INCREMENTAL);
		a.CurrentSteps += numsteps;
		if (a.TotalSteps > 0 && a.CurrentSteps >= a.TotalSteps)
		{
			a.CurrentSteps = a.TotalSteps;
			a.State = GPAchievementState.STATE_UNLOCKED;
		}
		ActionAchievementUpdated?.Invoke(new GP_AchievementResult(achievementId, true, "steps " + a.CurrentSteps));
	}

	public void LoadAchievements()
	{
		// Answers success at once, with no connection check and no data fetched, where the plug-in
		// loads the achievements from the service.
		ActionAchievementsLoaded?.Invoke(new GooglePlayResult(true, "achievements loaded"));
	}

	public void ShowAchievementsUI()
	{
		// Nothing is shown; only a log line is written, where the plug-in opens the service's
		// achievements screen.
		Debug.Log("[Google Play stand-in] achievements UI (" + Achievements.Count + " achievements)");
	}
}

public class GP_SnapshotMeta
{
	public string Title = "";
	public string Description = "";
	public string CoverImageUrl = "";
	public long LastModifiedTimestamp;
}

public class GP_Snapshot
{
	public GP_SnapshotMeta meta = new GP_SnapshotMeta();
	public byte[] bytes = new byte[0];

	public string stringData { get { return Encoding.UTF8.GetString(bytes); } }
}

public class GP_SpanshotLoadResult : GooglePlayResult
{
	public GP_Snapshot Snapshot;

	public GP_SpanshotLoadResult(bool succeeded, string message, GP_Snapshot snapshot) : base(succeeded, message) { Snapshot = snapshot; }
}

public class GP_SnapshotConflict
{
	public GP_Snapshot Snapshot;
	public GP_Snapshot ConflictingSnapshot;

	public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
	{
		Snapshot = snapshot;
		ConflictingSnapshot = conflictingSnapshot;
	}

	// Keeps the chosen snapshot as the stored one and raises ActionGameSaveLoaded with it.
	public void Resolve(GP_Snapshot chosen)
	{
		GooglePlaySavedGamesManager.Instance.Store(chosen);
		GooglePlaySavedGamesManager.RaiseLoaded(new GP_SpanshotLoadResult(true, "conflict resolved", chosen));
	}
}

public class GooglePlaySavedGamesManager : Singleton<GooglePlaySavedGamesManager>
{
	public static event Action ActionNewGameSaveRequest;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveLoaded;
	public static event Action<GP_SnapshotConflict> ActionConflict;
	public static event Action<GP_SpanshotLoadResult> ActionGameSaveResult;

	// Stored snapshots by name (title); LastSnapshot is the most recently stored one.
	public Dictionary<string, GP_Snapshot> Snapshots = new Dictionary<string, GP_Snapshot>();
	public GP_Snapshot LastSnapshot;

	internal void Store(GP_Snapshot s)
	{
		Snapshots[s.meta.Title] = s;
		LastSnapshot = s;
	}

	internal static void RaiseLoaded(GP_SpanshotLoadResult r) { ActionGameSaveLoaded?.Invoke(r); }

	public void CreateNewSnapshot(string name, string description, Texture2D coverImage, byte[] spanshotData, long PlayedTime)
	{
		GP_Snapshot s = new GP_Snapshot();
		s.meta.Title = name;
		s.meta.Description = description;
		s.meta.LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		s.bytes = spanshotData == null ? new byte[0] : (byte[])spanshotData.Clone();
		Store(s);
		ActionGameSaveResult?.Invoke(new GP_SpanshotLoadResult(true, "snapshot saved", s));
	}

	// Reads a stored snapshot back (the last stored one when name is null) through ActionGameSaveLoaded.
	public void LoadSnapshot(string name = null)
	{
		GP_Snapshot s = name == null ? LastSnapshot : (Snapshots.TryGetValue(name, out GP_Snapshot found) ? found : null);
		RaiseLoaded(s == null
			? new GP_SpanshotLoadResult(false, "no snapshot", null)
			: new GP_SpanshotLoadResult(true, "snapshot loaded", s));
	}
}

public enum AndroidDialogTheme { Holo_Dark }

public class AndroidDialog
{
	public string title, message, yes, no;

	/// <summary>
	/// Only logs and returns the fields. No dialog appears and no button choice is ever reported
	/// back, as it would be from the plug-in's native dialog.
	/// </summary>
	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		Debug.Log("[Android popup stand-in] dialog: " + title + ": " + message + " [" + yes + "/" + no + "]");
		return new AndroidDialog { title = title, message = message, yes = yes, no = no };
	}
}

public class AndroidMessage
{
	public string title, message;

	public static AndroidMessage Create(string title, string message)
	{
		Debug.Log("[Android popup stand-in] message: " + title + ": " + message);
		return new AndroidMessage { title = title, message = message };
	}
}

public static class AN_PoupsProxy
{
	public static void showMessage(string title, string message, AndroidDialogTheme theme)
	{
		AndroidMessage.Create(title, message);
	}
}
