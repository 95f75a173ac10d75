/*
 * Sets up and runs one race scene. Awake loads car data, registers the shared instance, looks up
 * the start grid, minimap marker prefabs and UI panels, and takes the lap count from RaceInfo.
 * Start clears the cars parent and spawns the player in grid slot 3 and three AI cars in slots 0
 * to 2. Update then plays a timed countdown while isCounting is true, and that countdown sets
 * raceBegin and the player's lap timers. Finished and SwitchControlType act on the spawned player
 * car, so they only work after Start has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameController : MonoBehaviour {

	/// <summary>
	/// 赛车资源加载初始化，包括玩家赛车和AI预设赛车 单例模式
	/// </summary>
	public static GameController _instance;


	/// <summary>
	/// The value 2 is only a default, because Awake replaces it with RaceInfo's lap count.
	/// </summary>
	public int lapNumber = 2;
	public ControlType controlType;
	public float _raceBeginTime;
	private GameObject StartCount;
	/// <summary>
	/// Countdown step from 0 to 5, and each step in Update fires once as this value moves forward.
	/// </summary>
	public int currentCount;
	public float CountBeginTime;
	public bool isCounting;
	public AudioClip countAudio;
	public AudioClip startAudio;
	public bool raceBegin;
	public float raceBeginTime;
	private Transform _startTrans;
	private GameObject _playerCar;
	/// <summary>
	/// Gets each AI car in spawn order, in slots 0, 1 and 2.
	/// </summary>
	public List<GameObject> _AICarList = new List<GameObject>();
	private GameObject carMapObj;
	private GameObject aiCarMapObj;

	/// <summary>
	/// Starts at 0, so the first GetNextPos call returns 1.
	/// </summary>
	private int nextPos;

	/// <summary>
	/// Returns null until Awake has run on this object.
	/// </summary>
	public static GameController GetInstance(){
		return _instance;
	}

	private GameObject FinishUI;
	public bool isFinished;
	void Awake () {
		// Car data is read here so that it is in place before Start's initCar looks up the car ID.
		CarManager.GetInstance ().ReadCarsXML ();
		_instance = this;
		// Needs a Track-tagged object with a StartTransform child, and initCar uses that child's
		// children 0 to 3 as the grid slots.
		_startTrans = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("StartTransform");
		carMapObj = Resources.Load ("UIPrefab/CarMapObj")as GameObject;
		aiCarMapObj = Resources.Load ("UIPrefab/AICarMapObj")as GameObject;
		// The finish and countdown panels are found under the UIRoot and stay hidden until
		// Finished or the countdown shows them.
		FinishUI = FindObjectOfType<UIRoot> ().transform.FindChild ("FinishUI").gameObject;
		FinishUI.SetActive (false);

		currentCount = 0;
		StartCount = FindObjectOfType<UIRoot>().transform.FindChild("StartCount").gameObject;
		StartCount.SetActive(false);
		lapNumber = RaceInfo.GetInstance ().lapNumber;
		raceBegin = false;
	}
	void Start () {
		// Removes any cars already under CarsParent before spawning. Unity defers Destroy to the
		// end of the frame, so childCount stays the same while this loop runs.
		for (int n = 0; n < GameObject.FindGameObjectWithTag("CarsParent").transform.childCount;n++) {
			Destroy(GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(n).gameObject);
		}
		InitPlayerCar ();
		InitAICar ();
	}
	void Update () {
		if (isCounting) {
			StartCount.SetActive(true);
			// Each step is timed from CountBeginTime: "3" at 3 s, "2" at 4 s, "1" at 5 s, Start at
			// 6 s, hidden at 8 s. currentCount keeps each step firing once.
			if (currentCount == 0 && Time.time - CountBeginTime > 3.0f) {
				currentCount = 1;
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().text = "3";
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().color = new Color (1,1,1,0.8f);

				GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>().PlayOneShot(countAudio);
			} else if (currentCount == 1 && Time.time - CountBeginTime > 4.0f) {
				currentCount = 2;
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().text = "2";
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().color = new Color (1,1,1,0.8f);
				GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>().PlayOneShot(countAudio);
			} else if (currentCount == 2 && Time.time - CountBeginTime > 5.0f) {
				currentCount = 3;
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().text = "1";
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().color = new Color (1,1,1,0.8f);
				GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>().PlayOneShot(countAudio);
			} else if (currentCount == 3 && Time.time - CountBeginTime > 6.0f) {
				currentCount = 4;
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().text = "Start";

				GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>().PlayOneShot(startAudio);
				// The race starts at the "Start" step, 6 s after CountBeginTime, and raceBeginTime
				// records that moment.
				raceBegin = true;
				raceBeginTime = Time.time;
			} else if (currentCount == 4 && Time.time - CountBeginTime > 7.0f) {
				// At 7 s the label turns transparent, and the player's LapInfo timers start here,
				// one second after raceBeginTime.
				StartCount.transform.FindChild("CountLabel").gameObject.GetComponent<UILabel>().color = new Color (1,1,1,0);
				GameObject.FindGameObjectWithTag("Player").GetComponent<LapInfo> ().lapBeginTime = Time.time;
				GameObject.FindGameObjectWithTag("Player").GetComponent<LapInfo> ().raceBeginTime = Time.time;
				currentCount = 5;
			} else if (currentCount == 5 && Time.time - CountBeginTime > 8.0f) {
				// currentCount stays at 5 after this, so the countdown only runs again if it is
				// reset to 0 together with CountBeginTime.
				StartCount.SetActive(false);
				isCounting = false;
			}
		}
	}

	/// <summary>
	/// 初始化玩家赛车，包括赛车初始坐标、玩家控制方式及各类赛中属性。。。
	/// </summary>
	void InitPlayerCar(){
		// The player always takes grid slot 3.
		initCar (RaceInfo.GetInstance ().playerCarID, 3, false);
	}

	/// <summary>
	/// 初始化AI赛车。。。
	/// </summary>
	void InitAICar(){
		// AI cars take slots 0 to 2 and are built from the player's car ID, so all four cars share
		// one model and differ by name suffix and colour.
		initCar (RaceInfo.GetInstance ().playerCarID, 0, true);
		initCar (RaceInfo.GetInstance ().playerCarID, 1, true);
		initCar (RaceInfo.GetInstance ().playerCarID, 2, true);
	}

	/// <summary>
	/// 初始化赛车
	/// </summary>
	/// <param name="carid">车辆ID.</param>
	/// <param name="StartPos">开始位置0-3.</param>
	/// <param name="isAI">是否是AI控制 True AI False Player.</param>
	public void initCar(int carid,int StartPos,bool isAI){
		//装载赛车
		CarEntity _carentity = new CarEntity();
		if (!isAI) {
						Car tmpCar = CarManager.GetInstance().carDic[carid];
			_playerCar =	Instantiate(Resources.Load<GameObject>(tmpCar.resourcePath),_startTrans.GetChild(StartPos).position,_startTrans.GetChild(StartPos).rotation)as GameObject;

						// Layer 9 and the Player tag identify this car elsewhere. TCS shows its
						// HUD label only on layer 9, and Update and SwitchControlType find the car
						// by this tag.
						_playerCar.layer = 9;
						_playerCar.tag = "Player";
						_playerCar.transform.parent = GameObject.FindGameObjectWithTag("CarsParent").transform;
						_playerCar.name = tmpCar.name;
						_playerCar.GetComponent<CarControl>().isAI = false;
						// The player steers at 0.2, against 0.8 for AI cars.
						_playerCar.GetComponent<CarControl>().steerSpeed = 0.2f;
						_playerCar.GetComponent<TCS>().TCSLevel = 1;
						_playerCar.AddComponent<DirectionCheck>();
						_playerCar.GetComponent<CarProperty>().startPos = StartPos;
						// ShiftIndicator looks up the InnerView path in its Awake, so it goes only
						// on the player, since AI cars lose InnerView.
						_playerCar.AddComponent<ShiftIndicator>();
						_playerCar.AddComponent<AutoDrive>();
						_carentity.id = carid;
						// Random.value scaled by 5 and floored picks the colour, so for example
						// 0.73 gives index 3.
						_carentity.colorIndex = Mathf.FloorToInt(Random.value*5);
						// CarProperty and CarPaint receive the same CarEntity instance.
						_playerCar.GetComponent<CarProperty>().carEntity = _carentity;
						_playerCar.GetComponent<CarPaint>().carEntity = _carentity;
					if (_playerCar.GetComponent<AICar>()!=null) {
						_playerCar.GetComponent<AICar>().enabled = false;
					}

		//装载玩家专属摄像机
		GameObject.FindGameObjectWithTag("CameraParent").transform.FindChild("FellowCamera").gameObject.GetComponent<SmoothFellow>().target = _playerCar.transform.FindChild ("MessCenter");
		// The follow camera tracks the MessCenter child, and the map camera tracks the car's root.
		GameObject.FindGameObjectWithTag("CameraParent").transform.FindChild("TrackMapCamera").gameObject.GetComponent<SmoothFellow>().target = _playerCar.transform;

		// The follow camera is moved onto the car so that it starts at the car.
		GameObject.FindGameObjectWithTag ("CameraParent").transform.FindChild ("FellowCamera").position = _playerCar.transform.position;

						//生成小地图物体
						GameObject _carMapObj = Instantiate(carMapObj,Vector3.zero,transform.rotation) as GameObject;
						_carMapObj.transform.parent = _playerCar.transform.FindChild("MessCenter");
						// The player's marker sits 8 units above MessCenter, while AI markers sit
						// 5 units above.
						_carMapObj.transform.localPosition = Vector3.zero + Vector3.up * 8;
						_carMapObj.transform.localEulerAngles = Vector3.zero;
	} else {
						Car tmpCar = CarManager.GetInstance().carDic[carid];
						GameObject _aiCar = Instantiate(Resources.Load<GameObject>(tmpCar.resourcePath),_startTrans.GetChild(StartPos).position,_startTrans.GetChild(StartPos).rotation)as GameObject;
						// The interior view is removed from AI cars, so components that need it
						// cannot be added to them.
						Destroy(_aiCar.transform.FindChild("MainBody").FindChild("InnerView").gameObject);
					
						_aiCar.layer = 13;
						_aiCar.tag = "AICar";
						_aiCar.transform.parent = GameObject.FindGameObjectWithTag("CarsParent").transform;
						// The slot number keeps AI names distinct, so slot 2 becomes "AI_" plus
						// the car name plus "2".
						_aiCar.name = "AI_"+tmpCar.name+StartPos;
						_aiCar.GetComponent<CarControl>().isAI = true;
						_aiCar.GetComponent<CarControl>().steerSpeed = 0.8f;
						_aiCar.GetComponent<TCS>().TCSLevel = 1;
						// This raises AI torque by 10%, for example 300 to 330. TCS reads
						// maxTorque in its Start, which runs after this, so its thresholds scale
						// from 330.
						_aiCar.GetComponent<CarMotor>().maxTorque *= 1.1f;
						_aiCar.GetComponent<CarMotor>().maxBreakTorque *= 1.0f;
						_aiCar.GetComponent<CarProperty>().startPos = StartPos;
						_carentity.id = carid;
						_carentity.colorIndex = Mathf.FloorToInt(Random.value*5);
						_aiCar.GetComponent<CarProperty>().carEntity = _carentity;
						_aiCar.GetComponent<CarPaint>().carEntity = _carentity;
						GameObject _carMapObj = Instantiate(aiCarMapObj,Vector3.zero,transform.rotation) as GameObject;
						_carMapObj.transform.parent = _aiCar.transform.FindChild("MessCenter");
						_carMapObj.transform.localPosition = Vector3.zero + Vector3.up * 5;
						_carMapObj.transform.localEulerAngles = Vector3.zero;
						_AICarList.Add(_aiCar);
				}
		}

	/// <summary>
	/// Increments before returning, giving 1, 2, 3 and so on across calls.
	/// </summary>
	public int GetNextPos(){
		nextPos++;
		return nextPos;
	}

	/// <summary>
	/// Needs _playerCar from initCar, and the player car must have a LapInfo component.
	/// </summary>
	public void Finished(){
		FinishUI.SetActive (true);
		isFinished = true;
		// NGUI colour tags wrap each ordinal, where "[ffff00]" sets the colour and "[-]" restores
		// it. Position 0 leaves the label empty, and any value outside 0 to 3 shows 4th.
		switch (_playerCar.GetComponent<LapInfo> ().pos) {
		case 0:
			FinishUI.transform.FindChild ("PosLabel").gameObject.GetComponent<UILabel> ().text = "";
			break;
		case 1:
			FinishUI.transform.FindChild ("PosLabel").gameObject.GetComponent<UILabel> ().text = "[ffff00]1st[-]";
			break;
		case 2:
			FinishUI.transform.FindChild ("PosLabel").gameObject.GetComponent<UILabel> ().text = "[aaaaaa]2nd[-]";
			break;
		case 3:
			FinishUI.transform.FindChild ("PosLabel").gameObject.GetComponent<UILabel> ().text = "[ff8800]3rd[-]";
			break;
		default:
			FinishUI.transform.FindChild ("PosLabel").gameObject.GetComponent<UILabel> ().text = "[444444]4th[-]";
			break;
		}
	}

	/// <summary>
	/// Each case sets the Player car's two input flags and toggles the accelerometer and joystick
	/// panels. Acc and the default case are identical, and KeyBoard hides both panels.
	/// </summary>
	public void SwitchControlType(){
		Debug.Log ("SwitchControlType");
		switch (controlType) {
		case ControlType.Acc:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = true;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("AccelerometerControl").gameObject.SetActive (true);
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("JoyStickControl").gameObject.SetActive (false);
			break;
		case ControlType.Joy:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = false;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("AccelerometerControl").gameObject.SetActive (false);
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("JoyStickControl").gameObject.SetActive (true);
			break;
		case ControlType.KeyBoard:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = false;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = true;
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("AccelerometerControl").gameObject.SetActive (false);
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("JoyStickControl").gameObject.SetActive (false);
			break;
		default:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = true;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("AccelerometerControl").gameObject.SetActive (true);
			FindObjectOfType<UIRoot> ().transform.FindChild ("Control").FindChild ("JoyStickControl").gameObject.SetActive (false);
			break;
		}
	}
}
