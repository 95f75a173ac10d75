using UnityEngine;

/// <summary>
/// Quick race menu: starts hidden, grows open at 4 scale units per second like MainMenu, and starts
/// the race.
/// </summary>
public class QuickRaceMenu : MonoBehaviour {
    private static QuickRaceMenu instance;
    private bool isOpening = false;

    void Awake(){
        instance = this;
        gameObject.SetActive(false);
    }

    public static QuickRaceMenu GetInstance(){
        return instance;
    }

    void Update(){
        //開啟動畫
        if(isOpening){
            if(transform.localScale.y < 1){
                transform.localScale = new Vector3(
                    1,
                    transform.localScale.y + 4 * Time.deltaTime,
                    1
                );
            }
            else{
                transform.localScale = Vector3.one;
                isOpening = false;
            }
        }
    }

    public void OpenQuickRaceMenu(){
        gameObject.SetActive(true);
        isOpening = true;
    }

    public void StartRace(){
        Application.LoadLevel("Race");
    }
}
