/*
 * A UI button for one player. SetPlayer stores the player and picks the icon and colours from its
 * class, and SelectPlayer asks GameManager to switch to that player.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLocator : MonoBehaviour 
{
	[SerializeField]
	private Sprite knightIcon, thiefIcon, wizardIcon;

	[SerializeField]
	private Color knightColor, thiefColor, wizardColor;

	[SerializeField]
	private Image playerIcon, outline, background;

	private Player player;
	private float backgroundColorFactor = 0.4f;

	public void SetPlayer(Player player)
	{
		this.player = player;
		// Set sprite for player icon
		// Color for outline
		// Calc with backgroundColorFactor for background

		// knight
		if (player.IsKnight ()) 
		{
			playerIcon.sprite = knightIcon;
			outline.color = knightColor;
			// Multiplying by 0.4 scales alpha too, which is restored below. Knight colour (1, 0.5,
			// 0, 1) becomes (0.4, 0.2, 0, 0.4) and then (0.4, 0.2, 0, 1).
			background.color = backgroundColorFactor * knightColor;
		} // thief
		else if (player.IsThief ()) 
		{
			playerIcon.sprite = thiefIcon;
			outline.color = thiefColor;
			background.color = backgroundColorFactor * thiefColor;
		} // wizard
		else 
		{
			// Any player that is neither knight nor thief gets the wizard look.
			playerIcon.sprite = wizardIcon;
			outline.color = wizardColor;
			background.color = backgroundColorFactor * wizardColor;
		}

		// Set background alpha to 1
		background.color = new Color (background.color.r, background.color.g, background.color.b, 1f);
	}

	public void SelectPlayer()
	{
		// Selection is ignored until SetPlayer has run and while GameManager.DoLevelIntro is true.
		// usedPlayerLocator is set before the switch.
		if (player != null && !GameManager.DoLevelIntro) 
		{
			GameManager.Instance.usedPlayerLocator = true;
			GameManager.Instance.SwitchPlayer(player);
		}
	}
}
