/*
 * Drives a car every physics step from keyboard, tilt or externally set inputs, and keeps the
 * cameras and dashboard gauges in step with it. Update only records a V press; FixedUpdate
 * consumes it, holds the car braked during the countdown, eases the camera and reads keys, then
 * calls UpdateUI, Drive and Steer in that order. accFloat, breakFloat and steeringFloat are
 * public, so other code can set them. Drive turns them into motor torque, brake torque and the
 * reverse flag, and Steer rate-limits steering into motor.steerAngle. Camera references are
 * fetched only for non-AI cars; AI cars destroy their front camera and driver objects instead.
 */
using UnityEngine;

public class CarControl : MonoBehaviour
{
	/** 油门UI*/
	private GameObject _throttleUI;

	/** 刹车UI*/
	private GameObject _breakUI;

    /** UI变化速度 */
    private float _UISpeed = 4;
		
	/** 汽车动力控制器 */
	private CarMotor motor;

	// 观察镜头 
	private Camera fellowCamera;

	// 驾驶员镜头
	private Camera FPCamera;
	
	// 前视镜头
	private Camera frontCamera;	

	// 刹车灯
	private GameObject breakLight;	
	
	/** 跟随摄像机吸附组件 */
	private SmoothFellow smoothFellow;

	// 跟随摄像头的距离
	private float fellowDistance;

	/* 刹车的时间 */
	public float breakTime;
	
	/* 是否正在刹车 */
	public bool isBreaking = false;
	
	// UI上的方向盘
	private Transform innerSteeringWheel;
	
	// 方向盘插值
	public float steeringFloat = 0;
	// 上一帧方向盘插值
	private float lastSteeringFloat = 0;
	
	// 油门插值
	public float accFloat = 0;
	
	// 刹车插值
	public float breakFloat = 0;
	
	// 车手控制用的键盘
	public bool keyboardControl;

	// 使用重力感应器操控
	public bool accelerationOn = false;
	
	// 方向盘转向速度
	public float steerSpeed = 1;

	// 镜头视角类型，1前视镜头，2驾驶员视角，3跟随视角
	public int viewType = 1;
	
	// 当前摄像头
    public Camera currentCamera;

	// 是否由AI控制
	public bool isAI;

	// V pressed in a rendered frame, waiting for the next physics step
	private bool switchCameraPressed;
	
	// Use this for initialization
	void Start()
	{
		// Both gauges are found by a fixed child path under the scene's UIRoot, and UpdateUI later
		// writes only their y scale.
		_throttleUI = UIRoot.FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("DriveDisplay").FindChild("Throttle").gameObject;
		
		_breakUI = UIRoot.FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("DriveDisplay").FindChild("Break").gameObject;
		
		// 获取动力系统
		motor = this.GetComponent<CarMotor>();
	
    	// 刹车灯控制器
		breakLight = this.transform.FindChild("Light").FindChild("BreakLight").gameObject;
		
		// With the default viewType of 1, the SwitchCamera call below opens the driver view and
		// sets viewType to 2.
		if(!isAI)
		{
	    	// 找到跟随摄像头
	    	fellowCamera = GameObject.FindGameObjectWithTag("CameraParent").transform.FindChild("FellowCamera").gameObject.GetComponent<Camera>();
	    
	    	// 获取驾驶员镜头
        	FPCamera = this.transform.FindChild("Driver").FindChild("FPCameraParent").FindChild("FPCamera").gameObject.GetComponent<Camera> ();
        
            // 获取前方镜头
            frontCamera = this.transform.FindChild("FrontCamera").gameObject.GetComponent<Camera>();
        
	    	// 获取系统
	    	smoothFellow = fellowCamera.GetComponent<SmoothFellow>();
	 
	    	// 切换摄像头
	    	SwitchCamera();
		
		    //判断是否切换这控制方式并切换
	   	 	RaceController.getInstance().SwitchControlType();
		}
		else
		{
			// 销毁掉前视摄像头和驾驶员
			Destroy(this.transform.FindChild("FrontCamera").gameObject);
			Destroy(this.transform.FindChild("Driver").gameObject);
		}
		
		innerSteeringWheel = this.transform.FindChild("MainBody").FindChild("InnerView").FindChild("SteeringWheelParent").FindChild("SteeringWheel");
	}

