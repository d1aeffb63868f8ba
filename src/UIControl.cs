/*
 * Handles the menu buttons: a music mute toggle saved in PlayerPrefs, showing and hiding the
 * high-score panel, quitting, and starting the game scene. Mute state is kept as the parity of the
 * counter dem, and other scripts read it through checkmute.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour {
	public AudioSource audio1;
	public static bool checkmute;
	public GameObject Panel;
	public static int dem=0;
	void Start () {
		// An odd stored count means muted, so the music stops at once.
		dem = PlayerPrefs.GetInt("check");
		if (dem % 2 != 0) {
			audio1.Stop ();
			checkmute = true;
		}
		else {
			checkmute=false;
		}
	}
	public void EnbaleDisplayAnmitor (Animator anim) {
		anim.SetBool("isDisplayed",true);
	}
	public void PauseGame () 
	{
		Time.timeScale = 0f; 
	}
	public void Loadgame() 
	{
		Application.LoadLevel (1);
		// These statics outlive the scene load, so they are reset here.
		ScrollBackground.timeScroll = 0.5f;
		ScoreManager.score = 0;
		CharController.fireNotJump = false;
	}
	public void Exitgame() 
	{
		Application.Quit ();
	}
	public void MuteMusic() 
	{
		// Incrementing flips the parity, e.g. 3 (muted) becomes 4 (playing).
		if (dem % 2 != 0) {
			dem++;
			audio1.Play();
			checkmute=false;
		}
		else {
			audio1.Stop();
			dem++;
			checkmute=true;
		}
		PlayerPrefs.SetInt("check",dem);
		PlayerPrefs.Save();
		print(PlayerPrefs.GetInt("check"));
	}
	public void showHighScore() {
			Panel.SetActive (true);
	}
	public void exitHscore() {
		Panel.SetActive (false);
	}
}
