/*
 * Switches the race scene into a replay of the four cars and back. After a 3 second delay, Init
 * takes the first four children of the CarsParent object as the cars. StartReplay hands the sample
 * lists from each car's ReplayRecorder, and from the recorder on each of its four wheel models, to
 * the matching ReplayPlayer on a fresh copy made by RaceController.InitCar. It then hides the live
 * cars, their camera and the race UI, and shows a replay camera that follows the first copy.
 * ExitReplay undoes those visibility changes and destroys every copy under the ReplayGroup's Cars
 * child.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReplayController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so a later Awake replaces it, and GetInstance returns null until one has run.
    /// ReplayRecorder and ReplayPlayer read recordInterval through it in their Start, so this Awake
    /// must run before those Starts.
    /// </summary>
    private static ReplayController instance;
    public GameObject car1;
    public GameObject car2;
    public GameObject car3;
    public GameObject car4;

    private GameObject playerCar;
    public bool isReplaying;
    /// <summary>
    /// Filled in StartReplay by plain assignment, so each field refers to the same list object as
    /// the live car's ReplayRecorder rather than to a copy of it.
    /// </summary>
    public List<ReplayInfo> replayInfoList1 = new List<ReplayInfo>();
    public List<ReplayInfo> replayInfoList2 = new List<ReplayInfo>();
    public List<ReplayInfo> replayInfoList3 = new List<ReplayInfo>();
    public List<ReplayInfo> replayInfoList4 = new List<ReplayInfo>();
    /// <summary>
    /// Sample spacing in seconds, read once by every ReplayRecorder and ReplayPlayer in its Start.
    /// Because recording and playback share this value, entry n stands for n intervals after the
    /// first sample. Changing it after those Starts reaches neither.
    /// </summary>
    public float recordInterval = 0.1f;

    GameObject car1Copy;
    GameObject car2Copy;
    GameObject car3Copy;
    GameObject car4Copy;
    private Camera replayCamera;

    void Awake()
    {
        instance = this;
		// Car references are filled only after this 3 second delay; StartReplay refuses until then.
		Invoke("Init",3f);
       
        // The replay controls start hidden; StartReplay shows them and ExitReplay hides them
        // again.
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("Replay").gameObject.SetActive(false);

        // The follow camera is found once by the path ReplayGroup, Cameras, FellowCamera, so that
        // path must exist when Awake runs. The camera is kept inactive until a replay starts.
        replayCamera = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cameras").FindChild("FellowCamera").gameObject.GetComponent<Camera>();
        replayCamera.gameObject.SetActive(false);
    }

    public static ReplayController GetInstance()
    {
        return instance;
    }

    public void Init()
    {
        // Cars are taken by child position 0 to 3, so CarsParent needs at least four children.
        // Their order decides which copy the replay camera follows.
        car1 = GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(0).gameObject;
        car2 = GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(1).gameObject;
        car3 = GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(2).gameObject;
        car4 = GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(3).gameObject;
        Debug.Log("ReplayController car1 name:" + car1.name);  
        playerCar = GameObject.FindGameObjectWithTag("Player");
       
    }
    //开始回放
    public void StartReplay()
    {
        // Refuses before Init has set car1; only car1's sample count is checked. ReplayPlayer reads
        // entries 0 and 1 on every loop, so each list needs at least two entries.
        if(car1==null||car1.GetComponent<ReplayRecorder>().replayInfoList==null||car1.GetComponent<ReplayRecorder>().replayInfoList.Count<10)
        {
            return;
        }
        isReplaying = true;
        Debug.Log(car1.name);
        replayInfoList1 = car1.GetComponent<ReplayRecorder>().replayInfoList;
        replayInfoList2 = car2.GetComponent<ReplayRecorder>().replayInfoList;
        replayInfoList3 = car3.GetComponent<ReplayRecorder>().replayInfoList;
        replayInfoList4 = car4.GetComponent<ReplayRecorder>().replayInfoList;

        // InitCar builds a new car from the stored carEntity. The result must carry a ReplayPlayer
        // on its root and the same WheelModels layout as the live car, because both are looked up
        // below.
        car1Copy = RaceController.getInstance().InitCar(car1.GetComponent<CarProperty>().carEntity);
        car2Copy = RaceController.getInstance().InitCar(car2.GetComponent<CarProperty>().carEntity );
        car3Copy = RaceController.getInstance().InitCar(car3.GetComponent<CarProperty>().carEntity );
        car4Copy = RaceController.getInstance().InitCar(car4.GetComponent<CarProperty>().carEntity);

        // Copies must sit under ReplayGroup's Cars child, because ExitReplay destroys exactly the
        // children found there.
        car1Copy.transform.parent = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars");
        car2Copy.transform.parent = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars");
        car3Copy.transform.parent = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars");
        car4Copy.transform.parent = GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars");

        
       
        // List n goes to copy n, matching the child order fixed in Init, so each copy replays its
        // own car's path.
        car1Copy.GetComponent<ReplayPlayer>().replayInfoList = replayInfoList1;
        car2Copy.GetComponent<ReplayPlayer>().replayInfoList = replayInfoList2;
        car3Copy.GetComponent<ReplayPlayer>().replayInfoList = replayInfoList3;
        car4Copy.GetComponent<ReplayPlayer>().replayInfoList = replayInfoList4;

        // On a car root this also switches off the copy's driving scripts, gravity and colliders,
        // so only the samples move it. All four clocks start at the same Time.time, which keeps
        // the copies in step.
        car1Copy.GetComponent<ReplayPlayer>().StartReplay();
        car2Copy.GetComponent<ReplayPlayer>().StartReplay();
        car3Copy.GetComponent<ReplayPlayer>().StartReplay();
        car4Copy.GetComponent<ReplayPlayer>().StartReplay();



        //每个轮子都开启

        //car1
        car1Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car1.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        // Each wheel model is the first child of LF, RF, LB or RB under WheelModels. It has its
        // own recorder on the live car and its own player on the copy, so wheel poses replay from
        // their own samples. All four names must exist on both cars.
        car1Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car1.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car1Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car1.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car1Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car1.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;

        // Wheel players take the branch of ReplayPlayer.StartReplay without CarControl, which only
        // starts their clock.
        car1Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car1Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car1Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car1Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();


        //car2
        car2Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car2.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car2Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car2.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car2Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car2.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car2Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car2.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;

        car2Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car2Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car2Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car2Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();



        //car3
        car3Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car3.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car3Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car3.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car3Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car3.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car3Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car3.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;

        car3Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car3Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car3Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car3Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();

        //car4

        car4Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car4.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car4Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car4.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car4Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car4.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;
        car4Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().replayInfoList = car4.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayRecorder>().replayInfoList;

        car4Copy.transform.FindChild("WheelModels").FindChild("LF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car4Copy.transform.FindChild("WheelModels").FindChild("RF").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car4Copy.transform.FindChild("WheelModels").FindChild("LB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
        car4Copy.transform.FindChild("WheelModels").FindChild("RB").GetChild(0).gameObject.GetComponent<ReplayPlayer>().StartReplay();
       

        // The camera starts on the first copy and follows only that copy for the whole replay.
        replayCamera.transform.position = car1Copy.transform.position;
        replayCamera.gameObject.GetComponent<SmoothFellow>().target = car1Copy.transform;
        replayCamera.gameObject.GetComponent<SmoothFellow>().distance = 3.5f;
        replayCamera.gameObject.GetComponent<SmoothFellow>().eulerZ = 0f;   ///摄像机受到车辆水平放向的影响程度
        replayCamera.gameObject.GetComponent<SmoothFellow>().height = 1.6f;
        replayCamera.gameObject.GetComponent<SmoothFellow>().heightDamping = 0.05f;
        replayCamera.gameObject.GetComponent<SmoothFellow>().rotationDamping = 0.6f;

        // SmoothFellow keeps the values set above but is switched off, leaving ReplayCamera, aimed
        // at the same copy, to move the camera.
        replayCamera.gameObject.GetComponent<SmoothFellow>().enabled = false;
        replayCamera.gameObject.GetComponent<ReplayCamera>().enabled = true;
        replayCamera.gameObject.GetComponent<ReplayCamera>().target = car1Copy.transform;

        // This hides every child of CarsParent, not only the four cars. Inactive objects get no
        // Update, so their ReplayRecorders stop and the shared lists stop growing while they are
        // played back.
        for(int i=0;i< GameObject.FindGameObjectWithTag("CarsParent").transform.childCount;i++)
        {
            GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(i).gameObject.SetActive(false);
        }

        // The first child of CameraParent is treated as the live race camera and hidden so the
        // replay camera renders instead.
        GameObject.FindGameObjectWithTag("CameraParent").transform.GetChild(0).gameObject.SetActive(false);
        replayCamera.gameObject.SetActive(true);
        // ReplayPlayer steps in FixedUpdate and indexes samples by Time.time. With timeScale left
        // at 0, as after the pause menu hidden next, playback would not advance.
        Time.timeScale = 1;
        GameObject.FindObjectOfType<UIRoot>().transform.FindChild("Menu").FindChild("PauseMenu").gameObject.SetActive(false);
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("FinishUI").gameObject.SetActive(false);
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("WrongWayWarning").gameObject.SetActive(false);
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("Replay").gameObject.SetActive(true);
    }
    //退出回放
    public void ExitReplay()
    {
        // Undoes StartReplay's visibility changes. The finish screen comes back only if
        // RaceController reports the race as finished.
        isReplaying = false;
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("WrongWayWarning").gameObject.SetActive(true);
        if (RaceController.getInstance().isFinished)
        {
            GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("FinishUI").gameObject.SetActive(true);
        }
        // Reactivating the live cars lets their recorders run again, appending to the same lists
        // the copies were playing.
        for (int i = 0; i < GameObject.FindGameObjectWithTag("CarsParent").transform.childCount; i++)
        {
            GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(i).gameObject.SetActive(true);
        }

        GameObject.FindGameObjectWithTag("CameraParent").transform.GetChild(0).gameObject.SetActive(true);

        // Destroy takes effect at the end of the frame, so childCount stays the same through the
        // loop and every copy under Cars is removed, with its wheel models as children.
        for (int i=0;i<GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars").childCount;i++)
        {
            Destroy(GameObject.FindGameObjectWithTag("ReplayGroup").transform.FindChild("Cars").GetChild(i).gameObject);
        }
        GameObject.FindObjectOfType<UIRoot>().gameObject.transform.FindChild("Replay").gameObject.SetActive(false);
        // Turns the audio listener back on for the Player object's current camera. The tagged
        // Player must have a CarControl with currentCamera set.
        GameObject.FindGameObjectWithTag("Player").GetComponent<CarControl>().currentCamera.gameObject.GetComponent<AudioListener>().enabled = true;
        replayCamera.gameObject.SetActive(false);
    }



}
