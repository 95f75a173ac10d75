/*
 * Drives a car around the track without player input by writing throttle, brake and steering
 * values into its CarControl on every physics step. FixedUpdate follows the track's waypoint list
 * in order and wraps to the first point after the last. It starts from a fixed throttle, then
 * brakes for waypoint speed limits, sharp turns and slower cars ahead, and steers toward the
 * current target. Awake creates a floating name label, and Start needs a "Track"-tagged object
 * with a WayPoints child.
 */
using UnityEngine;

public class AICar : MonoBehaviour
{
    private WayPointController wpc;

    private CarControl carControl;

    private CarMotor motor;

    public Vector3 targetPos;

    private Vector3 nextTargetPos;

    public int pointIndex = 0;

    public float accScale = 0.85f;

    public float turnSpeed = 65f;

    public bool wrongWay = false;

    public bool wallBlock = false;

    //碰撞层{Player,AICar}
    LayerMask carCheckRayMask;
    //碰撞层{Terrian}
    LayerMask wallCheckRayMask;

    RaycastHit hit;
    RaycastHit sideHit;

    public GameObject aiUI;

    public string aiDriverName;

    void Awake()
    {
        carCheckRayMask = (1 << 9 | 1 << 13);
        wallCheckRayMask = (1 << 8);

        // The name has to exist before GenerateUI runs, because the label copies it once.
        aiDriverName = NameGenerator.GetRandomName();
        GenerateUI();
    }

    // Use this for initialization
    void Start()
    {
        wpc = GameObject.FindGameObjectWithTag("Track").transform.Find("WayPoints").gameObject.GetComponent<WayPointController>();

        carControl = GetComponent<CarControl>();

        motor = GetComponent<CarMotor>();

        carControl.isAI = true;
        carControl.keyboardControl = false;

        carControl.accelerationOn = false;

        targetPos = wpc.wayPointList[0].transform.position;

        pointIndex = 0;
    }

    void FixedUpdate()
    {
        // Brake starts at zero each step, so braking from an earlier step does not carry over
        // unless a check below sets it again.
        carControl.breakFloat = 0;
        carControl.accFloat = 0;

        float dis = Vector3.Distance(transform.position, targetPos);

        // The target moves to the next point once the car is within 10 units; after the last point
        // it wraps to index 0.
        if (dis < 10)
        {
            if (pointIndex < wpc.wayPointList.Count - 1)
            {
                targetPos = wpc.wayPointList[pointIndex + 1].transform.position;
                pointIndex++;
            }
            else
            {
                targetPos = wpc.wayPointList[0].transform.position;
                pointIndex = 0;
            }
        }

        // The target is moved to the car's height, so the angles below ignore slope.
        targetPos = new Vector3(targetPos.x, transform.position.y, targetPos.z);

        // Picks the point after the target, wrapping to 0. With 10 points, index 8 gives 9 and
        // index 9 gives 0.
        nextTargetPos = wpc.wayPointList[(pointIndex + 2) > wpc.wayPointList.Count ? 0 : (pointIndex + 1)].transform.position;

        if (Time.frameCount % 5 == 0)
        {
            // The car counts as going the wrong way when its heading is more than 90° off the next
            // track segment. This is checked only every fifth frame.
            wrongWay = Vector3.Angle(nextTargetPos - targetPos, transform.forward) > 90;
        }

        // The sign of y says which side of the car the target lies on; it sets the steering
        // direction below.
        float cross = Vector3.Cross(transform.forward, targetPos - transform.position).y;
        float angle = Vector3.Angle(transform.forward, targetPos - transform.position);

        float targetToNextAngle = Vector3.Angle(targetPos - transform.position, nextTargetPos - transform.position);
        float nextTurnAngle = Vector3.Angle(targetPos - transform.position, nextTargetPos - targetPos);

        carControl.accFloat = accScale;

        // If the next point lies more than 90° away from the target, as seen from the car, the
        // target has been passed, so the car skips ahead one point.
        if (targetToNextAngle > 90)
        {
            Debug.Log(gameObject.name + "错过路径点, 角度:" + targetToNextAngle);

            if (pointIndex < wpc.wayPointList.Count - 1)
            {
                targetPos = wpc.wayPointList[pointIndex + 1].transform.position;
                pointIndex++;
            }
            else
            {
                targetPos = wpc.wayPointList[0].transform.position;
                pointIndex = 0;
            }
        }

        // A maxSpeed of 0 means no limit. Otherwise the limit is maxSpeed·turnSpeed/60, so
        // maxSpeed 60 with turnSpeed 65 brakes above 65.
        if (wpc.wayPointList[pointIndex].GetComponent<WayPoint>().maxSpeed != 0 &&
            motor.realSpeed > (((wpc.wayPointList[pointIndex].GetComponent<WayPoint>().maxSpeed) / 60f) * turnSpeed))
        {
            carControl.breakFloat = 0.75f;
            carControl.accFloat = 0;
        }

        // Brakes when speed times heading error is over 30·turnSpeed (1950 by default, e.g. speed
        // 50 at 40°), or when speed is too high for the coming turn given the distance left.
        // Neither applies at speed 40 or below.
        if (((motor.realSpeed * angle > 30f * turnSpeed) || (motor.realSpeed > turnSpeed * 60f / nextTurnAngle * (dis / 25f))))
        {
            if (motor.realSpeed > 40)
            {
                carControl.breakFloat = 0.75f;
                carControl.accFloat = 0;
            }
        }

        if (CheckCarBlock(motor.realSpeed))
        {
            carControl.breakFloat = 1f;
            carControl.accFloat = 0f;
        }

        // Steering strength is min(angle/80,1)·min(angle/15,1). For example, 10° gives about 0.08,
        // 40° gives 0.5, and over 80° gives full lock.
        carControl.steeringFloat = (cross > 0 ? 1 : -1) * ((angle) / 80f > 1 ? 1 : (angle) / 80f * (angle / 15f > 1 ? 1 : angle / 15f));

        // Wall escape is held off for the first 5 seconds after the race begins.
        if (Time.time < RaceController.getInstance().raceBeginTime + 5)
        {
            return;
        }

        // A slow car facing a wall brakes fully and steers the other way.
        if (motor.realSpeed < 15 && CheckWallBlock())
        {
            carControl.steeringFloat = -carControl.steeringFloat;
            carControl.breakFloat = 1;
            carControl.accFloat = 0;
        }
    }

