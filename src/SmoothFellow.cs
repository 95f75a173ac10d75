using UnityEngine;

/// <summary>
/// Follow camera: eases toward the target's yaw and height, stands distance behind it, looks at it,
/// then rolls by eulerZ.
/// </summary>
public class SmoothFellow : MonoBehaviour
{
	public Transform target;
	public float distance = 3.5f;
	public float height = 1.6f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;
	public float eulerZ = 0;

	void LateUpdate ()
	{
		if (!target) {
			return;
		}
		float currentRotationAngle = Mathf.LerpAngle (transform.eulerAngles.y, target.eulerAngles.y, rotationDamping * Time.deltaTime);
		float currentHeight = Mathf.Lerp (transform.position.y, target.position.y + height, heightDamping * Time.deltaTime);

		Vector3 behind = target.position - Quaternion.Euler (0, currentRotationAngle, 0) * Vector3.forward * distance;
		transform.position = new Vector3 (behind.x, currentHeight, behind.z);
		transform.LookAt (target);
		transform.Rotate (new Vector3 (0, 0, eulerZ));
	}
}
