using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

public class MainMenuController : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// On menu start, loads the saved settings, replaces the stored screen width with the
		// current one, and saves them back.
		GlobalConfigController.GetInstance ().LoadConfig ();
		GlobalConfigController.GetInstance ().globalConfig.screenWidth = Screen.width;
		GlobalConfigController.GetInstance ().SaveConfig ();
	}
}
