/*
 * Sets up one level button in the selection grid from saved progress. Cleared and unlocked levels
 * show a lit image and a coloured title, while locked ones are dimmed and lose their button.
 * Pressing the button loads the level with DoLevelIntro set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelSelectionPanel : MonoBehaviour 
{
	[SerializeField]
	private int levelBuildIndex;
    [SerializeField]
    private Image levelImage, levelImageBackground;
    [SerializeField]
    private Text levelTitleText;
    [SerializeField]
    private Button levelButton;

    private void Awake()
    {
        int lastClearedLevelBuildIndex = PlayerDataSaveLoad.Instance.GetLastClearedLevelBuildIndex();

        bool isLevelCleared = PlayerDataSaveLoad.Instance.IsLevelCleared(levelBuildIndex);
        // A level is unlocked up to two build indices past the last cleared one, so with last
        // cleared 3, levels up to 5 are open.
        bool isLevelUnlocked = levelBuildIndex <= lastClearedLevelBuildIndex + 2;

        levelImage.color = isLevelCleared || isLevelUnlocked ? Color.white : new Color(0.25f, 0.25f, 0.25f);

        // Additianally fix the image background & title text color
        Color color = isLevelCleared ? new Color(255f / 255f, 206f / 255f, 0f) : isLevelUnlocked ? Color.white : new Color(0.25f, 0.25f, 0.25f);
        // Gold marks a cleared level, white an unlocked one and dark grey a locked one.
        levelImageBackground.color = color;
        levelTitleText.color = color;

        // Disable the button if the level is currently locked
        levelButton.gameObject.SetActive(isLevelCleared || isLevelUnlocked);
    }

    public void LoadLevel()
	{
		SoundManager.Instance.PlayMenuClick(false);
		// DoLevelIntro is set before the load call, and PlayerLocator ignores selections while it
		// is true.
		GameManager.DoLevelIntro = true;
		GameManager.Instance.LoadLevel (levelBuildIndex, 0.25f);
	}
}
