using UnityEngine;

public class PositionFellow : MonoBehaviour
{
	public Transform target;

	void LateUpdate ()
	{
		if (target) {
			transform.position = target.position;
		}
	}
}
