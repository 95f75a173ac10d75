/*
 * Runs the all-wheel-drive step each physics tick on CarMotor's shared state. Wheel contact and
 * sink depth are sampled, then ReadSpeed, ChangeGear, Break and CheckSlip run in that order, and
 * torque is then set on all four colliders. When tcs.TCSLevel is above zero, the base torque comes
 * from tcs.GetTorque instead of the torque field. Only the front wheels steer, while all four
 * visual wheels spin and sink.
 */
using UnityEngine;

public class FourWheelDriveMotor : CarMotor {
	void FixedUpdate() {

		// タイヤの着地判定及び位置を調べる 
		groundedLF = FrontLeftWheel.GetGroundHit(out LFHitData);
		groundedRF = FrontRightWheel.GetGroundHit(out RFHitData);
		groundedLB = BackLeftWheel.GetGroundHit(out LBHitData);
		groundedRB = BackRightWheel.GetGroundHit(out RBHitData);
		// Depth is the ground's distance below the wheel center minus the radius; a wheel off the
		// ground keeps its previous depth.
		if(groundedLF) { distanceLF = -FrontLeftWheel.transform.InverseTransformPoint(LFHitData.point).y - FrontLeftWheel.radius; }
		if(groundedRF) { distanceRF = -FrontRightWheel.transform.InverseTransformPoint(RFHitData.point).y - FrontRightWheel.radius; }
		if(groundedLB) { distanceLB = -BackLeftWheel.transform.InverseTransformPoint(LBHitData.point).y - BackLeftWheel.radius; }
		if(groundedRB) { distanceRB = -BackRightWheel.transform.InverseTransformPoint(RBHitData.point).y - BackRightWheel.radius; }

		ReadSpeed();

		//　変速機関数を呼ぶ 
		ChangeGear();

		// ブレーキ関数呼出し 
		Break();

		// スリップの確認 
		CheckSlip();

		// モータートルクの設定
		if(isShifting || rpm > maxRpm) {  // トランスミッション動作中、レブリミッターが有効
			// All four driven wheels are zeroed during a shift or over the limiter.
			FrontLeftWheel.motorTorque = 0;
			FrontRightWheel.motorTorque = 0;
			BackLeftWheel.motorTorque = 0;
			BackRightWheel.motorTorque = 0;
		}else {
			if(currentGear>0) { // 変速機関数を通るギアではなく、ニュートラル、バックでもない
				// With TCS on, each front wheel gets 0.2 and each rear wheel 0.3 of the product, a
				// 40/60 front-rear split. An airborne wheel is set to zero here, while the TCS-off
				// branch below leaves an airborne wheel's last torque in place.
				if(tcs.TCSLevel > 0) {
					// The rpm factor is 0.4 + 0.7 × rpm/maxRpm. At rpm 3000 of maxRpm 6000 it is
					// 0.75, so a front wheel gets GetTorque × ratio × final × 0.15.
					if(FrontLeftWheel.isGrounded) { FrontLeftWheel.motorTorque = tcs.GetTorque() * gearratios[currentGear-1] * finalTransmissionRatio * 0.2f * (0.4f+(rpm/maxRpm)*0.7f); }else{ FrontLeftWheel.motorTorque = 0; }
					if(FrontRightWheel.isGrounded) { FrontRightWheel.motorTorque = tcs.GetTorque() * gearratios[currentGear-1] * finalTransmissionRatio * 0.2f * (0.4f+(rpm/maxRpm)*0.7f); }else{ FrontRightWheel.motorTorque = 0; }
					if(BackLeftWheel.isGrounded) { BackLeftWheel.motorTorque = tcs.GetTorque() * gearratios[currentGear-1] * finalTransmissionRatio * 0.3f * (0.4f+(rpm/maxRpm)*0.7f); }else{ BackLeftWheel.motorTorque = 0; }
					if(BackRightWheel.isGrounded) { BackRightWheel.motorTorque = tcs.GetTorque() * gearratios[currentGear-1] * finalTransmissionRatio * 0.3f * (0.4f+(rpm/maxRpm)*0.7f); }else{ BackRightWheel.motorTorque = 0; }
				}else{ // TCSオフ
					if(FrontLeftWheel.isGrounded) { FrontLeftWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.2f * (0.4f+(rpm/maxRpm)*0.7f); }
					if(FrontRightWheel.isGrounded) { FrontRightWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.2f * (0.4f+(rpm/maxRpm)*0.7f); }
					if(BackLeftWheel.isGrounded) { BackLeftWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.3f * (0.4f+(rpm/maxRpm)*0.7f); }
					if(BackRightWheel.isGrounded) { BackRightWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.3f * (0.4f+(rpm/maxRpm)*0.7f); }
				}
			}else { // バック入力時 
				// Reverse drives the front wheels only; the rear wheels drop their forward torque.
				FrontLeftWheel.motorTorque = torque * 2.0f * finalTransmissionRatio;
				FrontRightWheel.motorTorque = torque * 2.0f * finalTransmissionRatio;
				BackLeftWheel.motorTorque = 0;
				BackRightWheel.motorTorque = 0;
			}
		}
		// ハンドル角の設定 
		if(FrontLeftWheel.isGrounded) { FrontLeftWheel.steerAngle = steerAngle; }
		if(FrontRightWheel.isGrounded) { FrontRightWheel.steerAngle = steerAngle; }

		// タイヤの見た目の角度を設定 
		LF.transform.localEulerAngles = new Vector3(LF.transform.localEulerAngles.x, steerAngle, 0);
		RF.transform.localEulerAngles = new Vector3(RF.transform.localEulerAngles.x, steerAngle, 0);

		// ホイール回転 
		LF.transform.GetChild(0).Rotate(Vector3.right*(FrontLeftWheel.rpm/60)*360*Time.fixedDeltaTime);
		RF.transform.GetChild(0).Rotate(Vector3.right*(FrontRightWheel.rpm/60)*360*Time.fixedDeltaTime);
		LB.transform.GetChild(0).Rotate(Vector3.right*(BackLeftWheel.rpm/60)*360*Time.fixedDeltaTime);
		RB.transform.GetChild(0).Rotate(Vector3.right*(BackRightWheel.rpm/60)*360*Time.fixedDeltaTime);

		// 地面にめり込ませる 
		LF.transform.GetChild(0).localPosition = Vector3.down * distanceLF;
		RF.transform.GetChild(0).localPosition = Vector3.down * distanceRF;
		LB.transform.GetChild(0).localPosition = Vector3.down * distanceLB;
		RB.transform.GetChild(0).localPosition = Vector3.down * distanceRB;

		// 加速・エンジン音判定・再生 
		PlayRoadNoise();
		PlayEngineSound();
	}
}
