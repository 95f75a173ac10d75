/*
 * Sets up and runs one race against three AI cars. Awake loads the chosen track scene additively,
 * clears leftover cars, blacks out the screen and caps the resolution, then calls InitRaceData if
 * a Track-tagged object already exists. Otherwise Update keeps polling until one does.
 * InitRaceData spawns the cars at the track's StartTransform slots, picks the input mode, caches
 * UI pieces and starts a five-second timed countdown that Update advances. Update also recomputes
 * the player's place every three seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RaceController : MonoBehaviour
{
	public ControlType controlType;
	
	public int targetFPS = 45;
	
	public int ResolutionLevel = 1;
	
	/// <summary>
	/// Cap on screen width used by ChangeResolution.
	/// </summary>
	private int maxScreenWidth = 1280;
	
	public static RaceController instance;
	
	GameObject playerCar;

	public List<GameObject> aicarList = new List<GameObject>{};

	public AudioClip countAudio;

	public AudioClip startAudio;

	private GameObject StartCount;
	
	public int currentCount = 0;
	
	public float countTime = 4;
	
	public float CountBeginTime;
	
	public bool isCounting = false;
	
	public bool raceBegin = false;
	
	public float raceBeginTime;
	
	public int lapNumber = 3;
	
	private Transform startTrans;
	
	/// <summary>
	/// Number of waypoints on the track; GetPlayerPos multiplies laps by it to measure progress.
	/// </summary>
	public int wayPointCount = 0;

	/// <summary>
	/// Starting at 2 means the first position check runs once Time.time passes 5 seconds.
	/// </summary>
	private float lastPosTime=2;
	
	public bool isFinished = false;
	
	public bool isRecording=false;

	UILabel posLabel;

	GameObject FinishUI;

	/// <summary>
	/// Set by InitRaceData; until then Update keeps looking for the track and does nothing else.
	/// </summary>
	bool generated = false;

	/// <summary>
	/// Starts at 0, so the first GetNextPos call returns 1, the next 2, and so on.
	/// </summary>
	int nextPos;
	
	void Awake ()
	{

		// The track name comes from TrackManager by RaceInfo's trackId; an id not in that
		// dictionary throws here.
		Application.LoadLevelAdditive (TrackManager.GetInstance ().trackDic [RaceInfo.GetInstance ().trackId].name);
		for (int i = 0; i < GameObject.FindGameObjectWithTag ("CarsParent").transform.childCount; i++) {
			// Destroy takes effect at the end of the frame, so childCount does not shrink while
			// this loop runs.
			Destroy (GameObject.FindGameObjectWithTag ("CarsParent").transform.GetChild (i).gameObject);
		}

		currentCount = 0;
		// The black mask stays fully opaque until InitRaceData has placed the cars.
		FindObjectOfType<UIRoot>().transform.FindChild("BlackMask").gameObject.GetComponent<UITexture>().alpha=1;
		ChangeResolution ();
		instance=this;
		if(GameObject.FindGameObjectWithTag ("Track")!=null)
		{
			InitRaceData();
		}
	}
	
	public void InitRaceData(){
		
		// startTrans must be set before GenerateCars, because initCar places each car at one of
		// its children.
		startTrans = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("StartTransform");
		GenerateCars ();
		 
		// Runs after GenerateCars because it looks up the object tagged "Player" that initCar
		// creates.
		SwitchControlType ();
		StartCount = FindObjectOfType<UIRoot>().transform.FindChild ("StartCount").GetChild (0).gameObject;
		StartCount.SetActive (false);
		lapNumber = RaceInfo.GetInstance ().lapNumber;

		posLabel = FindObjectOfType<UIRoot>().transform.FindChild ("LapInfo").FindChild("Pos").FindChild ("PosLabel").gameObject.GetComponent<UILabel> ();
		FinishUI = FindObjectOfType<UIRoot>().transform.FindChild ("FinishUI").gameObject;
		FinishUI.SetActive(false);
		generated=true;
		// The start sprite is made fully transparent here and only shown at the fourth countdown
		// step.
		StartCount.transform.GetChild(0).gameObject.GetComponent<UI2DSprite>().color = new Color (0.5f, 0.5f, 0.5f, 0);

		wayPointCount = GameObject.FindGameObjectWithTag ("Track").transform.FindChild ("WayPoints").childCount;
		posLabel.text = "Pos:4/4";
		// The cars are placed: lift the mask and start the countdown.
		FindObjectOfType<UIRoot>().transform.FindChild("BlackMask").gameObject.GetComponent<UITexture>().alpha=0;
		CountBeginTime = Time.time;
		isCounting = true;
	}

	void Update ()
	{
		if (!generated) {
			if (GameObject.FindGameObjectWithTag ("Track") != null) {
				InitRaceData ();

			} else {
				return;
			}
		}
		if (Time.time > lastPosTime+3.0f) {
			GetPlayerPos ();
			lastPosTime=Time.time;
		}
		
		
		
		
		
		// Each stage requires the previous currentCount value and a later elapsed time since
		// CountBeginTime. Stages therefore fire once, in order and at most one per frame. For
		// example, a frame 2.5 s in with currentCount 1 shows "2".
		if (isCounting) {
			
			StartCount.SetActive (true);
			if (currentCount == 0 && Time.time - CountBeginTime > 1.0) {
				isRecording=true;
				currentCount = 1;
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().text = "3";
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().color = new Color (1f, 1f, 1f, 0.8f);
				GameObject.FindGameObjectWithTag ("AudioSource").GetComponent<AudioSource> ().PlayOneShot (countAudio);
			} else if (currentCount == 1 && Time.time - CountBeginTime > 2.0f) {
				
				currentCount = 2;
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().text = "2";
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().color = new Color (1f, 1f, 1f, 0.8f);
				GameObject.FindGameObjectWithTag ("AudioSource").GetComponent<AudioSource> ().PlayOneShot (countAudio);
			} else if (currentCount == 2 && Time.time - CountBeginTime > 3.0f) {
				
				currentCount = 3;
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().text = "1";
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().color = new Color (1f, 1f, 1f, 0.8f);
				GameObject.FindGameObjectWithTag ("AudioSource").GetComponent<AudioSource> ().PlayOneShot (countAudio);
			} else if (currentCount == 3 && Time.time - CountBeginTime > 4.0f) {
				
				// At 4 s the number is hidden, the start sprite and sound appear, and raceBegin is
				// set. The player's LapInfo timers are only set a second later, when the countdown
				// closes.
				currentCount = 4;
				StartCount.transform.FindChild ("CountLabel").gameObject.GetComponent<UILabel> ().color = new Color (1f, 1f, 1f, 0f);
				StartCount.transform.GetChild(0).gameObject.GetComponent<UI2DSprite>().color = new Color (1, 1, 1, 0.8f);
				GameObject.FindGameObjectWithTag ("AudioSource").GetComponent<AudioSource> ().PlayOneShot (startAudio);
				raceBegin = true;
				raceBeginTime = Time.time;
			} else if (currentCount == 4 && Time.time - CountBeginTime > 5.0f) {
				StartCount.SetActive (false);
				isCounting = false;
				GameObject.FindGameObjectWithTag ("Player").GetComponent<LapInfo> ().lapBeginTime = Time.time;
				GameObject.FindGameObjectWithTag ("Player").GetComponent<LapInfo> ().raceBeginTime = Time.time;
			}
		}
	}
	
	public static RaceController getInstance ()
	{
		return instance;
	}
	
	public void ResetPlayerCar()
	{
		// Clears only the roll angle, keeping pitch and heading, to right a car that has tipped
		// over.
		playerCar.transform.eulerAngles = new Vector3 (playerCar.transform.eulerAngles.x
		                                               , playerCar.transform.eulerAngles.y
		                                               , 0);
	}
	
	public void GenerateCars ()
	{
		for (int i = 0; i < GameObject.FindGameObjectWithTag ("CarsParent").transform.childCount; i++) {
			Destroy (GameObject.FindGameObjectWithTag ("CarsParent").transform.GetChild (i).gameObject);
		}

		// The player takes start slot 3 and the AI cars slots 0 to 2, all using the player's
		// chosen car model. aicarList ends up in slot order 0, 1, 2.
		initCar (RaceInfo.GetInstance ().playerCarID, 3, false);
		initCar (RaceInfo.GetInstance ().playerCarID, 0, true);
		initCar (RaceInfo.GetInstance ().playerCarID, 1, true);
		initCar (RaceInfo.GetInstance ().playerCarID,2, true);

	}

	/// <summary>
	/// Builds a display copy at this controller's transform with start position 0. It hides the
	/// interior and front camera and removes the first-person camera.
	/// </summary>
	public GameObject InitCar(CarEntity carEntity){
		Car car = CarManager.GetInstance ().carDic [carEntity.id];
		GameObject carObj = Instantiate (Resources.Load<GameObject> (car.resourcePath), transform.position, transform.rotation) as GameObject;
		carObj.GetComponent<CarProperty> ().startPos = 0;
		carObj.GetComponent<CarProperty> ().carEntity = carEntity;
		carObj.GetComponent<CarPaint> ().carEntity = carEntity;
		carObj.transform.FindChild ("MainBody").FindChild ("InnerView").gameObject.SetActive (false);
		carObj.transform.FindChild ("FrontCamera").gameObject.SetActive (false);
		Destroy (carObj.transform.FindChild ("Driver").FindChild ("FPCameraParent").FindChild ("FPCamera").gameObject);
		return carObj;

	}


	public void initCar (int carid,int StartPos, bool isAI)
	{
		CarEntity carEntity = new CarEntity ();
		if (!isAI) {
			Car car = CarManager.GetInstance ().carDic [carid];
			// Reads the car from CarManager's dictionary, so ReadCarsXML must have run and
			// playerCarID must be one of its ids.
			playerCar = Instantiate (Resources.Load<GameObject> (car.resourcePath), startTrans.GetChild (StartPos).position, startTrans.GetChild (StartPos).rotation) as GameObject;
			playerCar.layer = 9;
			playerCar.tag = "Player";
			playerCar.transform.parent = GameObject.FindGameObjectWithTag ("CarsParent").transform;
			playerCar.name = car.name;
			playerCar.transform.FindChild ("MapObj").GetChild (0).gameObject.GetComponent<SpriteRenderer> ().color = Color.blue;
			playerCar.GetComponent<CarControl> ().isAI = false;
			playerCar.GetComponent<CarControl> ().steerSpeed = 0.2f;
			playerCar.GetComponent<TCS> ().TCSLevel = 1;

			// The player car also gets direction, shift-indicator and auto-drive components; any
			// AICar component on the prefab is disabled below.
			playerCar.AddComponent<DirectionCheck> ();
			playerCar.GetComponent<CarProperty> ().startPos = StartPos;
			playerCar.AddComponent<ShiftIndicator> ();
			playerCar.AddComponent<AutoDrive> ();
			
			carEntity.id = carid;
			// A colour index from 0 to 4; the upper bound of an int range is excluded.
			carEntity.colorIndex = Random.Range(0, 5);
			playerCar.GetComponent<CarProperty> ().carEntity = carEntity;
			playerCar.GetComponent<CarPaint> ().carEntity = carEntity;
			if (playerCar.GetComponent<AICar> () != null) {
				playerCar.GetComponent<AICar> ().enabled = false;
			}
			// Both the follow camera and the track map camera are pointed at the player car, and
			// the follow camera is moved onto it at once.
			GameObject.FindGameObjectWithTag ("CameraParent").transform.FindChild ("FellowCamera").gameObject.GetComponent<SmoothFellow> ().target = playerCar.transform;
			GameObject.FindGameObjectWithTag ("CameraParent").transform.FindChild ("FellowCamera").position=playerCar.transform.position;
			GameObject.FindGameObjectWithTag ("CameraParent").transform.FindChild ("TrackMapCamera").gameObject.GetComponent<SmoothFellow> ().target = playerCar.transform;

		} else {

			Car AIcar = CarManager.GetInstance ().carDic [carid];

			GameObject go = Instantiate (Resources.Load<GameObject> (AIcar.resourcePath), startTrans.GetChild (StartPos).position, startTrans.GetChild (StartPos).rotation) as GameObject;
			// AI cars lose their interior object, which the player car keeps.
			Destroy (go.transform.FindChild ("MainBody").FindChild ("InnerView").gameObject);
			go.layer = 13;
			go.tag = "AICar";
			go.transform.parent = GameObject.FindGameObjectWithTag ("CarsParent").transform;
			go.name = "AI_" + AIcar.name;
			go.transform.FindChild ("MapObj").GetChild (0).gameObject.GetComponent<SpriteRenderer> ().color = Color.red;
			go.GetComponent<CarControl> ().isAI = true;
			go.GetComponent<CarControl> ().steerSpeed = 1.5f;
			
			
			go.GetComponent<TCS> ().TCSLevel = 1;
			// AI cars get 10% more maximum torque, e.g. 300 becomes 330; brake torque keeps its
			// value.
			go.GetComponent<CarMotor> ().maxTorque *= 1.1f;
			go.GetComponent<CarMotor> ().maxBreakTorque *= 1.0f;
			go.GetComponent<CarProperty> ().startPos = StartPos;
			carEntity.id = carid;
			carEntity.colorIndex = Random.Range(0, 5);
			go.GetComponent<CarProperty> ().carEntity=carEntity;
			go.GetComponent<CarPaint> ().carEntity=carEntity;
			// GetPlayerPos reads aicarList[0] to [2], so three AI cars must be added before the
			// first position check.
			aicarList.Add (go);
		}
	}
	
	public void SwitchControlType ()
	{
		// Acc and the default case enable accelerometer steering and its UI. Joy shows only the
		// joystick UI, and KeyBoard turns on keyboard input with both touch UIs hidden.
		switch (controlType) {
		case ControlType.Acc:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = true;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("AccelerometerControl").gameObject.SetActive(true);
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("JoyStickControl").gameObject.SetActive(false);
			break;
		case ControlType.Joy:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = false;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("AccelerometerControl").gameObject.SetActive(false);
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("JoyStickControl").gameObject.SetActive(true);
			break;
		case ControlType.KeyBoard:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = false;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = true;
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("AccelerometerControl").gameObject.SetActive(false);
			FindObjectOfType<UIRoot>().transform.FindChild ("Control").FindChild("JoyStickControl").gameObject.SetActive(false);
			break;
		default:
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().accelerationOn = true;
			GameObject.FindGameObjectWithTag ("Player").GetComponent<CarControl> ().keyboardControl = false;
			FindObjectOfType<UIRoot>().transform.FindChild("Control").FindChild("AccelerometerControl").gameObject.SetActive(true);
			FindObjectOfType<UIRoot>().transform.FindChild("Control").FindChild("JoyStickControl").gameObject.SetActive(false);
			break;
		}
		
	}

	public void ChangeResolution ()
	{
		maxScreenWidth = 1280;
		// Width is capped at 1280 and height keeps the screen's aspect ratio, e.g. 1920x1080
		// becomes 1280 * 1080 / 1920 = 720. Multiplying before dividing keeps integer precision.
		int width = Screen.width > maxScreenWidth ? maxScreenWidth : Screen.width;
		int height = width * Screen.height / Screen.width;
		Screen.SetResolution (width, height, true);

		Debug.Log ("改变分辨率为： " + Screen.width + "x" + Screen.height);
	}
	
	
	public int GetPlayerPos ()
	{
		// Progress is lap times waypoint count plus the current waypoint, e.g. lap 1, point 5 on a
		// 20-point track gives 25.
		int playerwaypoint = playerCar.GetComponent<LapInfo> ().lap * wayPointCount + playerCar.GetComponent<LapInfo> ().currentPointNumber;
		GameObject ai1 = aicarList[0];
		GameObject ai2 = aicarList[1];
		GameObject ai3 = aicarList[2];
		int ai1waypoint = ai1.GetComponent<LapInfo> ().lap * wayPointCount + ai1.GetComponent<LapInfo> ().currentPointNumber;
		int ai2waypoint = ai2.GetComponent<LapInfo> ().lap * wayPointCount + ai2.GetComponent<LapInfo> ().currentPointNumber;
		int ai3waypoint = ai3.GetComponent<LapInfo> ().lap * wayPointCount + ai3.GetComponent<LapInfo> ().currentPointNumber;
		
		// Starts at last place and moves up one for each AI with strictly less progress. On equal
		// progress the player ranks behind; player 25 against 30, 20 and 25 gives place 3.
		int currentpos=4;
		
		if (playerwaypoint > ai1waypoint) {
			currentpos--;
		} 
		if (playerwaypoint > ai2waypoint) {
			currentpos--;
		} 
		if (playerwaypoint > ai3waypoint) {
			currentpos--;
		} 
		posLabel.text = "Pos:" + currentpos + "/4";
		print ("GetPlayerPos:" + currentpos);

		return currentpos;
	}

	public int GetNextPos(){
		nextPos++;
		return nextPos;
	}
	
	public void Finished(){
		FinishUI.SetActive (true);
		isFinished = true;
		isRecording=false;
		// Place 0 clears the label, places 1 to 3 get coloured ordinal text, and any other value
		// shows 4th.
		switch (playerCar.GetComponent<LapInfo> ().pos) {
		case 0:
			FinishUI.transform.FindChild("PosLabel").gameObject.GetComponent<UILabel>().text=string.Empty;
			break;
		case 1:	
			FinishUI.transform.FindChild("PosLabel").gameObject.GetComponent<UILabel>().text="[ffff00]1st[-]";
			break;
		case 2:
			FinishUI.transform.FindChild("PosLabel").gameObject.GetComponent<UILabel>().text="[aaaaaa]2nd[-]";
			break;
		case 3:
			FinishUI.transform.FindChild("PosLabel").gameObject.GetComponent<UILabel>().text="[ff8800]3rd[-]";
			break;
		default:
			FinishUI.transform.FindChild("PosLabel").gameObject.GetComponent<UILabel>().text="[444444]4th[-]";
			break;
		}

	}
	
}