	// A V press is caught in the rendered frame and taken by the next physics step, so it is
	// neither missed nor repeated when a frame runs zero or several steps.
	void Update()
	{
		if(Input.GetKeyDown (KeyCode.V))
		{
			switchCameraPressed = true;
		}
	}

	//计算双向吸附,可以说某种意义上的高度吸附
	void FixedUpdate ()
	{
		// Cleared at the start of every step and set again only by Drive's braking branch, so the
		// motor sees braking only in steps where brake input is held.
		motor.isBreaking = false;
		// 倒计时期间，终止控制
		if(RaceController.getInstance() != null && !RaceController.getInstance().raceBegin)
		{
		    // 施加刹车力
		    motor.breakTorque = motor.maxBreakTorque;
		
		    // 相机预移动
		    fellowDistance = ( motor.rigidbody.velocity.magnitude / 50 > 1? 1f: motor.rigidbody.velocity.magnitude / 50) + 3.5f;

            // 镜头远近的移动
            if(viewType == 3)
            {
                // A longer target distance is approached at 1 unit per second, while a shorter one
                // is snapped to at once.
                if(smoothFellow.distance >= fellowDistance)
                {
                    smoothFellow.distance = fellowDistance;
                }
                else
                {
                    smoothFellow.distance += 1f * Time.fixedDeltaTime;
                }

            }
            // Returning here skips Drive and Steer during the countdown, leaving the full brake
            // torque set above in place; a V press then is dropped.
            switchCameraPressed = false;
            return;
		}
		else
		{
			// V键切换摄像机
			if(switchCameraPressed && !isAI)
			{
				// Clearing the flag before switching makes one V press produce exactly one switch.
				switchCameraPressed = false;
				SwitchCamera();
			}

			// 相机预移动,比例模型
			if(breakFloat == 0 && !isAI)
			{
				// Target distance grows with speed: a speed of 25 gives 25/50 + 3.5 = 4.0, and any
				// speed of 50 or more is capped at 4.5, so the range is 3.5 to 4.5.
				fellowDistance =  ( motor.rigidbody.velocity.magnitude / 50 > 1? 1f: motor.rigidbody.velocity.magnitude / 50) + 3.5f;

				// 镜头远近的移动
				if(viewType == 3)
				{
					if(smoothFellow.distance >= fellowDistance)
					{
						smoothFellow.distance = fellowDistance;
					}
					else
					{
						smoothFellow.distance += 1f * Time.fixedDeltaTime;
					}

				}
				// 第一人称镜头移动
				else if(viewType == 2)
				{
					// When the brake is off, the driver camera eases back: z returns toward 0 at
					// 0.12 per second and pitch returns toward 0 at 20 degrees per second, undoing
					// the lean set in Drive.
					if(FPCamera.transform.localPosition.z <= 0)
					{
						FPCamera.transform.localPosition = new Vector3(FPCamera.transform.localPosition.x, FPCamera.transform.localPosition.y, 0f);
					}
					else
					{
						FPCamera.transform.localPosition -= Vector3.forward * 0.12f * Time.fixedDeltaTime;
					}
					
					// localEulerAngles reports values in 0 to 360, so a pitch pushed just below
					// zero reads as about 359; the > 350 test catches that wrap and snaps the
					// pitch to zero.
					if(FPCamera.transform.localEulerAngles.x <= 0 || FPCamera.transform.localEulerAngles.x > 350)
					{
						FPCamera.transform.localEulerAngles = Vector3.zero;
					}
					else
					{
						FPCamera.transform.localEulerAngles -= Vector3.right * 20f * Time.fixedDeltaTime;
					}
				}
			}

			// 键盘控制车辆，用于测试
			if(keyboardControl)
			{
				// 按W前进
				if(Input.GetKey (KeyCode.W))
				{
					// W and S set full throttle or full brake, overwriting any value set elsewhere
					// for this step.
					accFloat = 1;
				}
				else
				{
					accFloat = 0;
				}
				
				// 按S后退
				if(Input.GetKey (KeyCode.S))
				{
					breakFloat = 1;
				}
				else
				{
					breakFloat = 0;
				}

				// 按A左转
				if(Input.GetKey (KeyCode.A))
				{
					// Holding A or D moves steering by fixedDeltaTime/steerSpeed per step, clamped
					// to -1..1; with steerSpeed 1, reaching full lock from centre takes one
					// second.
					steeringFloat -= Time.fixedDeltaTime / steerSpeed;
					if(steeringFloat < -1)
					{
						steeringFloat = -1;
					}
				}
				// 或者右转
				else if(Input.GetKey(KeyCode.D))
				{
					steeringFloat += Time.fixedDeltaTime / steerSpeed;
					if(steeringFloat > 1)
					{
						steeringFloat = 1;
					}
				}
				// 慢慢回正
				else if(steeringFloat > 3)
				{
					steeringFloat -= Time.fixedDeltaTime * 2;
				}
				else if(steeringFloat < -3)
				{
					steeringFloat += Time.fixedDeltaTime * 2;
				}
				else
				{
					// For steeringFloat within -3..3, releasing A and D centres it at once; Steer
					// then limits how fast the applied angle follows.
					steeringFloat = 0;
				}
			}
		}
		
		// Gauges update for the player's car, or for any car while auto-drive is on.
		if(RaceInfo.GetInstance().isAutoDrive || !isAI)
		{
			// 更新UI显示
			UpdateUI();
		}
		
		// 驱动汽车
		Drive();
		
		// 驱动方向盘打转
		Steer();
	}
	
