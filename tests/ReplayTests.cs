/*
 * Tests for the pause menu, race replay, replay camera, interstitial ad, driver IK and the
 * MotorTest scene. Each race car records ReplayInfo poses in a ReplayRecorder list, and its wheel
 * has its own recorder. StartReplay creates copies under ReplayGroup/Cars whose ReplayPlayer plays
 * that same list back. The Expected helper recomputes where a copy should stand from its
 * replayStartTime and recordInterval.
 */
using System.Linq;
using System.Collections.Generic;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class ReplayTests
{
    /// <summary>
    /// Parent of the replay copies. It has no children when no replay is running.
    /// </summary>
    static Transform Copies() { return Play.Find("ReplayGroup/Cars").transform; }

    static Vector3 Pose(List<ReplayInfo> list, int index)
    {
        return new Vector3(list[index]._posx, list[index]._posy, list[index]._posz);
    }

    /// <summary>Where a copy should stand: between the recorded poses at the replay's index.</summary>
    static Vector3 Expected(ReplayPlayer player)
    {
        // The index is the whole number of intervals elapsed, and the blend is the remainder as a
        // share of one interval. For example, an interval of 0.1 and 0.25 seconds elapsed give
        // index 2, halfway toward pose 3. The list must hold index + 1.
        float elapsed = Time.time - player.replayStartTime;
        int index = Mathf.FloorToInt(elapsed / player.recordInterval);
        return Vector3.Lerp(Pose(player.replayInfoList, index), Pose(player.replayInfoList, index + 1), (elapsed - index * player.recordInterval) / player.recordInterval);
    }

    [Fact]
    public void PauseMenuStopsTimeAndMutesThePlayerCamera()
    {
        GameObject player = Play.StartRace(0, 0);
        GameObject pause = Play.Find("UIRoot/Menu/PauseMenu");
        Assert.False(pause.activeSelf);
        Assert.False(pause.transform.Find("Options").gameObject.activeSelf);
        Play.RunTo(5);
        // Opening the pause menu sets timeScale to 0 and mutes the current camera's listener.
        // Twenty frames then leave position, time and rpm unchanged. Options toggles its panel on
        // each call.
        Play.Run("key W down", "frames 50", "call MenuController OpenPauseMenu");
        AudioListener listener = player.GetComponent<CarControl>().currentCamera.GetComponent<AudioListener>();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(pause.activeSelf);
        Assert.False(listener.enabled);
        Vector3 position = player.transform.position;
        float time = Time.time, rpm = player.GetComponent<CarMotor>().rpm;
        Play.Run("frames 20");
        Assert.Equal(position, player.transform.position);
        Assert.Equal(time, Time.time);
        Assert.Equal(rpm, player.GetComponent<CarMotor>().rpm);
        Play.Run("call MenuController Options");
        Assert.True(pause.transform.Find("Options").gameObject.activeSelf);
        Play.Run("call MenuController Options");
        Assert.False(pause.transform.Find("Options").gameObject.activeSelf);
        // Closing the pause menu restores timeScale 1 and the listener, and the car moves again.
        Play.Run("call MenuController ClosePauseMenu", "frames 5");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(pause.activeSelf);
        Assert.True(listener.enabled);
        Assert.NotEqual(position, player.transform.position);
    }

    [Fact]
    public void ReplayPlaysCopiesThroughTheRecordedPosesAndExitBringsTheRaceBack()
    {
        GameObject player = Play.StartRace(1, 0);
        // Eight seconds into the race, the Tempest copy at child 1 has recorded 80 to 82 poses,
        // and its rear wheel recorder holds the same number.
        Play.RunTo(8);
        List<GameObject> cars = new List<GameObject>();
        foreach (Transform t in new[] { 0, 1, 2, 3 }.Select(i => GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(i))) cars.Add(t.gameObject);
        List<ReplayInfo> recorded = cars[1].GetComponent<ReplayRecorder>().replayInfoList;
        Assert.InRange(recorded.Count, 80, 82);
        Assert.Equal(recorded.Count, cars[1].transform.Find("WheelModels/RB/Wheel").GetComponent<ReplayRecorder>().replayInfoList.Count);
        ReplayCamera camera = Play.Find("ReplayGroup/Cameras/FellowCamera").GetComponent<ReplayCamera>();
        // ReplayController and its methods are reached through "call" commands on the scene
        // object.
        Play.Run("call ReplayController StartReplay", "frames 1");
        // The first step already stands each copy on its first recorded pose.
        Assert.Equal(Pose(recorded, 0), Copies().GetChild(1).position);
        // Three hundred frames in all, so the copy has left its first pose and moved on.
        Play.Run("frames 299");

        Assert.Equal(4, Copies().childCount);
        foreach (GameObject car in cars) Assert.False(car.activeSelf);
        Assert.False(Play.Find("CameraParent/FellowCamera").activeSelf);
        Assert.True(Play.Find("UIRoot/Replay").activeSelf);
        Assert.False(Play.Find("UIRoot/WrongWayWarning").activeSelf);
        Assert.False(Play.Find("UIRoot/FinishUI").activeSelf);
        Assert.True(camera.enabled && camera.gameObject.activeSelf);
        // The replay camera follows the first copy.
        Assert.Same(Copies().GetChild(0), camera.target);
        ReplayPlayer copy = Copies().GetChild(1).GetComponent<ReplayPlayer>();
        // The copy plays the recorder's own list object, so poses added later are seen by the
        // replay.
        Assert.Same(recorded, copy.replayInfoList);
        Assert.Matches("^Paint[0-4]$", copy.GetComponent<CarPaint>().bodyRenderAry[0].material.name);
        Assert.Equal(Expected(copy), copy.transform.position);
        Assert.NotEqual(Pose(recorded, 0), copy.transform.position);
        ReplayPlayer wheel = copy.transform.Find("WheelModels/RB/Wheel").GetComponent<ReplayPlayer>();
        Assert.Equal(Expected(wheel), wheel.transform.position);

        // Exiting removes every copy and restores the race cars, the follow camera, the wrong way
        // warning and the player's listener.
        Play.Run("call ReplayController ExitReplay", "frames 1");
        Assert.Equal(0, Copies().childCount);
        foreach (GameObject car in cars) Assert.True(car.activeSelf);
        Assert.True(Play.Find("CameraParent/FellowCamera").activeSelf);
        Assert.True(Play.Find("UIRoot/WrongWayWarning").activeSelf);
        Assert.False(Play.Find("UIRoot/FinishUI").activeSelf);
        Assert.False(Play.Find("UIRoot/Replay").activeSelf);
        Assert.False(camera.gameObject.activeSelf);
        Assert.True(player.GetComponent<CarControl>().currentCamera.GetComponent<AudioListener>().enabled);
    }

    [Fact]
    public void ReplayLoopsBackToTheStartAndNeedsTenPoses()
    {
        Play.StartRace(0, 0);
        // Before any pose is recorded, StartReplay makes no copies.
        Play.Run("call ReplayController StartReplay", "frames 1");
        Assert.Equal(0, Copies().childCount);
        Play.RunTo(6);
        GameObject first = GameObject.FindGameObjectWithTag("CarsParent").transform.GetChild(0).gameObject;
        List<ReplayInfo> list = first.GetComponent<ReplayRecorder>().replayInfoList;
        // Cutting the list to 9 poses also refuses the replay, and isReplaying stays false.
        list.RemoveRange(9, list.Count - 9);
        Play.Run("call ReplayController StartReplay", "frames 1");
        Assert.Equal(0, Copies().childCount);
        Assert.False(ReplayController.GetInstance().isReplaying);

        Play.Run("frames 40");
        // With 12 poses the replay starts. Within 1.5 seconds it has run past its end and
        // restarted, so replayStartTime is more than 0.5 seconds after the start.
        list.RemoveRange(12, list.Count - 12);
        Play.Run("call ReplayController StartReplay");
        ReplayPlayer copy = Copies().GetChild(0).GetComponent<ReplayPlayer>();
        float start = Time.time;
        while (Time.time < start + 1.5f) Play.Run("frames 1");
        Assert.True(copy.replayStartTime > start + 0.5f);
        Assert.Equal(Expected(copy), copy.transform.position);
    }

    [Fact]
    public void ReplayCopiesCountNoWaypoints()
    {
        Play.StartRace(0, 0);
        Play.RunTo(14);
        // After 14 seconds of race and 600 frames of replay, copy 1 has moved beyond z 70, yet no
        // copy's waypoint count has gone up.
        Play.Run("call ReplayController StartReplay", "frames 600");
        Assert.True(Copies().GetChild(1).position.z > 70);
        for (int i = 0; i < 4; i++) Assert.Equal(0, Copies().GetChild(i).GetComponent<LapInfo>().currentPointNumber);
    }

    [Fact]
    public void ReplayCameraNarrowsItsViewWithDistance()
    {
        Play.StartRace(0, 0);
        Play.RunTo(6);
        ReplayCamera replayCamera = Play.Find("ReplayGroup/Cameras/FellowCamera").GetComponent<ReplayCamera>();
        Play.Run("call ReplayController StartReplay", "frames 1");
        Transform target = Copies().GetChild(0);
        // Turning isReplay off stops the target from moving. Moving the camera out from under the
        // copy lets it be placed freely.
        target.GetComponent<ReplayPlayer>().isReplay = false;
        Camera camera = replayCamera.GetComponent<Camera>();
        replayCamera.transform.parent = Play.Find("ReplayGroup/Cameras").transform;
        foreach (float distance in new[] { 10f, 85f, 130f })
        {
            replayCamera.lastSwitchTime = Time.time;
            replayCamera.transform.position = target.position + Vector3.right * distance;
            Play.Run("frames 1");
            // Below 20 units the view stays at 60 degrees. Beyond that it is (1 - (distance - 20)
            // / 130) * 60: 85 gives 30 degrees and 130 gives about 9.23.
            Assert.Equal(distance < 20 ? 60 : (1 - (distance - 20) / 130) * 60, camera.fieldOfView, 3);
        }
        // At 145 units the camera switches, which sets lastSwitchTime to the current time.
        replayCamera.transform.position = target.position + Vector3.right * 145;
        Play.Run("frames 1");
        Assert.Equal(Time.time, replayCamera.lastSwitchTime);
    }

    [Fact]
    public void InterstitialIsRequestedAtStartAndShownOnceLoaded()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 1");
        // The interstitial is loaded one frame into the race but is shown only when
        // ShowInterstitial is called.
        var ad = Play.Private<InterstitialAd>(Play.Find("ADController").GetComponent<ADController>(), "interstitial");
        Assert.True(ad.IsLoaded());
        Assert.False(ad.shown);
        Play.Run("call ADController ShowInterstitial");
        Assert.True(ad.shown);
    }

    [Fact]
    public void DriverHandsAndFeetArePinnedWhileIkIsActive()
    {
        GameObject player = Play.StartRace(0, 0);
        Play.Run("frames 2");
        Animator animator = player.transform.Find("Driver/DriverModel").GetComponent<Animator>();
        Transform wheel = player.transform.Find("MainBody/InnerView/SteeringWheelParent/SteeringWheel");
        // While IK is active, the hand goals sit on the steering wheel markers and the foot goals
        // sit on the pedal markers, at full weight.
        Assert.Equal(wheel.Find("rightHandIK").position, animator.ikPositions[AvatarIKGoal.RightHand]);
        Assert.Equal(wheel.Find("leftHandIK").position, animator.ikPositions[AvatarIKGoal.LeftHand]);
        Assert.Equal(player.transform.Find("MainBody/InnerView/leftFootIK").position, animator.ikPositions[AvatarIKGoal.LeftFoot]);
        Assert.Equal(1f, animator.ikRotationWeights[AvatarIKGoal.RightFoot]);
        // Turning ikActive off sets every goal's position and rotation weights to zero on the next
        // frame.
        animator.GetComponent<IKController>().ikActive = false;
        Play.Run("frames 1");
        foreach (AvatarIKGoal goal in new[] { AvatarIKGoal.LeftHand, AvatarIKGoal.RightHand, AvatarIKGoal.LeftFoot, AvatarIKGoal.RightFoot })
            Assert.Equal(0f, animator.ikPositionWeights[goal] + animator.ikRotationWeights[goal]);
    }

    [Fact]
    public void MotorTestDrivesWhileWIsHeldAndSteersItsFrontWheels()
    {
        Play.Load("MotorTest");
        GameObject car = Play.Find("MotorTest");
        Play.Run("key W down", "frames 1");
        // One step with W moves the car 4 * 3000 / 1000 = 12 units per second times
        // fixedDeltaTime.
        Assert.Equal(new Vector3(0, 0, 4 * 3000f / 1000 * Time.fixedDeltaTime), car.transform.position);
        // Each wheel then carries a quarter of the load, so all four keep pushing forward.
        Play.Run("frames 10");
        // Each of the next ten steps adds 4 * 3000 / 250 = 48, so z is (12 + 480) *
        // fixedDeltaTime.
        Assert.Equal((4 * 3000f / 1000 + 10 * 4 * 3000f / 250) * Time.fixedDeltaTime, car.transform.position.z, 3);
        Play.Run("key RightArrow down", "frames 1");
        // The right arrow turns both front wheels to 40 degrees and leaves the rear wheels
        // straight. A turns them the other way, to 320 degrees.
        Assert.Equal(40f, car.transform.Find("LF").localEulerAngles.y, 3);
        Assert.Equal(40f, car.transform.Find("RF").localEulerAngles.y, 3);
        Assert.Equal(0f, car.transform.Find("LB").localEulerAngles.y, 3);
        Play.Run("frames 10");
        Assert.True(car.transform.position.x > 1);
        Play.Run("key RightArrow up", "key A down", "frames 1");
        Assert.Equal(320f, car.transform.Find("RF").localEulerAngles.y, 3);
        Play.Run("key A up", "key W up", "frames 5");
        // Five frames after the keys are released the car has stopped, and it stays exactly still
        // for the ten frames after that.
        Vector3 stopped = car.transform.position;
        Play.Run("frames 10");
        Assert.Equal(stopped, car.transform.position);
    }
}
