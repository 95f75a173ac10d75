/*
 * Reads the car and track catalogues, removes car 2 and track 1, reads again and checks both stay
 * removed, so a second read does not refill the shared singletons. The finally block restores both
 * entries. The assembly attribute makes xUnit run all test classes one at a time, since they share
 * these singletons and the scene.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CatalogueTests
{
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