	// 更新UI显示
	private void UpdateUI()
	{		
		// Gap between the gauge's current y scale and its input; a gap larger than one step's
		// allowance moves the gauge by that allowance, and a smaller one jumps straight to the
		// input.
		float lastAccelerationFloat = _throttleUI.transform.localScale.y - accFloat;
		float targetAccelerationFloat = 0;

		float lastBreakFloat = _breakUI.transform.localScale.y - breakFloat;
		float targetBreakFloat = 0;
		
		if(Mathf.Abs(lastAccelerationFloat) > _UISpeed * Time.fixedDeltaTime)
		{
			// With _UISpeed 4 and a 0.02 s step the allowance is 0.08, so a gauge at 0.2 with
			// input 1 moves to 0.28.
			targetAccelerationFloat = _throttleUI.transform.localScale.y - (lastAccelerationFloat > 0 ?_UISpeed * Time.fixedDeltaTime : -_UISpeed * Time.fixedDeltaTime);
		}
		else
		{
			targetAccelerationFloat = accFloat;
		}
		
		if(Mathf.Abs(lastBreakFloat) > _UISpeed * Time.fixedDeltaTime)
		{
			targetBreakFloat = _breakUI.transform.localScale.y - (lastBreakFloat > 0 ?_UISpeed * Time.fixedDeltaTime : -_UISpeed * Time.fixedDeltaTime);
		}
		else
		{
			targetBreakFloat = breakFloat;
		}
		
		// Scale y works out to the target minus up to 0.02 of random jitter, so a full gauge
		// flickers between 0.98 and 1, while x and z stay at 1.
		_throttleUI.transform.localScale = Vector3.one - ((1 - targetAccelerationFloat + UnityEngine.Random.value * 0.02f) * Vector3.up);
		
		_breakUI.transform.localScale = Vector3.one - ((1 - targetBreakFloat + UnityEngine.Random.value * 0.02f) * Vector3.up);
	}
	
