/*
 * Turns mouse and touch input into camera panning, pinch zoom, a decaying drift after a drag, and
 * tile taps sent to GameManager.MovePlayer. Update checks its cases in a fixed order and returns
 * after the first that applies: level cleared, menu or intro, player-locator flag, drift,
 * two-finger pinch, then press, release or drag. A press that travels further than
 * minMouseMovement becomes a camera drag, and its release starts the drift instead of counting as
 * a tap.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    Plane plane;
    Vector3 previousMousePosition;
    Vector3 startMousePosition;
    Vector3 newMousePosition;
    Vector3 mouseMovement;
    float minMouseMovement;
    float timeAtButtonUp;

    CameraController cameraController;
    bool cameraMoved;
    bool doubleTouch;

    void Start()
    {
        plane = new Plane(Vector3.up, Vector3.zero);
        cameraController = Camera.main.GetComponent<CameraController>();
        // Drag threshold scales with the screen, e.g. a 1080-pixel-wide screen gives 10.8 pixels.
        minMouseMovement = 0.01f * Screen.width;
    }

    void Update()
    {
        if (GameManager.Instance.levelCleared) return;

        if (GameManager.Instance.menuOpen || GameManager.DoLevelIntro)
        {
            // Keeping both positions pinned to the cursor while input is blocked stops the camera
            // jumping once input resumes.
            previousMousePosition = startMousePosition = Input.mousePosition;
            return;
        }

        if (GameManager.Instance.usedPlayerLocator)
        {
            GameManager.Instance.usedPlayerLocator = false;//CAR change scene entre le button up et le button down
            return;
        }

        // Drift after release: the last drag delta is divided each frame by 1.15 times the square
        // root of (seconds since release + 1), e.g. 1.15 right after release and 2.3 three seconds
        // later, until its squared length falls to the threshold.
        if (!Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0) && mouseMovement.sqrMagnitude > minMouseMovement)
        {
            mouseMovement = mouseMovement / (1.15f * Mathf.Sqrt(Time.time + 1f - timeAtButtonUp));
            cameraController.MoveCamera(previousMousePosition, previousMousePosition + mouseMovement);
            previousMousePosition = previousMousePosition + mouseMovement;
            return;
        }

        if (Input.touchCount == 2)
        {
            mouseMovement = Vector3.zero;
            // After a pinch, the next single-touch frame is handled like a fresh press so the pan
            // does not jump from the old finger position; that press counts as moved, so its
            // release is no tap.
            if (!doubleTouch) doubleTouch = true;
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // A finger's position one frame earlier is its current position minus its delta.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Positive when the fingers come closer, e.g. a previous gap of 200 and a current gap
            // of 180 pass 20 to the zoom.
            float deltaMagnitudeDiff = (prevTouchDeltaMag - touchDeltaMag);
            cameraController.ApplyZoomDelta(deltaMagnitudeDiff);
            return;
        }

        if (Input.GetMouseButtonDown(0) || doubleTouch)
        {
            previousMousePosition = startMousePosition = Input.mousePosition;
            cameraMoved = !Input.GetMouseButtonDown(0);
            doubleTouch = false;
            mouseMovement = Vector3.zero;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // Only a press that never became a drag counts as a tap.
            if (!cameraMoved)
            {
                //CHOP LA POSITION DE LA SOURIS SUR LAINE 3D ET FAIRE MOVE LE JOUEUR SI LA POSITION EST UN WP ADJACENT
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                float rayDistanceToPlane;
                if (plane.Raycast(ray, out rayDistanceToPlane))
                {
                    Vector3 dest = ray.GetPoint(rayDistanceToPlane);
                    // A tap replaces any queued destination; MovePlayer may queue a new one.
                    GameManager.Instance.ResetTargetDestination();
                    // Waypoints are matched by exact position, so the hit point is snapped to
                    // whole units, e.g. (2.4, 0, -0.6) becomes (2, 0, -1).
                    dest.x = Mathf.Round(dest.x);
                    dest.y = Mathf.Round(dest.y);
                    dest.z = Mathf.Round(dest.z);
                    GameManager.Instance.MovePlayer(dest);
                    if (LevelSolutionManager.Instance.isRecording)
                        LevelSolutionManager.Instance.AddStepToSolution(dest);
                }
            }
            else
            {
                // Starts the clock that the drift decay reads.
                timeAtButtonUp = Time.time;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            newMousePosition = Input.mousePosition;

            // An unmoved cursor zeroes the stored delta, so pausing before release leaves no
            // drift.
            if (newMousePosition != previousMousePosition)//bouger la souris après le SetPosition a (0,0,0)
            {
                //ON deplace la camera
                if (cameraMoved || ((newMousePosition - startMousePosition).magnitude > minMouseMovement))
                {
                    // The last frame's delta is kept for the drift after release.
                    mouseMovement = newMousePosition - previousMousePosition;

                    cameraController.MoveCamera(previousMousePosition, newMousePosition);

                    if (!cameraMoved)
                    {
                        cameraMoved = true;
                    }
                }

                previousMousePosition = newMousePosition;
            }
            else mouseMovement = Vector3.zero;
        }
    }
}
