/*
 * Runs the front-wheel-drive step each physics tick on the state CarMotor provides. Wheel contact
 * and sink depth are read first, then ReadSpeed, ChangeGear, Break and CheckSlip run in that
 * order. Only after them are torque and steering set from currentGear and rpm. Only the front
 * colliders get torque and steering, while all four visual wheels spin and sink.
 */
using UnityEngine;

public class FWDMotor : CarMotor {
	void FixedUpdate() {

		// タイヤの着地判定及び位置を調べる 
		groundedLF = FrontLeftWheel.GetGroundHit(out LFHitData);
		groundedRF = FrontRightWheel.GetGroundHit(out RFHitData);
		groundedLB = BackLeftWheel.GetGroundHit(out LBHitData);
		groundedRB = BackRightWheel.GetGroundHit(out RBHitData);
		// Sink depth is how far the ground lies below the wheel center, minus the radius; a hit
		// 0.5 below with radius 0.4 gives 0.1. An airborne wheel keeps its last value.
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
			FrontLeftWheel.motorTorque = 0;
			FrontRightWheel.motorTorque = 0;
		}else {
			if(currentGear>0) { // 変速機関数を通るギアではなく、ニュートラル、バックでもない
				// Gears count from 1, hence currentGear-1. The factor 0.4 + 0.7 × rpm/maxRpm grows
				// from 0.4 at zero rpm to 1.1 at the limit, for example 0.75 at half of maxRpm.
				if(FrontLeftWheel.isGrounded) { FrontLeftWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.45f * (0.4f+(rpm/maxRpm)*0.7f); }
				if(FrontRightWheel.isGrounded) { FrontRightWheel.motorTorque = torque * gearratios[currentGear-1] * finalTransmissionRatio * 0.45f * (0.4f+(rpm/maxRpm)*0.7f); }
			}else { // バック入力時 
				FrontLeftWheel.motorTorque = torque * 2.0f * finalTransmissionRatio;
				FrontRightWheel.motorTorque = torque * 2.0f * finalTransmissionRatio;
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
