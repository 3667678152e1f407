/*
 * Gives each switch and its targets a shared colour from colors, in an order fixed by sorting
 * switches by x and then by z. Awake gathers the objects tagged Switch and sorts them. Start walks
 * through them and moves to the next colour after each switch.
 */
using System;
using UnityEngine;

public class SwitchesAndTargetsColorizer : MonoBehaviour {
	[SerializeField]
	Color[] colors;
	GameObject[] allSwitches;



	void Awake () {
		allSwitches = GameObject.FindGameObjectsWithTag ("Switch");
		Array.Sort (allSwitches, CompareSwitchesPosition);
	}

	void Start () {
		int colorsIndex = 0;
		foreach(GameObject switchGameObject in allSwitches) {
			Switch mySwitch = switchGameObject.GetComponent<Switch> ();
			Color currentColor = colors [colorsIndex];
			mySwitch.coloredSprite.color = currentColor;


			foreach(ActivableMonoBehaviour target in mySwitch.targets) {
				Color targetColor = target.coloredSprite.color; //If the target color is assigned, it overrides the switch's color
				// A target that already has a non-white colour replaces the current colour for the
				// switch and for the targets after it.
				if(targetColor != Color.white) {
					currentColor = targetColor;
					mySwitch.coloredSprite.color = currentColor;
				}

				target.coloredSprite.color = currentColor;
				MoveWaypoint moveWaypoint = target.GetComponent<MoveWaypoint> (); //Move waypoints show their move direction
				if(moveWaypoint != null) {
					moveWaypoint.SetMoveDirectionSpriteColor (currentColor);
				}
			}

			colorsIndex++;
			// Running out of colours ends the loop. With three colours, any switches after the
			// third are left uncoloured, and the check for missing targets is skipped for the
			// third switch.
			if(colorsIndex >= colors.Length) {
				Debug.LogWarning ("Ran out of colors for the switches and their targets");
				break;
			}

			if(mySwitch.targets.Length == 0) {
				Debug.LogError (mySwitch + " doesn't have targets");
			}
		}
	}


	int CompareSwitchesPosition (GameObject switch1, GameObject switch2) {
		// Null entries sort before any switch.
		if(switch1 == null)
			return (switch2 == null) ? 0 : -1;
		if(switch2 == null)
			return 1;

		Vector3 switch1Pos = switch1.transform.position;
		Vector3 switch2Pos = switch2.transform.position;

		int result = switch1Pos.x.CompareTo (switch2Pos.x);

		if(result != 0) {
			return result;
		}

		return switch1Pos.z.CompareTo (switch2Pos.z);
	}
}
