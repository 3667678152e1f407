/*
 * Drives a controllable hero. Clicks on waypoints become a step, a melee or ranged kill, a switch
 * pull, or the first step of a move along a straight line. While the hero is alive in play mode,
 * Update checks whether it has left the camera view and keeps a pooled locator on screen until it
 * returns. Death and falling reload the current scene after a delay. Reaching the goal saves the
 * level as cleared, logs a level-end event and loads the next build index.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Fabric.Answers;

[ExecuteInEditMode]
public class Player : Character {
	public bool isStartHero;

	Camera myCamera;
	Vector3 playerViewPortPosition, playerLocatorViewPortPosition;
	GameObject playerLocator;
	/// <summary>
	/// The _old flag holds last frame's result, so a locator is fetched or pooled only on the frame
	/// the state changes.
	/// </summary>
	bool outOfCamera, outOfCamera_old;



	protected override void Awake () {
		base.Awake ();
		myCamera = Camera.main;
	}

	protected override void Update () {
		base.Update ();
		if(Application.isPlaying && !isDead) {
			#region Try to locate a player out of the camera
			playerViewPortPosition = myCamera.WorldToViewportPoint (transform.position);
			playerViewPortPosition += Vector3.up * 0.025f; //Account for the height of the player
			// Viewport x and y run from 0 to 1 across the view. The x test allows a 0.01 margin on
			// each side, so x = -0.005 still counts as inside.
			outOfCamera = playerViewPortPosition.x < -0.01f || playerViewPortPosition.x > 1.01f || playerViewPortPosition.y < 0f || playerViewPortPosition.y > 1f;

			//When the player goes out of the camera, get a player locator and mark it as the locator for this player
			if(outOfCamera && !outOfCamera_old) {
				playerLocator = ObjectsPooler.Instance.GetPlayerLocator ();
				playerLocator.GetComponent<PlayerLocator> ().SetPlayer (this);
				playerLocator.transform.localScale = new Vector3 (1.5f, 1.5f, 1f);
			}
			//When the player goes back to the camera, remove the locator
			else if(!outOfCamera && outOfCamera_old) {
				ObjectsPool.AddInstance (playerLocator);
			}

			if(outOfCamera) {
				// The locator's viewport point is worked out from the hero's viewport point and
				// the two margins. It is then turned into screen pixels because the locator is
				// placed through its RectTransform.
				playerLocatorViewPortPosition = ViewPortUtils.GetPlayerLocatorViewPortPosition (playerViewPortPosition, 0.025f, 0.045f);
				playerLocator.GetComponent<RectTransform>().position = myCamera.ViewportToScreenPoint (playerLocatorViewPortPosition);
			}

			outOfCamera_old = outOfCamera;
			#endregion
		}
	}

	protected override void OnDrawGizmos () {
		base.OnDrawGizmos ();
		if(isStartHero) {
			Gizmos.color = Color.green;
			Gizmos.DrawWireCube (transform.position + Vector3.up * 0.35f, new Vector3 (0.35f, 0.5f, 0.35f));
		}
	}


	/// <summary>
	/// Tries to move to the given waypoint. If the waypoint is not a neighbour, it will not move.
	/// This is called when the player clicks on a waypoint
	/// </summary>
	/// <param name="waypointDest">The destination waypoint</param>
	/// <returns><c>true</c> if the character starts moving to the given waypoint</returns>
	public bool TryMoveToWaypoint (Waypoint waypointDest) {
		// Only the two neighbour branches set this to true. A switch pull or a ranged kill leaves
		// it false, so the animation status is updated and the target destination is reset.
		bool startedMoving = false;

		if(isDead) {
			return false;
		}

		//Clicked on its current waypoint
		if(waypointDest == currentWaypoint) {
			//The waypoint has a switch
			if(waypointDest.manualSwitch != null) {
				// The hero looks at the switch mesh at its own height, so LookAt turns it only
				// about the vertical axis.
				Vector3 switchPos = waypointDest.manualSwitch.GetComponentInChildren <MeshRenderer>().transform.position;
				transform.LookAt (new Vector3 (switchPos.x, transform.position.y, switchPos.z));
				currentDirection = DirectionUtils.GetDirection (transform.rotation);

				anim.SetTrigger (Animator.StringToHash ("Switch"));
				waypointDest.manualSwitch.Activate ();
				SoundManager.Instance.PlayLeverActivated (transform.position);

				if(LevelSolutionManager.Instance.showSolution) {
					LevelSolutionManager.Instance.CheckIfStepFinished (transform.position);
				}
			}
		}
		//Clicked on a neighbour waypoint
		else if(waypointDest.IsNeighbour (currentWaypoint)) {
			// An occupied neighbour can be entered only by killing an enemy that this hero is able
			// to kill; otherwise the click does nothing.
			if(waypointDest.characterOnWaypoint != null) {
				if(waypointDest.characterOnWaypoint.IsEnemy () && waypointDest.characterOnWaypoint.CanBeKilledBy (this)) {
					// Move turns toward nextWaypoint and registers the hero there, so nextWaypoint
					// is set first.
					nextWaypoint = waypointDest;
					waypointDest.characterOnWaypoint.Die (GetDirection (waypointDest), true, false);
					PlayShortAttackAnimation ();
					if(IsKnight ()) {
						SoundManager.Instance.PlaySwordSlash (transform.position);
					} else if(IsThief ()) {
						SoundManager.Instance.PlayKnifeSlash (transform.position);
					}
					Move ();
					startedMoving = true;
				}
			} else {
				nextWaypoint = waypointDest;
				anim.ResetTrigger (Animator.StringToHash ("Idle"));
				anim.SetTrigger (Animator.StringToHash ("Run"));
				SoundManager.Instance.PlayCharacterRun (transform.position);
				Move ();
				startedMoving = true;
			}
		}
		else if(waypointDest.characterOnWaypoint != null && waypointDest.characterOnWaypoint.highlighted) {
			transform.LookAt (waypointDest.transform);
			currentDirection = GetDirection (waypointDest);
			StartCoroutine (ThrowCo (waypointDest));
			PlayLongDistanceAttackAnimation ();
			if(IsWizard ()) {
				SoundManager.Instance.PlayMagicSpell (transform.position);
			} else if(IsThief ()) {
				SoundManager.Instance.PlayKnifeThrown (transform.position);
			}
			waypointDest.characterOnWaypoint.Die (GetDirection (waypointDest), false, IsWizard ());

			if(LevelSolutionManager.Instance.showSolution) {
				LevelSolutionManager.Instance.CheckIfStepFinished (waypointDest.transform.position);
			}
		}
		else if(currentWaypoint.IsConnectedInStraightLine (waypointDest)) {
			GameManager.Instance.SetTargetDestination (waypointDest);
			StartCoroutine (StartNewMoveCo (currentWaypoint.transform.position + DirectionUtils.GetDirectionVector3 (currentWaypoint.GetDirectionToWaypointInStraightLine (waypointDest))));
			return false; //We return here so we don't reset the target destination
		}

		if(!startedMoving) {
			UpdateAnimStatus ();
			GameManager.Instance.ResetTargetDestination ();
		}

		return startedMoving;
	}

	public bool IsMoving () {
		// Only x and z are compared, so a difference in height alone does not count as moving.
		return transform.position.x != currentWaypoint.transform.position.x || transform.position.z != currentWaypoint.transform.position.z;
	}

	public override bool IsEnemy () {
		return false;
	}




	protected override IEnumerator DieCo (Direction attackDirection, bool shortRange, bool killedByMagicSpell) {
		isDead = true;
		Highlight (false);
		GameManager.Instance.PlayerDied ();

		// A melee death waits 0.1 seconds and a ranged one 0.3 seconds, each divided by the game
		// speed multiplier. At multiplier 2, a ranged death waits 0.15 seconds.
		float dieTimeDelay = (shortRange) ? 0.1f : 0.3f;
		yield return new WaitForSeconds (dieTimeDelay / GameManager.GetGameSpeedMultiplier ());

		PlayDieAnimation (attackDirection);
		if(killedByMagicSpell) {
			SoundManager.Instance.PlaySpellExplosion (transform.position);
		} else {
			SoundManager.Instance.PlayBodyHit (transform.position);
		}

		yield return new WaitForSeconds (2f / GameManager.GetGameSpeedMultiplier ());

		GameManager.Instance.LoadLevel (SceneManager.GetActiveScene ().buildIndex, 1f);
	}

	protected override IEnumerator FallCo () {
		isDead = true;
		Highlight (false);
		GameManager.Instance.PlayerDied ();

		anim.SetTrigger ("Fall");

		// Adding a Rigidbody at runtime hands the body to physics. Its drag shrinks as game speed
		// rises: 2.5 at multiplier 1 and 1.25 at multiplier 2.
		Rigidbody myRigidbody = gameObject.AddComponent<Rigidbody> ();
		myRigidbody.drag = 2.5f / GameManager.GetGameSpeedMultiplier ();

		yield return new WaitForSeconds (0.5f);

		GameManager.Instance.LoadLevel (SceneManager.GetActiveScene ().buildIndex, 1f);
	}

	protected override void ArrivedAtCurrentWaypoint () {
		base.ArrivedAtCurrentWaypoint ();

		if(currentWaypoint.collectible != null) {
			currentWaypoint.collectible.Collected ();
			// Clearing the reference stops a later visit to this waypoint from collecting the
			// pickup again.
			currentWaypoint.collectible = null;
		}

		// Only arrivals that are not the goal set the Idle trigger and call PlayerMoved.
		if(currentWaypoint.isTheGoal) {
			GameManager.Instance.levelCleared = true;
			anim.SetTrigger ("Victory");
			SoundManager.Instance.PlayVictory ();
			StartCoroutine (GoToNextLevelCo ());
			GameManager.Instance.HidePlayerDestinationAnim ();
		} else {
			anim.SetTrigger ("Idle");
			GameManager.Instance.PlayerMoved ();
		}
	}

	public override void Move () {
		transform.LookAt (nextWaypoint.transform);
		currentDirection = GetDirection (nextWaypoint);
		move = true;
		// The hero is removed from its current waypoint and registered on nextWaypoint when the
		// move starts, so the destination is occupied while the move runs.
		previousWaypoint = currentWaypoint;
		currentWaypoint.RemoveCharacter (false);
		nextWaypoint.SetCharacter (this);
	}


	IEnumerator GoToNextLevelCo () {

		yield return new WaitForSeconds (1f / GameManager.GetGameSpeedMultiplier ());

		GameManager.DoLevelIntro = true;
		int levelBuildIndex = SceneManager.GetActiveScene ().buildIndex;
		PlayerDataSaveLoad.Instance.SetClearedLevel (levelBuildIndex);

		Answers.LogLevelEnd ("Level " + levelBuildIndex);

		// Loads the build index after the current one, so the order of levels follows the build
		// order.
		GameManager.Instance.LoadLevel (levelBuildIndex + 1, 1f);
	}

	Direction GetDirection (Waypoint otherWaypoint) {

		// The result starts as Up. It becomes Down when x matches and the other waypoint has a
		// smaller z, and Left or Right when z matches. For example, (2,0,3) to (1,0,3) gives Left,
		// and waypoints that differ in both x and z stay Up.
		Direction direction = Direction.Up;

		if(currentWaypoint.transform.position.x == otherWaypoint.transform.position.x && currentWaypoint.transform.position.z > otherWaypoint.transform.position.z) {
			direction = Direction.Down;
		}

		if(currentWaypoint.transform.position.z == otherWaypoint.transform.position.z) {
			if(currentWaypoint.transform.position.x > otherWaypoint.transform.position.x) {
				direction = Direction.Left;
			} else {
				direction = Direction.Right;
			}
		}

		return direction;
	}


	IEnumerator StartNewMoveCo (Vector3 destination) {
		yield return null; //Wait a frame so currentWaypoint is the right one and not the destination one
		GameManager.Instance.MovePlayer (destination);
	}
}
