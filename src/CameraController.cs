/*
 * Pans, zooms and animates a perspective camera over a level that lies on the y = 0 plane. Screen
 * points are raycast onto that plane to move between screen, viewport and world positions.
 * SetPosition with init set to true first initialises the camera through Start. It then centres
 * the view on the level area, nudges the camera so a given world point sits inside the viewport
 * margins, and can set up a level intro. LateUpdate then either plays the intro zoom or eases
 * toward targetPosition. Each frame the camera checks for a switch between portrait and landscape
 * and converts every FOV value when one happens.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour {

    [SerializeField] private LevelArea levelArea;

    /// <summary>
    /// Resting FOV that the intro ends on. It is converted with the other FOV values when the
    /// orientation changes.
    /// </summary>
    private float startFOV;

    /// <summary>
    /// The 10–30 range set in Start is in landscape terms. ConvertFOV rescales it when the screen
    /// goes portrait.
    /// </summary>
    private float minFOV;
    private float maxFOV;

    /// <summary>
    /// Doubled in portrait and halved again in landscape.
    /// </summary>
    private float zoomSpeed = 0.1f;
    private float lerpPositionSpeed = 5.0f;

    private float levelIntroDuration = 2.0f;

    private Vector2 viewportCenter = new Vector2(0.5f,0.5f);
    float viewPortMarginX;
    float viewPortMarginY;

    /// <summary>
    /// Both are computed once in Start from the screen size and are reciprocals of each other. For
    /// example, 1920×1080 gives 0.5625 and about 1.778.
    /// </summary>
    private float portraitAspect;
    private float landscapeAspect;

    private float introPositionSpeed;
    private float introFOVSpeed;

    bool lerpPosition;

    Vector3 targetPosition;

    Camera myCamera;
    Plane cameraPlane;
    Plane levelPlane;

    Transform transform;

    bool screenIsPortaitMode;
    ScreenOrientation currentScreenOrientation;
    /// <summary>
    /// Starts as landscape, so a device already in portrait at Start converts the landscape-tuned
    /// FOV values on the first check.
    /// </summary>
    ScreenOrientation previousScreenOrientation = ScreenOrientation.LandscapeLeft;

    /// <summary>
    /// Becomes true once GameManager.DoLevelIntro goes false, so this camera plays the intro at
    /// most once.
    /// </summary>
    bool introDone;
    Vector3 transformToTargetNormalized;

    void Start() {
        if (myCamera==null) {
            myCamera = GetComponent<Camera>();
            transform = gameObject.transform;
            cameraPlane = new Plane(transform.forward, transform.position);
            levelPlane = new Plane(Vector3.up, Vector3.zero);

            startFOV = myCamera.fieldOfView;
            

            minFOV = 10.0f;
            maxFOV = 30.0f;
            

            float maxRes = Mathf.Max(Screen.width, Screen.height);
            float minRes = Mathf.Min(Screen.width, Screen.height);

            portraitAspect = minRes / maxRes;
            landscapeAspect = maxRes / minRes;

            AdaptToScreenOrientation();
            UpdateViewportMargins();
        }
    }

    void LateUpdate() {

        AdaptToScreenOrientation();

        // During a level intro, the FOV narrows each frame and the position moves at a constant speed.
        // When the FOV reaches startFOV, both snap to their final values.
        if (GameManager.DoLevelIntro && !introDone) {

            if (GameManager.Instance.IsMainMenu()) {
                // The main menu eases the FOV and the position toward their targets by the same
                // fraction instead of moving linearly. The 0.05 tolerance below ends this ease.
                float introEase = 0.1f * introFOVSpeed * Time.deltaTime;
                myCamera.fieldOfView = Mathf.Lerp(myCamera.fieldOfView, startFOV, introEase);
                transform.position = Vector3.Lerp(transform.position, targetPosition, introEase);
            } else {
                myCamera.fieldOfView -= introFOVSpeed * Time.deltaTime;
                transform.position += transformToTargetNormalized * introPositionSpeed * Time.deltaTime;
            }

            // The FOV either overshoots below startFOV (linear path) or gets within 0.05 of it
            // (eased path). Either way both values snap to their targets and the global intro flag
            // is cleared.
            if (myCamera.fieldOfView < startFOV || Mathf.Abs(myCamera.fieldOfView - startFOV)<0.05f) {
                myCamera.fieldOfView = startFOV;
                transform.position = targetPosition;
                GameManager.DoLevelIntro = false;
            }

        } else {
            if(lerpPosition) {

                // This branch also runs when the intro flag is still set but this camera's intro
                // is already done. In that case it moves at the intro speed instead of the default
                // 5.
                lerpPositionSpeed = GameManager.DoLevelIntro ? introPositionSpeed : 5.0f;

                transform.position = Vector3.Lerp(transform.position,targetPosition,lerpPositionSpeed*Time.deltaTime);
                
                // A squared distance of 0.0001 means within 0.01 units, which ends the lerp so it
                // doesn't creep forever.
                if((transform.position-targetPosition).sqrMagnitude<0.0001f) {
                    lerpPosition = false;
                }
            }
        }

        if (!GameManager.DoLevelIntro && !introDone) {
            introDone = true;
        }
    }

    /// <summary>
    /// With init true, the camera starts from a view centred on the level area, then snaps so the
    /// given point is inside the margins. That snapped spot becomes the intro's target. With init
    /// false, the camera only sets targetPosition and LateUpdate eases toward it.
    /// </summary>
    public void SetPosition(Vector3 newPositionInWorld, bool init) {

        if (init) {
            // Start is guarded by a null check on myCamera, so calling it here and again from
            // Unity initialises only once.
            Start();
            transform.position = GetCameraPositionFocusedOnWorldPosition(levelArea.center);
            PutPositionInsideCameraMargins(newPositionInWorld, false);
            if(GameManager.DoLevelIntro || GameManager.Instance.IsMainMenu()) {
                if(SoundManager.Instance!=null && !GameManager.Instance.IsMainMenu()) {
                    SoundManager.Instance.PlayLevelIntro();
                }

                InitializeIntroVariables();
            }
        } else {
            PutPositionInsideCameraMargins(newPositionInWorld,true);
        }

    }

    /// <summary>
    /// Pans so the world point under the old screen position ends up under the new one. It does
    /// this by moving the camera by the difference between the two plane hits. Any running lerp is
    /// cancelled first so it does not fight the drag.
    /// </summary>
    public void MoveCamera(Vector3 oldMousePosition, Vector3 newMousePosition) {
        

        lerpPosition = false;

        Ray ray = myCamera.ScreenPointToRay(oldMousePosition);
        float hitDist;

        if (levelPlane.Raycast(ray, out hitDist)) {
            Vector3 initWorldPos = ray.GetPoint(hitDist);

            ray = myCamera.ScreenPointToRay(newMousePosition);
            if (levelPlane.Raycast(ray, out hitDist)) {
                Vector3 finalWorldPos = ray.GetPoint(hitDist);

                Vector3 target = transform.position + initWorldPos - finalWorldPos;

                // The forward ray is cast from the prospective camera position. The pan is applied
                // only if the point that ray hits stays within levelArea.radius of the centre;
                // otherwise the drag is ignored.
                ray.origin = target;
                ray.direction = transform.forward;
                if (levelPlane.Raycast(ray, out hitDist)) {
                    Vector3 newWorldPos = ray.GetPoint(hitDist);

                    if ((newWorldPos - levelArea.center).magnitude < levelArea.radius) {
                        transform.position += (initWorldPos - finalWorldPos);
                    }
                }
            }
        }
    }

    public void ApplyZoomDelta(float deltaZoom) {
        myCamera.fieldOfView += deltaZoom * zoomSpeed;
        myCamera.fieldOfView = Mathf.Clamp(myCamera.fieldOfView, minFOV, maxFOV);
        UpdateViewportMargins();
    }

    private void UpdateViewportMargins() {
        // The margin is a viewport fraction that shrinks as the FOV widens. For example, landscape
        // at FOV 20 gives 0.5 × 3 / 20 = 0.075, and portrait at FOV 50 gives 3 / 50 = 0.06.
        float margin = (screenIsPortaitMode ? 1f : 0.5f) * 3f / myCamera.fieldOfView;
        viewPortMarginX = margin;
        viewPortMarginY = margin;
    }

    /// <summary>
    /// Translates the camera by the offset between the plane point at screen centre and
    /// worldPosition, so the centre ray then lands on worldPosition when that point lies on the
    /// plane. If the centre ray misses the plane, the current position is returned unchanged.
    /// </summary>
    private Vector3 GetCameraPositionFocusedOnWorldPosition(Vector3 worldPosition) {
        Ray ray = myCamera.ScreenPointToRay(new Vector2(Screen.width/2f, Screen.height/2f));
        float hitDist;

        if (levelPlane.Raycast(ray, out hitDist)) {

            Vector3 currentWorldPos = ray.GetPoint(hitDist);

            

            return transform.position + worldPosition - currentWorldPos;
        } else {
            return transform.position;
        }
    }

    private void AdaptToScreenOrientation()
    {
        currentScreenOrientation = Screen.orientation;
        // Only a change between a portrait value and a landscape value triggers a conversion. Any
        // other change, such as to or from a face-up value, just records the new orientation.
        if (currentScreenOrientation != previousScreenOrientation)
        {
            if ((currentScreenOrientation == ScreenOrientation.Portrait || currentScreenOrientation == ScreenOrientation.PortraitUpsideDown) &&
                (previousScreenOrientation == ScreenOrientation.LandscapeRight || previousScreenOrientation == ScreenOrientation.LandscapeLeft))
            {
                screenIsPortaitMode = true;

                startFOV = ConvertFOV(true, startFOV);
                myCamera.fieldOfView = ConvertFOV(true, myCamera.fieldOfView);
                zoomSpeed = 2 * zoomSpeed;

                minFOV = ConvertFOV(true, minFOV);
                maxFOV = ConvertFOV(true, maxFOV);

                UpdateViewportMargins();
            }
            else if ((currentScreenOrientation == ScreenOrientation.LandscapeRight || currentScreenOrientation == ScreenOrientation.LandscapeLeft) &&
                (previousScreenOrientation == ScreenOrientation.Portrait || previousScreenOrientation == ScreenOrientation.PortraitUpsideDown))
            {
                screenIsPortaitMode = false;

                startFOV = ConvertFOV(false, startFOV);
                myCamera.fieldOfView = ConvertFOV(false, myCamera.fieldOfView);
                zoomSpeed = zoomSpeed / 2;

                minFOV = ConvertFOV(false, minFOV);
                maxFOV = ConvertFOV(false, maxFOV);

                UpdateViewportMargins();
            }

            previousScreenOrientation = currentScreenOrientation;
        }
    }

    /// <summary>
    /// The current position, already adjusted for the margins, becomes the target, and the camera
    /// jumps back to the level-centre view. The FOV is widened by 3, or by 2 on the main menu. The
    /// speeds are set so a linear move finishes in the intro duration. For example, startFOV 20
    /// becomes 60, and FOV speed is (60 − 20) / 2 = 20 degrees per second.
    /// </summary>
    void InitializeIntroVariables() {
        targetPosition = transform.position;
        transform.position = GetCameraPositionFocusedOnWorldPosition(levelArea.center);

        float durationInIntro = levelIntroDuration;
        float factorOfZoomTarget = 3f;
        if (GameManager.Instance.IsMainMenu()) {
            durationInIntro = 4f;
            factorOfZoomTarget = 2f;
        }

        myCamera.fieldOfView *= factorOfZoomTarget;
        introFOVSpeed = (myCamera.fieldOfView - startFOV) / durationInIntro;

        transformToTargetNormalized = (targetPosition - transform.position).normalized;

        introPositionSpeed = ((transform.position - targetPosition).magnitude) / durationInIntro;
    }

    /// <summary>
    /// Finds how far the point's viewport position overshoots the margin band and shifts the view
    /// by that amount. For example, with margin 0.075 and x at 0.95, the clamp gives 0.925, so the
    /// overshoot is 0.025 and the sample x is 0.525. If the point is already inside the band, the
    /// sample is the centre and nothing moves.
    /// </summary>
    void PutPositionInsideCameraMargins(Vector3 newPositionInWorld, bool lerp) {

        Ray ray = myCamera.ScreenPointToRay(new Vector2(Screen.width/2f,Screen.height/2f));
        float hitDist;

        if(levelPlane.Raycast(ray,out hitDist)) {

            Vector3 currentWorldPos = ray.GetPoint(hitDist);

            Vector2 newPosInViewPort = myCamera.WorldToViewportPoint(newPositionInWorld);

            Vector2 newClampedPosInViewPort;
            newClampedPosInViewPort.x = Mathf.Clamp(newPosInViewPort.x, viewPortMarginX, 1-viewPortMarginX);
            newClampedPosInViewPort.y = Mathf.Clamp(newPosInViewPort.y, viewPortMarginY, 1 - viewPortMarginY);

            // The screen centre plus the overshoot marks where the view centre must move to pull
            // the point back onto the margin edge.
            Vector2 delta = viewportCenter + newPosInViewPort - newClampedPosInViewPort;

            ray = myCamera.ScreenPointToRay(new Vector2(Screen.width*delta.x,Screen.height*delta.y));

            if (levelPlane.Raycast(ray, out hitDist)) {

                Vector3 newWorldPos = ray.GetPoint(hitDist);

                if(lerp) {
                    targetPosition = transform.position + newWorldPos - currentWorldPos;
                } else {
                    transform.position = transform.position + newWorldPos - currentWorldPos;
                }
                
                lerpPositionSpeed = 5.0f;
                lerpPosition = lerp;

            }
        }
    }



    /// <summary>
    /// Rescales so the portrait's narrow side sees what the landscape's narrow side saw. The
    /// tangent of the half-angle is multiplied by landscapeAspect going to portrait, and divided by
    /// it going back. For example, with aspect 1.778 a landscape FOV of 30 becomes 2·atan(0.268 ×
    /// 1.778), which is about 50.9.
    /// </summary>
    float ConvertFOV(bool fromLandscape, float fov)
    {
        float result = fov;
        if (fromLandscape)
        {
            float high = Mathf.Sqrt(landscapeAspect) * Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
            result = 2.0f * Mathf.Atan(high / Mathf.Sqrt(portraitAspect)) * Mathf.Rad2Deg;
        } else
        {
            float high = Mathf.Sqrt(portraitAspect) * Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f);
            result = 2.0f * Mathf.Atan(high / Mathf.Sqrt(landscapeAspect)) * Mathf.Rad2Deg;
        }

        return result;
    }
    
}
