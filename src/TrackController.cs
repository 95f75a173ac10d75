using UnityEngine;

/// <summary>
/// Applies the track's skybox and ambient intensity when the scene starts.
/// </summary>
public class TrackController : MonoBehaviour
{

	public bool isNight;

	public Material _skyBox;
	public float _ambientIntensity = 0.3f;
	// Use this for initialization
	void Start ()
	{
		if (_skyBox != null) {
			RenderSettings.skybox = _skyBox;
		}
		RenderSettings.ambientIntensity = _ambientIntensity;
		if (isNight) {
		}

	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
