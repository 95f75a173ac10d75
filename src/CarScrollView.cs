/*
 * Builds one card per car in CarManager's car dictionary, fills its labels, thumbnail and CarUI
 * index and id, and lays the cards out in a grid. The grid is rebuilt on every enable, so Awake
 * must first find the grid and load the card prefab. Each rebuild clears the old cards, adds new
 * ones in dictionary enumeration order, then highlights the card at SelectCarMenu's selectedIndex
 * through SelectCar. A card's position in the grid is the index SelectCar matches against.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarScrollView : MonoBehaviour {
    public GameObject carGrid;
    private GameObject carUIPrefab;

    void Awake(){
        // The grid is taken as the first child of this object's first child, so that child order
        // in the hierarchy must be kept.
        carGrid = transform.GetChild(0).GetChild(0).gameObject;
        carUIPrefab = Resources.Load<GameObject>("UIPrefab/CarUI");
    }

    void OnEnable(){
        RefreshAllCarUI();
    }

    /// <summary>
    /// An index outside 0 to childCount-1, such as -1, matches no card, so every card ends up
    /// unselected at normal size.
    /// </summary>
    public void SelectCar(int index){
        for(int i=0;i<carGrid.transform.childCount;i++){
            if(i==index){
                carGrid.transform.GetChild(i).localScale = Vector3.one*1.15f;
                carGrid.transform.GetChild(i).FindChild("Selected").gameObject.SetActive(true);

                //開始有縮放特效
                carGrid.transform.GetChild(i).gameObject.GetComponent<TweenScale>().enabled = true;
            }
            else{
                carGrid.transform.GetChild(i).localScale = Vector3.one;
                carGrid.transform.GetChild(i).FindChild("Selected").gameObject.SetActive(false);

                //關閉縮放特效
                carGrid.transform.GetChild(i).gameObject.GetComponent<TweenScale>().enabled = false;
            }
        }

    }

    public void RefreshAllCarUI(){
        CleanGrid();

        int carCount = 0;
        foreach( KeyValuePair<int, Car> kvp in CarManager.GetInstance().carDic) {
            GameObject newCarUI = Instantiate(carUIPrefab,Vector3.zero,transform.rotation) as GameObject;
            // After parenting, the local scale is reset to one so the card is not shrunk or
            // stretched by the grid's own scale.
            newCarUI.transform.parent = carGrid.transform;
            newCarUI.transform.localScale = Vector3.one;

            //設定該UI 厚
            int type = kvp.Value.driveForm;
            // A driveForm other than 0, 1 or 2 leaves the label with whatever text the prefab
            // holds.
            switch(type){
                case 0:
                    newCarUI.transform.FindChild("DriveFormLabel")
                        .gameObject.GetComponent<UILabel>().text = "Front-wheel drive";
                    break;
                case 1:
                    newCarUI.transform.FindChild("DriveFormLabel")
                        .gameObject.GetComponent<UILabel>().text = "Rear-wheel drive";
                    break;
                case 2:
                    newCarUI.transform.FindChild("DriveFormLabel")
                        .gameObject.GetComponent<UILabel>().text = "All-wheel drive";
                    break;
            }
            // For example, horsePower 300 shows "300 BHP" and weight 1200 shows "1200KG", with no
            // space before KG.
            newCarUI.transform.FindChild("PowerLabel")
                .gameObject.GetComponent<UILabel>().text = ""+kvp.Value.horsePower+" BHP";
            newCarUI.transform.FindChild("WeightLabel")
                .gameObject.GetComponent<UILabel>().text = ""+kvp.Value.weight+"KG";
            // The sprite path is the car name plus "Thum" under CarThum; if no such sprite exists,
            // Load returns null and the card has no picture.
            Sprite sp = Resources.Load<Sprite>("CarThum/"+kvp.Value.name+"Thum");
            newCarUI.transform.FindChild("CarThum")
                .gameObject.GetComponent<UI2DSprite>().sprite2D = sp;

            //告訴車子他的 index和id都是多少
            newCarUI.GetComponent<CarUI>().index = carCount;
            newCarUI.GetComponent<CarUI>().id = kvp.Value.id;

            //關掉縮放特效
            newCarUI.GetComponent<TweenScale>().enabled = false;
            newCarUI.transform.FindChild("Selected").gameObject.SetActive(false);

            carCount++;
        }

        // Reposition runs once, after every card is parented, so the grid lays out the full new
        // set.
        carGrid.GetComponent<UIGrid>().Reposition();
        // New cards all start unselected, so the saved selection is applied again after each
        // rebuild.
        SelectCar(SelectCarMenu.GetInstance().selectedIndex);
    }

    public void CleanGrid(){
        // Destroy does not remove children immediately, so iterating by childCount visits every
        // child once; the old cards are then taken out of the grid so they hold no grid places.
        for(int i=0;i<carGrid.transform.childCount;i++){
            Destroy(carGrid.transform.GetChild(i).gameObject);
        }
        carGrid.transform.DetachChildren();
    }
}
