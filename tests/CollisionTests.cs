/*
 * Collision tests place AI cars with Hold, which sets position, freezes all Rigidbody constraints
 * and sets a velocity. They then run frames and read the effects: plays and lastClip on the car's
 * OtherAudio source, the count of spark children, body mesh vertices, roll angle and Rigidbody
 * velocity. Hit pushes Ai(1) sideways into Ai(0), which is held at x = 0, z = 60.
 */
using UnityEngine;
using Xunit;

public class CollisionTests
{
    static GameObject Ai(int index) { return RaceController.getInstance().aicarList[index]; }

    static void Hold(GameObject car, Vector3 position, Vector3 velocity)
    {
        car.transform.position = position;
        car.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        car.GetComponent<Rigidbody>().velocity = velocity;
    }

    /// <summary>
    /// The car's crash sounds are read from this child source, through its plays count and
    /// lastClip.
    /// </summary>
    static AudioSource Other(GameObject car) { return car.transform.Find("AudioSources/OtherAudio").GetComponent<AudioSource>(); }

    static int Sparks(GameObject car)
    {
        int n = 0;
        // Counts only direct children named Sparks(Clone), the name Unity gives an Instantiate
        // copy of an object named Sparks.
        for (int i = 0; i < car.transform.childCount; i++) if (car.transform.GetChild(i).name == "Sparks(Clone)") n++;
        return n;
    }

    /// <summary>Side-by-side cars: the second one is moved into the first at the given speed.</summary>
    static void Hit(float speed)
    {
        Hold(Ai(1), new Vector3(2.5f, 0, 60), Vector3.zero);
        Play.Run("frames 1");
        // The first frame leaves the pair 2.5 apart in x. This second step moves Ai(1) to 1.7 with
        // velocity -speed in x, so the contact comes at a chosen speed.
        Hold(Ai(1), new Vector3(1.7f, 0, 60), new Vector3(-speed, 0, 0));
        Play.Run("frames 1");
    }

    [Fact]
    public void CarHitPlaysTheCrashByImpactAndThrowsSparksAtMostEveryFifthOfASecond()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 30");
        Hold(Ai(0), new Vector3(0, 0, 60), Vector3.zero);
        int plays = Other(Ai(0)).plays;
        // A hit at speed 30 plays crash once at volume 0.6 and leaves one spark child. A second
        // hit two frames later plays again but adds no spark; one after ten more frames adds the
        // second.
        Hit(30);
        Assert.Equal(plays + 1, Other(Ai(0)).plays);
        Assert.Same(Ai(0).GetComponent<CarMotor>().crash, Other(Ai(0)).lastClip);
        Assert.Equal(0.6f, Other(Ai(0)).volume, 3);
        Assert.Equal(1, Sparks(Ai(0)));
        Hit(30);
        Assert.Equal(plays + 2, Other(Ai(0)).plays);
        Assert.Equal(1, Sparks(Ai(0)));
        Play.Run("frames 10");
        Hit(30);
        Assert.Equal(2, Sparks(Ai(0)));
    }

    [Fact]
    public void BodyTriggerOnAWallPlaysTheCrashAtMostEveryHalfSecond()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 30");
        GameObject car = Ai(0);
        // Per the test name, x = -11 puts the body on the wall and x = -10 takes it off. A
        // re-entry 6 frames after the first play is not played, one 32 frames after is, and a wall
        // hit plays at volume 1.
        Hold(car, new Vector3(-11f, 0, 60), Vector3.zero);
        int plays = Other(car).plays;
        Play.Run("frames 1");
        Assert.Equal(plays + 1, Other(car).plays);
        Assert.Equal(1f, Other(car).volume);
        Hold(car, new Vector3(-10f, 0, 60), Vector3.zero);
        Play.Run("frames 5");
        Hold(car, new Vector3(-11f, 0, 60), Vector3.zero);
        Play.Run("frames 1");
        Assert.Equal(plays + 1, Other(car).plays);
        Hold(car, new Vector3(-10f, 0, 60), Vector3.zero);
        Play.Run("frames 25");
        Hold(car, new Vector3(-11f, 0, 60), Vector3.zero);
        Play.Run("frames 1");
        Assert.Equal(plays + 2, Other(car).plays);
    }

    [Fact]
    public void HardHitDentsTheBodyNearTheContactWithinItsCaps()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 30");
        Hold(Ai(0), new Vector3(0, 0, 60), Vector3.zero);
        Mesh mesh = Ai(0).transform.Find("MainBody/Body").GetComponent<MeshFilter>().mesh;
        Vector3[] before = (Vector3[])mesh.vertices.Clone();
        // A hit at speed 9 changes no vertex. At speed 100, each vertex at distance d < 0.8 from
        // (0.85, 0.5, 0), in mesh coordinates, moves toward the mesh origin by 0.15 * (1 - d/0.8).
        // A vertex at d = 0.4 moves 0.075.
        Hit(9);
        Assert.Equal(before, mesh.vertices);

        Hit(100);
        var contact = new Vector3(0.85f, 0.5f, 0);
        for (int i = 0; i < before.Length; i++)
        {
            float distance = (before[i] - contact).magnitude;
            Vector3 expected = distance < 0.8f ? before[i] - before[i].normalized * 0.15f * (1 - distance / 0.8f) : before[i];
            Assert.Equal(expected, mesh.vertices[i]);
        }
        Assert.NotEqual(before, mesh.vertices);
    }

    [Fact]
    public void CarStuckInAWallForThreeSecondsIsTurnedUpright()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 30");
        GameObject car = Ai(0);
        Hold(car, new Vector3(-11f, 0, 60), Vector3.zero);
        car.transform.eulerAngles = new Vector3(0, 0, 30);
        // After 145 frames against the wall the 30 degree roll remains; ten frames later it is 0,
        // to two decimals.
        Play.Run("frames 145");
        Assert.Equal(30f, car.transform.eulerAngles.z, 2);
        Play.Run("frames 10");
        Assert.Equal(0f, car.transform.eulerAngles.z, 2);
    }

    [Fact]
    public void AntiRollBarAndDownforcePushTheBody()
    {
        Play.StartRace(0, 0);
        Play.Run("frames 30");
        GameObject car = Ai(0);
        CarMotor motor = car.GetComponent<CarMotor>();
        Rigidbody body = car.GetComponent<Rigidbody>();
        // The motor is disabled, the front right wheel is switched off and distanceLF is 0.1. The
        // test then expects one frame's vertical velocity to be -(0.1 * antiRoll + downForce *
        // 100) / mass * fixedDeltaTime, with z left at 10.
        motor.enabled = false;
        motor.distanceLF = 0.1f;
        motor.FrontRightWheel.gameObject.SetActive(false);
        Hold(car, new Vector3(0, 0, 60), new Vector3(0, 0, 10));
        Play.Run("frames 1");
        float push = 0.1f * car.GetComponent<AntiRollBar>().antiRoll + car.GetComponent<AirDownForce>().downForce * 100;
        Assert.Equal(-push / body.mass * Time.fixedDeltaTime, body.velocity.y, 4);
        Assert.Equal(10f, body.velocity.z, 4);
    }
}
