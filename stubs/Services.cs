// Stand-ins for two outside services the game calls: Unity Ads (UnityEngine.Advertisements) and
// Fabric's Answers analytics (Fabric.Answers). No ad is shown and nothing is sent: an ad is
// always ready and runs to Finished unless a test's own call sets another result; analytics
// events are written to the log.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// <summary>What the next ads end with; only a test sets it.</summary>
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady(string placementId) => true;

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("ad: " + placementId + " " + result);
			options?.resultCallback?.Invoke(result);
		}
	}
}

namespace Fabric.Answers
{
	public static class Answers
	{
		static string Attributes(Dictionary<string, object> custom) =>
			custom == null ? "" : " " + string.Join(", ", custom.Select(p => p.Key + "=" + p.Value));

		public static void LogLevelStart(string levelName, Dictionary<string, object> customAttributes = null) =>
			Debug.Log("analytics: level start " + levelName + Attributes(customAttributes));

		public static void LogLevelEnd(string levelName, Dictionary<string, object> customAttributes = null) =>
			Debug.Log("analytics: level end " + levelName + Attributes(customAttributes));

		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null) =>
			Debug.Log("analytics: " + eventName + Attributes(customAttributes));
	}
}
