/*
 * Makes a pickup's model spin and bob above its own root, then hides it behind a short particle
 * burst once it is collected. Awake caches the model transform and calls Initialize, which resets
 * the model's height and what is shown. Update then spins and bobs the model every frame.
 * Collected swaps the light and model for the particles, and a delayed call turns the particles
 * off after two seconds.
 */
using UnityEngine;

public class Collectible : MonoBehaviour {
	#region Variables

	#region Inspector
	[SerializeField]
	GameObject pointLight;
	[SerializeField]
	GameObject collectibleModel;
	[SerializeField]
	GameObject collectParticlesEffect;

	[SerializeField]
	float rotationSpeed = 1f;
	[SerializeField]
	float verticalOscillationSpeed = 1f;
	[SerializeField]
	float verticalOscillationAmplitude = 0.001f;
	#endregion

	Transform modelTransform;

	static Vector3 up = Vector3.up;
	#endregion
	

	void Awake () {
		modelTransform = collectibleModel.transform;
		Initialize ();
	}


	void Update () {
		// When Application.isPlaying is false, each Update calls Initialize, so the pickup is
		// shown in its uncollected state.
		if (!Application.isPlaying) {
			Initialize ();
		}

		modelTransform.Rotate (0f, rotationSpeed * Time.deltaTime, 0f);
		// The sine offset is set from the base height that Initialize gives, so the bob keeps its
		// amplitude and centre at any frame rate.
		modelTransform.position = transform.position + (0.25f + verticalOscillationAmplitude * Mathf.Sin (Time.time * verticalOscillationSpeed)) * up;
	}


	public void Collected () {
		pointLight.SetActive (false);
		collectibleModel.SetActive (false);
		collectParticlesEffect.SetActive (true);
		// Invoke finds the method by this string, so it must match the method name
		// DisableParticles.
		Invoke ("DisableParticles", 2f);
	}


	void Initialize (){
		modelTransform.position = transform.position + 0.25f * Vector3.up;

		pointLight.SetActive (true);
		collectibleModel.SetActive (true);
		collectParticlesEffect.SetActive (false);
	}

	void DisableParticles () {
		collectParticlesEffect.SetActive (false);
	}
}
