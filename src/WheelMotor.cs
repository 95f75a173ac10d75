using UnityEngine;

/// <summary>
/// One wheel of the experimental model; returns its velocity contribution to MotorTest.
/// </summary>
public class WheelMotor : MonoBehaviour {
	private MotorTest motorTest;
	public float vLong;
	public float carVLong;
	public float carVLat;
	public float torqueWheel;
	public float torqueEngine;
	public float v;

	private float acceleration;
	private float fraction;
	public float wheelLoad = 1000;
	private float drag;
	public float dragFactor = 0.1f;
	private float rollingResistance;
	private float F;
	public float cRR = 0.01f;
	private float Throttle;
	private float Break;	
	public float slipAngle;


	private float breakForce = 100;


	void Start () {
		motorTest = transform.parent.gameObject.GetComponent<MotorTest>();
		dragFactor = motorTest.dragFactor;
		// drag is still zero at this point, so cRR becomes zero here.
		cRR = drag * 30;
	}
	
	void FixedUpdate () {
	
	}

	/// <summary>
	/// 计算并获取轮子在扭力、阻力下的速度
	/// </summary>
	public Vector3 GetMoveVector(){
		// The axis drives Throttle when forward and Break otherwise; the other one is reset.
		if (Input.GetAxis ("Vertical") > 0) {
			Throttle = Input.GetAxis ("Vertical");		
			Break = 0;
				} else {
			Throttle = 0;
			Break = Input.GetAxis ("Vertical");		
				}
		// Quadratic drag that keeps the sign of v: -k·v·|v|.
		drag = -dragFactor * v * ( v > 0 ? v : -v);
		// Net longitudinal force: drive torque × efficiency / radius × throttle, plus drag,
		// rolling resistance and brake, with Break being negative or zero.
		F = motorTest.GetTorque (motorTest._RPM) * efficiency / r * Throttle+drag+(-wheelLoad*g * cRR) + (Break * breakForce);
		Vector3 wheelSteer=WheelSteer ();
		// Force divided by load acts as acceleration along the wheel's heading.
		return wheelSteer + F/wheelLoad * transform.forward;
		}
	public float efficiency = 0.9f;



	public float r = 0.3f;
	private 	float g=9.8f;
	/// <summary>
	/// Wheels the steer.
	/// </summary>
	private Vector3 WheelSteer(){
		// The sign of the cross product's y picks which side the slip angle is on: positive when
		// the car moves to the right of the wheel's heading.
		float dir = Vector3.Cross (transform.forward,motorTest.moveVector).y;
		slipAngle = (dir>0?1.0f:-1.0f)*Vector3.Angle (transform.forward, motorTest.moveVector) ;
		// Side friction acts across the wheel, against the slip.
		Vector3 sideFriction = -slipAngle *transform.right;
		return sideFriction;
	}



}
