using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CatalogueTests
{
    [Fact]
    public void ManagersReadTheShippedCarsAndTracks()
    {
        CarManager.GetInstance().ReadCarsXML();
        TrackManager.GetInstance().ReadTracksXML();

        var cars = CarManager.GetInstance().carDic;
        Assert.Equal(new[] { 0, 1, 2 }, cars.Keys);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { cars[0].driveForm, cars[1].driveForm, cars[2].driveForm });
        Assert.Equal("Cars/" + cars[1].name, cars[1].resourcePath);
        Assert.True(cars[2].housePower > 0 && cars[2].weight > 0 && cars[2].accelerationTime > 0);

        var tracks = TrackManager.GetInstance().trackDic;
        Assert.Equal(new[] { 0, 1 }, tracks.Keys);
        Assert.False(string.IsNullOrEmpty(tracks[1].name));
        Assert.Equal(2, tracks[1].level);
    }

    [Fact]
    public void SecondReadLeavesTheCataloguesAsTheyAre()
    {
        CarManager.GetInstance().ReadCarsXML();
        TrackManager.GetInstance().ReadTracksXML();
        Car car = CarManager.GetInstance().carDic[2];
        Track track = TrackManager.GetInstance().trackDic[1];
        CarManager.GetInstance().carDic.Remove(2);
        TrackManager.GetInstance().trackDic.Remove(1);
        try
        {
            CarManager.GetInstance().ReadCarsXML();
            TrackManager.GetInstance().ReadTracksXML();
            Assert.False(CarManager.GetInstance().carDic.ContainsKey(2));
            Assert.False(TrackManager.GetInstance().trackDic.ContainsKey(1));
        }
        finally
        {
            CarManager.GetInstance().carDic[2] = car;
            TrackManager.GetInstance().trackDic[1] = track;
        }
    }
}
