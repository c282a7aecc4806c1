// Stand-ins for the phone's services and the publisher's plug-ins: native popups (MNP, MNPopup),
// local notifications, EncryptedPlayerPrefs, the ad mediation (Custom_Advertisment), analytics,
// cross promotion, leaderboard, rating and haptics. None reaches a network or a device: ads are
// available unless the host turns them off, the rest logs what it is asked.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MNP
{
	public static bool preloaderShown;
	public static void ShowPreloader(string title, string message) { preloaderShown = true; }
	public static void HidePreloader() { preloaderShown = false; }
}

/// <summary>A native popup: shown ones are kept until one of their actions is pressed.</summary>
public class MNPopup
{
	public static readonly List<MNPopup> shown = new List<MNPopup>();
	public readonly string title;
	public readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();
	Action dismissed;
	public MNPopup(string title, string message) { this.title = title; }
	public MNPopup AddAction(string name, Action a) { actions.Add(new KeyValuePair<string, Action>(name, a)); return this; }
	public MNPopup AddDismissListener(Action a) { dismissed = a; return this; }
	public void Show() { shown.Add(this); }
	public void Press(string name)
	{
		shown.Remove(this);
		actions.Find(a => a.Key == name).Value?.Invoke();
		dismissed?.Invoke();
	}
}

public static class LocalNotification
{
	public class Scheduled { public int id; public long delayMs; public string message; }
	public static readonly List<Scheduled> scheduled = new List<Scheduled>();
	public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel)
	{
		scheduled.Add(new Scheduled { id = id, delayMs = delayMs, message = message });
	}
	public static void CancelNotification(int id) { scheduled.RemoveAll(s => s.id == id); }
	public static void ClearNotifications() { scheduled.Clear(); }
}

public static class EncryptedPlayerPrefs
{
	public static int GetInt(string key, int defaultValue = 0) { return PlayerPrefs.GetInt(key, defaultValue); }
	public static void SetInt(string key, int value) { PlayerPrefs.SetInt(key, value); }
	public static float GetFloat(string key, float defaultValue = 0f) { return PlayerPrefs.GetFloat(key, defaultValue); }
	public static void SetFloat(string key, float value) { PlayerPrefs.SetFloat(key, value); }
}

/// <summary>The ad mediation: videos and interstitials are there unless ads are off; a shown reward video completes at once.</summary>
public class Custom_Advertisment : MonoBehaviour
{
	public enum REWARD_TYPE { NONE, CONTINUE, COIN_MULTIPLIER, CHARACTER_EARN, SKIP_CHALLENGE, BOOSTER }
	public static Custom_Advertisment instance;
	public static event Action a_onRewardVideoComplete;
	public static event Action a_onRewardVideoInComplete;
	public static bool isGamePlaying;
	public static int ad_counter;
	public static float ad_timer;
	public static float RewardWaitDuration = 3f;
	/// <summary>Set by the host: whether the network has ads to give.</summary>
	public static bool adsAvailable = true;
	/// <summary>Set by the host: the next reward video is closed before its end.</summary>
	public static bool skipNextVideo;
	public bool isIntersitialAllowed;
	public REWARD_TYPE rewardType;

	void Awake() { instance = this; }
	void Update() { ad_timer += Time.unscaledDeltaTime; }

	public bool isInterstitialAvailable() { return adsAvailable; }
	public bool isRewardVideoAvailable(bool log) { return adsAvailable; }
	public void Show_Interstitial() { Console.WriteLine("AD interstitial"); }
	public void Show_Reward_Video(REWARD_TYPE type)
	{
		rewardType = type;
		Console.WriteLine("AD reward video " + type);
		bool skipped = skipNextVideo;
		skipNextVideo = false;
		if (skipped) a_onRewardVideoInComplete?.Invoke();
		else a_onRewardVideoComplete?.Invoke();
	}
}

public class Custom_FB
{
	public static Custom_FB instance = new Custom_FB();
	public void Log_Event(string name) { Debug.Log("FB " + name); }
	public void LogLevelComplete(string level) { Debug.Log("FB level complete " + level); }
	public void LogLevelFailed(string name, string level) { Debug.Log("FB " + name + " " + level); }
	public void LogPlayTime(string vehicle, string mode, string type, string time) { Debug.Log("FB play time " + vehicle + " " + mode + " " + type + " " + time); }
	public void LogVehicleUnlock(string vehicle) { Debug.Log("FB vehicle unlock " + vehicle); }
}

public class Custom_FireBase
{
	public static Custom_FireBase instance = new Custom_FireBase();
	public void Log_Event(string name) { Debug.Log("Firebase " + name); }
	public void Custom_LogEvent(string name) { Debug.Log("Firebase " + name); }
	public void LogLevelComplete(string name, int level) { Debug.Log("Firebase " + name + " " + level); }
	public void LogLevelFailed(string name, int level) { Debug.Log("Firebase " + name + " " + level); }
	public void LogPlayTime(int vehicle, string mode, string type, float time) { Debug.Log("Firebase play time " + vehicle + " " + mode + " " + type + " " + time); }
	public void LogVehicleUnlock(int vehicle) { Debug.Log("Firebase vehicle unlock " + vehicle); }
}

public class Custom_AppFlyer
{
	public static Custom_AppFlyer instance = new Custom_AppFlyer();
	public void Log_Event(string name, Dictionary<string, string> values) { Debug.Log("AppsFlyer " + name); }
	public void AF_LevelComplete(string name, string level) { Debug.Log("AppsFlyer " + name + " " + level); }
	public void AF_PlayTime(string vehicle, string mode, string type, string time) { Debug.Log("AppsFlyer play time " + vehicle + " " + mode + " " + type + " " + time); }
}

public class Custom_Lion_CrossPromo
{
	public static Custom_Lion_CrossPromo instance = new Custom_Lion_CrossPromo();
	public void HideCrossPromo() { Debug.Log("cross promo hidden"); }
}

public class Custom_Lion_Events
{
	public static Custom_Lion_Events instance = new Custom_Lion_Events();
	public void UpdateData() { Debug.Log("publisher events updated"); }
}

public class Custom_LeaderBoard
{
	public static Custom_LeaderBoard _instance = new Custom_LeaderBoard();
	public void PostScore(int score) { Debug.Log("leaderboard score " + score); }
	public void PostLevel(int level) { Debug.Log("leaderboard level " + level); }
	public void PostChallenges(int challenge) { Debug.Log("leaderboard challenge " + challenge); }
}

public class Custom_Android_Rating
{
	public static Custom_Android_Rating instace = new Custom_Android_Rating();
	public void CheckForRating(bool force) { Debug.Log("rating check"); }
}

public class NGUI_Links
{
	public static NGUI_Links instance = new NGUI_Links();
	public void Show_Native_Rating() { Debug.Log("native rating"); }
}

public class CustomHaptic
{
	public static CustomHaptic instance = new CustomHaptic();
	public void Trigger_Error() { Debug.Log("haptic error"); }
	public void Trigger_Heavy() { Debug.Log("haptic heavy"); }
	public void Trigger_Medium() { Debug.Log("haptic medium"); }
	public void Trigger_Light() { Debug.Log("haptic light"); }
}
