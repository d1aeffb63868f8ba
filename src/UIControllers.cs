/*
 * Handles the in-game buttons: firing with a cooldown, pause and resume with an animated panel,
 * the hold flag that switches the character from jumping to firing, replay, and returning to the
 * menu. Pausing and resuming use coroutines so the panel animation can run before time stops or
 * the panel hides.
 */
using UnityEngine;
using System.Collections;

public class UIControllers : MonoBehaviour {
	public GameObject bulletPrefab;
	public GameObject thePlayer;
	public GameObject panelPause;
	public GameObject panelEndgame;
	private float fireRate = 0.35f;
	private float lastShot;
	public AudioClip m_audio;
	// Use this for initialization
	void Start () {
	}
	public void Fire() {
		// Cooldown example: with lastShot at 10.0, the next shot is allowed only once Time.time
		// passes 10.35.
		if (Time.time > fireRate + lastShot) {
			transform.position = thePlayer.transform.position;
			Instantiate(bulletPrefab,transform.position,Quaternion.identity);
			lastShot = Time.time;
		}
	}
	public void PauseGame () {
		// A pause or resume still pending from the last press must not act on this one.
		StopAllCoroutines();
		panelPause.SetActive(true);
		panelPause.GetComponent<Animator>().SetBool("change",true);
		// Time is frozen after the delay, so the panel animation first plays at normal speed.
		StartCoroutine(pausegame(0.85f));
	}
	public void ReSume() {
		// Resetting this first lets the scaled WaitForSeconds in backgame finish; at timeScale 0
		// it would never end.
		Time.timeScale = 1f;
		StopAllCoroutines();
		panelPause.GetComponent<Animator>().SetBool("back",true);
		StartCoroutine(backgame(0.5f));
	}
	IEnumerator pausegame(float t) {
		yield return new WaitForSeconds (t);
		Time.timeScale = 0;
	}
	IEnumerator backgame(float t) {
		yield return new WaitForSeconds (t);
		panelPause.SetActive (false);
	}
	public void OnDown() {
		CharController.fireNotJump = true;
	}
	public void onUp() {
		CharController.fireNotJump = false;
	}
	public void LoadMenu () {
		Application.LoadLevel (0);
		if (!UIControl.checkmute) {
			UIControl.dem=1;
		}
		else {
			UIControl.dem=0;
		}

	}
	public void Replay() {
		Application.LoadLevel(Application.loadedLevelName);
		// These statics survive the reload, so they are reset for the new run.
		ScrollBackground.timeScroll = 0.5f;
		ScoreManager.score = 0;
		CharController.fireNotJump = false;
	}
}
