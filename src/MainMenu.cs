/*
 * Runs the main menu as a single instance that loads car and track data on wake and animates
 * itself open or closed by scaling its height. Update checks three flags each frame: closing
 * shrinks the height at 4 units per second, opening grows it, and openLater starts a pending menu
 * once closing has ended. OpenMenuAfterClose is how another menu is shown after this one has
 * finished closing. QuickRace switches at once, with no animation.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour {
    private static MainMenu instance;
    private bool isClosing = false;
    private bool isOpening = false;

    private bool openLater = false;
    private string openMenuName;

    void Awake(){
        // Whichever instance wakes last is returned by GetInstance; before any Awake it returns
        // null.
        instance = this;

        // Cars and tracks are read before any picker is shown; the Loading overlay is hidden once this menu
        // wakes.
        CarManager.GetInstance().ReadCarsXML();
        TrackManager.GetInstance().ReadTracksXML();
        FindObjectOfType<UIRoot>().transform.FindChild("Loading").gameObject.SetActive(false);
    }
    public static MainMenu GetInstance(){
        return instance;
    }

    void Update(){
        //關閉動畫
        if(isClosing){
            // At 4 per second, closing from full height takes about a quarter second, and the last
            // step may take the height slightly below zero before the object is deactivated.
            if(transform.localScale.y > 0){
                transform.localScale = new Vector3(
                    1,
                    transform.localScale.y - 4 * Time.deltaTime,
                    1
                );
            }
            else{
                gameObject.SetActive(false);
                isClosing = false;
            }
        }

        //開啟動畫
        if(isOpening){
            gameObject.SetActive(true);
            if(transform.localScale.y < 1){
                transform.localScale = new Vector3(
                    1,
                    transform.localScale.y + 4 * Time.deltaTime,
                    1
                );
            }
            else{
                // Growth overshoots past 1 on the final frame, so the scale is snapped to exactly
                // one.
                transform.localScale = Vector3.one;
                isOpening = false;
            }
        }

        //關閉動畫結束後, 打開下個目標menu
        if(!isClosing && openLater){
            // This runs on the same frame the close animation clears isClosing, and clearing
            // openLater inside makes it run once.
            OpenMenuByName();
        }
    }

    public void CloseMainMenu(){
        isClosing = true;
        isOpening = false;
    }

    public void OpenMainMenu(){
        gameObject.SetActive(true);
        isOpening = true;
        isClosing = false;
    }

    /// <summary>
    /// Neither animation flag is changed; the switch is immediate.
    /// </summary>
    public void QuickRace(){
        gameObject.SetActive(false);
        QuickRaceMenu.GetInstance().gameObject.SetActive(true);
    }

    public void Quit(){
        Application.Quit();
    }

    /// <summary>
    /// Only "QuickRaceMenu" is recognised by OpenMenuByName; any other name reopens this menu after
    /// it closes.
    /// </summary>
    public void OpenMenuAfterClose(string MenuName){
        isClosing = true;
        isOpening = false;
        openLater = true;
        openMenuName = MenuName;
    }

    private void OpenMenuByName(){
        openLater = false;
        switch(openMenuName){
            case "QuickRaceMenu":
                // The sibling starts flat, with height zero, so its own opening animation grows
                // from nothing.
                transform.parent.FindChild("QuickRaceMenu").localScale = new Vector3(1,0,1);
                transform.parent.FindChild("QuickRaceMenu").gameObject.SetActive(true);
                transform.parent.FindChild("QuickRaceMenu").gameObject.GetComponent<QuickRaceMenu>().OpenQuickRaceMenu();
                break;
            default:
                OpenMainMenu();
                break;
        }
    }
}
