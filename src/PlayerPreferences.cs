/*
 * Wraps Unity's PlayerPrefs with one key per setting, and every setter calls Save right away.
 * Music and effects are stored as disabled flags, so a key that was never set reads as 0 and the
 * sound counts as enabled. The solution and path flags default to off.
 */
using UnityEngine;

public static class PlayerPreferences {
	private const string MUSIC_DISABLED = "MUSIC_DISABLED"; 
	private const string FX_DISABLED = "FX_DISABLED"; 
	private const string SHOW_SOLUTION = "SHOW_SOLUTION";
	private const string LEVEL_LOAD_COUNT = "LEVEL_LOAD_COUNT";
	private const string CANNOT_WRITE_TO_PERSISTENTDATAPATH = "CANNOT_WRITE_TO_PERSISTENTDATAPATH"; 
	private const string INTERNAL_DATAPATH = "INTERNAL_DATAPATH"; 

	public static void SetMusicEnabled(bool enabled){
		PlayerPrefs.SetInt (MUSIC_DISABLED, enabled ? 0 : 1); 
		PlayerPrefs.Save (); 
	}

	public static bool IsMusicEnabled(){
		return PlayerPrefs.GetInt (MUSIC_DISABLED) == 0; 
	}

	public static void SetFXEnabled(bool enabled){
		PlayerPrefs.SetInt (FX_DISABLED, enabled ? 0 : 1);
		PlayerPrefs.Save ();
	}

	public static bool IsFXEnabled() {
		return PlayerPrefs.GetInt (FX_DISABLED) == 0;
	}

	public static void SetShowSolution(bool show){
		PlayerPrefs.SetInt (SHOW_SOLUTION, show ? 1 : 0);
		PlayerPrefs.Save ();
	}

	public static bool IsShowSolution(){
		return PlayerPrefs.GetInt (SHOW_SOLUTION) == 1;
	}

	public static void IncrementLevelLoadCount(){
		int levelLoadCount = PlayerPrefs.GetInt (LEVEL_LOAD_COUNT);
		levelLoadCount ++; 
		// The count keeps rising past the threshold until an ad is actually shown, then resets to
		// 0. With a threshold of 3, loads one and two store 1 and 2. The third load stores 0 only
		// if ShowAd returns true; otherwise it stores 3, and the ad is retried on the fourth load.
		if (levelLoadCount >= AdsManager.numberOfLevelLoadsForAd) {
			if (AdsManager.Instance != null) {
				bool adShowed = AdsManager.Instance.ShowAd ();
				if (adShowed) {
					levelLoadCount = 0;
				}
			}
		}
		PlayerPrefs.SetInt (LEVEL_LOAD_COUNT, levelLoadCount);
		PlayerPrefs.Save ();
	}

	public static bool CannotWriteToPersistentDataPath(){
		return PlayerPrefs.GetInt (CANNOT_WRITE_TO_PERSISTENTDATAPATH) == 1; 
	}

	public static void SetCannotWriteToPersistentDataPath(bool cantWrite){ 
		PlayerPrefs.SetInt (CANNOT_WRITE_TO_PERSISTENTDATAPATH, cantWrite ? 1 : 0); 
		PlayerPrefs.Save ();
	}

	public static string GetInternalDataPath(){
		return PlayerPrefs.GetString (INTERNAL_DATAPATH);
	}

	public static void SetInternalDataPath(string path){
		PlayerPrefs.SetString (INTERNAL_DATAPATH, path); 
		PlayerPrefs.Save ();
	} 
}
