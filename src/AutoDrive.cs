using UnityEngine;

/// <summary>
/// Lets the car's AICar drive the player's car while RaceInfo.isAutoDrive is set.
/// </summary>
public class AutoDrive : MonoBehaviour
{
	private bool autoDriving = false;

	void Update ()
	{
		if (RaceInfo.GetInstance ().isAutoDrive && !autoDriving) {
			autoDriving = true;
			GetComponent<AICar> ().enabled = true;
			GetComponent<CarControl> ().isAI = true;
		} else if (!RaceInfo.GetInstance ().isAutoDrive && autoDriving) {
			autoDriving = false;
			GetComponent<AICar> ().enabled = false;
			GetComponent<CarControl> ().isAI = false;
			RaceController.getInstance ().SwitchControlType ();
		}
	}
}
