using UnityEngine;

public class WayPoint : MonoBehaviour
{
	// 0: no speed limit at this waypoint.
	public float maxSpeed = 0;
}
