using UnityEngine;

/// <summary>
/// Keeps a UI element over a world point, seen through the player car's current camera.
/// </summary>
public class CameraUIPosition : MonoBehaviour
{
	public GameObject UI;
	public Transform trans;

	void LateUpdate ()
	{
		GameObject player = GameObject.FindGameObjectWithTag ("Player");
		Camera cam = player == null ? null : player.GetComponent<CarControl> ().currentCamera;
		Vector3 viewPos = cam == null ? Vector3.zero : cam.WorldToViewportPoint (trans.position);
		// Hidden while there is no camera or the point is behind it, and always on the player's own car.
		bool visible = cam != null && viewPos.z > 0 && !trans.CompareTag ("Player");
		for (int i = 0; i < UI.transform.childCount; i++) {
			UI.transform.GetChild (i).gameObject.SetActive (visible);
		}
		if (visible) {
			UI.transform.localPosition = new Vector3 ((viewPos.x - 0.5f) * Screen.width, (viewPos.y - 0.5f) * Screen.height, 0);
		}
	}
}
