/*
 * Applies the device's rotation setting to the screen. Portrait is always allowed, while
 * upside-down portrait and both landscapes follow AndroidRotationLockUtil.AllowAutorotation. It
 * runs on Awake and again when the app regains focus or resumes, so a change made while away takes
 * effect.
 */
using UnityEngine;

public class RotationLockTester : MonoBehaviour
{
    private void Awake()
    {
        InitLandscapeSupport();
    }

    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            InitLandscapeSupport();
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            InitLandscapeSupport();
        }
    }

    private void InitLandscapeSupport()
    {
        bool landscapeSupported = AndroidRotationLockUtil.AllowAutorotation();

        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = landscapeSupported;
        Screen.autorotateToLandscapeLeft = landscapeSupported;
        Screen.autorotateToLandscapeRight = landscapeSupported;

        // If landscape is not allowed but the screen is landscape, it is forced to portrait;
        // otherwise AutoRotation turns among the orientations enabled above.
        if (!landscapeSupported
            && (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight))
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
        else
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }
}
