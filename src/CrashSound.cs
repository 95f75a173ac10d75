/*
 * Reports trigger contacts with layer-8 colliders to the car's motor as crashes.
 */
using UnityEngine;

public class CrashSound : MonoBehaviour {
	private CarMotor motor;
	private float lastCrashTime;

	void Start() {
		motor = transform.parent.parent.parent.gameObject.GetComponent<CarMotor>();
	}

	void OnTriggerEnter(Collider col) {
		if(col.gameObject.layer == 8) { // 障害物に触れたら 
			// A half-second cooldown stops one contact from repeating crashes.
			if(Time.time > lastCrashTime + 0.5f) {
				motor.Crash(1.0f);
				lastCrashTime = Time.time;
			}
		}
	}
}
