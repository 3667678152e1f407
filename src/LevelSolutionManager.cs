/*
 * Shows the next step of a level's solution with an animated marker and optional tutorial text,
 * and can record tapped positions as a new solution. Start turns showing on when the stored
 * preference is set or the level has tutorial text, then clears the preference. GameManager
 * reports each move or character switch through CheckIfStepFinished, which advances currentStep on
 * a match and shows the marker at the following step after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelSolutionManager : MonoBehaviour {

	public static LevelSolutionManager Instance;

	[SerializeField]
	private GameObject solutionNextStepIndicator;

	[SerializeField]
	private GameObject tutorialCanvas;
	[SerializeField]
	private Text tutorialText;
	[SerializeField]
	private Text tutorialIndicatorText;

	[SerializeField]
	private List<Vector3> levelSolution = new List<Vector3> ();
	[SerializeField]
	private List<string> tutorialTextList = new List<string> (); // Si pas être null, on aura le texte d'indication du niveau
	private int currentStep;
	public bool isRecording;
	[HideInInspector]
	public bool showSolution;
	private Vector3 currentStepPosition;
	private Animator solutionNextStepIndicatorAnimator;

	// Use this for initialization
	void Start () {
		Instance = this;
		showSolution = (PlayerPreferences.IsShowSolution() || ShowSolutionAsTutorial());

		if(tutorialIndicatorText != null)
			tutorialIndicatorText.gameObject.SetActive (ShowSolutionAsTutorial());

		solutionNextStepIndicator.SetActive (showSolution);

		if (showSolution) {
			solutionNextStepIndicatorAnimator = solutionNextStepIndicator.GetComponent<Animator> ();
			// Reads the first solution step, so levelSolution must not be empty when showing is
			// on.
			StartCoroutine (ActivateNextStepIndicatorAtPosition (levelSolution[currentStep], 0f));
			PlayerPreferences.SetShowSolution (false);
		}
	}

	public void AddStepToSolution(Vector3 newStep){
		levelSolution.Add (newStep);
	}

	public void CheckIfStepFinished(Vector3 stepDone){
		currentStepPosition = levelSolution[currentStep];
		// Only x and z are compared, so height differences never block a match.
		if (stepDone.x == currentStepPosition.x && stepDone.z == currentStepPosition.z) {
			solutionNextStepIndicatorAnimator.SetBool ("Active", false);
			if (tutorialCanvas != null) {
				tutorialCanvas.SetActive (false);
			}
			// After the last step the marker stays hidden and currentStep stays put.
			if (currentStep < levelSolution.Count - 1) {
				currentStep++;
				StartCoroutine (ActivateNextStepIndicatorAtPosition (levelSolution [currentStep], 0.5f));
			}
		}
	}

	private IEnumerator ActivateNextStepIndicatorAtPosition(Vector3 position, float delay){
		// Scaled by game speed, e.g. 0.5 s at multiplier 2 waits 0.25 s.
		yield return new WaitForSeconds (delay / GameManager.GameSpeedMultiplier);
		solutionNextStepIndicator.transform.position = position + Vector3.up * 0.04f;
		solutionNextStepIndicatorAnimator.SetBool ("Active", true);
		// Tutorial text i belongs to step i; steps past the end of the list hide the canvas.
		bool showTutorialText = (currentStep < tutorialTextList.Count);
		if (tutorialCanvas != null) {
			tutorialCanvas.SetActive (showTutorialText);
			if (showTutorialText) {
				tutorialText.text = tutorialTextList [currentStep].Replace ("<br>", System.Environment.NewLine);
			}
		}
	}

	private bool ShowSolutionAsTutorial(){
		return (tutorialTextList.Count != 0);
	}
}
