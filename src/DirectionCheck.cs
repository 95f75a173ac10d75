using UnityEngine;

/// <summary>
/// Shows the wrong-way warning while the car heads more than 90 degrees away from the track's
/// direction at its current waypoint.
/// </summary>
public class DirectionCheck : MonoBehaviour
{
	private LapInfo lapInfo;
	private WayPointController wpc;
	private UILabel warningLabel;

	void Start ()
	{
		lapInfo = GetComponent<LapInfo> ();
		wpc = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("WayPoints").gameObject.GetComponent<WayPointController> ();
		warningLabel = FindObjectOfType<UIRoot> ().transform.FindChild ("WrongWayWarning").gameObject.GetComponent<UILabel> ();
	}

	void Update ()
	{
		int current = lapInfo.currentPointNumber;
		int next = current + 1 < wpc.wayPointList.Count ? current + 1 : 0;
		Vector3 trackDirection = wpc.wayPointList [next].transform.position - wpc.wayPointList [current].transform.position;
		warningLabel.enabled = Vector3.Angle (trackDirection, transform.forward) > 90;
	}
}
