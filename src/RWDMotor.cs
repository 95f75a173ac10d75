/*
 * Drives a rear-wheel-drive car each physics step. It reads the wheel ground contacts, runs the
 * base motor's speed, gear, brake and slip steps, and sets rear torque from the gear and rpm. It
 * then steers the grounded front wheels and moves each visual wheel for spin and suspension before
 * playing the sounds.
 */
using UnityEngine;

/// <summary>
/// Car_motor_RWD属于基础引擎驱动,包括前轮自动转向
/// 后轮驱动
/// </summary>
public class RWDMotor : CarMotor
{
	void FixedUpdate()
	{
		groundedLF = FrontLeftWheel.GetGroundHit (out LFHitData);
		groundedRF = FrontRightWheel.GetGroundHit (out RFHitData);
		groundedLB = BackLeftWheel.GetGroundHit (out LBHitData);
		groundedRB = BackRightWheel.GetGroundHit (out RBHitData);
		
		if (groundedLF)
			distanceLF = -FrontLeftWheel.transform.InverseTransformPoint (LFHitData.point).y - FrontLeftWheel.radius;
		if (groundedRF)
			distanceRF = -FrontRightWheel.transform.InverseTransformPoint (RFHitData.point).y - FrontRightWheel.radius;
		if (groundedLB)
			distanceLB = -BackLeftWheel.transform.InverseTransformPoint (LBHitData.point).y - BackLeftWheel.radius;
		if (groundedRB)
			distanceRB = -BackRightWheel.transform.InverseTransformPoint (RBHitData.point).y - BackRightWheel.radius;
		
		ReadSpeed ();

		//大小调用ChangeGear方法更新换挡动力输出系数
		ChangeGear ();
		//调用刹车方法
		Break ();
		CheckSlip ();
		
		//后轮动力输出,如果换挡或者转速在redUplight外不计算输出使得车辆自由运动
		//后轮输出功率取决于档位,同样档位时的传动速度根据车当前的RPM转速决定,越接近redUplight RPM,输出的功率为0.4-1.1之间,值越大越接近redUplight RPM
		if (isShifting || rpm > maxRpm) {
			BackLeftWheel.motorTorque = 0;
			BackRightWheel.motorTorque = 0;
		} else if (currentGear > 0) {														
			if (BackLeftWheel.isGrounded) {	
				// The rpm factor runs from 0.4 at 0 rpm up to 1.1 at maxRpm, so for example 3500
				// of 7000 gives 0.75. An airborne wheel keeps its previous torque.
				BackLeftWheel.motorTorque = torque * gearratios [currentGear - 1] * finalTransmissionRatio * 0.45f * (0.4f + (rpm / maxRpm * 0.7f)); 
			}
			if (BackRightWheel.isGrounded) {				
				BackRightWheel.motorTorque = torque * gearratios [currentGear - 1] * finalTransmissionRatio * 0.45f * (0.4f + (rpm / maxRpm * 0.7f));
			}
		} else { //倒车
			// A gear of 0 or below takes this reverse branch, which uses a fixed multiplier of 2
			// in place of a gear ratio.
			BackLeftWheel.motorTorque = torque * 2 * finalTransmissionRatio;
			BackRightWheel.motorTorque = torque * 2 * finalTransmissionRatio;
		}
		
		
		//前轮自动转向并转动
		if (FrontLeftWheel.isGrounded) {
			FrontLeftWheel.steerAngle = steerAngle;
		}
		
		if (FrontRightWheel.isGrounded) {
			FrontRightWheel.steerAngle = steerAngle;
		}

		LF.transform.localEulerAngles = new Vector3 (LF.transform.localEulerAngles.x, steerAngle, 0);
		RF.transform.localEulerAngles = new Vector3 (RF.transform.localEulerAngles.x, steerAngle, 0);


		// Converts rpm to degrees for this step. For example, 600 rpm is 3600°/s, which makes 72°
		// at a 0.02 s step.
		LF.transform.GetChild (0).Rotate (Vector3.right * FrontLeftWheel.rpm / 60 * 360 * Time.fixedDeltaTime);
		RF.transform.GetChild (0).Rotate (Vector3.right * FrontRightWheel.rpm / 60 * 360 * Time.fixedDeltaTime);
		LB.transform.GetChild (0).Rotate (Vector3.right * BackLeftWheel.rpm / 60 * 360 * Time.fixedDeltaTime);
		RB.transform.GetChild (0).Rotate (Vector3.right * BackRightWheel.rpm / 60 * 360 * Time.fixedDeltaTime);
		
		// Lowers each wheel mesh by its drop distance to show the suspension.
		LF.transform.GetChild (0).localPosition = Vector3.down * distanceLF;
		RF.transform.GetChild (0).localPosition = Vector3.down * distanceRF;
		LB.transform.GetChild (0).localPosition = Vector3.down * distanceLB;
		RB.transform.GetChild (0).localPosition = Vector3.down * distanceRB;

		PlayRoadNoise ();
		PlayEngineSound ();

	}

}
