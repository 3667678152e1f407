/*
 * Turns an object by 90 degrees about the vertical axis on each activation and turns any character
 * on targetWaypoint with it. ActivateCo marks a movement in progress, waits a quarter second
 * scaled by game speed, and sets up the turn that Update advances. When the turn completes, the
 * character is told of its new rotation and GameManager is told that the movement finished.
 */
using UnityEngine;
using System.Collections;

public class RotateWaypoint : ActivableMonoBehaviour {
	public bool rotate;
	public Waypoint targetWaypoint;

	float targetRotation;
	float rotationSoFar;
	float speed = GameManager.GameSpeed;


	void Awake () {
		speed = 1.5f * speed;
	}

	void Update () {
		if(rotate) {
			// Each step is a share of the remaining angle. Once the next step would reach within 1
			// degree of the target, the step becomes the exact remainder, so rotationSoFar lands
			// on 90 and the turn ends.
			float amount = (targetRotation - rotationSoFar) * speed * GameManager.GetGameSpeedMultiplier () * Time.deltaTime;
			if(rotationSoFar + amount >= targetRotation - 1f)
				amount = targetRotation - rotationSoFar;
			rotationSoFar += amount;
			transform.Rotate (new Vector3 (0, amount,0));
			if(targetWaypoint.characterOnWaypoint != null) {
				targetWaypoint.characterOnWaypoint.transform.Rotate (new Vector3 (0, amount,0));
			}
			if(rotationSoFar >= targetRotation) {
				rotate = false;
				ArrivedAtDestination ();
			}
		}
	}

	public override void Activate () {
		StartCoroutine (ActivateCo ());
	}
	IEnumerator ActivateCo () {
		GameManager.Instance.ElementOrEnemyMoving ();
		yield return new WaitForSeconds(0.25f / GameManager.GetGameSpeedMultiplier());
		rotate = true;
		SoundManager.Instance.PlayBlockMoving (transform.position);
		rotationSoFar = 0;
		targetRotation = 90;

		if(targetWaypoint.characterOnWaypoint != null) {
			BasicEnemy basicEnemy = targetWaypoint.characterOnWaypoint.GetComponent<BasicEnemy> ();
			if(basicEnemy != null) {
				basicEnemy.HideBehaviorDisplay ();
			}
		}
	}
	void ArrivedAtDestination () {
		if(targetWaypoint.characterOnWaypoint != null) {
			targetWaypoint.characterOnWaypoint.ArrivedAtNewRotation ();
		}
		GameManager.Instance.ElementOrEnemyMovementFinished ();
	}
}
