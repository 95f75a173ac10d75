/*
 * Drives a replay camera that follows a target, narrowing its field of view with distance and
 * jumping to a new viewpoint every switchInterval seconds or when the target is more than 140
 * units away. About a quarter of switches mount the camera on the car near the driver, facing with
 * the car. The rest place it beside a waypoint ahead of the car, or 60 units ahead when none fits,
 * and look at the target.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplayCamera : MonoBehaviour {

	public Transform target;
	public float lastSwitchTime = 0.0f;
	public float switchInterval = 5f;
	private Camera camera;
	public bool lookTarget = false;
	List<GameObject> waypointList = new List<GameObject>();
	public float maxRotateSpeed = 100f;

	void Start(){
		if(target != null)
			transform.position = target.position + target.forward * 10 - target.right * 8;
		camera = GetComponent<Camera>();
		waypointList = FindObjectOfType<WayPointController>().wayPointList;

	}

	void LateUpdate(){
		if(target != null){
			if(lookTarget == true)
				transform.LookAt( target );

			float dist = Vector3.Magnitude(transform.position - target.position);
			// Field of view stays 60 within 20 units, then falls linearly toward 0 at 150; for
			// example, dist 85 gives (1 - 65/130) * 60 = 30, and at 140 it is about 4.6.
			camera.fieldOfView = (dist < 20)? 60 : (1 - (dist - 20) / (150 - 20)) * 60;
			if(Time.time > lastSwitchTime + switchInterval || dist>140){
				SwitchCamera();
			}
		}
	}

	void SwitchCamera(){
		//3rd camera Located on the target
		if(Random.value>0.75f){
			int cameraNum = Mathf.FloorToInt(Random.value * 4);

			transform.parent = target;
			// The target needs the child path MainBody/OutView/interior/driver; the camera sits
			// 0.5 right, 0.85 up and 0.5 back from that point.
			transform.position = target.FindChild("MainBody").
					FindChild("OutView").FindChild("interior")
						.FindChild("driver").position +
						target.right*0.5f + target.up*0.85f - target.forward*0.5f;
			transform.localEulerAngles = Vector3.zero;
			lookTarget = false;
		}
		else{
			lookTarget = true;
			transform.parent = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cameras");
			bool foundSuitablePosition = false;
			for(int i = 0; i<FindObjectOfType<WayPointController>().wayPointList.Count; i++){
				// The first waypoint in list order that lies within 110 units and within 40
				// degrees of the car's forward direction is used, placed 2.5 up and 2 to 4 units
				// to a random side.
				if((waypointList[i].transform.position - target.transform.position).magnitude < 110f){
					float deltaAngle = Vector3.Angle( waypointList[i].transform.position - target.position, target.forward );
					if(deltaAngle < 40){
						transform.position = waypointList[i].transform.position + 
							Vector3.up*2.5f + 
							((Random.value>0.5f)?1:-1) * target.transform.right * Random.Range(2f,4f) ;
						foundSuitablePosition = true;
						break;
					}
				}
			}
			if(!foundSuitablePosition){
				transform.position = target.position + 
					target.forward * 60f + 
					Vector3.up*4.5f + 
					((Random.value>0.5f)?1:-1) * target.transform.right * Random.Range(2f,6f) ;
			}
		}
		// The timer restarts on every switch, including one forced by distance.
		lastSwitchTime = Time.time;
	}
}
