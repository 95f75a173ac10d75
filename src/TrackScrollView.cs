/*
 * Builds one card per track in TrackManager's track dictionary, setting its name label, thumbnail
 * and TrackUI index and id, and lays the cards out in a grid. The grid is rebuilt on every enable,
 * after Awake has found the grid and loaded the card prefab. Each rebuild clears old cards, adds
 * new ones in dictionary enumeration order, then highlights the card at SelectTrackMenu's
 * selectedIndex. Unlike the car cards, no scale tween is switched.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackScrollView : MonoBehaviour {
    public GameObject trackGrid;
    private GameObject trackUIPrefab;

    void Awake(){
        // The grid is taken as the first child of this object's first child, so that child order
        // in the hierarchy must be kept.
        trackGrid = transform.GetChild(0).GetChild(0).gameObject;
        trackUIPrefab = Resources.Load<GameObject>("UIPrefab/TrackUI");
    }

    void OnEnable(){
        RefreshAllTrackUI();
    }

    /// <summary>
    /// An index outside 0 to childCount-1 matches no card, so every card stays unselected at normal
    /// size; the chosen one is drawn 1.15 times larger.
    /// </summary>
    public void SelectTrack(int index){
        for(int i=0;i<trackGrid.transform.childCount;i++){
            if(i==index){
                trackGrid.transform.GetChild(i).localScale = Vector3.one*1.15f;
                trackGrid.transform.GetChild(i).FindChild("Selected").gameObject.SetActive(true);
            }
            else{
                trackGrid.transform.GetChild(i).localScale = Vector3.one;
                trackGrid.transform.GetChild(i).FindChild("Selected").gameObject.SetActive(false);
            }
        }

    }

    public void RefreshAllTrackUI(){
        CleanGrid();

        int trackCount = 0;
        foreach( KeyValuePair<int, Track> kvp in TrackManager.GetInstance().trackDic) {
            GameObject newTrackUI = Instantiate(trackUIPrefab,Vector3.zero,transform.rotation) as GameObject;
            newTrackUI.transform.parent = trackGrid.transform;
            // After parenting, the local scale is reset to one so the card is not scaled by the
            // grid.
            newTrackUI.transform.localScale = Vector3.one;

            //設定該UI 厚
            newTrackUI.transform.FindChild("NameLabel")
                .gameObject.GetComponent<UILabel>().text = kvp.Value.name;
            // The sprite path is the track name plus "Thum" under TrackThum; a missing sprite
            // makes Load return null.
            Sprite sp = Resources.Load<Sprite>("TrackThum/"+kvp.Value.name+"Thum");
            newTrackUI.transform.FindChild("TrackThum")
                .gameObject.GetComponent<UI2DSprite>().sprite2D = sp;

            //告訴賽道他的 index和id都是多少
            newTrackUI.GetComponent<TrackUI>().index = trackCount;
            newTrackUI.GetComponent<TrackUI>().id = kvp.Value.id;

            newTrackUI.transform.FindChild("Selected").gameObject.SetActive(false);

            trackCount++;
        }

        trackGrid.GetComponent<UIGrid>().Reposition();
        // New cards start unselected, so the saved selection is applied again after the grid is
        // laid out.
        SelectTrack(SelectTrackMenu.GetInstance().selectedIndex);
    }

    public void CleanGrid(){
        // Destroy is deferred, so iterating by childCount visits every old child once; the old
        // cards are then taken out of the grid.
        for(int i=0;i<trackGrid.transform.childCount;i++){
            Destroy(trackGrid.transform.GetChild(i).gameObject);
        }
        trackGrid.transform.DetachChildren();
    }
}
