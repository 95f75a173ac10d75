/*
 * Builds two track visuals from the children of the Track object's WayPoints child, taken in child
 * order. Awake passes their positions to PointController.PointList and draws the result as a
 * closed, 14-unit-wide LineRenderer on layer 15. Start repeats this with the first waypoint
 * appended to close the path. It then places one Prefab marker per returned point, dropped onto
 * the ground by a downward raycast and aimed along the path.
 */
using UnityEngine;

public class MapController : MonoBehaviour
{

	private static MapController instance;
	
	private Vector3[] pathList;

	public GameObject Prefab;
	
	private GameObject wayPointParent;
	

	RaycastHit hit;
	
	/// <summary>
	/// Bit 8 set, so raycasts hit only colliders on layer 8.
	/// </summary>
	private LayerMask layerMask = 1 << 8;
	
// Use this for initialization
	void Awake()
	{
		instance = this;
		wayPointParent = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("WayPoints").gameObject;
		GenerateMap ();
		
	}

	void Start(){
		GenerateRaceLine ();
	}
	
	private void GenerateRaceLine ()
	{
		GameObject raceLines = new GameObject ();
		raceLines.name="RaceLines";
		
		Transform[] wayPoints = new Transform[wayPointParent.transform.childCount];
		for (int i = 0; i < wayPointParent.transform.childCount; i++) {
			wayPoints [i] = wayPointParent.transform.GetChild (i);
		}
		
		int length = wayPoints.Length;
		// One extra slot repeats the first waypoint; with 10 waypoints the array holds 11
		// positions.
		pathList = new Vector3[length + 1];
		
		for (int i = 0; i < length; i++) {
			pathList [i] = wayPoints [i].transform.position;    
		}
		
		pathList [length] = wayPoints [0].transform.position;    

		Vector3[] points = PointController.PointList (pathList,20);
		
		if (Prefab != null) {
			for (int i = 0; i < points.Length; i++) {
				GameObject marker = GameObject.Instantiate (Prefab)as GameObject;
				marker.transform.parent = raceLines.transform;
				
				// The ray starts 5 units above the point and runs 10 units down, so it finds
				// ground from 5 above to 5 below the point.
				Physics.Raycast (points [i]+Vector3.up*5, Vector3.down, out hit, 10, layerMask);
				marker.transform.localPosition = hit.point+Vector3.up*0.05f;
				
				if(i+1<points.Length-1) {
					marker.transform.LookAt(points [i + 1]+Vector3.up*0.05f);
				}else{
					marker.transform.LookAt(points [0]+Vector3.up*0.05f);
				}

				
				// Roll is set to the slope angle in degrees between the ground normal and straight
				// up, e.g. 0 on flat ground.
				marker.transform.localEulerAngles = new Vector3 (marker.transform.localEulerAngles.x
				                                                 ,marker.transform.localEulerAngles.y
				                                                 ,Vector3.Angle (hit.normal, Vector3.up));
			}
		}
		
		
	}
	
	private void GenerateMap ()
	{
			
		Transform[] wayPoints = new Transform[wayPointParent.transform.childCount];
		for (int i = 0; i < wayPointParent.transform.childCount; i++) {
			wayPoints [i] = wayPointParent.transform.GetChild (i);
		}
		
		int length = wayPoints.Length;
		pathList = new Vector3[length];
		
		for (int i = 0; i < length; i++) {
			pathList [i] = wayPoints [i].transform.position;    
		}
		

		Vector3[] points=PointController.PointList(pathList,10);



		GameObject mapObj = new GameObject ();
		mapObj.name = "Map";
		mapObj.layer = 15;
		LineRenderer lineRenderer = mapObj.AddComponent<LineRenderer> ();
		// One vertex more than there are points, so the final vertex can repeat points[0] and
		// close the loop.
		lineRenderer.SetVertexCount (points.Length+1);

		
		for (int i = 0; i < points.Length; i++) {
			lineRenderer.SetPosition (i, points [i]);
		}
		lineRenderer.SetPosition (points.Length, points [0]);

		lineRenderer.SetWidth (14, 14);
		Material material = Resources.Load<Material> ("Material/TrackMapObj");
		lineRenderer.material=material;
	}
}
