using UnityEngine;

/// <summary>
/// Has no behaviour. Wheel playback runs through ReplayPlayer.
/// </summary>
public class WheelReplayPlayer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
