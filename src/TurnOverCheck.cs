/*
 * Rights a car stuck against layer 8 or 18 triggers for over 3 seconds.
 */
using UnityEngine;

public class TurnOverCheck : MonoBehaviour {
	private float hitTime;
	/// <summary>
	/// 当车身被卡住时姿态翻正,用于卡在一些障碍物上擦着边却上不去的情况
	/// </summary>
	/// <param name="col">Col.</param>
	void OnTriggerStay(Collider col){
		if (col.gameObject.layer == 8||col.gameObject.layer==18) {
			hitTime+=Time.fixedDeltaTime;
				}
		}
	
	void OnTriggerExit(Collider col){
		if (col.gameObject.layer == 8 || col.gameObject.layer == 18) {
					hitTime = 0;
				}
		}


	void FixedUpdate () {
		if (hitTime > 3) {
			// Only the roll is cleared, keeping pitch and yaw, and this repeats each step until
			// exit resets hitTime.
			transform.parent.parent.parent.eulerAngles = new Vector3 (transform.parent.parent.parent.eulerAngles.x, transform.parent.parent.parent.eulerAngles.y, 0);
				}
	}

}
