/*
 * Runs the main menu. It labels the start button New Game or Continue from saved progress, loads
 * the next uncleared level, and opens and closes the level select and quit panels through Show and
 * Hide animator triggers. A panel counts as hidden when it is inactive or at scale 0, and as open
 * when it is active at scale 1. While a panel animates between those scales, most input is
 * ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour 
{
	[SerializeField]
	private Text newGameContinueText;

	[SerializeField]
	private GameObject levelSelectPanel;
	[SerializeField]
	private GameObject gameQuitPanel;
	[SerializeField]
	private GameObject optionPanel;

	private int lastClearedLevelBuildIndex;
    /// <summary>
    /// This is the build index of the first playable level, and saved values below it mean nothing
    /// has been cleared.
    /// </summary>
    private int firstBuildIndex = 1;

    private Animator levelSelectPanelAnim;
	private Animator gameQuitPanelAnim;

	private RectTransform gameQuitPanelRectTransform;

	private void Awake()
	{
		levelSelectPanel.SetActive (false);
		levelSelectPanelAnim = levelSelectPanel.GetComponent<Animator> ();

		gameQuitPanel.SetActive (false);
		gameQuitPanelAnim = gameQuitPanel.GetComponent<Animator> ();
		gameQuitPanelRectTransform = gameQuitPanel.GetComponent<RectTransform> ();

		// The game speed multiplier is reset to 1 each time this menu wakes.
		GameManager.SetGameSpeedMultiplier (1);
	}

	private void Start()
	{
		lastClearedLevelBuildIndex = PlayerDataSaveLoad.Instance.GetLastClearedLevelBuildIndex ();

		if (lastClearedLevelBuildIndex < firstBuildIndex) 
		{
			// It is clamped to 0 so that ContinueGame loads build index 1.
			lastClearedLevelBuildIndex = 0;
			newGameContinueText.text = "New Game";
		}
		else 
		{
			newGameContinueText.text = "Continue";
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) 
		{
			// Escape closes an open level select first. With both the options and level select
			// panels hidden, it drives the quit panel instead.
			if (IsPanelOpen(levelSelectPanel)) 
			{
				levelSelectPanelAnim.SetTrigger ("Hide");
			}

			else if (IsPanelHidden (optionPanel) && IsPanelHidden (levelSelectPanel)) 
			{
				// The first press activates the quit panel. A later press shows it again once it
				// is hidden at scale 0, or hides it when it is fully open; during its animation
				// Escape does nothing.
				if (!gameQuitPanel.activeSelf) 
				{
					SoundManager.Instance.PlayMenuClick (false);
					gameQuitPanel.SetActive (true);
				} 
				else if (IsPanelHidden (gameQuitPanel)) 
				{
					SoundManager.Instance.PlayMenuClick (false);
					gameQuitPanelAnim.SetTrigger ("Show");
				} 
				else if (IsPanelOpen (gameQuitPanel)) 
				{
					gameQuitPanelAnim.SetTrigger ("Hide");
				}
			}
		} 
		else if (IsPanelOpen (gameQuitPanel) && Input.GetMouseButtonDown (0)
			&& !RectTransformUtility.RectangleContainsScreenPoint (gameQuitPanelRectTransform, Input.mousePosition)) 
		{
			// A click outside the fully open quit panel hides it.
			gameQuitPanelAnim.SetTrigger ("Hide");
		}
	}

	public void ContinueGame()
	{
		// This is ignored while the quit or level select panel is visible or animating.
		if (IsPanelHidden (gameQuitPanel) && IsPanelHidden (levelSelectPanel)) 
		{
			SoundManager.Instance.PlayMenuClick (false);
			GameManager.DoLevelIntro = true;

			int sceneCount = SceneManager.sceneCountInBuildSettings;
			// Example with six scenes in the build, indices 0 to 5: last cleared 2 loads 3, while
			// last cleared 5 loads 5 again.
			if (lastClearedLevelBuildIndex < sceneCount - 1) 
			{
				// There are more levels left
				GameManager.Instance.LoadLevel (lastClearedLevelBuildIndex + 1, 0.25f);
			} 
			else 
			{
				// All levels cleared - go to last cleared level
				GameManager.Instance.LoadLevel (lastClearedLevelBuildIndex, 0.25f);
			}
		}
	}

	public void ToggleLevelSelect()
	{
		if (IsPanelHidden (gameQuitPanel)) 
		{
			SoundManager.Instance.PlayMenuClick (false);

			// The first use only activates the panel. Later uses show it from scale 0 or hide it
			// from scale 1, and do nothing mid-animation, though the click still plays.
			if (!levelSelectPanel.activeSelf) 
			{
				levelSelectPanel.SetActive (true);
			} 
			else if (levelSelectPanel.transform.localScale.x == 0) 
			{
				levelSelectPanelAnim.SetTrigger ("Show");
				// The grid's RectTransform is moved to position zero each time the panel is shown.
				levelSelectPanel.GetComponentInChildren<GridLayoutGroup> ().GetComponent<RectTransform> ().position = Vector3.zero;
			} 
			else if (levelSelectPanel.transform.localScale.x == 1) 
			{
				levelSelectPanelAnim.SetTrigger ("Hide");
			}
		}
	}

	public void DontQuitGame()
	{
		if (IsPanelOpen (gameQuitPanel)) 
		{
			gameQuitPanelAnim.SetTrigger ("Hide");
		}
	}

	public void QuitGame()
	{
		Application.Quit ();
	}

	/// <summary>
	/// A scale x of exactly 0 or 1 marks a finished hide or show, and any value between makes
	/// IsPanelHidden and IsPanelOpen both false for an active panel.
	/// </summary>
	private bool IsPanelHidden(GameObject panel)
	{
		return !panel.activeSelf || panel.transform.localScale.x == 0;
	}

	private bool IsPanelOpen(GameObject panel)
	{
		return panel.activeSelf && panel.transform.localScale.x == 1;
	}
}
