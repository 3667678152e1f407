using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fabric.Answers;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public const float GameSpeed = 5f;
    public static float GameSpeedMultiplier = 1f;
    public static bool DoLevelIntro;
    [HideInInspector]
    public bool levelCleared; // is the level cleared (happens when the player leave the level)

    [SerializeField]
    private ScreenFader screenFader;
    [SerializeField]
    private Animator playerDestinationAnim;
    /// <summary>
    /// Vector3.one marks "no destination", so a waypoint placed exactly at (1,1,1) can never be a
    /// target destination.
    /// </summary>
    private Vector3 targetDestination = Vector3.one; // vector one : no destination
    private Player player; // may be changed if you switch characters during the level
    private GameObject[] enemiesGameObjects;
    private BasicEnemy[] enemies;
    private GameObject[] waypointsGameObjects;
    private Waypoint[] waypoints;
    [HideInInspector]
    public bool menuOpen;
    private bool playerMoved;
    private bool playerIsDead;
    private bool levelHasEnemies;
    /// <summary>
    /// Counts movements still in progress; player clicks and the end-of-turn logic wait until it
    /// drops back to zero.
    /// </summary>
    private int elementOrEnemyMoving; // elements include traps and floor switch but not manual switch, enemies and player
    private CameraController cameraController;
    [HideInInspector]
    public bool usedPlayerLocator;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Screen.fullScreen = false;

        Instance = this;
        cameraController = Camera.main.GetComponent<CameraController>();

        // Find waypoints and create an array of all of them to optimize execution (no need to do this later)
        waypointsGameObjects = GameObject.FindGameObjectsWithTag("Waypoint");
        waypoints = new Waypoint[waypointsGameObjects.Length];
        int count = waypointsGameObjects.Length;
        for (int i = 0; i < count; i++)
        {
            waypoints[i] = waypointsGameObjects[i].GetComponent<Waypoint>();
        }

        // Same as waypoints
        enemiesGameObjects = GameObject.FindGameObjectsWithTag("Enemy");
        enemies = new BasicEnemy[enemiesGameObjects.Length];
        count = enemiesGameObjects.Length;
        for (int i = 0; i < count; i++)
        {
            enemies[i] = enemiesGameObjects[i].GetComponent<BasicEnemy>();
        }
        // Computed once here; enemies added to the scene later are not counted.
        levelHasEnemies = (count != 0);

        GameObject[] playerGameObjects = GameObject.FindGameObjectsWithTag("Player");
        count = playerGameObjects.Length;
        if (count == 0)
        {
            Debug.LogWarning("No Player found in the scene");
        }
        else if (count == 1)
        {
            player = playerGameObjects[0].GetComponent<Player>();
        }
        else
        {
            Player tmp;
            for (int i = 0; i < count; i++)
            {
                tmp = playerGameObjects[i].GetComponent<Player>();
                // With several players, the first one flagged isStartHero is used; if none is
                // flagged, player stays null and later calls on it will throw.
                if (tmp.isStartHero)
                {
                    player = tmp;
                    break;
                }
            }
            if(player == null)
            {
                Debug.LogError("No player defined as the starting hero");
            }
        }

		// Positions the camera without smoothing so the level opens centred on the starting hero.
		if(player != null){
			SetCameraPosition(player.transform.position, true);
		}
		}

    /// <summary>
    /// Si la destination est defini : le joueur va jusqu'au waypoint destination en priorité
    /// si il se deplace pour la cible et qu'il arrive sur le waypoint cible, la cible est toujours défini et c'est tjrs la destination
    /// SI LE JOUEUR SE DEPLACE et que la destination n'est pas sur son chemin, la destination est reset
    /// apres chaque mouvement du joueur, puis des ennemis un nouveau click sera pris en compte
    /// </summary>

    private void Start()
    {
        // Build index 0 is the main menu, which has no hero to highlight and plays the intro
        // instead.
        if (IsMainMenu())
        {
            SoundManager.Instance.PlayGameIntro();
            DoLevelIntro = true;
        }
        else
        {
            player.Highlight(true);
            HighlightInteractableElements();
        }
    }

    /// <summary>
    /// load the level "buildIndex" after "timeToLoadLevel" seconds
    /// </summary>
    /// <param name="buildIndex"></param>
    /// <param name="timeToLoadLevel"></param>
    public void LoadLevel(int buildIndex, float timeToLoadLevel)
    {
		// An index outside the build settings falls back to the menu scene and skips the intro;
		// only real levels (index above 0) are logged and counted.
		if (buildIndex < 0 || buildIndex >= SceneManager.sceneCountInBuildSettings) { // Si le buildIndex n'existe pas on retourne au niveau 0
			DoLevelIntro = false;
			buildIndex = 0;
		} else if(buildIndex > 0) {
			Answers.LogLevelStart("Level " + buildIndex, null);
			PlayerPreferences.IncrementLevelLoadCount();
		}
		// Divides by the speed multiplier so the fade and the load delay in LoadLevelCo finish
		// together; a multiplier of 2 halves both.
		screenFader.Fade(1f, timeToLoadLevel / GameSpeedMultiplier, 0f);
        StartCoroutine(LoadLevelCo(buildIndex, timeToLoadLevel));
    }

    /// <summary>
    /// Move the action dealing enemies + kill the player if possible (function called after the player moved)
    /// </summary>
    /// <returns>true if an enemy made an action, false otherwise</returns>
    public bool MoveEnemies()
    {
        // Enemies that can step now move first, repeating until a pass moves none, because one
        // enemy moving can free the next waypoint for another. Each enemy moves at most once here.
        List<BasicEnemy> enemiesMoved = new List<BasicEnemy>();
        int count;
        do
        {
            count = 0;
            // Re-sorted on each pass so followers act before the rest, then from lowest x and
            // lowest z.
            Array.Sort(enemies, CompareEnemiesPosition);
            foreach (BasicEnemy enemy in enemies)
            {
                if (enemy.gameObject.activeSelf && !enemy.IsDead() && !enemiesMoved.Contains(enemy) && enemy.CanMoveToNextWaypoint())
                {
                    count++;
                    enemiesMoved.Add(enemy);
                    enemy.Move();
                } // move the action dealing enemies if possible
            }
        } while (count != 0);
        // Active enemies that could not advance still get Move() called, even when dead.
        foreach (BasicEnemy enemyNotMoved in enemies)
        {
            if(enemyNotMoved.gameObject.activeSelf && !enemiesMoved.Contains(enemyNotMoved))
            {
                enemyNotMoved.Move();
            }
        } //move the remaining not moved enemies

        // Only the first group counts as having acted; enemies moved in the second loop do not
        // change the result.
        return (enemiesMoved.Count != 0);
    }

    /// <summary>
    /// Move the player to the destination if possible (is used by the InputManager when the player click on a tile)
    /// </summary>
    /// <param name="destination"></param>
    public void MovePlayer(Vector3 destination)
    {
        if (playerIsDead) return;
        Waypoint waypointDestination = GetWaypointAtPos(destination);

        // Tapping a tile that holds another hero switches to that hero, even while something is
        // still moving.
        if (waypointDestination != null && waypointDestination.HasOtherPlayerOnIt(player))
        {
            SwitchPlayer(waypointDestination.GetPlayerOnIt());
        } 
        else if (!player.IsMoving() && elementOrEnemyMoving == 0)
        {
            if (waypointDestination != null)
            {
                playerMoved = player.TryMoveToWaypoint(waypointDestination);
                if (playerMoved)
                {
                    // With a queued target, the marker stays on that target instead of the
                    // waypoint just tapped.
                    if (!IsTargetDestinationDefined()) // SI LA DESTINATION NE PREND PAS EN COMPTE UN MOUVEMENT EN COURS
                        ShowPlayerDestinationAnim(waypointDestination);

                    UnHighlightInteractableElements();

                    SetCameraPosition(waypointDestination.transform.position, false);

                    if (LevelSolutionManager.Instance.showSolution)
                        LevelSolutionManager.Instance.CheckIfStepFinished(destination);
                }
                else
                {
                    HighlightInteractableElements();
                }
            }
        }//move the player and set destination
        else if (player.nextWaypoint != null && player.nextWaypoint.IsConnectedInStraightLine(waypointDestination) && player.currentWaypoint != waypointDestination)
        {
            SetTargetDestination(waypointDestination);
        }//change the destination if click on a connected waypoint that is in current direction
    }

    /// <summary>
    /// call when a trap or a floor switch start to move (in order to prevent some actions)
    /// </summary>
    public void ElementOrEnemyMoving()
    {
        elementOrEnemyMoving++;
    }

    /// <summary>
    /// call when a trap or a floor switch finish to move (decrease the number of action) 
    /// </summary>
    public void ElementOrEnemyMovementFinished()
    {
        // Once the player is dead the counter is left as it is, so the turn never resumes.
        if (playerIsDead) return;
        elementOrEnemyMoving--;
        // Clamped at zero so an extra finish call cannot drive the counter negative.
        if (elementOrEnemyMoving <= 0)
        {
            elementOrEnemyMoving = 0;
            // Enemies attack only after every running movement has ended, so they check the final
            // positions.
            EnemiesTryKillPlayer();         // call after the EnemyMovementFinished() called by all the enemies that moved (call MoveEnemies())
            if (!playerIsDead)              // temps de l'enemyMovementFinsish
            {
                // A queued target that is no longer in a straight line from the player is dropped.
                if (IsTargetDestinationDefined() && !player.currentWaypoint.IsConnectedInStraightLine(GetWaypointAtPos(targetDestination)))
                {
                    ResetTargetDestination();
                }
                // If the player moved, it is now the enemies' turn; otherwise the enemies have
                // just finished and control goes back to the player, who continues toward any
                // queued target.
                if (playerMoved)
                {
                    playerMoved = false;
                    TryMoveEnemies();
                }              // call by the enemies movement finish
                else
                {
                    HighlightInteractableElements();
                    FollowersTrySeePlayer();
                    if (IsTargetDestinationDefined()) MovePlayer(targetDestination);
                }
            }
        }
    }

    /// <summary>
    /// call when the player move to another waypoint
    /// </summary>
    public void PlayerMoved()
    {
        if (!IsTargetDestinationDefined())
            HidePlayerDestinationAnim();
        else
        {// SI LE PLAYER SE DEPLACE ET QUE LA DESTINATION N'EST PAS SUR N IMPORTE QUEL CHEMIN qu'il peut faire ,ALORS RESET DESTINATION 
            // Reaching the queued target clears it.
            if (player.transform.position == targetDestination) ResetTargetDestination();
        }

        // The enemy turn starts here only when nothing else is moving; otherwise
        // ElementOrEnemyMovementFinished starts it once the counter reaches zero. Reaching the
        // goal ends the turn without enemy moves.
        if (!player.currentWaypoint.isTheGoal && elementOrEnemyMoving == 0 && !playerIsDead)
        {
            // Cleared so the later finish callback does not run a second enemy turn.
            playerMoved = false;
            EnemiesTryKillPlayer();
            if (!playerIsDead) TryMoveEnemies();
        }
    }

    /// <summary>
    /// change the destination pointed on the playerDestinationAnim
    /// </summary>
    /// <param name="waypointDestination">new destination</param>
    public void SetTargetDestination(Waypoint waypointDestination)
    {
        // The marker animation is restarted only when the target actually changes.
        if (waypointDestination.transform.position != targetDestination)
        {
            ShowPlayerDestinationAnim(waypointDestination);
            targetDestination = waypointDestination.transform.position;
        }
    }

    /// <summary>
    /// reset the destination (meet no destination)
    /// </summary>
    public void ResetTargetDestination()
    {
        HidePlayerDestinationAnim();
        targetDestination = Vector3.one;
    }

    /// <summary>
    /// switch to the player newPlayer
    /// </summary>
    /// <param name="newPlayer">new current player</param>
    public void SwitchPlayer(Player newPlayer)
    {
        // The old hero is updated before the reference moves, so its highlight and animation state
        // turn off.
        player.Highlight(false);
        player.UpdateAnimStatus();
        player = newPlayer;
        player.Highlight(true);
        player.UpdateAnimStatus();
        // Clears the old hero's highlights before marking the targets the new hero can interact
        // with.
        UnHighlightInteractableElements();
        HighlightInteractableElements();
        SetCameraPosition(player.transform.position, false);
        // Played at the manager's position, not at the hero's.
        SoundManager.Instance.PlayPlayerSwitch(transform.position);

        // Switching to a hero counts as a solution step at that hero's position.
        if (LevelSolutionManager.Instance.showSolution)
            LevelSolutionManager.Instance.CheckIfStepFinished(newPlayer.transform.position);
    }

    /// <summary>
    /// Connect waypoint to waypoints next to it
    /// </summary>
    /// <param name="waypoint"></param>
    public void Connect(Waypoint waypoint)
    {
        Connect(waypoint, false, false, false, false);
    }

    /// <summary>
    /// Connect waypoint to waypoints next to it, ignore up and/or down and/or right and/or left
    /// </summary>
    /// <param name="waypoint"></param>
    /// <param name="ignoreUp"></param>
    /// <param name="ignoreDown"></param>
    /// <param name="ignoreRight"></param>
    /// <param name="ignoreLeft"></param>
    public void Connect(Waypoint waypoint, bool ignoreUp, bool ignoreDown, bool ignoreRight, bool ignoreLeft)
    {
        // Waypoints with zero hitPoints are never connected. The else-if chain allows one
        // direction for each candidate, which is enough because one position matches only one
        // offset.
        Waypoint tmp;
        int count = waypoints.Length;
        for (int i = 0; i < count; i++)
        {
            tmp = waypoints[i];
            // Up and down are ±z (Vector3.forward/back), and right and left are ±x, on a one-unit
            // grid compared with exact float equality.
            if (!ignoreUp && tmp.hitPoints != 0 && tmp.transform.position == waypoint.transform.position + Vector3.forward)
            {
                waypoint.SetWaypointConnection(tmp, Direction.Up);
            }
            else if (!ignoreDown && tmp.hitPoints != 0 && tmp.transform.position == waypoint.transform.position + Vector3.back)
            {
                waypoint.SetWaypointConnection(tmp, Direction.Down);
            }
            else if (!ignoreRight && tmp.hitPoints != 0 && tmp.transform.position == waypoint.transform.position + Vector3.right)
            {
                waypoint.SetWaypointConnection(tmp, Direction.Right);
            }
            else if (!ignoreLeft && tmp.hitPoints != 0 && tmp.transform.position == waypoint.transform.position + Vector3.left)
            {
                waypoint.SetWaypointConnection(tmp, Direction.Left);
            }
        }
    }

    /// <summary>
    /// get if a character is going to waypoint
    /// </summary>
    /// <param name="waypoint"></param>
    /// <returns>True if a character is going to waypoint, false otherwise</returns>
    public bool IsCharacterGoingTo(Waypoint waypoint)
    {
        bool characterGoToWaypoint = false;
        foreach (BasicEnemy enemy in enemies)
        {
            if (enemy.gameObject.activeSelf && !enemy.IsDead() && enemy.nextWaypoint == waypoint)
            {
                characterGoToWaypoint = true;
                break;
            }
        }
        // The player is checked only when no living, active enemy is heading there.
        if (!characterGoToWaypoint) characterGoToWaypoint = (player.nextWaypoint == waypoint);
        return characterGoToWaypoint;
    }

    /// <summary>
    /// get the next waypoint that can think killing enemies for an entity at origin that go into the direction 
    /// </summary>
    /// <param name="origin"></param>
    /// <param name="direction"></param>
    /// <returns></returns>
    public Waypoint GetNextAttackableWorldWaypoint(Waypoint origin, Direction direction)
    {
        Vector3 directionVector = DirectionUtils.GetDirectionVector3(direction);
        Waypoint waypointDest = GetWaypointAtPos(origin.transform.position + directionVector);
        // When the adjacent tile is missing or empty, the tile two steps away is returned, even if
        // nobody stands on it; the caller has to check for a character.
        if (waypointDest == null || waypointDest.characterOnWaypoint == null ) waypointDest = GetWaypointAtPos(origin.transform.position + 2*directionVector);
        return waypointDest;
    }

    /// <summary>
    /// called when the player dies
    /// </summary>
    public void PlayerDied()
    {
        playerIsDead = true;
        HidePlayerDestinationAnim();
        UnHighlightInteractableElements();
    }

    /// <summary>
    /// get if the player is dead
    /// </summary>
    /// <returns>true if the player is dead, false otherwise</returns>
    public bool IsPlayerDead()
    {
        return playerIsDead;
    }

    /// <summary>
    /// call when an enemy ask to kill the player after 1 seconds (to simulate the time to shoot an arrow or throw a sword
    /// </summary>
    public void EnemyKilledFromDistance()
    {
        // The delay of 1 is in seconds and is divided by the speed multiplier.
        StartCoroutine(EnemiesTryKillPlayerCo(1));
    }

    /// <summary>
    /// get if there is at least one enemy in the level
    /// </summary>
    /// <returns>true if thera there is at least one enemy in the level, false otherwise</returns>
    public bool IsLevelHasEnemies()
    {
        return levelHasEnemies;
    }

    /// <summary>
    /// make playerDestinationAnim disappear
    /// </summary>
    public void HidePlayerDestinationAnim()
    {
        // Setting the speed keeps the hide animation in step with the current game speed.
        playerDestinationAnim.speed = GameSpeedMultiplier;
        playerDestinationAnim.SetBool("Active", false);
    }

    /// <summary>
    /// set cameraController position to position// init is used to smooth or not the camera on player mouvement
    /// </summary>
    public void SetCameraPosition(Vector3 position, bool init)
    {
        cameraController.SetPosition(position, init);
    }

	public bool IsMainMenu(){
		return (SceneManager.GetActiveScene().buildIndex == 0);
	}

    /// <summary>
    /// get the current game speed multiplier
    /// </summary>
    public static float GetGameSpeedMultiplier()
    {
        return GameSpeedMultiplier;
    }

    public static void SetGameSpeedMultiplier(float newGameSpeedMultiplier){
        GameSpeedMultiplier = newGameSpeedMultiplier;
    }

    /// <summary>
    /// Call after the player moved (he could decrease elementOrEnemyMoving if he dont move)
    /// </summary>
    private void TryMoveEnemies()
    {
        bool enemySomethingDone = MoveEnemies();
        if (!enemySomethingDone)
        {
            HighlightInteractableElements();
            if (IsTargetDestinationDefined()) MovePlayer(targetDestination);
        }
    }

    /// <summary>
    /// load the level "buildIndex" after "timeToLoadLevel" seconds
    /// </summary>
    /// <param name="buildIndex"></param>
    /// <param name="timeToLoadLevel"></param>
    private IEnumerator LoadLevelCo(int buildIndex, float timeToLoadLevel)
    {
        yield return new WaitForSeconds(timeToLoadLevel / GetGameSpeedMultiplier());
        SceneManager.LoadScene(buildIndex);
    }

    /// <summary>
    /// try to kill the player and check if the enemy is attacking the player with the attackstatus
    /// </summary>
    private void EnemiesTryKillPlayer()
    {
        // Held up during the attack so any finish callbacks raised by it cannot bring the counter
        // to zero and start a new turn before this check ends.
        elementOrEnemyMoving++; //TRES IMPORTANT
        bool enemyCanKillPlayer = false;
        BasicEnemy enemyAttacking = null;
        int enemiesCount = enemies.Length;
        for (int i = 0; i < enemiesCount; i++)
        {
            enemyAttacking = enemies[i];
            if (enemyAttacking.CanAttackNextAttackableWaypoint())
            {
                enemyCanKillPlayer = true;
                break;
            }
        }
        // Only the first enemy that is able to attack does so in each call.
        if (enemyCanKillPlayer)
        {
            enemyAttacking.AttackNextAttackableWaypoint();
        }
        elementOrEnemyMoving--;//TRES IMPORTANT
    }

    /// <summary>
    /// try to kill the player and check if the enemy is attacking the player with the attackstatus
    /// add a delay time for the bow or the throwingknife
    /// </summary>
    private IEnumerator EnemiesTryKillPlayerCo(float delay)
    {
        // The counter also stays raised through the delay, which blocks player moves until the
        // ranged attack has landed.
        elementOrEnemyMoving++; //TRES IMPORTANT
        bool enemyCanKillPlayer = false;
        BasicEnemy enemyAttacking = null;
        int enemiesCount = enemies.Length;
        for (int i = 0; i < enemiesCount; i++)
        {
            enemyAttacking = enemies[i];
            if (enemyAttacking.CanAttackNextAttackableWaypoint())
            {
                enemyCanKillPlayer = true;
                break;
            }
        }
        if (enemyCanKillPlayer)
        {
            // The speed multiplier shortens the wait; at multiplier 2, a delay of 1 becomes 0.5 s.
            yield return new WaitForSeconds(delay / GetGameSpeedMultiplier());
            enemyAttacking.AttackNextAttackableWaypoint();
        }
        elementOrEnemyMoving--;//TRES IMPORTANT
    }

    /// <summary>
    /// ask the followers to try to attack the player (if seen)
    /// </summary>
    private void FollowersTrySeePlayer()
    {
        int count = enemies.Length;
        for (int i = 0; i < count; i++)
        {
            enemies[i].UpdateFollowPlayerBehaviorIfApplicable();
        }
    }

    /// <summary>
    /// highlight waypoints which can be interact with
    /// </summary>
    private void HighlightInteractableElements()
    {
        // Only the current hero's surroundings are highlighted; the caller clears any older
        // highlights first.
        if (player.currentWaypoint.manualSwitch != null)
        {
            player.currentWaypoint.manualSwitch.Highlight(true);
        }

        Waypoint neighbour = player.currentWaypoint.waypointUp;
        if (neighbour != null && neighbour.CharacterCanBeKilledBy(player))
        {
            neighbour.characterOnWaypoint.Highlight(true);
        }
        neighbour = player.currentWaypoint.waypointDown;
        if (neighbour != null && neighbour.CharacterCanBeKilledBy(player))
        {
            neighbour.characterOnWaypoint.Highlight(true);
        }
        neighbour = player.currentWaypoint.waypointRight;
        if (neighbour != null && neighbour.CharacterCanBeKilledBy(player))
        {
            neighbour.characterOnWaypoint.Highlight(true);
        }
        neighbour = player.currentWaypoint.waypointLeft;
        if (neighbour != null && neighbour.CharacterCanBeKilledBy(player))
        {
            neighbour.characterOnWaypoint.Highlight(true);
        }

        // Ranged targets that are also neighbours are skipped because the melee checks above
        // already handled them.
        if (player.CanKillLongRange())
        {
            neighbour = GetNextAttackableWorldWaypoint(player.currentWaypoint, Direction.Up);
            if (neighbour != null && !neighbour.IsNeighbour(player.currentWaypoint) && neighbour.CharacterCanBeKilledBy(player))
            {
                neighbour.characterOnWaypoint.Highlight(true);
            }
            neighbour = GetNextAttackableWorldWaypoint(player.currentWaypoint, Direction.Down);
            if (neighbour != null && !neighbour.IsNeighbour(player.currentWaypoint) && neighbour.CharacterCanBeKilledBy(player))
            {
                neighbour.characterOnWaypoint.Highlight(true);
            }
            neighbour = GetNextAttackableWorldWaypoint(player.currentWaypoint, Direction.Right);
            if (neighbour != null && !neighbour.IsNeighbour(player.currentWaypoint) && neighbour.CharacterCanBeKilledBy(player))
            {
                neighbour.characterOnWaypoint.Highlight(true);
            }
            neighbour = GetNextAttackableWorldWaypoint(player.currentWaypoint, Direction.Left);
            if (neighbour != null && !neighbour.IsNeighbour(player.currentWaypoint) && neighbour.CharacterCanBeKilledBy(player))
            {
                neighbour.characterOnWaypoint.Highlight(true);
            }
        }
    }

    /// <summary>
    /// UnHighlight all waypoints
    /// </summary>
    private void UnHighlightInteractableElements()
    {
        int count = waypoints.Length;
        for (int i = 0; i < count; i++)
        {
            waypoints[i].UnHighlightAll();
        }
    }

    /// <summary>
    /// Get the waypoint at position pos
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    private Waypoint GetWaypointAtPos(Vector3 pos)
    {
        Waypoint waypointAt = null;
        Waypoint tmp;
        int count = waypoints.Length;
        for (int i = 0; i < count; i++)
        {
            tmp = waypoints[i];
            // Inactive waypoints are ignored, so taps on them resolve to null.
            if (tmp.gameObject.activeSelf)
            {
                // Exact float equality; the input side rounds the tap to whole units so it can
                // match grid positions.
                if (tmp.transform.position == pos)
                {
                    waypointAt = tmp;
                    break;
                }
            }
        }
        return waypointAt;
    }

    /// <summary>
    /// Compare Enemies positions and return -1 if enemy1 is "more left" that enemy2 (1 if the contrary, 0 if the same position and null enemy is always at the beginning)
    /// </summary>
    /// <param name="enemy1"></param>
    /// <param name="enemy2"></param>
    /// <returns></returns>
    private int CompareEnemiesPosition(BasicEnemy enemy1, BasicEnemy enemy2)
    {
        // Null enemies sort first. The non-short-circuit & only evaluates both sides here, with
        // the same result.
        if (enemy1 == null) return enemy2 == null ? 0 : -1;
        if (enemy2 == null) return 1;
        if (enemy1.IsFollowingPlayer() & !enemy2.IsFollowingPlayer()) return -1;
        if (!enemy1.IsFollowingPlayer() & enemy2.IsFollowingPlayer()) return 1;
        Vector3 v1 = enemy1.transform.position;
        Vector3 v2 = enemy2.transform.position;
        int xComp = v1.x.CompareTo(v2.x);
        if (xComp != 0) return xComp;
        return v1.z.CompareTo(v2.z);
    }

    /// <summary>
    /// Show the playerDestination animation on the waypointDestination
    /// </summary>
    /// <param name="waypointDestination"></param>
    private void ShowPlayerDestinationAnim(Waypoint waypointDestination)
    {
        playerDestinationAnim.speed = GameSpeedMultiplier;
        // Lifted an extra 0.034 over floor switches and rotating waypoints, which appear to sit
        // higher; the base 0.01 keeps the marker above the tile surface.
        playerDestinationAnim.transform.position = waypointDestination.transform.position + 0.01f * Vector3.up + ((waypointDestination.floorSwitch != null || waypointDestination.rotateWaypoint != null) ? 0.034f * Vector3.up : Vector3.zero);
        playerDestinationAnim.SetBool("Active", true);
    }

    private bool IsTargetDestinationDefined()
    {
        return targetDestination != Vector3.one;
    }
}
