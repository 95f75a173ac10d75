using UnityEngine;

/// <summary>
/// One card of the track picker; a click makes its track the race's.
/// </summary>
public class TrackUI : MonoBehaviour {
    public int index;
    public int id;

    void OnClick(){
        RaceInfo.GetInstance().trackId = id;
        SelectTrackMenu.GetInstance().selectedIndex = index;
        FindObjectOfType<TrackScrollView>().SelectTrack(index);
    }
}
