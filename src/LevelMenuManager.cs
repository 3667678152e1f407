/*
 * Drives the in-level pause menu through Show and Hide animator triggers. It closes the menu on an
 * outside click, Escape, level clear or player death, and offers retry, main menu, game speed,
 * sound and music settings and a game rules panel. The menu's state is read from its scale: x of 1
 * means fully shown, 0 means hidden, and any value between means an animation is running.
 * FinishedHidding ends a hide by zeroing the scale, deactivating the object and clearing
 * GameManager.menuOpen, which ToggleMenu sets on show.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelMenuManager : MonoBehaviour
{

	[SerializeField]
	private Slider gameSpeedSlider;

    [SerializeField]
    private Toggle soundFX, music;

    [SerializeField]
    private Animator gameRulesAnimator;
    [SerializeField]
    private GameObject gameRulesPanel;

    private Animator myAnimator;
	private RectTransform rectTransform;
    private GameObject gameRulesPanelContent;
	private Canvas canvas;

    /// <summary>
    /// This is true only while Awake copies saved settings into the toggles, and ToggleSoundFX and
    /// ToggleMusic return at once while it is set.
    /// </summary>
    private bool automaticToggle;

	private void Awake()
	{
		// The menu starts inactive, and the rest of Awake still runs to cache components.
		gameObject.SetActive(false);

		if (gameSpeedSlider != null) 
		{
			gameSpeedSlider.value = GameManager.GetGameSpeedMultiplier();
		}

		myAnimator = GetComponent<Animator>();
		rectTransform = GetComponent<RectTransform>();
		canvas = GetComponentInParent<Canvas>();

        // Setting Toggle.isOn raises onValueChanged when the value differs. If that event calls
        // ToggleSoundFX or ToggleMusic, the flag makes them return, so no click plays and nothing
        // is saved again.
        automaticToggle = true;
        soundFX.isOn = PlayerPreferences.IsFXEnabled();
        music.isOn = PlayerPreferences.IsMusicEnabled();
        automaticToggle = false;

        if (gameRulesPanel != null)
        {
            // The panel's first child is taken as its visible content, which Update checks to tell
            // whether the rules are showing.
            gameRulesPanelContent = gameRulesPanel.transform.GetChild(0).gameObject;
        }
    }

	private void Start()
	{
		if (gameSpeedSlider != null) 
		{
			// The listener is added after Awake has set the slider from the stored multiplier, so
			// that first assignment does not call GameSpeedSliderValueChanged.
			gameSpeedSlider.onValueChanged.AddListener (delegate {
				GameSpeedSliderValueChanged ();
			});
		}
	}

	private void Update()
	{
        // While the rules content is active, Escape only clears ShowGameRules, and the menu's own
        // input handling is skipped for that frame.
        if (gameRulesPanel != null)
        {
            if (gameRulesPanelContent.activeSelf)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    gameRulesAnimator.SetBool("ShowGameRules", false);
                }

                return;
            }
        }

        if (gameObject.activeSelf)
		{
			// Input is handled only at full scale, so clicks and keys during the show or hide
			// animation are ignored.
			if (gameObject.transform.localScale.x == 1) {
				if (Input.GetMouseButtonDown (0)
				    && !RectTransformUtility.RectangleContainsScreenPoint (rectTransform, Input.mousePosition)) 
				{
					myAnimator.SetTrigger ("Hide");
				}

				if (GameManager.Instance.levelCleared || GameManager.Instance.IsPlayerDead () || Input.GetKeyDown (KeyCode.Escape))
				{
					myAnimator.SetTrigger ("Hide");
				}
			}
		}
	}

	public void Retry()
	{
		SoundManager.Instance.PlayMenuClick (false);
		myAnimator.speed = GameManager.GetGameSpeedMultiplier ();
		myAnimator.SetTrigger ("Hide");
		GameManager.Instance.LoadLevel (SceneManager.GetActiveScene().buildIndex, 0.25f);
	}

	public void ToggleMenu()
	{
		// The menu cannot be toggled once the level is cleared or the player has died.
		if (GameManager.Instance.levelCleared || GameManager.Instance.IsPlayerDead()) 
		{
			return;
		}

		// A scale strictly between 0 and 1 means the menu is animating, so the request is ignored
		// and no click plays.
		if (gameObject.transform.localScale.x > 0) {
			if (gameObject.transform.localScale.x < 1) {
				return;
			}
		}

		SoundManager.Instance.PlayMenuClick (false);

		// An inactive menu is activated before Show is triggered, because an inactive animator
		// does not run. menuOpen is set here and cleared in FinishedHidding.
		if (!gameObject.activeSelf) {
			gameObject.SetActive (true);
			GameManager.Instance.menuOpen = true;
			myAnimator.SetTrigger ("Show");
		} else {
			myAnimator.SetTrigger ("Hide");
		}
	}
    
	public void FinishedHidding()
	{
		// Resetting the scale to 0 lets the scale check in ToggleMenu accept the next open.
		gameObject.transform.localScale = Vector3.zero;
		gameObject.SetActive (false);
		GameManager.Instance.menuOpen = false;
	}

	public void GameSpeedSliderValueChanged()
	{
        GameManager.SetGameSpeedMultiplier (gameSpeedSlider.value);
		SoundManager.Instance.PlayMenuClick(true);
	}

	public void MainMenu()
	{
		SoundManager.Instance.PlayMenuClick (false);
		myAnimator.SetTrigger ("Hide");
		GameManager.Instance.LoadLevel (0, 0.25f);
	}

    public void ToggleSoundFX()
    {
        if (automaticToggle)
        {
            return;
        }

        SoundManager.Instance.SetFXEnabled(soundFX.isOn);
        SoundManager.Instance.PlayMenuClick(false);
        PlayerPreferences.SetFXEnabled(soundFX.isOn);
    }

    public void ToggleMusic()
    {
        if (automaticToggle)
        {
            return;
        }

        SoundManager.Instance.SetMusicEnabled(music.isOn);
        SoundManager.Instance.PlayMenuClick(false);
        PlayerPreferences.SetMusicEnabled(music.isOn);
    }

    public void ShowGameRules()
    {
        // The panel is activated before the bool is set so its animator can run; Update then
        // watches the panel's content for Escape.
        gameRulesPanel.SetActive(true);
        gameRulesAnimator.SetBool("ShowGameRules", true);

        Fabric.Answers.Answers.LogCustom("Show Game Rules", null);
    }
}