    /// <summary>
    /// Returns false below speed 5. Three 2-unit rays cast to the left, from the centre and 2 units
    /// ahead and behind; any car hit other than this one counts as blocking. Otherwise a forward
    /// ray of length max(speed/10, 10) blocks only if the car it hits is slower than speed+8.
    /// </summary>
    public bool CheckCarBlock(float speed)
    {
        if (motor.realSpeed < 5)
        {
            return false;
        }

        if (Physics.Raycast(transform.position, -transform.right, out sideHit, 2f, carCheckRayMask)
            || Physics.Raycast(transform.position + transform.forward * 2f, -transform.right, out sideHit, 2f, carCheckRayMask)
            || Physics.Raycast(transform.position - transform.forward * 2f, -transform.right, out sideHit, 2f, carCheckRayMask))
        {
            if (sideHit.collider.gameObject.Equals(gameObject))
            {
                return false;
            }
            return true;
        }

        bool seeObs = Physics.Raycast(transform.position + transform.forward * 2.5f + transform.up * 0.8f
            , transform.forward, out hit, (speed /10 < 10 ? 10 :  speed/10), carCheckRayMask);

        if (!seeObs)
        {
            return false;
        }

        if ((hit.collider.gameObject.layer != 9 && hit.collider.gameObject.layer != 13) || hit.collider.gameObject.Equals(gameObject))
        {
            return false;
        }

        if (hit.collider.gameObject.GetComponent<CarMotor>() == null)
        {
            return false;
        }

        if (hit.collider.gameObject.GetComponent<CarMotor>().realSpeed < (speed + 8))
        {
            return true;
        }

        return false;
    }

    public bool CheckWallBlock()
    {
        // wallBlock keeps the raw ray result, even when the hit is this car itself.
        wallBlock = Physics.Raycast(transform.position + Vector3.up * 0.5f
            , transform.forward, out hit, 4, wallCheckRayMask);

        if (wallBlock && !hit.collider.gameObject.Equals(gameObject))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Parents the label under the scene's UIRoot and resets its scale after reparenting.
    /// CameraUIPosition then tracks this car's transform.
    /// </summary>
    public void GenerateUI()
    {
        GameObject uiGo = Resources.Load<GameObject>("UIPrefab/AIInfoUI");

        aiUI = Instantiate(uiGo, Vector3.zero, new Quaternion()) as GameObject;

        aiUI.transform.Find("AINameLabel").GetComponent<UILabel>().text = aiDriverName;

        aiUI.transform.parent = FindObjectOfType<UIRoot>().transform;

        aiUI.transform.localScale = Vector3.one;

        CameraUIPosition cameraUIPos = aiUI.AddComponent<CameraUIPosition>();

        cameraUIPos.UI = aiUI;
        cameraUIPos.trans = transform;
    }
}
