using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Sits on a track's WayPoints object and lists its children in order.
/// </summary>
public class WayPointController : MonoBehaviour
{
	public List<GameObject> wayPointList = new List<GameObject>();

	void Awake ()
	{
		for (int i = 0; i < transform.childCount; i++) {
			wayPointList.Add (transform.GetChild (i).gameObject);
		}
	}
}
