/*
 * Plays music and sound effects from a single object kept across scene loads. Each public Play
 * method checks the music or effects switch, which Awake reads from PlayerPreferences and the
 * setters change, then calls PlayClipAtPoint. That method takes a pooled audio object from
 * ObjectsPooler, plays the clip once, and hands the object back to ObjectsPool after the clip's
 * length. Frequent sounds are throttled by canPlay flags that coroutines set back to true 0.1
 * seconds later, and pitch usually follows GameManager's game speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

	[SerializeField]
	private AudioSource backgroundMusicAudioSource = null; 

	[SerializeField]
	private AudioClip blockMoving=null;
	[SerializeField]
	private AudioClip leverActivated = null; 
	[SerializeField]
	private AudioClip knifeSlash=null; 
	[SerializeField]
	private AudioClip swordSlash=null;
	[SerializeField]
	private AudioClip magicSpell=null;
	[SerializeField]
	private AudioClip spellExplosion=null;
	[SerializeField]
	private AudioClip bodyHit=null;
	[SerializeField]
	private AudioClip bodyFall=null;
	[SerializeField]
	private AudioClip knifeThrown=null;
	[SerializeField]
	private AudioClip blockBreaking=null;
	[SerializeField]
	private AudioClip blockBreakingShort=null;
	[SerializeField]
	private AudioClip characterRun=null;
	[SerializeField]
	private AudioClip characterTurn=null;
	[SerializeField]
	private AudioClip characterIntroBeam=null;
	[SerializeField]
	private AudioClip exclamationMark=null;
	[SerializeField]
	private AudioClip playerSwitch=null;
	[SerializeField]
	private AudioClip levelIntro=null;
	[SerializeField]
	private AudioClip menuIntro = null; 
	[SerializeField]
	private AudioClip menuClick = null;
	[SerializeField]
	private AudioClip victory = null;
    
	private bool MusicEnabled;
	private bool FXenabled; 
	
	private bool canPlayBlockMoving;
	private bool canPlayCharacterRun; 
	private bool canPlayCharacterTurn; 
	private bool canPlayBlockBreaking; 
    private float initialBackgroundMusicVolume;


	/// <summary>
	/// A second copy is destroyed, but Destroy only takes effect at the end of the frame, so the
	/// rest of Awake still runs on it.
	/// </summary>
	private void Awake(){
        if (Instance == null)
        {
            Instance = this;

            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        // The volume is read before any muting, so SetMusicEnabled(true) restores the volume set
        // in the inspector.
        initialBackgroundMusicVolume = backgroundMusicAudioSource.volume;

        canPlayBlockMoving = true;
        canPlayCharacterRun = true; 
        canPlayCharacterTurn = true; 
        canPlayBlockBreaking = true;  

		MusicEnabled = PlayerPreferences.IsMusicEnabled (); 
		FXenabled = PlayerPreferences.IsFXEnabled (); 

		if (!MusicEnabled) {
			// Music is muted through the volume rather than stopped.
			backgroundMusicAudioSource.volume = 0f; 
		}
	}

	public void SetMusicEnabled(bool enabled){
		backgroundMusicAudioSource.volume = enabled ? initialBackgroundMusicVolume : 0f; 
		MusicEnabled = enabled; 
	}

	public void SetFXEnabled(bool enabled){ 
		FXenabled = enabled; 
	}

	public void PlayBlockMoving(Vector3 position){
		// The flag drops at once and comes back after 0.1 seconds, so calls within that window
		// play nothing and at most one block-moving clip starts per window.
		if (FXenabled && canPlayBlockMoving) {
			canPlayBlockMoving = false;
			StartCoroutine(AuthorizePlayBlockMovingCo (0.1f)); 
			PlayClipAtPoint (blockMoving, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayLeverActivated(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (leverActivated, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayKnifeSlash(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (knifeSlash, position, 1f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlaySwordSlash(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (swordSlash, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}
	public void PlayMagicSpell(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (magicSpell, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlaySpellExplosion(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (spellExplosion, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayExclamationMark(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (exclamationMark, position, 0.25f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayBodyHit(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (bodyHit, position, 1f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	/// <summary>
	/// The fall sound starts after the given delay, with the game speed read when it plays rather
	/// than when it was requested.
	/// </summary>
	public void PlayBodyFall(Vector3 position, float delay){
		if (FXenabled) {
			StartCoroutine (PlayBodyFallCo (position, delay)); 
		}
	}

	public void PlayPlayerSwitch(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (playerSwitch, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayKnifeThrown(Vector3 position){
		if (FXenabled) {
			PlayClipAtPoint (knifeThrown, position, 1f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayBlockBreaking(Vector3 position, int hitPoints){
		if (FXenabled && canPlayBlockBreaking) {
			canPlayBlockBreaking = false;
			StartCoroutine(AuthorizePlayBlockBreakinCo (0.1f)); 

			// Zero hit points plays the full breaking clip; a block with hit points left gets the
			// short clip at half that volume.
			if (hitPoints == 0) {
				PlayClipAtPoint (blockBreaking, position, 0.5f, GameManager.GetGameSpeedMultiplier()); 
			} else {
				PlayClipAtPoint (blockBreakingShort, position, 0.25f, GameManager.GetGameSpeedMultiplier()); 
			}
		}
	}

	public void PlayCharacterRun(Vector3 position){
		if (FXenabled && canPlayCharacterRun) {
			canPlayCharacterRun = false;
			StartCoroutine(AuthorizePlayCharacterRunCo (0.1f)); 
			PlayClipAtPoint (characterRun, position, 1f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayCharacterTurn(Vector3 position){ 
		if (FXenabled && canPlayCharacterTurn) {
			canPlayCharacterTurn = false;
			StartCoroutine(AuthorizePlayCharacterTurnCo (0.1f)); 
			PlayClipAtPoint (characterTurn, position, 0.25f, GameManager.GetGameSpeedMultiplier()); 
		}
	}

	public void PlayLevelIntro(){
		// The intro jingle is gated by the music switch even though it plays as a one-shot, and
		// spatial blend 0 plays it as 2D sound.
		if (MusicEnabled) {
			PlayClipAtPoint (levelIntro, transform.position, 0.1f, 1f, 0f); 
		}

		if (FXenabled) {
			
			// Levels with enemies get an extra beam at 0.2 seconds before the one at 0.8 seconds.
			if (GameManager.Instance.IsLevelHasEnemies ()) {
				StartCoroutine (PlayCharacterIntroBeamCo (0.2f)); 
			}

			StartCoroutine (PlayCharacterIntroBeamCo (0.8f)); 
		}
	}

	public void PlayGameIntro(){
		if (MusicEnabled) {
			PlayClipAtPoint (menuIntro, transform.position, 0.1f, 1f, 0f); 
		}
	}

	public void PlayMenuClick(bool adaptToGameSpeed = false){
		if (FXenabled) {
			PlayClipAtPoint (menuClick, transform.position, 1f, adaptToGameSpeed ? GameManager.GetGameSpeedMultiplier() : 1f, 0f); 
		}
	}

	public void PlayVictory(){
		if (FXenabled) {
			// The victory clip plays 1.5 times as fast as the current game speed.
			PlayClipAtPoint (victory, transform.position, 0.05f, 1.5f * GameManager.GetGameSpeedMultiplier(), 0f); 
		}
	}

	private void PlayCharacterIntroBeam(Vector3 position){
		PlayClipAtPoint (characterIntroBeam, position, 0.05f, 1f, 0f); 
	}

	/// <summary>
	/// These coroutines wait with WaitForSeconds, so the 0.1-second lockouts stretch when time is
	/// scaled down.
	/// </summary>
	private IEnumerator AuthorizePlayBlockMovingCo(float delay){ 
		yield return new WaitForSeconds (delay);
		canPlayBlockMoving = true;
	}

	private IEnumerator AuthorizePlayCharacterRunCo(float delay){
		yield return new WaitForSeconds (delay);
		canPlayCharacterRun = true;
	}

	private IEnumerator AuthorizePlayCharacterTurnCo(float delay){
		yield return new WaitForSeconds (delay);
		canPlayCharacterTurn = true;
	}

	private IEnumerator AuthorizePlayBlockBreakinCo(float delay){
		yield return new WaitForSeconds (delay);
		canPlayBlockBreaking = true;
	}

	private IEnumerator PlayCharacterIntroBeamCo(float delay){
		yield return new WaitForSeconds (delay);
		PlayCharacterIntroBeam (this.transform.position); 
	}

	private IEnumerator PlayBodyFallCo(Vector3 position, float delay){
		yield return new WaitForSeconds (delay);
		PlayClipAtPoint (bodyFall, position, 1f, GameManager.GetGameSpeedMultiplier());
	}
		
	/// <summary>
	/// Spatial blend defaults to 1, fully 3D sound at the given position; menu and intro sounds
	/// pass 0.
	/// </summary>
	private  void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume, float pitch, float spatialBlend = 1f) {
		GameObject audioClipTemp = ObjectsPooler.Instance.GetAudioClipTemp ();
		audioClipTemp.transform.position = position;
		AudioSource aSource = audioClipTemp.GetComponent<AudioSource> ();
		aSource.spatialBlend = spatialBlend;
		aSource.pitch = pitch;
		// The volume is doubled, so a requested 0.5 plays at 1.0.
		aSource.PlayOneShot (clip, volume * 2f); 
		// Release waits for the clip's real duration at this pitch: a 2-second clip at pitch 2 is
		// released after 1 second.
		StartCoroutine (DiscardAudioClip (audioClipTemp, clip.length / pitch));
	}

	private IEnumerator DiscardAudioClip(GameObject audioClipTemp, float delay){
		yield return new WaitForSeconds (delay);
		// Unity's null check skips an object destroyed while the coroutine was waiting.
		if (audioClipTemp != null) {
			ObjectsPool.AddInstance (audioClipTemp);
		}
	}
}
