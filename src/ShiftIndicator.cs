/*
 * Lights up to five shift lights on the player's steering wheel as engine rpm rises past half of
 * maxRpm, one light per tenth of maxRpm.
 */
using UnityEngine;

public class ShiftIndicator : MonoBehaviour {

	private GameObject shiftLightParent;
	

	private GameObject[] shiftLights = new GameObject[5];
	private CarMotor motor;

	private float shiftLightFloat;
	private int lightNumber;

	void Awake(){
		motor = GetComponent<CarMotor> ();
		shiftLightParent = transform.FindChild ("MainBody").FindChild("InnerView").FindChild ("SteeringWheelParent").FindChild ("SteeringWheel").FindChild ("ShiftIndicator").gameObject;
		for (int i = 0; i < shiftLightParent.transform.childCount; i++) {
			shiftLights [i] = shiftLightParent.transform.GetChild (i).gameObject;
		}
	}

	void Update(){
		// For example, 6000 of 7000 rpm gives 0.357, which divided by 0.1 rounds up to 4 lights.
		// At or below half of maxRpm, no light is on.
		shiftLightFloat = motor.rpm / motor.maxRpm - 0.5f;
		shiftLightFloat = shiftLightFloat < 0 ? 0 : shiftLightFloat;
		lightNumber = Mathf.CeilToInt(shiftLightFloat / 0.1f);
		if (lightNumber > 5) {
			lightNumber = 5;
		}
		Debug.Log ("LightNumber : " + lightNumber);
		for (int i = 0; i < lightNumber; i++) {
						shiftLights [i].SetActive (true);
		}

		for (int i = 4; i > lightNumber - 1; i--) {
			shiftLights [i].SetActive (false);
		}
	}
	

}
