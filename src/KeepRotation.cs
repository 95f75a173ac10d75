using UnityEngine;

public class KeepRotation : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Resets the world rotation every frame, so this object stays level whatever its parent
		// does.
		transform.eulerAngles = Vector3.zero;
	}
}
