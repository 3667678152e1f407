using System;
using UnityEngine;

public static class AndroidRotationLockUtil {
	/// <summary>
	/// Reads Android's accelerometer_rotation setting (1: the user lets the screen rotate). Where
	/// there is no Android the calls throw, and autorotation is allowed.
	/// </summary>
	public static bool AllowAutorotation () {
		try {
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity"))
			using (AndroidJavaObject resolver = activity.Call<AndroidJavaObject> ("getContentResolver"))
			using (AndroidJavaClass settings = new AndroidJavaClass ("android.provider.Settings$System")) {
				return settings.CallStatic<int> ("getInt", resolver, "accelerometer_rotation", 0) == 1;
			}
		} catch (Exception) {
			return true;
		}
	}
}
