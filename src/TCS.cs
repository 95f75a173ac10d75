/*
 * Limits engine torque when wheel speeds disagree. GetTorque compares the front-against-back and
 * left-against-right rpm sums with the thresholds set in Start, divides torque down, and keeps a
 * floor while accelerating. On the player's layer it also shows the HUD label while cutting.
 */
using UnityEngine;

public class TCS : MonoBehaviour {

	CarMotor motor;

	CarControl carControl;

	public int TCSLevel = 5;
	private float F_B_TCSON_RPM = 1500;
	
	private float L_R_TCSON_RPM = 3000;
	/// <summary>
	///  功率控制值
	/// </summary>
	private float torque;

	private UILabel tcsLabel;

	void Start () {
		motor = GetComponent<CarMotor> ();
		carControl = GetComponent<CarControl> ();
		if (gameObject.layer ==9) {
			tcsLabel = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("DriveDisplay").FindChild("TcsLabel").gameObject.GetComponent<UILabel>();
			tcsLabel.enabled = false; 
				}
		// Thresholds scale with maxTorque, so 300 gives 1800 and 3600.
		F_B_TCSON_RPM *= motor.maxTorque / 250;
		L_R_TCSON_RPM *= motor.maxTorque / 250;
	}
	
	private float F_B_RPMDIF;
	private float L_R_RPMDIF;
	/// <summary>
	/// 获取功率控制值,当转速满足条件后会根据转速差关系降低功率输出
	/// </summary>
	/// <returns>The torque.</returns>
	public float GetTorque(){
		// Level 0 returns the torque unchanged, which also keeps the later divisions by TCSLevel
		// away from zero.
		if (TCSLevel == 0) {
			return motor.torque;
				}
		if (gameObject.layer == 9) {
			tcsLabel.enabled = false;
		}
		if (motor.realSpeed <=20) {
			return	motor.torque;
				}
		torque = motor.torque;
		F_B_RPMDIF = Mathf.Abs (motor.FrontLeftWheel.rpm + motor.FrontRightWheel.rpm - motor.BackLeftWheel.rpm - motor.BackRightWheel.rpm);			//前后轮RPM差
		L_R_RPMDIF = Mathf.Abs (motor.FrontLeftWheel.rpm + motor.BackLeftWheel.rpm - motor.FrontRightWheel.rpm - motor.BackRightWheel.rpm);			//左右轮RPM差
		// A higher level lowers the threshold. A difference of 200 divides torque by 3.
		if (F_B_RPMDIF > F_B_TCSON_RPM / TCSLevel) {
				torque = torque / (1 + F_B_RPMDIF / 100);
			if (gameObject.layer ==9) {
				tcsLabel.enabled = true;	
			}
				}
		if (L_R_RPMDIF > L_R_TCSON_RPM/ TCSLevel) {
				torque = torque / (1 + L_R_RPMDIF / 100);
			if (gameObject.layer == 9) {
				tcsLabel.enabled = true;
			}
				}
		// While the throttle is pressed, torque never falls below half of maxTorque under speed
		// 60, or a quarter of it above that.
		if (carControl.accFloat > 0) {
			//动力输出量为当前动力值以下限,动力值为满动力的一半或四分一
			if (motor.realSpeed < 60) {
					if (torque < motor.maxTorque/2) {
						torque = motor.maxTorque/2;
						}
				}
			else {
					if (torque <motor.maxTorque/4) {
					torque = motor.maxTorque/4;
						}
				}
				}
		return torque;
		}
	
}
