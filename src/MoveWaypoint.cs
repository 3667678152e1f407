/*
 * Slides a waypoint between two positions on each activation and swaps the two ends on arrival, so
 * the next activation moves it back. ActivateCo tells GameManager that something is moving, waits
 * a quarter second scaled by game speed, disconnects the waypoint and sets move. Update then eases
 * the waypoint toward endPosition until it arrives. ArrivedAtDestination reconnects the waypoint,
 * updates its position with enemy recalculation and reports the movement finished. The four flags
 * recorded in Awake keep which neighbours the waypoint had at its scene start.
 */
using System.Collections;
using UnityEngine;

public class MoveWaypoint : ActivableMonoBehaviour {
	public Vector3 startPosition;
	public Vector3 endPosition;
	public bool move;

	/// <summary>
	/// Field initialisers run before Awake, which then multiplies this by 1.5.
	/// </summary>
	float speed = GameManager.GameSpeed;

	Waypoint waypoint;
	Vector3 realStartPosition;
	bool upStartConnected;
	bool downStartConnected;
	bool leftStartConnected;
	bool rightStartConnected;
	SpriteRenderer moveDirectionSprite;



	void Awake () {
		waypoint = GetComponent<Waypoint> ();
		speed = 1.5f * speed;

		coloredSprite = waypoint.waypointConnectors.center.GetComponent<SpriteRenderer> ();
		moveDirectionSprite = waypoint.waypointConnectors.moveDirection.GetComponent<SpriteRenderer> ();

		// This is copied once because startPosition and endPosition are swapped after every move,
		// while realStartPosition keeps the scene's first start.
		realStartPosition = startPosition;
		upStartConnected = waypoint.waypointUp != null;
		downStartConnected = waypoint.waypointDown != null;
		rightStartConnected = waypoint.waypointRight != null;
		leftStartConnected = waypoint.waypointLeft != null;

		UpdateMoveDirectionSpritePosition ();
	}

	void Update () {
		if (move) {
			// Each frame the Lerp covers a fraction of the remaining distance, so the motion slows
			// as it nears endPosition. The check below snaps it into place once it is within 0.01
			// units, which is 0.0001 squared.
			Vector3 nextPosition = Vector3.Lerp (transform.position, endPosition, speed * GameManager.GetGameSpeedMultiplier () * Time.deltaTime);
			waypoint.UpdateWaypointPos (nextPosition, false);

			if((transform.position - endPosition).sqrMagnitude < 0.0001f) {
				transform.position = endPosition;
				ArrivedAtDestination ();
			}

			if(waypoint.HasAPlayerOnIt () && waypoint.characterOnWaypoint.highlighted) {
				GameManager.Instance.SetCameraPosition (transform.position, false);
			}
		}
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.magenta;
		GizmosUtils.DrawLine (startPosition, endPosition, 10f);
		Gizmos.DrawWireCube (transform.position, new Vector3 (0.15f, 0.05f, 0.15f));
	}

	public override void Activate () {
		StartCoroutine (ActivateCo ());
	}

	public void SetMoveDirectionSpriteColor (Color color) {
		if(!moveDirectionSprite.gameObject.activeSelf) {
			moveDirectionSprite.gameObject.SetActive (true);
		}
		moveDirectionSprite.color = color;
	}


	IEnumerator ActivateCo () {
		GameManager.Instance.ElementOrEnemyMoving ();
		yield return new WaitForSeconds(0.25f / GameManager.GetGameSpeedMultiplier());
		move = true;
		SoundManager.Instance.PlayBlockMoving (transform.position);

		waypoint.Disconnect ();

		if(waypoint.characterOnWaypoint != null) {
			BasicEnemy basicEnemy = waypoint.characterOnWaypoint.GetComponent<BasicEnemy> ();
			if(basicEnemy != null) {
				basicEnemy.HideBehaviorDisplay ();
			}
		}
	}


	void ArrivedAtDestination () {
		Vector3 aux = startPosition;
		startPosition = endPosition;
		endPosition = aux;
		move = false;

		if(transform.position == realStartPosition) {
			// At the original start, Connect receives the negated start-connection flags; at the
			// other end it is called with only the waypoint.
			GameManager.Instance.Connect (waypoint, !upStartConnected, !downStartConnected, !rightStartConnected, !leftStartConnected);
		} else {
			GameManager.Instance.Connect (waypoint);
		}
		waypoint.UpdateWaypointPos (transform.position, recalculateEnemiesNextWpt: true);
		GameManager.Instance.ElementOrEnemyMovementFinished ();

		UpdateMoveDirectionSpritePosition ();
	}

	void UpdateMoveDirectionSpritePosition () {
		// The arrow sits 0.15 units from the centre sprite toward endPosition, and after LookAt
		// only its local z rotation is kept.
		moveDirectionSprite.transform.position = coloredSprite.transform.position + (endPosition - startPosition).normalized * 0.15f;
		moveDirectionSprite.transform.LookAt (endPosition);
		moveDirectionSprite.transform.localRotation = Quaternion.Euler (0f, 0f, moveDirectionSprite.transform.localRotation.eulerAngles.z);
	}
}
