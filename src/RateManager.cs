using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the rating prompt, a child panel, once the player has cleared minLevelForPrompt.
/// </summary>
public class RateManager : MonoBehaviour {
	public static RateManager Instance;

	public int minLevelForPrompt;

	[SerializeField]
	private GameObject panel;

	void Awake () {
		// As with SoundManager, the first instance survives scene loads, so a prompt opened as a
		// level ends shows over the next scene; later copies remove themselves.
		if(Instance == null) {
			Instance = this;
			DontDestroyOnLoad (gameObject);
		} else {
			Destroy (gameObject);
		}
	}

	public void OpenPanel (float delay) {
		StartCoroutine (OpenPanelCo (delay));
	}

	IEnumerator OpenPanelCo (float delay) {
		yield return new WaitForSeconds (delay);
		panel.SetActive (true);
	}
}
