/*
 * Race progress tests cover AI cars lapping and taking places, the player counting waypoints and
 * finishing, the finish and place labels, the wrong-way warning, auto drive, the track map and
 * PointController.PointList. Tests that set RaceInfo lapNumber to 1 before StartRace end the race
 * after one lap. The player is moved by writing its transform and then running a frame, and UI is
 * read through Play.Find paths under UIRoot.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LapTests
{
    static List<GameObject> WayPoints() { return Object.FindObjectOfType<WayPointController>().wayPointList; }

    [Fact]
    public void AiCarsLapTheTrackAndTakePlacesWhileThePlayerStands()
    {
        RaceInfo.GetInstance().lapNumber = 1;
        GameObject player = Play.StartRace(0, 0);
        List<GameObject> ais = RaceController.getInstance().aicarList;
        Transform uiRoot = Object.FindObjectOfType<UIRoot>().transform;
        foreach (GameObject ai in ais)
        {
            AICar driver = ai.GetComponent<AICar>();
            // Each AI's name tag hangs under UIRoot, shows aiDriverName, and has its
            // CameraUIPosition pointed at that car's transform.
            Assert.Same(uiRoot, driver.aiUI.transform.parent);
            Assert.Equal(driver.aiDriverName, driver.aiUI.transform.Find("AINameLabel").GetComponent<UILabel>().text);
            Assert.Same(ai.transform, driver.aiUI.GetComponent<CameraUIPosition>().trans);
        }
        var seen = new HashSet<int>();
        // Runs up to 3000 frames, stopping once AI 0 has held every waypoint index; the next loop
        // runs up to 1500 more until no AI has pos 0.
        for (int frame = 0; frame < 3000 && seen.Count < WayPoints().Count; frame++)
        {
            Play.Run("frames 1");
            seen.Add(ais[0].GetComponent<AICar>().pointIndex);
        }
        Assert.Equal(WayPoints().Count, seen.Count);
        for (int frame = 0; frame < 1500 && ais.Exists(a => a.GetComponent<LapInfo>().pos == 0); frame++) Play.Run("frames 1");

        var places = new List<int>();
        foreach (GameObject ai in ais)
        {
            Assert.Equal(1, ai.GetComponent<LapInfo>().lap);
            places.Add(ai.GetComponent<LapInfo>().pos);
        }
        places.Sort();
        // With one lap, the three AIs take places 1 to 3. The standing player reads 4 of 4 once
        // the label refreshes, and the finish screen stays hidden.
        Assert.Equal(new[] { 1, 2, 3 }, places);
        Play.Run("frames 150");
        Assert.Equal("Pos:4/4", Play.Find("UIRoot/LapInfo/Pos/PosLabel").GetComponent<UILabel>().text);
        Assert.False(Play.Find("UIRoot/FinishUI").activeSelf);
    }

    [Fact]
    public void PlayerCountsWaypointsAndFinishesWithItsPlace()
    {
        RaceInfo.GetInstance().lapNumber = 1;
        GameObject player = Play.StartRace(0, 0);
        LapInfo lap = player.GetComponent<LapInfo>();
        RaceController.getInstance().GetNextPos();
        List<GameObject> points = WayPoints();
        // Jumping straight to waypoint 2 is not counted. Only visiting the points in order, here 5
        // units to the side of each, raises currentPointNumber to that index.
        player.transform.position = points[2].transform.position;
        Play.Run("frames 1");
        Assert.Equal(0, lap.currentPointNumber);
        for (int i = 1; i < points.Count; i++)
        {
            player.transform.position = points[i].transform.position + Vector3.right * 5;
            Play.Run("frames 1");
            Assert.Equal(i, lap.currentPointNumber);
        }
        Assert.Equal(0, lap.lap);
        // Reaching waypoint 0 after the last one completes lap 1 and ends this one-lap race. The
        // finish label shows place 2 wrapped in a colour code and a closing [-].
        player.transform.position = points[0].transform.position;
        Play.Run("frames 1");
        Assert.Equal(1, lap.lap);
        Assert.Equal(2, lap.pos);
        Assert.True(Play.Find("UIRoot/FinishUI").activeSelf);
        Assert.Equal("[aaaaaa]2nd[-]", Play.Find("UIRoot/FinishUI/PosLabel").GetComponent<UILabel>().text);
    }

    /// <summary>
    /// Pos 0 leaves the finish label empty, while places 1, 3 and 4 each carry their own colour
    /// code. Finished also sets isFinished.
    /// </summary>
    [Theory]
    [InlineData(0, "")]
    [InlineData(1, "[ffff00]1st[-]")]
    [InlineData(3, "[ff8800]3rd[-]")]
    [InlineData(4, "[444444]4th[-]")]
    public void FinishLabelNamesThePlace(int pos, string text)
    {
        GameObject player = Play.StartRace(0, 0);
        player.GetComponent<LapInfo>().pos = pos;
        RaceController.getInstance().Finished();
        Assert.Equal(text, Play.Find("UIRoot/FinishUI/PosLabel").GetComponent<UILabel>().text);
        Assert.True(RaceController.getInstance().isFinished);
    }

    [Fact]
    public void PlaceLabelComesUpEveryThreeSecondsAndATieLeavesThePlayerBehind()
    {
        GameObject player = Play.StartRace(0, 0);
        UILabel label = Play.Find("UIRoot/LapInfo/Pos/PosLabel").GetComponent<UILabel>();
        List<GameObject> ais = RaceController.getInstance().aicarList;
        // After 150 frames the laps are raised. Two frames later the label still reads 4/4; only
        // after 150 more does it read 2/4, with the player level with AI 0.
        Play.Run("frames 150");
        player.GetComponent<LapInfo>().lap = 1;
        ais[0].GetComponent<LapInfo>().lap = 1;
        Play.Run("frames 2");
        Assert.Equal("Pos:4/4", label.text);
        Play.Run("frames 150");
        Assert.Equal("Pos:2/4", label.text);
        // GetPlayerPos is called directly here. With AI 0 back on lap 0 the player leads. AI 1 on
        // lap 1 at point 3, level with the player, puts the player second, so a tie goes against
        // the player.
        ais[0].GetComponent<LapInfo>().lap = 0;
        Assert.Equal(1, RaceController.getInstance().GetPlayerPos());
        ais[0].GetComponent<LapInfo>().currentPointNumber = 0;
        player.GetComponent<LapInfo>().currentPointNumber = 3;
        ais[1].GetComponent<LapInfo>().lap = 1;
        ais[1].GetComponent<LapInfo>().currentPointNumber = 3;
        Assert.Equal(2, RaceController.getInstance().GetPlayerPos());
    }

    [Fact]
    public void WrongWayLabelShowsWhileThePlayerHeadsBack()
    {
        GameObject player = Play.StartRace(0, 0);
        UILabel warning = Play.Find("UIRoot/WrongWayWarning").GetComponent<UILabel>();
        Play.Run("frames 1");
        Assert.False(warning.enabled);
        // Yaw 150 lights the warning, and yaw 60 clears it again.
        player.transform.eulerAngles = new Vector3(0, 150, 0);
        Play.Run("frames 1");
        Assert.True(warning.enabled);
        player.transform.eulerAngles = new Vector3(0, 60, 0);
        Play.Run("frames 1");
        Assert.False(warning.enabled);
    }

    [Fact]
    public void AutoDriveLetsTheAiDriveThePlayerAndHandsTheKeysBack()
    {
        GameObject player = Play.StartRace(0, 0);
        CarControl control = player.GetComponent<CarControl>();
        Play.RunTo(5);
        // SwitchAutoDrive runs through Play's call command. The finally block calls it again, so
        // the player gets control back even when an assertion fails.
        Play.Run("call MenuController SwitchAutoDrive");
        try
        {
            Play.Run("frames 400");
            // After 400 frames AICar drives the player past waypoint 1 and above speed 30, and the
            // speed label shows realSpeed rounded.
            Assert.True(player.GetComponent<AICar>().enabled && control.isAI);
            Assert.True(player.GetComponent<AICar>().pointIndex >= 2);
            Assert.True(player.GetComponent<CarMotor>().realSpeed > 30);
            Assert.Equal(Mathf.RoundToInt(player.GetComponent<CarMotor>().realSpeed).ToString(),
                Play.Find("UIRoot/CarInfo/SpeedMeter/SpeedLabel/Value").GetComponent<UILabel>().text);
        }
        finally { Play.Run("call MenuController SwitchAutoDrive"); }
        Play.Run("frames 1");
        // Once switched back, AICar and isAI are off and keyboard control is on; holding W for
        // five frames gives full throttle.
        Assert.False(player.GetComponent<AICar>().enabled || control.isAI);
        Assert.True(control.keyboardControl);
        Play.Run("key W down", "frames 5");
        Assert.Equal(1, control.accFloat);
    }

    [Fact]
    public void TrackMapIsAClosedLineAndMarkersLieOnTheGround()
    {
        Play.StartRace(0, 0);
        int count = WayPoints().Count;
        LineRenderer line = Play.Find("Map").GetComponent<LineRenderer>();
        Assert.Equal(15, line.gameObject.layer);
        // With count waypoints the map line holds (count-1)*10+2 positions; for 8 waypoints that
        // is 72. The last position repeats the first to close the loop, and the one before it is
        // the last waypoint. The line sits on layer 15 with the TrackMapObj material.
        Assert.Equal((count - 1) * 10 + 2, line.positions.Length);
        Assert.Equal(line.positions[0], line.positions[line.positions.Length - 1]);
        Assert.Equal(WayPoints()[count - 1].transform.position, line.positions[line.positions.Length - 2]);
        Assert.Equal("TrackMapObj", line.material.name);
        // RaceLines holds 20 markers per waypoint plus one. Marker 7 lies at height -0.45, and
        // marker 20, the first of the second group, lies at waypoint 1's z.
        Transform markers = Play.Find("RaceLines").transform;
        Assert.Equal(count * 20 + 1, markers.childCount);
        Assert.Equal(-0.45f, markers.GetChild(7).position.y, 3);
        Assert.Equal(WayPoints()[1].transform.position.z, markers.GetChild(20).position.z, 3);
    }

    [Fact]
    public void PointListRunsThroughEveryPointFromFirstToLast()
    {
        var path = new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(10, 0, 20), new Vector3(20, 0, 20) };
        // Four points with 4 steps per segment give (4-1)*4+1 = 13 points, and every fourth one
        // (0, 4, 8, 12) is an input. Point 6 falls between (0,0,10) and (10,0,20), with x above 0
        // and z between 10 and 20.
        Vector3[] points = PointController.PointList(path, 4);
        Assert.Equal(13, points.Length);
        Assert.Equal(path[0], points[0]);
        Assert.Equal(path[1], points[4]);
        Assert.Equal(path[2], points[8]);
        Assert.Equal(path[3], points[12]);
        Assert.True(points[6].x > 0 && points[6].z > 10 && points[6].z < 20);
    }
}
