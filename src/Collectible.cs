using UnityEngine;

/// <summary>
/// Floating, spinning pickup; Collected hides the model and light, shows particles for two seconds.
/// </summary>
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
		if (!Application.isPlaying) {
			// Outside play mode this re-snaps the model every frame so edit-time drift never
			// builds up.
			Initialize ();
		}

		modelTransform.Rotate (0f, rotationSpeed * Time.deltaTime, 0f);
		// Adds a sine offset each frame rather than setting it, so the bob drifts with frame rate;
		// Initialize resets the base height.
		modelTransform.position += up * verticalOscillationAmplitude * Mathf.Sin (Time.time * verticalOscillationSpeed);
	}


	public void Collected () {
		pointLight.SetActive (false);
		collectibleModel.SetActive (false);
		collectParticlesEffect.SetActive (true);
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
