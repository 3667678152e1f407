/*
 * Runs an enemy on the waypoint grid that chooses its next waypoint by its behavior: walking
 * straight, turning left or right, standing still, or chasing a player it has spotted. It also
 * attacks a player in reach and plays its death and fall sequences. Control arrives through Move
 * and through the callbacks ArrivedAtCurrentWaypoint, ArrivedAtNewRotation and WaypointMoved. Each
 * callback first tries an attack in the facing direction and otherwise recomputes nextWaypoint and
 * currentDirection through UpdateNextWaypointAndDirection. A change of direction starts
 * TurnAnimationCo, which rotates the transform only after a short animation and then retries the
 * attack. Timings are divided by the game speed multiplier so they shorten as the game speeds up.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Awake, Start and Update also run in the editor, which is why Awake and UpdateAnimStatus check
/// Application.isPlaying before touching play-only state.
/// </summary>
[ExecuteInEditMode]
public class BasicEnemy : Character {

    /// <summary>
    /// Icon animator driven by triggers named after the behaviors; the "DontMove" trigger also
    /// serves to hide it.
    /// </summary>
    [SerializeField] private Animator behaviorDisplayAnim;
    [SerializeField] private GameObject exclamationMarkPrefab;

    /// <summary>
    /// Found in Start among the children of anim; DieCo switches it off and on to make the body
    /// blink.
    /// </summary>
    private SkinnedMeshRenderer enemyModel;
	/// <summary>
	/// Scratch value for Move, refreshed on every call for behaviors with predictable movement.
	/// </summary>
	private Waypoint nextConnectedWaypoint;

    protected override void Awake() {
        base.Awake();

        if (Application.isPlaying) {
            behaviorDisplayAnim.gameObject.SetActive(true);
        }
    }

    protected override void Start() {
        base.Start();
        // Passing true makes TurnLeft and TurnRight enemies start by going straight (or reversing)
        // instead of turning at once; FollowPlayer still scans and DontMove returns early.
        UpdateNextWaypointAndDirection(true);
        
        enemyModel = anim.GetComponentInChildren<SkinnedMeshRenderer>();
    }

    protected override void OnDrawGizmos() {
        base.OnDrawGizmos();

        Gizmos.color = Color.red;
        float initialDist = 0.15f;
        float distance = 0.5f;

        // Draws a red glyph ahead of the enemy for its behavior. FollowPlayer gets an eye outline
        // with a pupil sphere, StraightLine a forward line, and each turn a forward line with a
        // 0.3 hook to that side; other behaviors draw nothing.
        switch (behavior) {
            case Behavior.FollowPlayer:
                float eyeWidth = 0.12f;
                float eyeHeight = 0.1f;

                GizmosUtils.DrawLine(transform.position + initialDist * transform.forward, transform.position + (eyeHeight / 2 + initialDist) * transform.forward + eyeWidth * transform.right, 10);
                GizmosUtils.DrawLine(transform.position + initialDist * transform.forward, transform.position + (eyeHeight / 2 + initialDist) * transform.forward + eyeWidth * transform.right, 10);

				GizmosUtils.DrawLine(transform.position + initialDist * transform.forward, transform.position + (eyeHeight / 2 + initialDist) * transform.forward - eyeWidth * transform.right, 10);
				GizmosUtils.DrawLine(transform.position + (eyeHeight + initialDist) * transform.forward, transform.position + (eyeHeight / 2 + initialDist) * transform.forward + eyeWidth * transform.right, 10);

				GizmosUtils.DrawLine(transform.position + (eyeHeight + initialDist) * transform.forward, transform.position + (eyeHeight / 2 + initialDist) * transform.forward - eyeWidth * transform.right, 10);

                Gizmos.DrawSphere(transform.position + (eyeHeight / 2 + initialDist) * transform.forward, eyeHeight / 4);

                break;
			case Behavior.StraightLine:
                GizmosUtils.DrawLine(transform.position + initialDist * transform.forward, transform.position + distance * transform.forward, 10);
                break;
			case Behavior.TurnLeft:
                GizmosUtils.DrawLine(transform.position + initialDist * transform.forward, transform.position + distance * transform.forward, 10);
                GizmosUtils.DrawLine(transform.position + distance * transform.forward, transform.position + distance * transform.forward - 0.3f * transform.right, 10);
                break;
			case Behavior.TurnRight:
                GizmosUtils.DrawLine(transform.position + initialDist * transform.forward,  transform.position + distance * transform.forward, 10);
                GizmosUtils.DrawLine(transform.position + distance * transform.forward, transform.position + distance * transform.forward + 0.3f * transform.right, 10);
                break;
        }
    }

	/// <summary>
	/// Re-evaluates after a waypoint moves: attacks a reachable player in the facing direction if
	/// possible, otherwise recomputes the path without forcing a straight line.
	/// </summary>
	public void WaypointMoved(){
        if (!TryAttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, currentDirection))) {
            UpdateNextWaypointAndDirection(false);
        }
	}

	public bool CanMoveToNextWaypoint() {
		// CanGoOn rejects null, so IsNeighbour is only reached with a real waypoint; the adjacency
		// check stops a move to a connected waypoint that is no longer beside the enemy.
		return CanGoOn(nextWaypoint) && nextWaypoint.IsNeighbour(currentWaypoint);
	}

	public override bool IsEnemy() {
		return true;
	}

	protected override IEnumerator DieCo(Direction attackDirection, bool shortRange, bool killedByMagicSpell) {
        // isDead is set first so Update, Move and CanAttackWaypoint stop acting on this enemy
        // while the sequence plays.
        isDead = true;
        Highlight(false);
		HideBehaviorDisplay();

        currentWaypoint.RemoveCharacter(!shortRange);

        if (!shortRange) {
            GameManager.Instance.EnemyKilledFromDistance();
        }

        // Ranged deaths wait longer before the fall animation; at multiplier 2 the delays become
        // 0.05 s (short range) and 0.15 s (long range).
        float dieTimeDelay = shortRange ? 0.1f : 0.3f;
		yield return new WaitForSeconds (dieTimeDelay / GameManager.GetGameSpeedMultiplier());

		PlayDieAnimation (attackDirection);

        if (killedByMagicSpell) {
            SoundManager.Instance.PlaySpellExplosion(transform.position);
        }
        else if (!shortRange) {
            SoundManager.Instance.PlayBodyHit(transform.position);
        }

        // At multiplier 1 the body stays 3 s: 2.5 s still, then 0.5 s split over 3 blinks, each
        // hiding the model 0.02 s and then waiting about 0.167 s.
        float timeTillDeactivation = 3 / GameManager.GetGameSpeedMultiplier();
        float waitTime = 2.5f * timeTillDeactivation / 3;
		yield return new WaitForSeconds (waitTime);
        
        float timeLeftToBlink = timeTillDeactivation - waitTime;
        float blinkTime = 0.02f / GameManager.GetGameSpeedMultiplier();
        int blinknumbers = 3;
        for (int i = 0; i < blinknumbers; i++) {
            enemyModel.gameObject.SetActive(false);
            yield return new WaitForSeconds(blinkTime);
            enemyModel.gameObject.SetActive(true);
            yield return new WaitForSeconds(timeLeftToBlink / blinknumbers);
        }

        // The object is deactivated, not destroyed.
        gameObject.SetActive(false);
	}

	protected override IEnumerator FallCo() {
		isDead = true;
		Highlight (false);
		HideBehaviorDisplay ();

		currentWaypoint.RemoveCharacter (false);
		anim.SetTrigger ("Fall");

		// A Rigidbody is added so physics drops the body; drag falls as game speed rises, e.g.
		// 1.25 at multiplier 2.
		Rigidbody myRigidbody = gameObject.AddComponent<Rigidbody> ();
        myRigidbody.drag = 2.5f / GameManager.GetGameSpeedMultiplier();

        yield return new WaitForSeconds(1.5f / GameManager.GetGameSpeedMultiplier());
		gameObject.SetActive (false);
	}

	public override void Move() {
        // Dead enemies and a dead player freeze all enemy moves.
        if (isDead || GameManager.Instance.IsPlayerDead()) {
            return;
        }

		if (HasPredictableMovement()) {
			// Predictable walkers re-read the waypoint connected in their facing direction on
			// every call, so nextWaypoint follows the current grid links.
			nextConnectedWaypoint = currentWaypoint.GetConnectedWaypoint(currentDirection);
			if (nextWaypoint == null || nextWaypoint != nextConnectedWaypoint) {
				nextWaypoint = nextConnectedWaypoint;
			}
		}

		// A move sets the move flag that Character.Update uses to slide the enemy, and switches
		// occupancy from the current to the next waypoint before the body gets there.
		if (CanMoveToNextWaypoint()) {
			anim.ResetTrigger("Idle");
			anim.SetTrigger("Run");

			HideBehaviorDisplay ();

			move = true;

			Highlight(false);
			currentWaypoint.RemoveCharacter(false);

            nextWaypoint.SetCharacter(this);

            GameManager.Instance.ElementOrEnemyMoving();
            SoundManager.Instance.PlayCharacterRun( transform.position);

        } else if (behavior == Behavior.FollowPlayer){
            // A FollowPlayer enemy that cannot step rescans for a player or updates its chase.
            UpdateNextWaypointAndDirection(false);
		} else if (nextWaypoint == null && HasPredictableMovement()){
            // With no connected waypoint ahead, a predictable walker recomputes, which may reverse
            // or turn it.
            UpdateNextWaypointAndDirection(false);
        }
	}

	public void HideBehaviorDisplay() {
		behaviorDisplayAnim.SetTrigger ("DontMove");
	}

	/// <summary>
	/// Called from Character.Update on arrival; the base call handles the floor switch, and the
	/// movement-finished report comes after the attack or path decision.
	/// </summary>
	protected override void ArrivedAtCurrentWaypoint() {
        base.ArrivedAtCurrentWaypoint();
        
        if (!TryAttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, currentDirection))) {
            UpdateNextWaypointAndDirection(false);
        }

        GameManager.Instance.ElementOrEnemyMovementFinished();
    }

	public override void ArrivedAtNewRotation () {
		base.ArrivedAtNewRotation ();
        
        // A chasing enemy that has just turned drops its target and next waypoint, so the
        // recompute below rescans from the new facing.
        if (behavior == Behavior.FollowPlayer && characterFollowing != null) {
            nextWaypoint = null;
            characterFollowing = null;
        }

        if (!TryAttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, currentDirection))) {
            // Passing true makes turning enemies go straight after a rotation rather than turning
            // again.
            UpdateNextWaypointAndDirection(true);
        }
    }

	public bool CanAttackNextAttackableWaypoint() {
        return CanAttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, currentDirection));
    }

	public void AttackNextAttackableWaypoint() {
        AttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, currentDirection));
    }

	public override void UpdateAnimStatus () {
        // In the editor the display animators are left untouched.
        if (!Application.isPlaying) {
            return;
        }

		base.UpdateAnimStatus ();

		// A dead player overrides every behavior and hides the icon; FollowPlayer shows one state
		// while searching and another once it has a target.
		if (behavior == Behavior.DontMove || GameManager.Instance.IsPlayerDead()) {
			behaviorDisplayAnim.SetTrigger ("DontMove");
		} else if (behavior == Behavior.TurnRight) {
			behaviorDisplayAnim.SetTrigger ("TurnRight");
		} else if (behavior == Behavior.TurnLeft) {
			behaviorDisplayAnim.SetTrigger ("TurnLeft");
		} else if (behavior == Behavior.StraightLine) {
			behaviorDisplayAnim.SetTrigger ("StraightLine");
		} else if (behavior == Behavior.FollowPlayer && characterFollowing == null) {
			behaviorDisplayAnim.SetTrigger ("FollowPlayer");
        } else if (behavior == Behavior.FollowPlayer && characterFollowing != null) {
            behaviorDisplayAnim.SetTrigger("FollowPlayerSeen");
		}
	}

	public bool IsFollowingPlayer() {
		return behavior == Behavior.FollowPlayer && characterFollowing != null;
	}

	public bool HasPredictableMovement() {
		// Standing still and chasing depend on the board state, so Move does not pre-read a
		// connected waypoint for them.
		return behavior != Behavior.DontMove && behavior != Behavior.FollowPlayer;
	}

	public void UpdateFollowPlayerBehaviorIfApplicable() {
		// Only an enemy still searching scans; the animation refresh runs only when the scan found
		// a player.
		if (behavior == Behavior.FollowPlayer && characterFollowing == null) {
			UpdateFollowPlayerBehavior ();

			if (characterFollowing != null) {
				UpdateAnimStatus ();
			}
		}
	}

	private void UpdateNextWaypointAndDirection(bool tryGoStraightAnyway) {
        // Without a current waypoint or with DontMove nothing changes, not even the animation
        // status.
        if (currentWaypoint == null){
            return;
        }

        if (behavior == Behavior.DontMove) {
			return;
		}

        // Kept so a turn can be detected after the behavior-specific update.
        Direction previousDirection = currentDirection;

        if (behavior == Behavior.FollowPlayer) {
            UpdateFollowPlayerBehavior();
        }
        else if (behavior == Behavior.StraightLine || tryGoStraightAnyway) {
            UpdateStraightLineBehavior();
        } 
        else if (behavior == Behavior.TurnRight || behavior == Behavior.TurnLeft) {
            UpdateTurnBehavior();
        }

        // When the player is dead the direction may still change, but no turn animation runs and
        // only the status is refreshed.
        if (currentDirection != previousDirection && !GameManager.Instance.IsPlayerDead()) {
            StartCoroutine(TurnAnimationCo(previousDirection, currentDirection));
        } else {
            UpdateAnimStatus();
        }
    }

	/// <summary>
	/// Rotates one step toward the behavior's side; if that side has no active waypoint, it
	/// restores the previous direction and its connected waypoint, which may itself be null.
	/// </summary>
	private void UpdateTurnBehavior() {
        Direction previousDirection = currentDirection;
		currentDirection = (behavior == Behavior.TurnRight) ? DirectionUtils.GetTurnRightDirection (currentDirection) : DirectionUtils.GetTurnLeftDirection (currentDirection);
		nextWaypoint = currentWaypoint.GetConnectedWaypoint (currentDirection);

        if (nextWaypoint == null || !nextWaypoint.gameObject.activeSelf) {
            currentDirection = previousDirection;
            nextWaypoint = currentWaypoint.GetConnectedWaypoint(currentDirection);
        }
    }

	private void UpdateStraightLineBehavior() {
		nextWaypoint = currentWaypoint.GetConnectedWaypoint (currentDirection);

        // Blocked ahead, the enemy tries the opposite side, but it flips its direction only when
        // that waypoint exists and is active. Otherwise nextWaypoint keeps whatever the opposite
        // lookup returned.
        if (nextWaypoint == null || !nextWaypoint.gameObject.activeSelf) {
            nextWaypoint = currentWaypoint.GetConnectedWaypoint(DirectionUtils.GetOppositeDirection(currentDirection));

            if (nextWaypoint != null && nextWaypoint.gameObject.activeSelf) {
                currentDirection = DirectionUtils.GetOppositeDirection(currentDirection);
            }
        }
    }

	private void UpdateFollowPlayerBehavior() {
		if (characterFollowing == null) {
			// While searching, the enemy looks along its facing: the adjacent waypoint first, then
			// the one behind it.
			Waypoint waypointToCheck = currentWaypoint.GetConnectedWaypoint (currentDirection);
            if (CanGoOn (waypointToCheck)) {
                // A player two steps away is spotted only if the waypoint between can be entered;
                // that middle waypoint becomes the next step.
                Waypoint waypointToCheckBehind = waypointToCheck.GetConnectedWaypoint(currentDirection);
                if (waypointToCheckBehind != null && waypointToCheckBehind.gameObject.activeSelf) {
                    if (waypointToCheckBehind.HasAPlayerOnIt()) {
                        nextWaypoint = waypointToCheck;
                        characterFollowing = waypointToCheckBehind.GetPlayerOnIt();
						
						PlayExclamationMark();
                    }
                }
            } else if (waypointToCheck != null) { // HERE WE CHECK THAT WE DONT COULD SEE THE PLAYER THROUGH A DOOR, IN THIS CASE THE WE CAN SEE HIM BUT WE CANT GO
                // A player on the adjacent waypoint is spotted even when CanGoOn rejects that
                // waypoint.
                if (waypointToCheck.HasAPlayerOnIt()) {
                    nextWaypoint = waypointToCheck;
                    characterFollowing = waypointToCheck.GetPlayerOnIt();

					PlayExclamationMark();
                }
            }
        } else {
            // While chasing, the enemy steps onto the followed character's waypoint if it is
            // adjacent, otherwise onto that character's previous waypoint, so it trails the same
            // path.
            bool isCharacterFollowingNeighbour = false;
            if (characterFollowing.currentWaypoint.IsNeighbour(currentWaypoint)) {
                nextWaypoint = characterFollowing.currentWaypoint;
                isCharacterFollowingNeighbour = true;
            } else {
                nextWaypoint = characterFollowing.previousWaypoint;
            }

            // An adjacent waypoint holding the followed character is accepted without CanGoOn.
            if (isCharacterFollowingNeighbour || CanGoOn(nextWaypoint)) {
                if (nextWaypoint.IsNeighbour(currentWaypoint)) {
					// The direction comes from world positions: equal x means a move along z. For
					// example, current at z 0 and next at z 1 gives North. Exact float equality
					// assumes waypoints sit on the same grid lines.
					if (nextWaypoint.transform.position.x == currentWaypoint.transform.position.x) {
						currentDirection = nextWaypoint.transform.position.z > currentWaypoint.transform.position.z ? Direction.North : Direction.South;
					}
					else {
						currentDirection = nextWaypoint.transform.position.x > currentWaypoint.transform.position.x ? Direction.East : Direction.West;
					}
                } else { // I CAN ONLY IMAGINE THIS IS BECAUSE OF A TELEPORT
                    // A target waypoint that is not adjacent ends the chase.
                    nextWaypoint = null;
                    characterFollowing = null;
                }
            } else { // HERE WE CHECK THAT WE DONT COULD SEE THE PLAYER THROUGH A DOOR, IN THIS CASE THE  PLAYER CAN'T HIDE
                nextWaypoint = null;
                characterFollowing = null;
            }
        }
	}

	private void PlayExclamationMark() {
		// The mark is spawned at the enemy's position and rotation, with its animator speed
		// matched to the current game speed.
		GameObject exclamationMark = Instantiate (exclamationMarkPrefab);
		exclamationMark.transform.position = transform.position;
		exclamationMark.transform.rotation = transform.rotation;
		exclamationMark.GetComponentInChildren<Animator> ().speed = GameManager.GetGameSpeedMultiplier ();

        SoundManager.Instance.PlayExclamationMark(transform.position);
    }

	private IEnumerator TurnAnimationCo(Direction previousDirection, Direction newDirection) {
        // Reports movement start; the matching finish report is at the end of this coroutine.
        GameManager.Instance.ElementOrEnemyMoving();

		// Turns of one step right or left get their own triggers; any other change, such as a
		// reversal, plays "uTurn".
		if (newDirection == DirectionUtils.GetTurnRightDirection (previousDirection)) {
			anim.SetTrigger ("TurnRight");
		} else if (newDirection == DirectionUtils.GetTurnLeftDirection (previousDirection)) {
			anim.SetTrigger ("TurnLeft");
		} else {
			anim.SetTrigger ("uTurn");
		}

        SoundManager.Instance.PlayCharacterTurn(transform.position);

        // At multiplier 1 the turn takes 0.35 s.
        yield return new WaitForSeconds (0.35f / GameManager.GetGameSpeedMultiplier());

		// The transform only now rotates to currentDirection, and "idle" is played directly to end
		// the turn animation.
		UpdateOrientation ();
		anim.Play ("idle");

        // The attack check uses the new direction passed in.
        if (!TryAttackWaypoint(GameManager.Instance.GetNextAttackableWorldWaypoint(currentWaypoint, newDirection))) {
            UpdateAnimStatus();
        }

        GameManager.Instance.ElementOrEnemyMovementFinished();
    }

	private bool CanGoOn(Waypoint waypoint) {
		return waypoint != null && waypoint.CharacterCanGo (this);
	}

	/// <summary>
	/// Returns whether it attacked, so callers fall back to path recomputation on false.
	/// </summary>
	private bool TryAttackWaypoint(Waypoint tentativeAttackWaypoint) {
        bool canAttack = CanAttackWaypoint(tentativeAttackWaypoint);
		if (canAttack) {
			AttackWaypoint (tentativeAttackWaypoint);
		}

        return canAttack;
	}

    private bool CanAttackWaypoint(Waypoint tentativeAttackWaypoint) {
        // A dead enemy, a missing target or a dead player never yields an attack.
        if (isDead || tentativeAttackWaypoint == null) {
            return false;
        }

        if (GameManager.Instance.IsPlayerDead()) {
            return false;
        }

        bool attack = false;
        // CAN ATTACK TO THE LEFT, FORWARD OR RIGHT ALWAYS
        // CAN ATTACK BACKWARDS (CONNECTED WP - ENEMY - PLAYER) ONLY IF YOU ARE WIZARD (2 POINTS AWAY)
        if ((IsKnight() && currentWaypoint.IsNeighbour(tentativeAttackWaypoint)) || !IsKnight()) {
            if (tentativeAttackWaypoint.HasAPlayerOnIt()) {
                Player player = tentativeAttackWaypoint.GetPlayerOnIt();
                if (player.CanBeKilledBy(this) && !player.IsDead()) {
                    attack = true;
                }
            }
        }

        return attack;
    }

    private void AttackWaypoint(Waypoint attackWaypoint) {
        if (attackWaypoint == null) {
            return;
        }
        
        bool shortRange = true;

        // An adjacent target is a melee hit: setting move and nextWaypoint makes Update slide the
        // enemy onto the player's waypoint once CharacterCanGo allows it.
        if (currentWaypoint.IsNeighbour(attackWaypoint)) {
            PlayShortAttackAnimation();
            move = true;
            nextWaypoint = attackWaypoint;

            if (IsKnight()) {
                SoundManager.Instance.PlaySwordSlash(transform.position);
            }
            else if (IsThief()) {
                SoundManager.Instance.PlayKnifeSlash(transform.position);
            }
        } else { 
            // A distant target is a ranged hit; ThrowCo launches the projectile after its own
            // delay.
            shortRange = false;
            PlayLongDistanceAttackAnimation();

            if (IsWizard()) {
                SoundManager.Instance.PlayMagicSpell(transform.position);
            }
            else if (IsThief()) {
                SoundManager.Instance.PlayKnifeThrown(transform.position);
            }

            StartCoroutine(ThrowCo(attackWaypoint));
		}

		highlightedAnim.Play ("Invisible");
		behaviorDisplayAnim.SetTrigger ("DontMove");

		// After any attack the enemy reverts to walking straight.
		behavior = Behavior.StraightLine;
		Highlight (false);
		Player player = attackWaypoint.GetPlayerOnIt ();
		// The player receives this enemy's facing as the attack direction, the range flag, and
		// whether a wizard cast the spell.
		player.Die (currentDirection, shortRange, IsWizard());
	}
}
