/*
 * Shows Unity Ads video placements and reports each outcome to Fabric Answers as a custom event. A
 * finished rewarded video turns on the show-solution preference and reloads the active level.
 * Awake stores the component in the static Instance, so other code calls the ads through whichever
 * AdsManager woke last.
 */
using Fabric.Answers;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class AdsManager : MonoBehaviour
{
    public static AdsManager Instance;

    [HideInInspector]
    public const int numberOfLevelLoadsForAd = 20;



    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Returns true only when the "video" placement was ready and Show was called. On false nothing
    /// is shown and no result callback fires, so the caller can carry on without an ad.
    /// </summary>
    public bool ShowAd() {
        if (Advertisement.IsReady("video")) {
            var options = new ShowOptions();
            options.resultCallback = HandleShowResultAd;
            Advertisement.Show("video", options);

            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Does nothing when "rewardedVideo" is not ready, and gives the caller no result.
    /// </summary>
    public void ShowRewardedAd() {
        if (Advertisement.IsReady("rewardedVideo")) {
            var options = new ShowOptions();
            options.resultCallback = HandleShowResultRewardedAd;
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResultAd(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                Answers.LogCustom("Ad viewed", null);
                break;
            case ShowResult.Skipped:
                Answers.LogCustom("Ad skipped", null);
                break;
            case ShowResult.Failed:
                Answers.LogCustom("Ad failed", null);
                break;
        }
    }

    void HandleShowResultRewardedAd(ShowResult result) {
        switch (result) {
            case ShowResult.Finished:
                // The active scene's build index is used both for the analytics event and to
                // reload the same level.
                int lvl = SceneManager.GetActiveScene().buildIndex;
                Answers.LogCustom("Rewarded Ad viewed", new Dictionary<string, object>() { { "Level", lvl } });
                PlayerPreferences.SetShowSolution(true);
                GameManager.Instance.LoadLevel(lvl, 0.25f);
                break;
            // A skipped rewarded video grants nothing and logs nothing.
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                Answers.LogCustom("Rewarded Ad failed", null);
                break;
        }
    }
}
