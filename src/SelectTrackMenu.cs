/*
 * Runs the track selection panel as a single instance that fades its UIPanel in or out at 2 alpha
 * per second in Update. Opening it asks the car menu to close, so the two panels take turns.
 * selectedIndex is read by TrackScrollView to pick the highlighted card.
 */
using UnityEngine;

public class SelectTrackMenu : MonoBehaviour {
 //singleton
    private static SelectTrackMenu instance;
    private bool isClosing = false;
    private bool isOpening = false;

    public int selectedIndex = 0;

    void Awake(){
        instance = this;    
    }

    public static SelectTrackMenu GetInstance(){
        return instance;
    }

    void Update(){
        //關閉動畫
        if(isClosing){
            if(this.GetComponent<UIPanel>().alpha > 0){
                this.GetComponent<UIPanel>().alpha-= 2* Time.deltaTime;
            }
            else{
                gameObject.SetActive(false);
                isClosing = false;
            }
        }

        //開啟動畫
        if(isOpening){
            gameObject.SetActive(true);
            // Fading from 0 to 1 takes about half a second, and the flag clears on the first frame
            // alpha reaches 1.
            if(this.GetComponent<UIPanel>().alpha < 1){
                this.GetComponent<UIPanel>().alpha+= 2*Time.deltaTime;
            }
            else{
                transform.localScale = Vector3.one;
                isOpening = false;
            }
        }
    }

    public void CloseSelectTrackMenu(){
        isClosing = true;
        isOpening = false;
    }

    public void OpenSelectTrackMenu(){
        gameObject.SetActive(true);
        // SelectCarMenu must have woken first, since GetInstance returns null before its Awake.
        SelectCarMenu.GetInstance().CloseSelectCarMenu();
        isOpening = true;
        isClosing = false;
    }
}
