using UnityEngine;

/// <summary>
/// One card of the car picker; a click makes its car the player's.
/// </summary>
public class CarUI : MonoBehaviour {
    public int index;
    public int id;

    void OnClick(){
        RaceInfo.GetInstance().playerCarID = id;
        SelectCarMenu.GetInstance().selectedIndex = index;
        FindObjectOfType<CarScrollView>().SelectCar(index);
    }
}
