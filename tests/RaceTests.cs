/*
 * Race scene tests. Each starts a race with Play.StartRace, choosing a car index and a track
 * index, then moves time forward with RunTo (seconds since the countdown began) or with frame
 * commands. The tests then inspect CarMotor, CarControl, TCS, the cameras and the race UI. A key
 * pressed with "key X down" stays held across frames until "key X up". Several tests disable
 * CarMotor or set its fields and wheel rpm directly, so that a value such as shift lights or
 * traction control torque is computed from fixed inputs.
 */
using UnityEngine;
using Xunit;

public class RaceTests
{
    /// <summary>
    /// Card indices in the car picker grid. EachMotorDrivesItsOwnWheels expects Falcon to drive the
    /// front wheels, Tempest the rear wheels and Granite all four.
    /// </summary>
    const int Falcon = 0, Tempest = 1, Granite = 2;

    static UILabel Label(string path) { return Play.Find(path).GetComponent<UILabel>(); }

    [Fact]
    public void RaceStartsOnTheChosenTrackWithFourCarsHeldThroughTheCountdown()
    {
        GameObject player = Play.StartRace(Tempest, 1);
        Transform track = GameObject.FindGameObjectWithTag("Track").transform;
        Assert.Equal(TrackManager.GetInstance().trackDic[1].name, track.name);
        // StartTransform children are the grid slots: AI cars on slots 0 to 2 and the player on
        // slot 3, which is why the position label reads Pos:4/4.
        Transform slots = track.Find("StartTransform"), cars = GameObject.FindGameObjectWithTag("CarsParent").transform;
        Assert.Equal(4, cars.childCount);
        // The player car sits on layer 9 and each AI car on layer 13.
        Assert.Equal(9, player.layer);
        Assert.Equal(slots.GetChild(3).position, player.transform.position);
        for (int i = 0; i < 3; i++)
        {
            GameObject ai = RaceController.getInstance().aicarList[i];
            Assert.Equal("AICar", ai.tag);
            Assert.Equal(13, ai.layer);
            Assert.Equal(slots.GetChild(i).position, ai.transform.position);
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject car = cars.GetChild(i).gameObject;
            // All four cars are copies of the chosen model. Each body material is one of Paint0 to
            // Paint4.
            Assert.Contains("Tempest", car.name);
            Assert.Matches("^Paint[0-4]$", car.GetComponent<CarPaint>().bodyRenderAry[0].material.name);
        }
        Assert.Equal("Pos:4/4", Label("UIRoot/LapInfo/Pos/PosLabel").text);
        Assert.Equal(0f, Play.Find("UIRoot/BlackMask").GetComponent<UITexture>().alpha);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(720, Screen.height);

        // W is held from before the countdown. Until 3.9 seconds, cars stay still with their
        // brakes at full torque. By 5 seconds the player car is moving.
        Play.Run("key W down");
        Play.RunTo(3.9f);
        foreach (GameObject car in new[] { player, RaceController.getInstance().aicarList[0] })
        {
            Assert.Equal(Vector3.zero, car.GetComponent<Rigidbody>().velocity);
            Assert.Equal(car.GetComponent<CarMotor>().maxBreakTorque, car.GetComponent<CarMotor>().breakTorque);
        }
        Play.RunTo(5f);
        Assert.True(player.GetComponent<Rigidbody>().velocity.magnitude > 0);
    }

    [Fact]
    public void CountdownStepsAtEachSecond()
    {
        Play.StartRace(Falcon, 0);
        GameObject count = Play.Find("UIRoot/StartCount/Count");
        UILabel label = Label("UIRoot/StartCount/Count/CountLabel");
        AudioSource sound = GameObject.FindGameObjectWithTag("AudioSource").GetComponent<AudioSource>();
        // At 0.98 seconds the counter is shown but blank. Each check then lands just after a whole
        // second: 1.04, 2.04 and 3.04 expect "3", "2" and "1", with one more sound play each time.
        Play.RunTo(0.98f);
        Assert.True(count.activeSelf);
        Assert.Equal("", label.text);
        string[] steps = { "3", "2", "1" };
        for (int i = 0; i < 3; i++)
        {
            Play.RunTo(i + 1.04f);
            Assert.Equal(steps[i], label.text);
            Assert.Equal(i + 1, sound.plays);
        }
        // The race begins between 3.98 and 4.04 seconds. The count label fades out and the start
        // sprite shows at 0.8 alpha. The counter object stays until just before 5 seconds.
        Play.RunTo(3.98f);
        Assert.False(RaceController.getInstance().raceBegin);
        Play.RunTo(4.04f);
        Assert.True(RaceController.getInstance().raceBegin);
        Assert.Equal(0f, label.color.a);
        Assert.Equal(0.8f, Play.Find("UIRoot/StartCount/Count/StartSprite").GetComponent<UI2DSprite>().color.a, 3);
        Play.RunTo(4.98f);
        Assert.True(count.activeSelf);
        Play.RunTo(5.04f);
        Assert.False(count.activeSelf);
    }

