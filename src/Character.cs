/*
 * Base for player and enemy characters on a waypoint grid. It holds each character's start,
 * current and next waypoints, its class and its behavior. Every frame Update slides the transform
 * toward nextWaypoint while move is set, snaps on arrival and calls ArrivedAtCurrentWaypoint.
 * Subclasses supply IsEnemy, Move, DieCo and FallCo, which Die and Fall only start as coroutines.
 * CanBeKilledBy decides kills from class bit masks and distance, and animator speed tracks the
 * game speed multiplier.
 */
using UnityEngine;
using System.Collections;

public abstract class Character : MonoBehaviour {

	/// <summary>
	/// Each class is one bit so masks can combine classes; IsKnight, IsThief and IsWizard use ==,
	/// so they hold only when exactly that one bit is set.
	/// </summary>
	[System.Flags]
	public enum CharacterClass {
		Knight = 1 << 0,
		Thief = 1 << 1,
		Wizard = 1 << 2
	}

	public Waypoint startWaypoint;
	public Direction startDirection;

	[HideInInspector] public Waypoint previousWaypoint;
	[HideInInspector] public Waypoint currentWaypoint;
	[HideInInspector] public Waypoint nextWaypoint;

	public CharacterClass characterClass = CharacterClass.Knight;
	public Behavior behavior = Behavior.StraightLine;
	public bool highlighted;
				

	[SerializeField] protected Animator anim;
	[SerializeField] protected Animator highlightedAnim;

	[SerializeField] protected ParticleSystem levelIntroParticles;
	
	protected Direction currentDirection;
	protected bool move;
	protected float speed;
    protected Character characterFollowing;
    protected bool isDead;

	/// <summary>
	/// Set in Awake: Knights can be killed at range only by Wizards, every other class by Thieves
	/// or Wizards.
	/// </summary>
	CharacterClass canBeKilledBy_LongDistance;
	/// <summary>
	/// Wizards are absent, so a Wizard never kills at short range.
	/// </summary>
	CharacterClass canBeKilledBy_ShortDistance = CharacterClass.Knight | CharacterClass.Thief; // 1, 2

    /// <summary>
    /// Cached so anim.speed is written only when the multiplier changes.
    /// </summary>
    float gameRelativeSpeed = 1;
    float previousGameRelativeSpeed = 1;

	protected virtual void Awake() {
		// Initialize runs first so currentWaypoint is set before the floor switch check below.
		Initialize ();

		levelIntroParticles.gameObject.SetActive (GameManager.DoLevelIntro);

        if (IsKnight()) {
			canBeKilledBy_LongDistance = CharacterClass.Wizard;
        }
        else {
			canBeKilledBy_LongDistance = (CharacterClass.Thief | CharacterClass.Wizard);
        }

        if (Application.isPlaying) {
			highlightedAnim.gameObject.SetActive(true);
        }

		anim.SetBool ("Knight", IsKnight ());
		anim.SetBool ("Thief", IsThief ());
		anim.SetBool ("Wizard", IsWizard ());

        // A character placed on a floor switch holds it down from the start.
        if (Application.isPlaying && currentWaypoint.floorSwitch != null) {
            currentWaypoint.floorSwitch.GetComponent<Animator>().Play("Down");
            currentWaypoint.floorSwitch.isActivated = true;
        }
    }

	protected virtual void Start () {
		UpdateAnimStatus ();
	}
	
	protected virtual void Update() {
        // UPDATE GAME RELATIVE SPEED
        gameRelativeSpeed = GameManager.GetGameSpeedMultiplier();

        // Runs before the isDead return so death animations keep following game speed changes.
        if (gameRelativeSpeed != previousGameRelativeSpeed) {
            anim.speed = gameRelativeSpeed;
            previousGameRelativeSpeed = gameRelativeSpeed;
        }

        if (isDead) {
            return;
        }

        // In the editor the character is reset to its start waypoint and direction every frame, so
        // scene edits show immediately.
        if (!Application.isPlaying) {
			Initialize ();
		}

        AdjustYposition();

        if (move && nextWaypoint != null && nextWaypoint.CharacterCanGo(this)) {
            // Lerp covers a fixed fraction of the remaining gap each frame (speed × multiplier ×
            // deltaTime), so motion slows near the target; a fraction of 0.2 leaves 80% of the
            // gap.
            transform.position = Vector3.Lerp(transform.position, nextWaypoint.transform.position, speed * GameManager.GetGameSpeedMultiplier() * Time.deltaTime);

            // Lerp never lands exactly, so the position snaps once within about 0.07 units
            // (squared 0.005).
            if ((transform.position - nextWaypoint.transform.position).sqrMagnitude < 0.005f) {
                transform.position = nextWaypoint.transform.position;
                currentWaypoint = nextWaypoint;
                move = false;

                // A breakable waypoint breaks when entered, unless the player is dead.
                if (currentWaypoint.IsBreakable() && !GameManager.Instance.IsPlayerDead()) {
                    currentWaypoint.Break();
                }

                ArrivedAtCurrentWaypoint();
            }
        }
        
	}

