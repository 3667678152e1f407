/*
 * Moves a pooled projectile from startPosition toward targetPosition each frame, then returns it
 * to the pool. When a prefab is set, it also spawns a one-second effect 0.2 units short of the
 * target.
 */
using UnityEngine;

public class MoveThrownObject : MonoBehaviour {
	public Vector3 startPosition;
	public Vector3 targetPosition;
	public GameObject effectAtDestinationPrefab;

	float speed = 6f;

	void Update () {
		// The step is scaled by the whole start-to-target vector, so every trip takes about 1 / (6
		// × multiplier) seconds whatever its length: about 0.17 seconds at multiplier 1.
		transform.position += (targetPosition - startPosition) * speed * GameManager.GetGameSpeedMultiplier() * Time.deltaTime;
		if((targetPosition - startPosition).sqrMagnitude < (transform.position - startPosition).sqrMagnitude) {
			ObjectsPool.AddInstance (gameObject);
			if(effectAtDestinationPrefab != null) {
				GameObject instance = Instantiate (effectAtDestinationPrefab);
				instance.transform.position = targetPosition + 0.2f * (startPosition - targetPosition).normalized;
				Destroy (instance, 1f);
			}
		}
	}
}
