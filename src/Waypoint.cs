/*
 * Represents one grid node of a level. It keeps links to up to four neighbours, at most one
 * character, and optional attached switches, a collectible and a rotate piece.
 * SetWaypointConnection and Disconnect keep each link symmetric on both waypoints and update the
 * connector lines on both. Breakable waypoints count hits down to zero, then cut every link and
 * drop their character. Moving a waypoint carries its attached objects and character with it.
 * ExecuteInEditMode lets Awake and gizmos run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Waypoint : MonoBehaviour
{
    public Switch floorSwitchPrefab;
    public Switch manualSwitchPrefab;
    public RotateWaypoint rotateWaypointPrefab;
    public CharacterGenerator characterGeneratorPrefab;
    public Collectible collectiblePrefab;

    private Transform switchesFolder=null;
    private Transform collectiblesFolder = null;

    [HideInInspector]
    public WaypointConnectors waypointConnectors;
    public Waypoint waypointUp;
    public Waypoint waypointDown;
    public Waypoint waypointRight;
    public Waypoint waypointLeft;
    public Collectible collectible;
    public Switch floorSwitch;
    public Switch manualSwitch;
    public RotateWaypoint rotateWaypoint;

    public bool isTheGoal;

    /// <summary>
    /// int.MaxValue marks an unbreakable waypoint. Any other value is hits remaining, and
    /// UpdateVisuals has cracked variants for 2, 1 and 0.
    /// </summary>
    public int hitPoints = int.MaxValue;

    public Character characterOnWaypoint;
    Vector3 optionalMoveDestination = Vector3.one;

    [SerializeField] private GameObject normal;
    [SerializeField] private GameObject break1;
    [SerializeField] private GameObject break2;
    [SerializeField] private GameObject break3;
    [SerializeField] private ParticleSystem columnBreakParticles;



    
   


    private void Awake() {
        waypointConnectors = GetComponent<WaypointConnectors>();
        // Seeding from the name makes each waypoint's rotation depend on its name rather than on
        // load order. It also reseeds the shared UnityEngine.Random state for later callers.
        Random.InitState(name.GetHashCode());
        int index = Random.Range(0, 4);
        normal.transform.rotation = Quaternion.Euler(0, index * 90, 0);
        break1.transform.rotation = Quaternion.Euler(0, index * 90, 0);
        break2.transform.rotation = Quaternion.Euler(0, index * 90, 0);
        break3.transform.rotation = Quaternion.Euler(0, index * 90, 0);


        // Gives an attached rotate piece a back-reference to the waypoint it sits on.
        if (rotateWaypoint!=null) {
            rotateWaypoint.targetWaypoint = this;
        }
        UpdateVisuals();
    }

    private void OnDrawGizmos() {
        if (isTheGoal) {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube(transform.position, new Vector3(1f, 0.5f, 1f));
        }
    }

    /// <summary>
    /// Attached objects are placed exactly at newPos. An enemy standing here is told about the move
    /// only when recalculateEnemiesNextWpt is true.
    /// </summary>
    public void UpdateWaypointPos(Vector3 newPos, bool recalculateEnemiesNextWpt) {
        
        transform.position = newPos;

        if (floorSwitch != null) {
            floorSwitch.transform.position = newPos;
        }

        if (manualSwitch != null) {
            manualSwitch.transform.position = newPos;
        }

        if (rotateWaypoint != null) {
            rotateWaypoint.transform.position = newPos;
        }

        if (collectible != null) {
            collectible.transform.position = newPos;
        }

        if (characterOnWaypoint != null) {
            characterOnWaypoint.transform.position = newPos;

            if (recalculateEnemiesNextWpt) {
                BasicEnemy enemy = characterOnWaypoint.GetComponent<BasicEnemy>();
                if (enemy != null) {
                    enemy.WaypointMoved();
                }
            }

        }
    }


    public bool IsBreakable() {
        return hitPoints!=int.MaxValue;
    }

    public void Break() {
        if (IsBreakable()) {
            hitPoints--;

            if (columnBreakParticles != null) {
                columnBreakParticles.Play();
                SoundManager.Instance.PlayBlockBreaking(transform.position, hitPoints);
            }
            // The visual swap is delayed by 0.05 seconds divided by the game speed multiplier. At
            // multiplier 2, for example, the swap happens after 0.025 seconds.
            Invoke("UpdateVisuals", 0.05f / GameManager.GetGameSpeedMultiplier());

            // On the last hit, highlights are cleared and all links are cut before the character
            // falls. The centre piece is then hidden.
            if (hitPoints<=0) {
                UnHighlightAll();
                Disconnect();
                KillCharacterByFall();
                waypointConnectors.center.SetActive(false);
            }
        }
    }

    public void HighlightEnemy(Player player) {
        if (characterOnWaypoint!=null && characterOnWaypoint.IsEnemy() && characterOnWaypoint.CanBeKilledBy(player)) {
            characterOnWaypoint.Highlight(true);
        }
    }

    public void UnHighlightAll() {
        if (manualSwitch != null) {
            manualSwitch.Highlight(false);
        }

        if (characterOnWaypoint!=null && characterOnWaypoint.IsEnemy()) {
            characterOnWaypoint.Highlight(false);
        }
    }

    /// <summary>
    /// For each neighbour, clears the back-link to this waypoint and its connector line, then drops
    /// this side's reference. Its own lines were already hidden by DisconnectAll.
    /// </summary>
    public void Disconnect() {
        waypointConnectors.DisconnectAll();
        if(waypointUp!=null) {
            waypointUp.waypointDown = null;
            waypointUp.waypointConnectors.Disconnect(Direction.Down);
            waypointUp = null;
        }
        if (waypointDown != null) {
            waypointDown.waypointUp = null;
            waypointDown.waypointConnectors.Disconnect(Direction.Up);
            waypointDown = null;
        }
        if (waypointRight != null) {
            waypointRight.waypointLeft = null;
            waypointRight.waypointConnectors.Disconnect(Direction.Left);
            waypointRight = null;
        }
        if (waypointLeft != null) {
            waypointLeft.waypointRight = null;
            waypointLeft.waypointConnectors.Disconnect(Direction.Right);
            waypointLeft = null;
        }
    }

    /// <summary>
    /// The first character assigned stays. A later one is ignored, with a log message only in play
    /// mode.
    /// </summary>
    public void SetCharacter(Character character) {
        if (characterOnWaypoint == null) {
            characterOnWaypoint = character;
        } else if(Application.isPlaying) {
            Debug.Log("Trying to set a character on a waypoint with a character: "+name);
        }
    }

    public void RemoveCharacter(bool killedLongDistance=false) {
        characterOnWaypoint = null;

        if(floorSwitch!=null) {

            // The floor switch fires when the character leaves, unless GameManager reports a
            // character heading here. A long-distance kill makes it fire regardless.
            if (killedLongDistance || !GameManager.Instance.IsCharacterGoingTo(this))
            {
                floorSwitch.Activate();
            }
        }

    }

    public bool HasAPlayerOnIt() {
        return characterOnWaypoint != null && !characterOnWaypoint.IsEnemy();
    }

    public Player GetPlayerOnIt() {
        if (HasAPlayerOnIt()) {
            return characterOnWaypoint.GetComponent<Player>();
        }
        return null;
    }

    public bool CharacterCanBeKilledBy(Player player) {
        return characterOnWaypoint != null && characterOnWaypoint.IsEnemy() && characterOnWaypoint.CanBeKilledBy(player);
    }

    public bool HasOtherPlayerOnIt(Player currentPlayer) {
        return HasAPlayerOnIt() && characterOnWaypoint != currentPlayer;
    }

    public void KillCharacterByFall() {
        if (characterOnWaypoint != null) {
            characterOnWaypoint.Fall();
        }
    }

    public bool IsNeighbour(Waypoint otherWaypoint) {
        return otherWaypoint == waypointUp || otherWaypoint == waypointDown || otherWaypoint == waypointRight || otherWaypoint == waypointLeft;
    }

    public bool CharacterCanGo(Character character) {
        return characterOnWaypoint == null || characterOnWaypoint == character || characterOnWaypoint.IsDead();
    }

    /// <summary>
    /// Positions are compared exactly. Equal x with this z not greater gives Up, which includes
    /// identical positions. Unaligned waypoints log an error and also return Up.
    /// </summary>
    public Direction GetDirectionToWaypointInStraightLine(Waypoint otherWaypoint) {
        Direction dir = Direction.Up;
        if (transform.position.x == otherWaypoint.transform.position.x) {
            if (transform.position.z > otherWaypoint.transform.position.z) {
                dir = Direction.Down;
            }
        } else if (transform.position.z == otherWaypoint.transform.position.z) {
            if (transform.position.x > otherWaypoint.transform.position.x) {
                dir = Direction.Left;
            } else {
                dir = Direction.Right;
            }
        } else {
            Debug.LogError("The waypoints were not aligned. "+transform.position+" "+otherWaypoint.transform.position);
        }

        return dir;
    }

    public bool IsConnectedInStraightLine(Waypoint otherWaypoint) {
        if (otherWaypoint == null) {
            return false;
        }

        if (transform.position.x != otherWaypoint.transform.position.x && transform.position.z != otherWaypoint.transform.position.z) {
            return false;
        }

        Direction dir = GetDirectionToWaypointInStraightLine(otherWaypoint);

        // The step count is the rounded Manhattan distance, which assumes neighbours are one unit
        // apart. For example, (0,0) to (0,3) walks three Up links.
        int numWaypointsToLook = Mathf.RoundToInt(Mathf.Abs(transform.position.x - otherWaypoint.transform.position.x) + Mathf.Abs(transform.position.z - otherWaypoint.transform.position.z));

        bool isConnected = true;
        Waypoint currentWaypoint = this;
        // Zero steps, as with the same position, leaves isConnected true.
        for (int i = 0; i < numWaypointsToLook; i++) {
            Waypoint neighbour = currentWaypoint.GetConnectedWaypoint(dir);
            if (neighbour == null) {
                isConnected = false;
                break;
            }
            currentWaypoint = neighbour;
        }

        return isConnected;
    }

    public Waypoint GetConnectedWaypoint(Direction dir)
    {
        // Up is the result for any direction not matched below.
        Waypoint result = waypointUp;
        if (dir == Direction.Down)
        {
            result = waypointDown;
        }
        else if (dir == Direction.Right)
        {
            result = waypointRight;
        }
        else if (dir == Direction.Left)
        {
            result = waypointLeft;
        }

        return result;
    }

    /// <summary>
    /// The neighbour must be non-null. Any earlier neighbour in that direction keeps its own
    /// back-link to this waypoint.
    /// </summary>
    public void SetWaypointConnection(Waypoint neighbour, Direction dir) {
        switch (dir)
        {
            case Direction.Up:
                waypointUp = neighbour;
                waypointUp.waypointDown = this;
                waypointConnectors.Connect(Direction.Up);
                waypointUp.waypointConnectors.Connect(Direction.Down);
                break;
            case Direction.Down:
                waypointDown = neighbour;
                waypointDown.waypointUp = this;
                waypointConnectors.Connect(Direction.Down);
                waypointDown.waypointConnectors.Connect(Direction.Up);
                break;
            case Direction.Right:
                waypointRight = neighbour;
                waypointRight.waypointLeft = this;
                waypointConnectors.Connect(Direction.Right);
                waypointRight.waypointConnectors.Connect(Direction.Left);
                break;
            case Direction.Left:
                waypointLeft = neighbour;
                waypointLeft.waypointRight = this;
                waypointConnectors.Connect(Direction.Left);
                waypointLeft.waypointConnectors.Connect(Direction.Right);
                break;
        }
    }

    /// <summary>
    /// Shows the intact model for unbreakable waypoints and a cracked variant for 2, 1 or 0 hits
    /// left.
    /// </summary>
    void UpdateVisuals() {
        normal.SetActive(hitPoints == int.MaxValue);
        break1.SetActive(hitPoints == 2);
        break2.SetActive(hitPoints == 1);
        break3.SetActive(hitPoints == 0);
    }
}
