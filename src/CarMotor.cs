/*
 * Runs a four-wheel car built from WheelColliders and drives its sound, tyre smoke and exhaust
 * backfire, plus the dashboard needles and labels for a player car. Start finds every wheel,
 * model, particle system, audio source and gauge by fixed child names. It also builds handbrake
 * and off-road friction curves from the rear-right wheel's own curves. The methods share fields
 * such as speed, rpm, currentGear and breakTorque, so ReadSpeed must set speed before
 * PlayRoadNoise reads it. ChangeGear derives rpm from body velocity and schedules GearUp or
 * GearDown by name, and isShifting blocks a second shift until the first lands.
 */
using UnityEngine;

public class CarMotor : MonoBehaviour
{

	public WheelCollider FrontLeftWheel;
	public WheelCollider FrontRightWheel;
	//REAR WHEELS								
	public WheelCollider BackLeftWheel;
	public WheelCollider BackRightWheel;
	public GameObject LF;
	public GameObject RF;
	public GameObject LB;
	public GameObject RB;

	private GameObject rpmNeedle;
	private GameObject speedNeedle;
	private UILabel rpmLabel;
	private UILabel speedLabel;
	private UILabel gearLabel;
	private UI2DSprite LFWheelUI;
	private UI2DSprite RFWheelUI;
	private UI2DSprite LBWheelUI;
	private UI2DSprite RBWheelUI;
	public float torque = 0;							  
	public float maxTorque = 200;
	public float breakTorque = 0;
	public float maxBreakTorque = 400;
	public float steerAngle = 0;
	public float maxSteerAngle = 30;
	private float shiftTimeTemp = 0;
	public float shiftTime = 0.5f;
	public bool isShifting = false;
	public float maxRpm = 7000;
	public int gearsNumber = 5;
	public float finalTransmissionRatio = 4;
	public int currentGear = 1;
	public float backFireVolume = 0.4f;
	public float speed = 0;
	public float realSpeed = 0;
	public float rpm = 0;
	public float maxSpeed = 280;
	public WheelHit LFHitData;
	public WheelHit RFHitData;
	public WheelHit LBHitData;
	public WheelHit RBHitData;
	public float distanceLF = 0;
	public float distanceRF = 0;	
	public float distanceLB = 0;
	public float distanceRB = 0;
	public bool groundedLF = false;
	public bool groundedRF = false;	
	public bool groundedLB = false;
	public bool groundedRB = false;
	private ParticleSystem LF_Smoke;
	private ParticleSystem RF_Smoke;
	private ParticleSystem LB_Smoke;
	private ParticleSystem RB_Smoke;
	/// <summary>
	/// Indexed by currentGear - 1, so gear 1 uses element 0; the array length is also the highest
	/// gear ChangeGear will shift into.
	/// </summary>
	public float[] gearratios;
	public AudioClip crash;
	public AudioClip shiftAudio;
	public AudioClip backFireAudio;
	private AudioSource roadNoise;
	private AudioSource engine;
	private AudioSource scrape;
	private AudioSource slip;
	private AudioSource offRoadAudio;
	private AudioSource otherAudioSource;
	public bool isBackUP = false;
	public bool isOffRoad = false;
	public new Rigidbody rigidbody;
	public bool isBreaking = false;
	protected TCS tcs;
	private Transform massCenter;
	/// <summary>
	/// Caches the Rigidbody before Start runs, because Start sets its centre of mass.
	/// </summary>
	protected virtual void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
	}
	/// <summary>
	/// Holds the rear sideways friction as it was in Start; Break puts it back when the handbrake
	/// is released.
	/// </summary>
	private WheelFrictionCurve backWheelCurve;
	private WheelFrictionCurve handBreakWheelCurve;
	private bool isHandBreaking = false;
	private bool isAI;
	private GameObject backFire;

	private WheelFrictionCurve OffRoadForwardFC;
	private WheelFrictionCurve OffRoadSidewayFC;

	/// <summary>
	/// Every lookup is by exact child name, so a renamed or missing child makes FindChild return
	/// null and the chained gameObject or GetComponent access throws.
	/// </summary>
	void Start()
	{
		isAI = GetComponent<CarControl>().isAI;
		backFire = transform.FindChild("Fire").gameObject;
		backFire.SetActive(false);
		FrontLeftWheel = transform.FindChild("WheelColliders").FindChild("LF").gameObject.GetComponent<WheelCollider>();
		FrontRightWheel = transform.FindChild("WheelColliders").FindChild("RF").gameObject.GetComponent<WheelCollider>();
		BackLeftWheel = transform.FindChild("WheelColliders").FindChild("LR").gameObject.GetComponent<WheelCollider>();
		BackRightWheel = transform.FindChild("WheelColliders").FindChild("RR").gameObject.GetComponent<WheelCollider>();
		
		LF = transform.FindChild("WheelModels").FindChild("LF").gameObject;
		RF = transform.FindChild("WheelModels").FindChild("RF").gameObject;
		LB = transform.FindChild("WheelModels").FindChild("LB").gameObject;
		RB = transform.FindChild("WheelModels").FindChild("RB").gameObject;

		LF_Smoke = transform.FindChild("Smoke").FindChild("LFWheelSlip").gameObject.GetComponent<ParticleSystem>();
		RF_Smoke = transform.FindChild("Smoke").FindChild("RFWheelSlip").gameObject.GetComponent<ParticleSystem>();
		LB_Smoke = transform.FindChild("Smoke").FindChild("LRWheelSlip").gameObject.GetComponent<ParticleSystem>();
		RB_Smoke = transform.FindChild("Smoke").FindChild("RRWheelSlip").gameObject.GetComponent<ParticleSystem>();
		// Continuous emission is switched off, so smoke appears only from the Emit calls in
		// CheckSlip.
		LF_Smoke.emissionRate = 0;
		RF_Smoke.emissionRate = 0;
		LB_Smoke.emissionRate = 0;
		RB_Smoke.emissionRate = 0;
	
		engine = transform.FindChild("AudioSources").FindChild("EngineAudio").gameObject.GetComponent<AudioSource>();
		roadNoise = transform.FindChild("AudioSources").FindChild("RoadNoiseAudio").gameObject.GetComponent<AudioSource>();
		scrape = transform.FindChild("AudioSources").FindChild("ScrapeNoiseAudio").gameObject.GetComponent<AudioSource>();
		slip = transform.FindChild("AudioSources").FindChild("SlipNoiseAudio").gameObject.GetComponent<AudioSource>();
		otherAudioSource = transform.FindChild("AudioSources").FindChild("OtherAudio").gameObject.GetComponent<AudioSource>();

		// Only the player car binds dashboard widgets; for AI cars they stay null, which is why
		// ChangeGear guards every UI write with isAI.
		if (!isAI)
		{
			rpmNeedle = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("RPMMeter").FindChild("RPMNeedle").gameObject;
			speedNeedle = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("SpeedMeter").FindChild("SpeedNeedle").gameObject;
			rpmLabel = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("RPMMeter").FindChild("RPMLabel").GetChild(0).gameObject.GetComponent<UILabel>();
			speedLabel = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("SpeedMeter").FindChild("SpeedLabel").GetChild(0).gameObject.GetComponent<UILabel>();
			gearLabel = FindObjectOfType<UIRoot>().transform.FindChild("CarInfo").FindChild("SpeedMeter").FindChild("GearLabel").GetChild(0).gameObject.GetComponent<UILabel>();
	
		}
		else
		{
			
		}

		massCenter = transform.FindChild("MessCenter");
		// Moves the physics centre of mass to the child's position, which is local to the car
		// body.
		rigidbody.centerOfMass = massCenter.localPosition;
		tcs = GetComponent<TCS>();
		backWheelCurve = BackRightWheel.sidewaysFriction;
		// A fixed curve, independent of the wheel's configured one, that Break swaps onto both
		// rear wheels while Space is held.
		handBreakWheelCurve = new WheelFrictionCurve();
		handBreakWheelCurve.extremumSlip = 0.2f;
		handBreakWheelCurve.extremumValue = 1f;
		handBreakWheelCurve.asymptoteSlip = 0.5f;
		handBreakWheelCurve.asymptoteValue = 0.75f;
		handBreakWheelCurve.stiffness = 0.75f;


		// Copies the rear-right forward curve with stiffness raised by half (1 becomes 1.5); the
		// sideways copy below has its stiffness halved instead.
		OffRoadForwardFC = new WheelFrictionCurve();
		OffRoadForwardFC.extremumSlip = BackRightWheel.forwardFriction.extremumSlip;
		OffRoadForwardFC.extremumValue = BackRightWheel.forwardFriction.extremumValue;
		OffRoadForwardFC.asymptoteSlip = BackRightWheel.forwardFriction.asymptoteSlip;
		OffRoadForwardFC.asymptoteValue = BackRightWheel.forwardFriction.asymptoteValue;
		OffRoadForwardFC.stiffness = BackRightWheel.forwardFriction.stiffness*1.5f;

		OffRoadSidewayFC = new WheelFrictionCurve();
		OffRoadSidewayFC.extremumSlip = BackRightWheel.sidewaysFriction.extremumSlip;
		OffRoadSidewayFC.extremumValue = BackRightWheel.sidewaysFriction.extremumValue;
		OffRoadSidewayFC.asymptoteSlip = BackRightWheel.sidewaysFriction.asymptoteSlip;
		OffRoadSidewayFC.asymptoteValue = BackRightWheel.sidewaysFriction.asymptoteValue;
		OffRoadSidewayFC.stiffness = BackRightWheel.sidewaysFriction.stiffness * 0.5f;
	}
	
	protected void ReadSpeed()
	{
		if (BackLeftWheel.isGrounded) // 一部のタイヤが地上にいないと速度が出ないときの対策 
		{
			// Wheel rpm times circumference gives metres per minute, and 60/1000 turns that into
			// km/h; for example 500 rpm on a 0.35 radius gives 2.199 m × 500 × 60 / 1000 ≈ 66
			// km/h.
			speed = BackLeftWheel.rpm * BackLeftWheel.radius * 2.0f * Mathf.PI * 60 / 1000;
		}
		else if (BackRightWheel.isGrounded)
		{
			speed = BackRightWheel.rpm * BackRightWheel.radius * 2.0f * Mathf.PI * 60 / 1000;
		}
		else
		{
			// With both rear wheels airborne, speed reads 0 and a brake torque of 100 is left for
			// Break to apply to whichever wheels are grounded.
			breakTorque = 100;
			speed = 0;
		}
	}
	
	protected void ChangeGear()
	{
		// Unlike speed, realSpeed comes from body velocity (m/s × 3.6 = km/h), so it stays
		// meaningful when the wheels are in the air.
		realSpeed = rigidbody.velocity.magnitude * 3.6f;
		if (currentGear > 0)
		{
			// Inverts the speed formula and then applies the gearing; for example 60 km/h is 1000
			// m/min, which over a 2.199 m circumference is about 455 wheel rev/min, and × 4 × a
			// gear ratio of 2 gives about 3638 rpm.
			rpm = ((realSpeed * 1000 / 60) / (Mathf.PI * BackLeftWheel.radius * 2)) * finalTransmissionRatio * gearratios[currentGear - 1];
		}
		else
		{
			// Neutral and reverse use a fixed ratio of 2 in place of a gear ratio.
			rpm = ((realSpeed * 1000 / 60) / (Mathf.PI * BackLeftWheel.radius * 2)) * finalTransmissionRatio * 2;
		}
		if (!isAI)
		{
			speedLabel.text = Mathf.RoundToInt(realSpeed).ToString();
			if (currentGear > 0)
			{
				gearLabel.text = currentGear + "";
			}
			else if (currentGear == 0)
			{
				gearLabel.text = "N";
			}
			else if (currentGear == -1)
			{
				gearLabel.text = "R";
			}
			// A random floor between 9.5% and 10.5% of maxRpm makes the idle reading jitter; at a
			// 7000 maximum it shows roughly 665 to 735 whenever the computed rpm is lower.
			float minRpmShare = Random.Range(0.095f, 0.105f);
			rpmLabel.text = Mathf.RoundToInt(((rpm / maxRpm < minRpmShare ? minRpmShare : rpm / maxRpm))*maxRpm).ToString();
			// Both needles sweep 240 degrees, negative about z, across their full range; speed has
			// no floor or cap here, so above maxSpeed its needle passes 240.
			rpmNeedle.transform.localEulerAngles = -Vector3.forward * (rpm / maxRpm < minRpmShare ? minRpmShare : rpm / maxRpm) * 240;
			speedNeedle.transform.localEulerAngles = -Vector3.forward * (realSpeed / maxSpeed) * 240;
		}
		// Pitch runs from 0.5 at zero rpm to 1.0 at maxRpm.
		engine.pitch = 0.5f + rpm / maxRpm / 2;
		// Neutral and reverse never shift automatically.
		if (currentGear <= 0) return;
		// Upshifts above 90% of maxRpm (6300 at 7000) only while both front wheels are grounded
		// and a higher gear exists.
		if (rpm > maxRpm * 0.9f && FrontLeftWheel.isGrounded && FrontRightWheel.isGrounded && currentGear < gearratios.Length && !isShifting)
		{
			shiftTimeTemp = Time.time;
			isShifting = true;
			// Invoke works by method name, so GearUp and GearDown must keep these names;
			// isShifting stays true until the invoked method clears it, so only one shift is
			// pending at a time.
			Invoke("GearUp", shiftTime);
		}
		// Downshifts below half of maxRpm (3500 at 7000) while above first gear; an upshift
		// scheduled just above sets isShifting, so both can't be queued in one call.
		if (rpm < maxRpm * 0.5f && FrontLeftWheel.isGrounded && FrontRightWheel.isGrounded && currentGear > 1 && !isShifting)
		{
			shiftTimeTemp = Time.time;
			isShifting = true;
			Invoke("GearDown", shiftTime);
		}
	}
	
	public void GearUp()
	{
		otherAudioSource.volume = 0.2f;
		otherAudioSource.PlayOneShot(shiftAudio);
		currentGear++;
		isShifting = false;
		// An upshift backfires only above 30 km/h of body speed, whereas GearDown always
		// backfires.
		if (realSpeed > 30)
		{
			BackFire();
		}
	}
	
	public void GearDown()
	{
		otherAudioSource.volume = 0.2f;
		otherAudioSource.PlayOneShot(shiftAudio);
		currentGear--;
		isShifting = false;
		BackFire();
	}

	private void BackFire()
	{
		backFire.SetActive(true);
		otherAudioSource.volume = backFireVolume;
		FireAudio();
		// StopFire is scheduled three times: the 0.1 s call hides the flame first, and two random
		// calls between 0.2 s and 1 s hide it again.
		for (int i = 0; i < 2; i++)
		{
			Invoke("StopFire", Random.Range(0.2f, 1f));
		}
		Invoke("StopFire", 0.1f);
	}

	private void FireAudio()
	{
		otherAudioSource.PlayOneShot(backFireAudio);
	}
	
	private void StopFire()
	{
		backFire.SetActive(false);
	}
	
	public void PlayEngineSound()
	{
	}
	
	public void PlayRoadNoise()
	{
		// Volume scales linearly with ReadSpeed's speed: 75 km/h gives 0.5 and 150 km/h gives 1.
		roadNoise.volume = speed / 150;
	}
	
	public void Break()
	{
		// Backing up forces reverse gear, releases the brake and applies full negative torque.
		if (isBackUP)
		{
			currentGear = -1;
			breakTorque = 0;
			torque = -maxTorque;
		}
		// Front wheels get 1.2 times breakTorque and rear wheels 0.7 times, so 100 becomes 120 and
		// 70; an airborne wheel keeps whatever brake torque it last had.
		if (FrontLeftWheel.isGrounded)
		{
			FrontLeftWheel.brakeTorque = breakTorque * 1.2f;
		}
		if (FrontRightWheel.isGrounded)
		{
			FrontRightWheel.brakeTorque = breakTorque * 1.2f;
		}
		
		if (BackLeftWheel.isGrounded)
		{
			BackLeftWheel.brakeTorque = breakTorque * 0.7f;
		}
		if (BackRightWheel.isGrounded)
		{
			BackRightWheel.brakeTorque = breakTorque * 0.7f;
		}
		// Space overrides rear braking with twice maxBreakTorque (800 at the default 400) and the
		// handbrake curve; isHandBreaking plays the sound once per press and restores the saved
		// curve once on release.
		if (Input.GetKey(KeyCode.Space))
		{
			BackLeftWheel.brakeTorque = maxBreakTorque * 2;
			BackRightWheel.brakeTorque = maxBreakTorque * 2;
			BackLeftWheel.sidewaysFriction = handBreakWheelCurve;
			BackRightWheel.sidewaysFriction = handBreakWheelCurve;
			if (!isHandBreaking)
			{
				isHandBreaking = true;
				otherAudioSource.volume = 1;
				otherAudioSource.PlayOneShot(shiftAudio);
			}
		}
		else if(isHandBreaking)
		{
			isHandBreaking = false;
			BackLeftWheel.sidewaysFriction = backWheelCurve;
			BackRightWheel.sidewaysFriction = backWheelCurve;
		}
	}
	
	public void CheckSlip()
	{
		// Adds the mean absolute sideways slip of the four WheelHit fields to their mean absolute
		// forward slip, using whatever the fields currently hold; below 0.9 the slip sound is
		// silent, and above it that sum becomes the volume.
		float wheelSlip = (Mathf.Abs(LFHitData.sidewaysSlip) + Mathf.Abs(RFHitData.sidewaysSlip) + Mathf.Abs(LBHitData.sidewaysSlip) + Mathf.Abs(RBHitData.sidewaysSlip)) / 4 + (Mathf.Abs(LFHitData.forwardSlip) + Mathf.Abs(RFHitData.forwardSlip) + Mathf.Abs(LBHitData.forwardSlip) + Mathf.Abs(RBHitData.forwardSlip)) / 4;
		slip.volume = wheelSlip < 0.9f ? 0 : wheelSlip;
		float LFWheelSlip = (Mathf.Abs(LFHitData.sidewaysSlip) + Mathf.Abs(LFHitData.forwardSlip));
		float RFWheelSlip = (Mathf.Abs(RFHitData.sidewaysSlip) + Mathf.Abs(RFHitData.forwardSlip));
		float LBWheelSlip = (Mathf.Abs(LBHitData.sidewaysSlip) + Mathf.Abs(LBHitData.forwardSlip));
		float RBWheelSlip = (Mathf.Abs(RBHitData.sidewaysSlip) + Mathf.Abs(RBHitData.forwardSlip));
		if (!isAI)
		{
		}
		

		// Each wheel whose combined slip exceeds 1.5 emits one particle per call, so the amount of
		// smoke follows how often this method runs.
		if (LFWheelSlip > 1.5f)
		{
			LF_Smoke.Emit(1);
		}
		if (RFWheelSlip > 1.5f)
		{
			RF_Smoke.Emit(1);
		}
		if (LBWheelSlip > 1.5f)
		{
			LB_Smoke.Emit(1);
		}
		if (RBWheelSlip > 1.5f)
		{
			RB_Smoke.Emit(1);
		}
	}
	
	public void Crash(float volume)
	{
		// Sets the volume on the audio source shared by all one-shot sounds, so the caller's value
		// applies to this crash clip.
		otherAudioSource.volume = volume;
		otherAudioSource.PlayOneShot(crash);
	}
}
