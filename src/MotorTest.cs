using UnityEngine;

/// <summary>
/// Experimental car model that moves the transform directly from summed per-wheel vectors instead
/// of using physics.
/// </summary>
public class MotorTest : MonoBehaviour {
	public float steerAngle;
	public float maxSteerAngle = 40.0f;//转向角度

	public float inertia = 1.0f;//车身惯性系数
	public float _RPM;
	public float maxRpm = 7000;

	public float load = 1000;
	public Vector2 MassCenter;


	public WheelMotor LF;
	public WheelMotor RF;
	public WheelMotor LB;
	public WheelMotor RB;
	private Vector3 lastFramePos;
	public float _speed;
	public float _maxTorque = 300;
	private 	float g=9.8f;

	public Vector3 moveVector;

	public float dragFactor =0.1f;
	void Awake(){
		MassCenter = new Vector2(0.5f,0.5f);
	}

	void FixedUpdate () {
		_speed =(transform.position - lastFramePos).magnitude / Time.fixedDeltaTime;
		moveVector = transform.position - lastFramePos;
		CarSteer ();
		SetWheelLoad ();
		lastFramePos = transform.position;
	
	}

	void SetWheelLoad(){
		// Splits load by mass centre; y weights front against back and x right against left, so
		// the left wheels take the share 1 - x.
		LF.wheelLoad = load* MassCenter.y/1*(1-MassCenter.x/1);
		RF.wheelLoad = load* MassCenter.y/1*(MassCenter.x/1);
		LB.wheelLoad = load* (1-MassCenter.y/1)*(1-MassCenter.x/1);
		RB.wheelLoad = load* (1-MassCenter.y/1)*(MassCenter.x/1);
	}


	public float GetTorque(float RPM){
		// Converts speed in units per second into wheel rpm: 60 seconds over the circumference.
		_RPM = _speed*60/(Mathf.PI*LB.r*2);
		// The limit is clamped to 0.2 to 1 times _maxTorque, but the method returns a constant
		// 1000 regardless.
		float maxt = _maxTorque*RPM/maxRpm*2;
		if (maxt < 0.2f * _maxTorque) {
			maxt = 0.2f * _maxTorque;
				}else if (maxt > _maxTorque) {
			maxt = _maxTorque;
				}
		return 1000;
		}
	private void CarSteer(){
		steerAngle = Input.GetAxis ("Horizontal") * maxSteerAngle;
		LF.transform.localEulerAngles =  Vector3.up * steerAngle;
		RF.transform.localEulerAngles =  Vector3.up * steerAngle;
		Vector3 sum = LF.GetMoveVector () + RF.GetMoveVector () + LB.GetMoveVector () + RB.GetMoveVector ();
		// Integrates the summed wheel vectors as a velocity over one step.
		transform.position += sum * Time.fixedDeltaTime;
	}



}
