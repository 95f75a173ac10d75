/*
 * xUnit tests of the AI driver. Each test starts a race through Play, usually runs to five
 * seconds, then pins an AI car with Pose and aims it at a waypoint with Target. It then runs one
 * or a few frames and reads the CarControl outputs or the AICar state the AI produced. Pose sets
 * the transform, freezes all Rigidbody constraints and sets a velocity along the new heading.
 * Target writes pointIndex and targetPos together, so the two always name the same waypoint.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class AiTests
{
    /// <summary>
    /// Gets the waypoint list from the scene's WayPointController. Tests address waypoints by their
    /// index in this list, the same index Target writes into pointIndex.
    /// </summary>
    static List<GameObject> WayPoints() { return Object.FindObjectOfType<WayPointController>().wayPointList; }

    /// <summary>Holds a car at a pose with a set velocity along its heading.</summary>
    static void Pose(GameObject car, Vector3 position, float yaw, float speed)
    {
        car.transform.position = position;
        car.transform.eulerAngles = new Vector3(0, yaw, 0);
        // FreezeAll holds the car at the posed spot, while the velocity set next gives the speed
        // the test wants the AI to see.
        car.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        car.GetComponent<Rigidbody>().velocity = car.transform.forward * speed;
    }

    static GameObject Ai(int index) { return RaceController.getInstance().aicarList[index]; }

    static void Target(AICar driver, int point)
    {
        driver.pointIndex = point;
        driver.targetPos = WayPoints()[point].transform.position;
    }

    [Fact]
    public void AiBrakesAboveAWaypointLimitAndBeforeSharpCorners()
    {
        Play.StartRace(0, 0);
        Play.RunTo(5);
        GameObject car = Ai(0);
        AICar driver = car.GetComponent<AICar>();
        CarControl control = car.GetComponent<CarControl>();
        // atan2(10, 30) in degrees is about 18.4, so the heading moves 10 units in x for every 30
        // in z.
        float yaw = (float)System.Math.Atan2(10, 30) * Mathf.Rad2Deg;
        Pose(car, new Vector3(0, 0, 125), yaw, 25);
        Target(driver, 4);
        Play.Run("frames 1");
        // At speed 25 the AI brakes at 0.75 with no throttle. At 15 it releases the brake and
        // throttles at accScale, so the limit here lies between 15 and 25.
        Assert.Equal(0.75f, control.breakFloat);
        Assert.Equal(0f, control.accFloat);
        Pose(car, new Vector3(0, 0, 125), yaw, 15);
        Play.Run("frames 1");
        Assert.Equal(0f, control.breakFloat);
        Assert.Equal(driver.accScale, control.accFloat);

        // On waypoint 4, heading along z toward waypoint 5, a speed of 12.5 already brakes and
        // 10.5 does not, so the corner threshold lies between them.
        Pose(car, WayPoints()[4].transform.position, 0, 12.5f);
        Target(driver, 5);
        Play.Run("frames 1");
        Assert.Equal(0.75f, control.breakFloat);
        Pose(car, WayPoints()[4].transform.position, 0, 10.5f);
        Play.Run("frames 1");
        Assert.Equal(0f, control.breakFloat);
    }

    [Fact]
    public void AiBrakesHardBehindASlowerCarOnly()
    {
        Play.StartRace(0, 0);
        Play.RunTo(5);
        AICar driver = Ai(0).GetComponent<AICar>();
        // Ai(1) parked 140 units ahead is no block at range 72 and brings no full brake. Ai(1) 8
        // ahead at 15, against the follower's 20, gives brake 1 and no throttle. At 30, faster
        // than the follower, the block clears within two frames.
        Pose(Ai(0), new Vector3(0, 0, 60), 0, 20);
        Pose(Ai(1), new Vector3(0, 0, 200), 0, 0);
        Target(driver, 3);
        Play.Run("frames 1");
        Assert.False(driver.CheckCarBlock(72));
        Assert.NotEqual(1f, Ai(0).GetComponent<CarControl>().breakFloat);

        Pose(Ai(1), new Vector3(0, 0, 68), 0, 15);
        Play.Run("frames 1");
        Assert.Equal(1f, Ai(0).GetComponent<CarControl>().breakFloat);
        Assert.Equal(0f, Ai(0).GetComponent<CarControl>().accFloat);
        Pose(Ai(1), new Vector3(0, 0, 68), 0, 30);
        Play.Run("frames 2");
        Assert.False(driver.CheckCarBlock(72));
        Assert.NotEqual(1f, Ai(0).GetComponent<CarControl>().breakFloat);
    }

    [Fact]
    public void AiBacksOffAWallOnlyAfterTheFirstFiveSeconds()
    {
        Play.StartRace(0, 0);
        Play.RunTo(5);
        GameObject car = Ai(0);
        CarControl control = car.GetComponent<CarControl>();
        // At x = -9.5 facing yaw 270, which points along negative x, the first frame steers
        // without braking. By 9.1 seconds wallBlock is set, the car brakes fully, and the steering
        // is mirrored to four decimals.
        Pose(car, new Vector3(-9.5f, 0, 60), 270, 0);
        Target(car.GetComponent<AICar>(), 2);
        Play.Run("frames 1");
        float steering = control.steeringFloat;
        Assert.NotEqual(0f, steering);
        Assert.Equal(0f, control.breakFloat);
        Play.RunTo(9.1f);
        Assert.True(car.GetComponent<AICar>().wallBlock);
        Assert.Equal(1f, control.breakFloat);
        Assert.Equal(0f, control.accFloat);
        Assert.Equal(-steering, control.steeringFloat, 4);
    }

    [Fact]
    public void AiTargetWrapsPastTheLastWaypointAndSkipsAMissedOne()
    {
        Play.StartRace(0, 0);
        Play.RunTo(5);
        AICar driver = Ai(0).GetComponent<AICar>();
        int last = WayPoints().Count - 1;
        // Five units past the last waypoint, the target wraps to index 0. Next, 20 units to the
        // side of waypoint 5 and heading along x, the index moves on to 6.
        Pose(Ai(0), WayPoints()[last].transform.position + new Vector3(0, 0, 5), 0, 5);
        Target(driver, last);
        Play.Run("frames 1");
        Assert.Equal(0, driver.pointIndex);
        Assert.Equal(WayPoints()[0].transform.position.z, driver.targetPos.z);

        Pose(Ai(0), WayPoints()[5].transform.position + new Vector3(20, 0, 1), 90, 5);
        Target(driver, 5);
        Play.Run("frames 1");
        Assert.Equal(6, driver.pointIndex);
    }

    [Fact]
    public void NameTagFollowsTheCarOnScreenAndHidesBehindTheCamera()
    {
        // With no RunTo, the tag is checked from the first frames. Placed 20 units ahead of the
        // player, its child shows and its x lies within half the screen width; 20 units behind, it
        // hides.
        GameObject player = Play.StartRace(0, 0);
        Play.Run("frames 1");
        GameObject tag = Ai(0).GetComponent<AICar>().aiUI;
        Pose(Ai(0), player.transform.position + player.transform.forward * 20, 0, 0);
        Play.Run("frames 1");
        Assert.True(tag.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(Mathf.Abs(tag.transform.localPosition.x) < Screen.width / 2f);
        Pose(Ai(0), player.transform.position - player.transform.forward * 20, 0, 0);
        Play.Run("frames 1");
        Assert.False(tag.transform.GetChild(0).gameObject.activeSelf);

        // The player's car carries AICar too, but its own tag stays hidden in the chase view.
        Play.RunTo(5);
        Play.Run("key V down", "frames 1", "key V up", "frames 1");
        Assert.False(player.GetComponent<AICar>().aiUI.transform.GetChild(0).gameObject.activeSelf);
    }
}
