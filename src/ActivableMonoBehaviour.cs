using UnityEngine;

/// <summary>
/// A switch target: levers and floor switches call Activate, and the colorizer tints coloredSprite.
/// </summary>
public abstract class ActivableMonoBehaviour : MonoBehaviour {
	public SpriteRenderer coloredSprite;

	public abstract void Activate ();
}
