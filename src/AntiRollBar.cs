using UnityEngine;

/// <summary>
/// Pushes the more compressed wheel of each axle up and the other down, against body roll.
/// </summary>
public class AntiRollBar : MonoBehaviour
{
	public float antiRoll = 5000;

	private CarMotor motor;
	private Rigidbody body;

	void Start ()
	{
		motor = GetComponent<CarMotor> ();
		body = GetComponent<Rigidbody> ();
	}

	void FixedUpdate ()
	{
		Roll (motor.FrontLeftWheel, motor.FrontRightWheel, motor.distanceLF, motor.distanceRF);
		Roll (motor.BackLeftWheel, motor.BackRightWheel, motor.distanceLB, motor.distanceRB);
	}

	// A larger distance means a less compressed wheel.
	private void Roll (WheelCollider left, WheelCollider right, float distanceLeft, float distanceRight)
	{
		float force = (distanceLeft - distanceRight) * antiRoll;
		if (left.isGrounded) {
			body.AddForceAtPosition (left.transform.up * -force, left.transform.position);
		}
		if (right.isGrounded) {
			body.AddForceAtPosition (right.transform.up * force, right.transform.position);
		}
	}
}
