using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen UI image whose alpha fades the view in or out.
/// </summary>
public class ScreenFader : MonoBehaviour {
	Image image;

	void Awake () {
		image = GetComponent<Image> ();
	}

	/// <summary>
	/// Moves the image's alpha to alpha over duration seconds, after delay seconds.
	/// </summary>
	public void Fade (float alpha, float duration, float delay) {
		StopAllCoroutines ();
		StartCoroutine (FadeCo (alpha, duration, delay));
	}

	IEnumerator FadeCo (float alpha, float duration, float delay) {
		if(delay > 0f)
			yield return new WaitForSeconds (delay);

		Color color = image.color;
		float startAlpha = color.a;
		for(float t = 0f; t < duration; t += Time.deltaTime) {
			color.a = Mathf.Lerp (startAlpha, alpha, t / duration);
			image.color = color;
			yield return null;
		}
		color.a = alpha;
		image.color = color;
	}
}