	// 处理汽车的驱动
	private void Drive()
	{
		// 处理加速	
		if(accFloat > 0)
		{
			// 挡位状况
			if(motor.currentGear < 1)
			{
				// Any gear below 1 is shifted up, once per step, while throttle is held.
				motor.GearUp();
			}
			
			// Torque ramps up by maxTorque*accFloat per second and is capped at
			// maxTorque*accFloat. For example, with maxTorque 100, accFloat 0.5 and a 0.02 s step
			// it adds 1 per step up to 50. Easing off the throttle drops torque to the lower cap
			// at once.
			if(motor.torque > motor.maxTorque * accFloat)
			{
				motor.torque = motor.maxTorque * accFloat;
			}
			else
			{
				motor.torque += motor.maxTorque * Time.fixedDeltaTime * accFloat;
			}
			
			// 刹车灯
			motor.breakTorque = 0;
			breakLight.SetActive(false);
			isBreaking = false;
			motor.isBackUP = false;

			// 假如正在倒车，则施加巨大的刹车阻力
			if(motor.speed < 0)
			{
				// Throttle while motor.speed is negative applies full brake torque, so backward
				// motion stops before driving forward.
				motor.breakTorque = motor.maxBreakTorque;
			}
		}
		// 或者刹车
		else if(breakFloat > 0)
		{
			// 刹车灯
			breakLight.SetActive(true);
			motor.isBreaking = true;
			
		    // 非AI时移动镜头
		    if(!isAI)
		    {
				// 相机预移动
				// 镜头远近的移动

				if(viewType == 3)
				{
					// 第三人称镜头移动
					if(smoothFellow.distance <= fellowDistance - 0.5f)
					{
						// Braking pulls the follow camera in toward fellowDistance - 0.5 at 1 unit
						// per second.
						smoothFellow.distance = fellowDistance - 0.5f;
					}
					else
					{
						smoothFellow.distance -= 1f * Time.fixedDeltaTime;
					}
				}
				else if(viewType == 2 )
				{
					// 第一人称镜头移动
					if(FPCamera.transform.localPosition.z >= 0.12f)
					{
						// Braking leans the driver camera forward to z 0.12 and raises its pitch
						// to 12 degrees at 24 degrees per second.
						FPCamera.transform.localPosition = new Vector3(FPCamera.transform.localPosition.x, FPCamera.transform.localPosition.y, 0.12f);	    
					}
					else
					{
						FPCamera.transform.localPosition += Vector3.forward * 0.12f * Time.fixedDeltaTime;
					}
					
					if(FPCamera.transform.localEulerAngles.x >= 12)
					{
						FPCamera.transform.localEulerAngles = Vector3.right * 12;
					}
					else
					{
						FPCamera.transform.localEulerAngles += Vector3.right * 24 * Time.fixedDeltaTime;
					}	
				}	
					
					// 镜头抖动
					FPCamera.transform.localPosition = new Vector3(0.005f*Random.Range(-1, 1), 0.005f*Random.Range(-1, 1), FPCamera.transform.localPosition.z);
				
			}
			
			// 关闭动力系统
			motor.torque = 0;

			// 假如速度小于0.5，说明已经停车，进入挂倒挡
			if(motor.rigidbody.velocity.magnitude < 0.5f)
			{
				// Here isBreaking marks that the stop timer is running. The first slow braking
				// step records the time, and after 0.3 s the motor is switched to reverse.
				// Throttle or no input clears the timer.
				if(!isBreaking)
				{
					breakTime = Time.time;
					isBreaking = true;
				}
				else if(Time.time > breakTime + 0.3f)
				{
					motor.isBackUP = true;
				}
			}
			
			// 制动系统工作
			if(motor.breakTorque > motor.maxBreakTorque / 2 * breakFloat)
			{
				// Brake torque builds by maxBreakTorque per second and is set to
				// maxBreakTorque*breakFloat once it passes half of that value.
				motor.breakTorque = motor.maxBreakTorque * breakFloat;
			}
			else
			{
				motor.breakTorque += motor.maxBreakTorque * Time.fixedDeltaTime;
			}
		}
		else
		{
			// With no input the car coasts with neither drive nor brake torque, and the stop timer
			// and reverse flag are reset.
			motor.torque = 0;
			motor.breakTorque = 0;
			// 刹车灯
			breakLight.SetActive(false);
			isBreaking = false;
			motor.isBackUP = false;
		}
	}
	