    protected virtual void OnDrawGizmos() {
        if (currentWaypoint == null) {
			return;
		}

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, currentWaypoint.transform.position);

        Gizmos.color = Color.red;
        if (nextWaypoint != null) {
            Gizmos.DrawRay(transform.position, nextWaypoint.transform.position - transform.position);
        }

		if (highlighted) {
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube (transform.position + Vector3.up * 0.25f, new Vector3 (0.25f, 0.5f, 0.25f));
		}
    }

	public bool CanKillLongRange() {
		return IsThief() || IsWizard();
    }

	public bool IsThief() {
		return characterClass == CharacterClass.Thief;
    }

	public bool IsWizard() {
		return characterClass == CharacterClass.Wizard;
    }

	public bool IsKnight() {
		return characterClass == CharacterClass.Knight;
	}

	public abstract bool IsEnemy ();

	public void Die(Direction attackDirection, bool shortRange, bool killedByMagicSpell) {
        StartCoroutine(DieCo(attackDirection, shortRange, killedByMagicSpell));
    }

    public void Fall () {
		StartCoroutine (FallCo());
	}

	protected abstract IEnumerator DieCo (Direction attackDirection, bool shortRange, bool killedByMagicSpell);
	protected abstract IEnumerator FallCo ();
	
	public abstract void Move ();

	public bool CanBeKilledBy(Character otherCharacter){

        // 1st - Can be killed by another character in the same position OR up, OR down, OR left OR right
        bool isInShortRange = (currentWaypoint.transform.position - otherCharacter.currentWaypoint.transform.position).sqrMagnitude <= 1.1f;
		
        // 2nd - Can be killed only if its class can be killed and the other character has that class at least
		if (isInShortRange) {
			// A Thief in short range that is not on a neighbouring waypoint cannot kill a Knight.
			if (IsKnight() && otherCharacter.IsThief() && !currentWaypoint.IsNeighbour(otherCharacter.currentWaypoint)) {
				return false;
			}

			// True when every bit of the attacker's class is in the mask: a Wizard (4) against
			// Knight|Thief (3) gives 0, not 4, so false.
			return (otherCharacter.characterClass & canBeKilledBy_ShortDistance) == otherCharacter.characterClass;
		} else {
			return (otherCharacter.characterClass & canBeKilledBy_LongDistance) == otherCharacter.characterClass;
		}
    }

    public bool IsDead() {
        return isDead;
    }

    public void Highlight(bool highlight) {
        highlighted = highlight;

        if (highlightedAnim != null) {
			highlightedAnim.SetBool ("Active", highlight);
		}
    }

    public virtual void ArrivedAtNewRotation() {
		currentDirection = DirectionUtils.GetDirection (transform.rotation);
	}

    protected virtual void ArrivedAtCurrentWaypoint (){
        if (currentWaypoint.floorSwitch != null && !currentWaypoint.floorSwitch.isActivated) {
            currentWaypoint.floorSwitch.Activate();
        }
    }
	
    public virtual void UpdateAnimStatus() {
        // Inactive covers no next waypoint, a searching follower, DontMove, and a straight walker
        // that is not highlighted.
        anim.SetBool("LookingForPlayer", behavior == Behavior.FollowPlayer && characterFollowing == null);

        anim.SetBool("Inactive", nextWaypoint == null || (behavior == Behavior.FollowPlayer && characterFollowing == null) || behavior == Behavior.DontMove || (behavior == Behavior.StraightLine && !highlighted));
        anim.SetTrigger("Idle");
    }

    private void Initialize() {
        // Speed is refreshed even without a start waypoint; the placement below is skipped in that
        // case.
        speed = GameManager.GameSpeed;
		
		if (startWaypoint == null) {
			return;
		}
		
        currentWaypoint = nextWaypoint = startWaypoint;
        currentDirection = startDirection;
        UpdateOrientation();
    }

    protected void UpdateOrientation() {
        // The direction's integer value times 90 gives the yaw, so the enum's order fixes which
        // way each direction faces.
        transform.localRotation = Quaternion.Euler(0, ((int)currentDirection) * 90, 0);
    }

    protected IEnumerator ThrowCo(Waypoint waypointDest) {
        // After 0.15 s a pooled projectile is chosen by side: wizards get a bolt, every other
        // class a dagger.
        yield return new WaitForSeconds(0.15f / GameManager.GetGameSpeedMultiplier());

        MoveThrownObject thrownObject;

        if (IsWizard()) {
            if (IsEnemy()) {
                thrownObject = ObjectsPooler.Instance.GetEnemyWizardBolt().GetComponent<MoveThrownObject>();
            } else {
                thrownObject = ObjectsPooler.Instance.GetHeroWizardBolt().GetComponent<MoveThrownObject>();
            }
        } else {
            if (IsEnemy()) {
                thrownObject = ObjectsPooler.Instance.GetEnemyThiefDagger().GetComponent<MoveThrownObject>();
            } else {
                thrownObject = ObjectsPooler.Instance.GetHeroThiefDagger().GetComponent<MoveThrownObject>();
            }
        }

        // It starts 0.35 above and 0.3 ahead of the current waypoint and aims at the same height
        // over the target; these fields are all this coroutine sets.
        thrownObject.transform.position = currentWaypoint.transform.position + Vector3.up * 0.35f + transform.forward * 0.3f;
        thrownObject.transform.rotation = transform.rotation;

        thrownObject.startPosition = thrownObject.transform.position;
        thrownObject.targetPosition = waypointDest.transform.position + Vector3.up * 0.35f;
    }

    protected void PlayLongDistanceAttackAnimation() {
        if (IsWizard()) {
            anim.SetTrigger("Spell");
        }
        else {
            anim.SetTrigger("Throw");
        }
    }

	protected void PlayDieAnimation(Direction attackDirection) {
        // The death animation is picked by comparing the attack direction with the facing; any
        // case not forward, backward or left falls to "DieRight".
        if (attackDirection == currentDirection) {
			anim.SetTrigger ("DieForward");
			SoundManager.Instance.PlayBodyFall(transform.position, 1.35f);
        }
        else if (attackDirection == DirectionUtils.GetOppositeDirection(currentDirection)) {
			anim.SetTrigger ("DieBackward");
			SoundManager.Instance.PlayBodyFall(transform.position, 0.7f);
        }
        else if (attackDirection == DirectionUtils.GetTurnLeftDirection(currentDirection)) {
			anim.SetTrigger ("DieLeft");
			SoundManager.Instance.PlayBodyFall(transform.position, 0.85f);
        }
        else {
			anim.SetTrigger ("DieRight");
			SoundManager.Instance.PlayBodyFall(transform.position, 0.85f);
        }
    }

	protected void PlayShortAttackAnimation() { 
		if (IsKnight()) {
            anim.SetTrigger ("SwordAttack");
        }
        else {
            anim.SetTrigger ("Attack");
        }
    }

    /// <summary>
    /// Sets the height for floor switches and rotating waypoints: when exactly over the current
    /// one's x and z, or within about 0.45 units (squared 0.2) of the next one.
    /// </summary>
    private void AdjustYposition() {
        if (currentWaypoint == null) {
            return;
        }

        bool adjustedOnCurrent = false;

        // ADJUST RELATIVE TO CURRENT WAYPOINT
        if (currentWaypoint.floorSwitch != null) {
            if (transform.position.x == currentWaypoint.transform.position.x && transform.position.z == currentWaypoint.transform.position.z){
                transform.position = new Vector3(transform.position.x, currentWaypoint.floorSwitch.GetDisplacementY(), transform.position.z);
                adjustedOnCurrent = true;
            }
        }

        // ADJUST RELATIVE TO NEXT WAYPOINT
        if (!adjustedOnCurrent && nextWaypoint != null) {
            if (nextWaypoint.floorSwitch != null) {
                if ((transform.position - nextWaypoint.transform.position).sqrMagnitude < 0.2f) {
                    transform.position = new Vector3(transform.position.x, nextWaypoint.floorSwitch.GetDisplacementY(), transform.position.z);
                }
            }
        }

        // Reset so the rotating-waypoint pass is independent of the floor switch pass; when both
        // apply, the later pass wins.
        adjustedOnCurrent = false;

        // ADJUST RELATIVE TO CURRENT WAYPOINT
        if (currentWaypoint.rotateWaypoint != null) {
            if (transform.position.x == currentWaypoint.transform.position.x && transform.position.z == currentWaypoint.transform.position.z) {
                // Rotating waypoints use a fixed height rather than a displacement.
                transform.position = new Vector3(transform.position.x, 0.034f, transform.position.z);
                adjustedOnCurrent = true;
            }
        } 

        // ADJUST RELATIVE TO NEXT WAYPOINT
        if (!adjustedOnCurrent && nextWaypoint != null) {
            if (nextWaypoint.rotateWaypoint != null) {
                if ((transform.position - nextWaypoint.transform.position).sqrMagnitude < 0.2f) {
                    transform.position = new Vector3(transform.position.x, 0.034f, transform.position.z);
                }
            }
        }
    }

}
