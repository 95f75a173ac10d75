/*
 * Drives the in-race pause menu under the UIRoot's Menu object. Awake hides the menu and its
 * Options panel. Opening the menu pauses game time and turns off the player camera's
 * AudioListener, and closing it restores both.
 */
using UnityEngine;

public class MenuController : MonoBehaviour
{
	private GameObject BGMusic;

	// Use this for initialization
	void Awake ()
	{
		FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").gameObject.SetActive (false);
		FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").FindChild ("Options").gameObject.SetActive (false);
	}
	
	public void OpenPauseMenu ()
	{
		// A time scale of 0 stops scaled time and physics steps, freezing the cars and race timers
		// until ClosePauseMenu sets it back to 1.
		Time.timeScale = 0;
		FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").gameObject.SetActive (true);
		// The Options panel is always hidden again whenever the menu opens.
		FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").FindChild ("Options").gameObject.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().currentCamera.gameObject.GetComponent<AudioListener> ().enabled = false;
	}
	
	public void ClosePauseMenu ()
	{
		Time.timeScale = 1;
		FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").gameObject.SetActive (false);
		GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().currentCamera.gameObject.GetComponent<AudioListener> ().enabled = true;
	}
	
	public void Options ()
	{
		// Flips the Options panel's visibility on each call.
		if (FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").FindChild ("Options").gameObject.activeSelf) {
			FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").FindChild ("Options").gameObject.SetActive (false);
		} else {
			FindObjectOfType<UIRoot> ().transform.FindChild ("Menu").FindChild ("PauseMenu").FindChild ("Options").gameObject.SetActive (true);
		}
	}

	// Hands the player's car to the AI driver, or back to the keys.
	public void SwitchAutoDrive ()
	{
		RaceInfo.GetInstance ().isAutoDrive = !RaceInfo.GetInstance ().isAutoDrive;
	}
}
