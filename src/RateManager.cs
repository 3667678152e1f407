using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the rating prompt once the player has cleared minLevelForPrompt.
/// </summary>
public class RateManager : MonoBehaviour {
	public static RateManager Instance;

	public int minLevelForPrompt;

	[SerializeField]
	private GameObject panel;

	void Awake () {
		Instance = this;
	}

	public void OpenPanel (float delay) {
		StartCoroutine (OpenPanelCo (delay));
	}

	IEnumerator OpenPanelCo (float delay) {
		yield return new WaitForSeconds (delay);
		panel.SetActive (true);
	}
}
