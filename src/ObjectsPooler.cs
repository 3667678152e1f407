/*
 * Holds a static reference to the scene's pooler, clears ObjectsPool in Awake and preloads copies
 * of each prefab, so the getters can later fetch instances by prefab. Projectiles and player
 * locators are preloaded only when a Player-tagged object exists, with one locator per such object
 * placed under the PlayerLocators canvas. Three audio helper objects are preloaded in every scene.
 * Each getter passes ObjectsPool the prefab and the parent transform to use.
 */
using UnityEngine;

public class ObjectsPooler : MonoBehaviour
{

	public static ObjectsPooler Instance;

	public GameObject heroWizardBoltPrefab;
	public GameObject enemyWizardBoltPrefab;  
	public GameObject heroThiefDaggerPrefab; 
	public GameObject enemyThiefDaggerPrefab;
	public GameObject playerLocatorPrefab;
	public GameObject audioClipTempPrefab;
	private Transform canvasTransform; 

	private void Awake()
	{
		Instance = this;
		ObjectsPool.Clear ();
		if (GameObject.FindGameObjectWithTag ("Player") != null) {
			GameObject locatorCanvas = GameObject.FindGameObjectWithTag ("PlayerLocators");
			if (locatorCanvas != null) {
				canvasTransform = locatorCanvas.transform; 
			}
			ObjectsPool.PreLoadInstances (heroWizardBoltPrefab, 1, transform);
			ObjectsPool.PreLoadInstances (enemyWizardBoltPrefab, 1, transform);
			ObjectsPool.PreLoadInstances (heroThiefDaggerPrefab, 1, transform);
			ObjectsPool.PreLoadInstances (enemyThiefDaggerPrefab, 1, transform);
			ObjectsPool.PreLoadInstances (playerLocatorPrefab, GameObject.FindGameObjectsWithTag ("Player").Length, canvasTransform);
		}
		ObjectsPool.PreLoadInstances (audioClipTempPrefab, 3, transform);
	}
		
	public GameObject GetHeroWizardBolt()
	{
		return ObjectsPool.GetInstance (heroWizardBoltPrefab, transform); 
	}

	public GameObject GetEnemyWizardBolt()
	{
		return ObjectsPool.GetInstance (enemyWizardBoltPrefab, transform); 
	}

	public GameObject GetHeroThiefDagger()
	{
		return ObjectsPool.GetInstance (heroThiefDaggerPrefab, transform); 
	}

	public GameObject GetEnemyThiefDagger()
	{
		return ObjectsPool.GetInstance (enemyThiefDaggerPrefab, transform); 
	}

	/// <summary>
	/// canvasTransform stays null when Awake found no Player object or no PlayerLocators object.
	/// </summary>
	public GameObject GetPlayerLocator()
	{
		return ObjectsPool.GetInstance (playerLocatorPrefab, canvasTransform); 
	}

	public GameObject GetAudioClipTemp()
	{
		return ObjectsPool.GetInstance (audioClipTempPrefab, transform); 
	}
}  