    [Fact]
    public void ThrottleDrivesTheCarAndTheGaugesFollow()
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        Play.RunTo(5);
        Vector3 start = player.transform.position;
        // The throttle gauge ramps rather than jumping: it is between 0.2 and 0.5 after 5 frames
        // and near full after 15.
        Play.Run("key W down", "frames 5");
        Transform throttle = Play.Find("UIRoot/CarInfo/DriveDisplay/Throttle").transform;
        Assert.InRange(throttle.localScale.y, 0.2f, 0.5f);
        Play.Run("frames 10");
        Assert.InRange(throttle.localScale.y, 0.97f, 1f);
        // After 500 frames the car has moved more than 50 units along its own forward direction,
        // and each gauge agrees with the motor.
        Play.Run("frames 485");
        Assert.True(Vector3.Dot(player.transform.position - start, player.transform.forward) > 50);
        Assert.Equal(Mathf.RoundToInt(motor.realSpeed).ToString(), Label("UIRoot/CarInfo/SpeedMeter/SpeedLabel/Value").text);
        Assert.True(motor.currentGear > 1);
        Assert.Equal(motor.currentGear.ToString(), Label("UIRoot/CarInfo/SpeedMeter/GearLabel/Value").text);
        // The RPM label shows a whole number above half of maxRpm.
        Assert.True(int.Parse(Label("UIRoot/CarInfo/RPMMeter/RPMLabel/Value").text) > 0.5f * motor.maxRpm);
        Assert.NotEqual(0f, Play.Find("UIRoot/CarInfo/SpeedMeter/SpeedNeedle").transform.localEulerAngles.z);
        Assert.NotEqual(0f, Play.Find("UIRoot/CarInfo/RPMMeter/RPMNeedle").transform.localEulerAngles.z);
    }

    [Theory]
    [InlineData(Falcon, true, false)]
    [InlineData(Tempest, false, true)]
    [InlineData(Granite, true, true)]
    public void EachMotorDrivesItsOwnWheels(int car, bool front, bool back)
    {
        GameObject player = Play.StartRace(car, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        Play.RunTo(5);
        Play.Run("key W down", "frames 20");
        // An axle counts as driven only when both of its wheels have positive torque. The undriven
        // front or rear left wheel must have zero torque.
        Assert.Equal(front, motor.FrontLeftWheel.motorTorque > 0 && motor.FrontRightWheel.motorTorque > 0);
        Assert.Equal(back, motor.BackLeftWheel.motorTorque > 0 && motor.BackRightWheel.motorTorque > 0);
        Assert.True(front || motor.FrontLeftWheel.motorTorque == 0);
        Assert.True(back || motor.BackLeftWheel.motorTorque == 0);
        AudioSource roadNoise = player.transform.Find("AudioSources/RoadNoiseAudio").GetComponent<AudioSource>();
        Assert.True(motor.speed > 0);
        // The road noise volume is speed / 150; for example, a speed of 75 gives a volume of 0.5.
        Assert.Equal(motor.speed / 150, roadNoise.volume);

        // Throttle given while rolling backward brakes the car hard before it drives forward.
        Rigidbody body = player.GetComponent<Rigidbody>();
        // The car is given 13 units of backward speed while W is still held. After 100 frames its
        // forward component must have climbed above -5.
        body.velocity = -13 * player.transform.forward;
        Play.Run("frames 100");
        Assert.True(Vector3.Dot(body.velocity, player.transform.forward) > -5);
    }

    [Fact]
    public void GearsShiftUpPastNinetyPercentAndDownUnderHalfWithABackfire()
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        Play.RunTo(5);
        Play.Run("key W down");
        float lastRpm = 0;
        // RPM is sampled before each single frame, so the loop stops on the first frame a shift
        // begins. The rpm must cross 90 percent of maxRpm on that exact frame. Gear 1 stays during
        // the shift, and gear 2 follows 25 frames later.
        while (!motor.isShifting) { lastRpm = motor.rpm; Play.Run("frames 1"); }
        Assert.True(lastRpm <= 0.9f * motor.maxRpm && motor.rpm > 0.9f * motor.maxRpm);
        Assert.Equal(1, motor.currentGear);
        Play.Run("frames 25");
        Assert.Equal(2, motor.currentGear);

        // With the throttle released for 30 frames, forcing gear 4 puts the rpm below half of
        // maxRpm, so a downshift starts on the next frame. It lands in gear 3, plays the backfire
        // clip on OtherAudio and shows Fire.
        Play.Run("key W up", "frames 30");
        AudioSource other = player.transform.Find("AudioSources/OtherAudio").GetComponent<AudioSource>();
        motor.currentGear = 4;
        Play.Run("frames 1");
        Assert.True(motor.isShifting && motor.rpm < 0.5f * motor.maxRpm);
        Play.Run("frames 25");
        Assert.Equal(3, motor.currentGear);
        Assert.Same(motor.backFireAudio, other.lastClip);
        Assert.True(player.transform.Find("Fire").gameObject.activeSelf);

        // At a standstill in first gear the low rpm does not shift below gear 1.
        motor.currentGear = 1;
        player.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Play.Run("frames 40");
        Assert.Equal(1, motor.currentGear);
    }

    [Fact]
    public void BrakeHeldAtAStopReversesOnlyAfterThreeTenthsOfASecond()
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        Play.RunTo(5);
        // Holding the brake at a stop lights the brake lamp but does not reverse within 12 frames.
        // Reversing has begun by 22 frames, and 20 frames after that the gear is -1, shown as "R",
        // with the car moving backward.
        Play.Run("key S down", "frames 12");
        Assert.False(motor.isBackUP);
        Assert.Equal(1, motor.currentGear);
        Assert.True(player.transform.Find("Light/BreakLight").gameObject.activeSelf);
        Play.Run("frames 10");
        Assert.True(motor.isBackUP);
        Play.Run("frames 20");
        Assert.Equal(-1, motor.currentGear);
        Assert.Equal("R", Label("UIRoot/CarInfo/SpeedMeter/GearLabel/Value").text);
        Assert.True(Vector3.Dot(player.GetComponent<Rigidbody>().velocity, player.transform.forward) < 0);
    }

    [Fact]
    public void SteeringFollowsTheCarsRateAndSpaceLocksTheRearWheels()
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        CarControl control = player.GetComponent<CarControl>();
        Play.RunTo(5);
        Play.Run("key W down", "frames 200", "key A down", "frames 5");
        // Each physics step moves steeringFloat by fixedDeltaTime / steerSpeed. For example, a
        // 0.02 step and a steerSpeed of 0.5 give 0.04 per step, so five steps of A give -0.2. The
        // wheel angle is that value times maxSteerAngle.
        float rate = Time.fixedDeltaTime / control.steerSpeed;
        Assert.Equal(-5 * rate, control.steeringFloat, 3);
        Assert.Equal(-5 * rate * motor.maxSteerAngle, motor.FrontLeftWheel.steerAngle, 2);
        float yaw = player.transform.eulerAngles.y;
        Play.Run("frames 20");
        // Twenty more steps reach full lock. Turning left lowers the yaw, which wraps from near 0
        // to values above 180.
        Assert.Equal(-motor.maxSteerAngle, motor.steerAngle, 2);
        Assert.True(player.transform.eulerAngles.y < yaw && player.transform.eulerAngles.y > 180);

        ParticleSystem smoke = player.transform.Find("Smoke/LRWheelSlip").GetComponent<ParticleSystem>();
        int puffs = smoke.particleCount;
        // Space doubles the maximum brake torque on the rear wheels, lowers their sideways
        // stiffness to 0.75 and leaves the front brakes at zero. The resulting slide raises the
        // smoke count and the slip noise.
        Play.Run("key Space down", "frames 1");
        Assert.Equal(motor.maxBreakTorque * 2, motor.BackLeftWheel.brakeTorque);
        Assert.Equal(0.75f, motor.BackRightWheel.sidewaysFriction.stiffness);
        Assert.Equal(0f, motor.FrontLeftWheel.brakeTorque);
        // The softer hand-brake curve lets the rear wheels slide more than the front ones in the turn.
        WheelHit front, back;
        motor.FrontLeftWheel.GetGroundHit(out front);
        motor.BackLeftWheel.GetGroundHit(out back);
        Assert.True(back.sidewaysSlip > front.sidewaysSlip && front.sidewaysSlip > 0);
        Assert.True(smoke.particleCount > puffs);
        Assert.True(player.transform.Find("AudioSources/SlipNoiseAudio").GetComponent<AudioSource>().volume > 0.9f);
    }

    [Fact]
    public void SteeringRateLimitStartsFromTheLastStep()
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarControl control = player.GetComponent<CarControl>();
        CarMotor motor = player.GetComponent<CarMotor>();
        Play.RunTo(5);
        // With keyboard control off, steeringFloat is set directly as the input. A first target of
        // 0.05 is within one step and is reached exactly. The jump to 1 is then limited to one
        // step starting from 0.05, not from 0.
        control.keyboardControl = false;
        control.steeringFloat = 0.05f;
        Play.Run("frames 1");
        Assert.Equal(0.05f * motor.maxSteerAngle, motor.steerAngle, 3);
        control.steeringFloat = 1;
        Play.Run("frames 1");
        float step = Time.fixedDeltaTime / control.steerSpeed;
        Assert.Equal((0.05f + step) * motor.maxSteerAngle, motor.steerAngle, 3);
    }

    [Theory]
    [InlineData(0.4f, 0)]
    [InlineData(0.55f, 1)]
    [InlineData(1.2f, 5)]
    public void ShiftLightsCountUpFromHalfOfMaxRpm(float share, int lights)
    {
        GameObject player = Play.StartRace(Falcon, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        // The motor is disabled so the rpm set here is not recomputed. The number of lit lights
        // out of five must match: 0.4 of maxRpm lights none, 0.55 lights one, and 1.2 lights all
        // five.
        motor.enabled = false;
        motor.rpm = share * motor.maxRpm;
        Play.Run("frames 1");
        Transform shiftLights = player.transform.Find("MainBody/InnerView/SteeringWheelParent/SteeringWheel/ShiftIndicator");
        for (int i = 0; i < 5; i++) Assert.Equal(i < lights, shiftLights.GetChild(i).gameObject.activeSelf);
    }

    [Fact]
    public void FullThrottleSpinsTheRearWheelsAndTractionControlCutsTheirTorqueWhileItsLabelShows()
    {
        GameObject player = Play.StartRace(Granite, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        UILabel tcsLabel = Label("UIRoot/CarInfo/DriveDisplay/TcsLabel");
        AudioSource skid = player.transform.Find("AudioSources/SlipNoiseAudio").GetComponent<AudioSource>();
        Play.RunTo(5);
        Play.Run("key W down");
        // Waits at most 250 frames for the TCS label to appear, which must happen above a
        // realSpeed of 20 while the rear wheels spin at least 500 rpm faster than the front.
        for (int frame = 0; frame < 250 && !tcsLabel.enabled; frame++) Play.Run("frames 1");
        Assert.True(tcsLabel.enabled && motor.realSpeed > 20);
        Assert.True(motor.BackLeftWheel.rpm > motor.FrontLeftWheel.rpm + 500);
        Assert.True(player.transform.Find("Smoke/LRWheelSlip").GetComponent<ParticleSystem>().particleCount > 0);
        // Expected rear torque: half of maxTorque times the current gear's ratio (gearratios
        // starts at index 0 for gear 1), the final ratio, 0.3 and the rpm factor 0.4 + rpm /
        // maxRpm * 0.7. For example, at half of maxRpm the factor is 0.75.
        float floor = motor.maxTorque / 2;
        float expected = floor * motor.gearratios[motor.currentGear - 1] * motor.finalTransmissionRatio * 0.3f * (0.4f + motor.rpm / motor.maxRpm * 0.7f);
        Assert.Equal(expected, motor.BackLeftWheel.motorTorque, 1);

        // Past first gear the drive stays within the grip: at a steady pull on the straight nothing slips.
        // While a gear changes, none of the four wheels is driven.
        for (int frame = 0; frame < 250; frame++)
        {
            Play.Run("frames 1");
            // While a shift is in progress, the four wheel torques must add up to zero.
            if (motor.isShifting) Assert.Equal(0f, motor.FrontLeftWheel.motorTorque + motor.FrontRightWheel.motorTorque + motor.BackLeftWheel.motorTorque + motor.BackRightWheel.motorTorque);
        }
        Assert.True(motor.currentGear > 2);
        Assert.False(tcsLabel.enabled);
        Assert.Equal(0f, skid.volume);
        foreach (WheelCollider wheel in new[] { motor.FrontLeftWheel, motor.FrontRightWheel, motor.BackLeftWheel, motor.BackRightWheel })
        {
            WheelHit hit;
            wheel.GetGroundHit(out hit);
            Assert.Equal(0f, hit.forwardSlip + hit.sidewaysSlip);
        }
    }

    [Fact]
    public void TractionControlCutsByTheDifferenceAboveItsFloor()
    {
        GameObject player = Play.StartRace(Granite, 0);
        CarMotor motor = player.GetComponent<CarMotor>();
        CarControl control = player.GetComponent<CarControl>();
        TCS tcs = player.GetComponent<TCS>();
        // One frame lets the race set up. The motor is then disabled so the torque, speed and
        // wheel rpm set below stay fixed while GetTorque is called directly.
        Play.Run("frames 1");
        motor.enabled = false;
        motor.torque = motor.maxTorque;
        motor.realSpeed = 80;
        motor.FrontLeftWheel.rpm = motor.FrontRightWheel.rpm = 100;
        motor.BackLeftWheel.rpm = motor.BackRightWheel.rpm = 0;
        // With the rear wheels slower than the front, no cut is applied and full maxTorque comes
        // back.
        Assert.Equal(motor.maxTorque, tcs.GetTorque());
        motor.BackLeftWheel.rpm = motor.BackRightWheel.rpm = -1500;
        control.accFloat = 0;
        // With the rear wheels at -1500 and no throttle, the expected value is maxTorque / (1 +
        // 32), since 3200 / 100 is 32.
        Assert.Equal(motor.maxTorque / (1 + 3200 / 100f), tcs.GetTorque(), 2);
        control.accFloat = 1;
        // At full throttle the result depends on realSpeed: a quarter of maxTorque at 80, half at
        // 50 and all of it at 15.
        Assert.Equal(motor.maxTorque / 4, tcs.GetTorque());
        motor.realSpeed = 50;
        Assert.Equal(motor.maxTorque / 2, tcs.GetTorque());
        motor.realSpeed = 15;
        Assert.Equal(motor.maxTorque, tcs.GetTorque());
    }

    [Fact]
    public void VCyclesDriverFollowAndFrontCameras()
    {
        // The first person camera is the starting view. Each V press, held for one frame and
        // released for one, moves to the follow camera, then the front camera, then back to first
        // person.
        GameObject player = Play.StartRace(Falcon, 0);
        CarControl control = player.GetComponent<CarControl>();
        Camera fp = player.transform.Find("Driver/FPCameraParent/FPCamera").GetComponent<Camera>();
        Camera front = player.transform.Find("FrontCamera").GetComponent<Camera>();
        Camera follow = Play.Find("CameraParent/FellowCamera").GetComponent<Camera>();
        Play.Run("frames 1");
        Assert.Same(fp, control.currentCamera);
        AssertOnly(fp, fp, front, follow);

        Play.RunTo(5);
        Play.Run("key W down", "key V down", "frames 1", "key V up", "frames 1");
        Assert.Same(follow, control.currentCamera);
        AssertOnly(follow, fp, front, follow);
        Play.Run("frames 100");
        Vector3 behind = follow.transform.position - player.transform.position;
        // Once the car is moving, the follow camera sits more than 2 units behind it. Braking
        // shortens its follow distance.
        Assert.True(Vector3.Dot(behind, player.transform.forward) < -2);
        float distance = follow.GetComponent<SmoothFellow>().distance;
        Play.Run("key W up", "key S down", "frames 10");
        Assert.True(follow.GetComponent<SmoothFellow>().distance < distance);

        Play.Run("key V down", "frames 1", "key V up", "frames 1");
        AssertOnly(front, fp, front, follow);
        // A press in a paused frame, which runs no physics step, is taken by the first step after.
        Play.Run("call MenuController OpenPauseMenu", "key V down", "frames 1", "key V up", "call MenuController ClosePauseMenu", "frames 1");
        AssertOnly(fp, fp, front, follow);

        // The track map camera follows the player from above 100 units, staying within 2 units of
        // it on x.
        Transform map = Play.Find("CameraParent/TrackMapCamera").transform;
        Assert.Same(player.transform, map.GetComponent<SmoothFellow>().target);
        Assert.True(Mathf.Abs(map.position.x - player.transform.position.x) < 2 && map.position.y > 100);
    }

    /// <summary>
    /// Only the given camera may be active with its AudioListener enabled; every other camera must
    /// be inactive with its listener off.
    /// </summary>
    static void AssertOnly(Camera on, params Camera[] all)
    {
        foreach (Camera c in all)
        {
            Assert.Equal(c == on, c.gameObject.activeSelf);
            Assert.Equal(c == on, c.GetComponent<AudioListener>().enabled);
        }
    }
}
