/*
 * Toggles isActivated, calls Activate on every target in targets, and plays the switch animation
 * after a quarter second scaled by game speed. In the editor, the gizmos draw the switch outline,
 * red when there are no targets and cyan otherwise, with a line to each target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Switch : MonoBehaviour {
	public ActivableMonoBehaviour[] targets;
	[HideInInspector]
	public bool isActivated;
	public SpriteRenderer coloredSprite;

	Animator anim;
	SpriteAlphaOscillator coloredSpriteAlphaOscillator;



	void Awake () {
		anim = GetComponent<Animator> ();
		coloredSpriteAlphaOscillator = GetComponent<SpriteAlphaOscillator> ();
	}

	void OnDrawGizmos () {
		if(targets == null)
			return;

		Gizmos.color = (targets.Length == 0) ? Color.red : Color.cyan;
		Gizmos.DrawWireCube (transform.position, new Vector3 (0.65f, 0.05f, 0.65f));
		foreach(ActivableMonoBehaviour target in targets) {
			GizmosUtils.DrawLine (transform.position, target.transform.position, 15f);
		}
	}


	public void Activate () {
		// The Animator speed follows the game speed multiplier, so the animation keeps pace with
		// the scaled delay before Animate runs.
		anim.speed = GameManager.GetGameSpeedMultiplier ();
		isActivated = !isActivated;
		Invoke ("Animate", 0.25f / GameManager.GetGameSpeedMultiplier());
		foreach(ActivableMonoBehaviour target in targets) {
			target.Activate ();
		}
	}

	public void Highlight (bool highlight) {
		if(coloredSpriteAlphaOscillator != null)
			coloredSpriteAlphaOscillator.Oscillate (highlight);
	}

	public float GetDisplacementY () {
		float y = transform.GetChild (0).position.y;
		return y + 0.034f;
	}

	void Animate () {
		if(anim != null)
			anim.SetTrigger (Animator.StringToHash ("Switch"));
	}
}