	// 计算转向控制
	private void Steer()
	{
		float currentSteering = 0;
		
		if(accelerationOn)
		{
			// 输入 原始值
			steeringFloat = Input.acceleration.x;
		}
		
		// Limits the steering change rate to 1/steerSpeed per second, measured from the last step's
		// steering.
		if(Mathf.Abs(lastSteeringFloat - steeringFloat) > 1 / steerSpeed * Time.fixedDeltaTime)
		{
			if(steeringFloat > lastSteeringFloat)
			{
				// With steerSpeed 1 and a 0.02 s step, a jump in input from 0 to 1 is applied as
				// 0.02, then 0.04, and so on.
				currentSteering = lastSteeringFloat + (1 / steerSpeed) * Time.fixedDeltaTime;
			}
			else
			{
				currentSteering = lastSteeringFloat - (1 / steerSpeed) * Time.fixedDeltaTime;
			}
		}
		else
		{
			currentSteering = steeringFloat;
		}
		// Stored so the next step's limit is measured from the applied value, not from the raw
		// input.
		lastSteeringFloat = currentSteering;
		
		motor.steerAngle = currentSteering * motor.maxSteerAngle;
		
		//假如出现UI或者AI自动掉头，同样牵动方向盘
		if(RaceInfo.GetInstance().isAutoDrive || !isAI)
		{
			if(this.gameObject.CompareTag("Player"))
			{
				if(viewType == 2)
				{
					// The inner wheel turns 90 degrees at full steer, opposite in sign to
					// steerAngle, and is updated only in the driver view.
					innerSteeringWheel.localEulerAngles = new Vector3(0, 0, -motor.steerAngle * (90 / motor.maxSteerAngle));
				}
			}
		}
		
		//开了跟随摄像头
		if(!isAI && viewType == 3)
		{
			// The follow camera rolls by 0.3 of the steer angle, opposite in sign.
			smoothFellow.eulerZ = -motor.steerAngle * 0.3f;
		}
		
	}

	//转换摄像加
	public void SwitchCamera()
	{
		// Each case names the view being left and sets viewType to the next one: 1 to 2 (driver),
		// 2 to 3 (follow), 3 to 1 (front). Cases 1 to 3 leave exactly one of the three
		// AudioListeners enabled.
		switch(viewType)
		{
	  		case 1:
			// 驾驶员视角
			fellowCamera.gameObject.SetActive(false);
			FPCamera.gameObject.SetActive(true);
			currentCamera = FPCamera;
			frontCamera.gameObject.SetActive(false);
			
			fellowCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			FPCamera.gameObject.GetComponent<AudioListener>().enabled = true;
			frontCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			
			// InnerView holds the cockpit, including the wheel that Steer rotates; it is shown
			// only in the driver view, and OutView only in the follow view.
			this.transform.FindChild("MainBody").FindChild("InnerView").gameObject.SetActive(true);
			this.transform.FindChild("MainBody").FindChild("OutView").gameObject.SetActive(false);
			
			viewType = 2;
			break;
			case 2:
			// 近身视角
			fellowCamera.transform.rotation = FPCamera.transform.rotation;
			fellowCamera.transform.position = this.transform.position - this.transform.forward * 2.5f;
			fellowCamera.gameObject.SetActive(true);
			currentCamera = fellowCamera;
			FPCamera.gameObject.SetActive(false);
			frontCamera.gameObject.SetActive(false);
			
			fellowCamera.gameObject.GetComponent<AudioListener>().enabled = true;
			FPCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			frontCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			
			this.transform.FindChild("MainBody").FindChild("InnerView").gameObject.SetActive(false);
			this.transform.FindChild("MainBody").FindChild("OutView").gameObject.SetActive(true);
			
			viewType = 3;
			break;
			case 3:
			// 前视镜头
			fellowCamera.gameObject.SetActive(false);
			FPCamera.gameObject.SetActive(false);
			frontCamera.gameObject.SetActive(true);
			currentCamera = frontCamera;
			
			fellowCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			FPCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			frontCamera.gameObject.GetComponent<AudioListener>().enabled = true;
			
			this.transform.FindChild("MainBody").FindChild("InnerView").gameObject.SetActive(false);
			this.transform.FindChild("MainBody").FindChild("OutView").gameObject.SetActive(false);
			
			viewType = 1;
			break;
		    // Any other viewType falls back to the driver view without touching the front camera.
		    default:
			// 驾驶员视角
			fellowCamera.gameObject.SetActive(false);
			FPCamera.gameObject.SetActive(true);
			currentCamera = FPCamera;
			
			fellowCamera.gameObject.GetComponent<AudioListener>().enabled = false;
			FPCamera.gameObject.GetComponent<AudioListener>().enabled = true;

			this.transform.FindChild("MainBody").FindChild("InnerView").gameObject.SetActive(true);
			this.transform.FindChild("MainBody").FindChild("OutView").gameObject.SetActive(false);
			
			viewType = 2;
			break;
		}
	}
}
