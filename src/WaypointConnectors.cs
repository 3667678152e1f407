/*
 * Shows or hides the four line objects that draw a waypoint's links. After every change, it
 * mirrors the line states onto a WaypointConnectors found under the waypoint's floor switch, when
 * one exists, so the switch shows the same connections. Waypoint drives it through Connect,
 * Disconnect and DisconnectAll, one direction or all at a time. Directions outside the four cases
 * leave the lines unchanged but still trigger the mirror.
 */
using UnityEngine;

public class WaypointConnectors : MonoBehaviour {
    public GameObject center;

    public GameObject lineUp;
    public GameObject lineDown;
    public GameObject lineRight;
    public GameObject lineLeft;

    public GameObject moveDirection;

    /// <summary>
    /// Cached mirror target, which stays null when the waypoint has no floor switch.
    /// </summary>
    WaypointConnectors relatedConnector;

    public void DisconnectAll() {
        lineUp.SetActive(false);
        lineDown.SetActive(false);
        lineRight.SetActive(false);
        lineLeft.SetActive(false);
        FindRelatedConnector();
        if(relatedConnector!=null) {
            relatedConnector.Copy(this);
        }
    }

    public void Connect(Direction dir) {
        switch (dir) {
            case Direction.Up:
                lineUp.SetActive(true);
                break;
            case Direction.Down:
                lineDown.SetActive(true);
                break;
            case Direction.Right:
                lineRight.SetActive(true);
                break;
            case Direction.Left:
                lineLeft.SetActive(true);
                break;
            default:
                break;
        }
        FindRelatedConnector();
        if (relatedConnector != null) {
            relatedConnector.Copy(this);
        }
    }

    public void Disconnect(Direction dir) {
        switch (dir) {
            case Direction.Up:
                lineUp.SetActive(false);
                break;
            case Direction.Down:
                lineDown.SetActive(false);
                break;
            case Direction.Right:
                lineRight.SetActive(false);
                break;
            case Direction.Left:
                lineLeft.SetActive(false);
                break;
            default:
                break;
        }
        FindRelatedConnector();
        if (relatedConnector != null) {
            relatedConnector.Copy(this);
        }
    }

    /// <summary>
    /// Copies only the four line states. The center and moveDirection objects are not mirrored.
    /// </summary>
    public void Copy(WaypointConnectors connectors) {
        lineUp.SetActive(connectors.lineUp.activeSelf);
        lineDown.SetActive(connectors.lineDown.activeSelf);
        lineRight.SetActive(connectors.lineRight.activeSelf);
        lineLeft.SetActive(connectors.lineLeft.activeSelf);
    }

    /// <summary>
    /// The lookup is retried on each call until it finds something, so a floor switch assigned
    /// later is still picked up. After that the cached result is reused.
    /// </summary>
    void FindRelatedConnector() {
        if(relatedConnector==null) {
            Waypoint myWaypoint = GetComponent<Waypoint>();
            if(myWaypoint!=null) {
                Switch fSwitch = myWaypoint.floorSwitch;
                if(fSwitch!=null) {
                    relatedConnector = fSwitch.GetComponentInChildren<WaypointConnectors>();
                }
            }
        }
    }
}
