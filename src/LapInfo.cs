using UnityEngine;

/// <summary>
/// Counts a car's waypoints and laps, and takes its finishing place once it has run the race's laps; a
/// replay copy counts nothing.
/// </summary>
public class LapInfo : MonoBehaviour
{
	public int lap = 0;
	public int currentPointNumber = 0;
	public int pos = 0;
	public float lapBeginTime;
	public float raceBeginTime;

	private WayPointController wpc;

	void Start ()
	{
		wpc = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("WayPoints").gameObject.GetComponent<WayPointController> ();
	}

	void FixedUpdate ()
	{
		// A replay copy counts nothing: its car's laps and place were counted in the race.
		if (GetComponent<ReplayPlayer> ().isReplay) {
			return;
		}
		int next = currentPointNumber + 1 < wpc.wayPointList.Count ? currentPointNumber + 1 : 0;
		if (Vector3.Distance (transform.position, wpc.wayPointList [next].transform.position) < 10) {
			currentPointNumber = next;
			// Moving on from the last waypoint to waypoint 0 completes a lap.
			if (next == 0) {
				lap++;
				lapBeginTime = Time.time;
			}
		}
		if (pos == 0 && lap >= RaceController.getInstance ().lapNumber) {
			pos = RaceController.getInstance ().GetNextPos ();
			if (CompareTag ("Player")) {
				RaceController.getInstance ().Finished ();
			}
		}
	}
}
