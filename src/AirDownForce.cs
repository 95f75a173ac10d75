using UnityEngine;

/// <summary>
/// Presses the car down harder the faster it goes.
/// </summary>
public class AirDownForce : MonoBehaviour
{
	public float downForce = 1;

	private Rigidbody body;

	void Start ()
	{
		body = GetComponent<Rigidbody> ();
	}

	void FixedUpdate ()
	{
		body.AddForce (Vector3.down * downForce * body.velocity.sqrMagnitude);
	}
}
