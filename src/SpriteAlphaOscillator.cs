/*
 * Pulses the alpha of a switch's sprite in step with each target's coloured sprite and any
 * MoveWaypoint direction sprite. Oscillate turns the pulse on or off. Update writes one shared
 * colour to all of them each frame while the pulse runs, and afterwards until the alpha settles
 * back at 1.
 */
using UnityEngine;

[RequireComponent(typeof(Switch))]
public class SpriteAlphaOscillator : MonoBehaviour
{
	[SerializeField]
	private float oscillationSpeed;

	[SerializeField]
	private SpriteRenderer sprite;

	private bool oscillate, oscillate_old;
	private float oscillationStartTime;
	private Color spriteColor = Color.black;

	private ActivableMonoBehaviour[] switchTargets;
	private SpriteRenderer[] switchTargetsColoredSprite;
	private MoveWaypoint[] switchTargetsMoveWaypoint;
	private int targetsNumber;

	private bool colorDefined;

	private void Start()
	{
		// Targets are cached once. A target without MoveWaypoint leaves a null entry, which Update
		// skips.
		switchTargets = GetComponent<Switch> ().targets;
		targetsNumber = switchTargets.Length;
		switchTargetsColoredSprite = new SpriteRenderer[targetsNumber];
		switchTargetsMoveWaypoint = new MoveWaypoint[targetsNumber];

		for (int i = 0; i < targetsNumber; ++i) 
		{
			switchTargetsColoredSprite [i] = switchTargets [i].coloredSprite;
			switchTargetsMoveWaypoint [i] = switchTargets [i].GetComponent<MoveWaypoint> ();
		}
	}

	private void Update()
	{
		if (oscillate || (!oscillate && spriteColor.a != 1)) 
		{
			// The alpha is |cos(speed × time since start)|, so it starts at 1; with speed 2 it
			// returns to 1 every π/2, about 1.57 seconds.
			spriteColor.a = Mathf.Abs(Mathf.Cos (oscillationSpeed * (Time.time - oscillationStartTime)));
			// After stopping, the pulse runs on until the alpha is within 0.1 of 1, then snaps to
			// 1, which ends the updates.
			if (!oscillate && (1f - spriteColor.a <= 0.1f)) 
			{
				spriteColor.a = 1;
			}

			sprite.color = spriteColor;

			for (int i = 0; i < targetsNumber; ++i) 
			{
				switchTargetsColoredSprite [i].color = spriteColor;

				if (switchTargetsMoveWaypoint [i] != null) 
				{
					switchTargetsMoveWaypoint [i].SetMoveDirectionSpriteColor (spriteColor);
				}
			}

		}
	}

	public void Oscillate(bool oscillate)
	{
		if (oscillate) 
		{
			// The sprite's colour is captured only on the first start, so a restart never stores a
			// faded alpha. spriteColor starts as opaque black, so Update does nothing before the
			// first call.
			if (!colorDefined) 
			{
				spriteColor = sprite.color;
				colorDefined = true;
			}

			// Restarting resets the phase so the alpha starts again from 1.
			oscillationStartTime = Time.time;
		}

		this.oscillate = oscillate;
	}
}
