/*
 * Tests for the main menu scene, run through Play. Each test loads "MainMenu", sends player
 * commands that call menu methods, click cards or advance frames, and then checks which objects
 * are active, their scales, their label texts and the singleton state. Car and track data live in
 * the CarManager and TrackManager dictionaries, which persist between tests. The first test clears
 * them so the scene load must refill them. Another test adds a car and removes it again in a
 * finally block. The AssertHighlighted and AssertRebuilt helpers check that only the chosen card
 * is highlighted and that rebuilt grids are spaced evenly.
 */
using System.Globalization;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Hierarchy paths used both by Play.Find and by "call" commands. CarGrid and TrackGrid are
    /// built on Quick, so moving the quick race menu changes all three.
    /// </summary>
    const string Menu = "UIRoot/Menus/MainMenu", Quick = "UIRoot/Menus/QuickRaceMenu";
    const string CarGrid = Quick + "/SelectCarMenu/CarScrollView/ScrollArea/Grid";
    const string TrackGrid = Quick + "/SelectTrackMenu/TrackScrollView/ScrollArea/Grid";

    [Fact]
    public void MenuClosesOpensSwapsAndQuits()
    {
        // Emptying both dictionaries makes the counts asserted after the load depend on this scene
        // load reading the data, not on what an earlier test left behind.
        CarManager.GetInstance().carDic.Clear();
        TrackManager.GetInstance().trackDic.Clear();
        // A device whose locale writes a decimal comma still reads the data file's points.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The old culture is restored in finally, so a failed load cannot leave later tests
        // running under de-DE.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try { Play.Load("MainMenu"); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.False(Play.Find("UIRoot/Loading").activeSelf);
        Assert.Equal(3, CarManager.GetInstance().carDic.Count);
        Assert.Equal(2, TrackManager.GetInstance().trackDic.Count);
        // A fractional value such as 4.8 would be misread if the number were parsed with the comma
        // culture, so this checks the parse as well as the count.
        Assert.Equal(4.8, CarManager.GetInstance().carDic[2].accelerationTime);
        Assert.Equal(2, TrackManager.GetInstance().trackDic[1].level);

        // Twenty frames is enough for the close to finish: the menu is then inactive and squashed
        // to a y scale of zero or less.
        Play.Run("call " + Menu + " CloseMainMenu", "frames 20");
        GameObject menu = Play.Find(Menu);
        Assert.False(menu.activeSelf);
        Assert.True(menu.transform.localScale.y <= 0);

        // After 5 frames the opening is still under way, so the scale lies strictly inside 0..1.
        // After 20 more frames it has settled at exactly 1.
        Play.Run("call " + Menu + " OpenMainMenu", "frames 5");
        Assert.True(menu.activeSelf);
        Assert.InRange(menu.transform.localScale.y, 0.01f, 0.99f);
        Play.Run("frames 20");
        Assert.Equal(1f, menu.transform.localScale.y);

        // QuickRace swaps the menus at once, with no frames run in between.
        Play.Run("call " + Menu + " QuickRace");
        Assert.False(menu.activeSelf);
        Assert.True(Play.Find(Quick).activeSelf);

        // Engine.quit is the flag the test engine sets when the game asks to quit.
        Play.Run("call " + Menu + " Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void OpenMenuAfterCloseGrowsTheQuickRaceMenuFromZero()
    {
        Play.Load("MainMenu");
        // An opening begun during a close, and a close begun during that opening, each end the other.
        Play.Run("call " + Menu + " CloseMainMenu", "frames 10", "call " + Menu + " OpenMainMenu", "frames 2",
            "call " + Menu + " OpenMenuAfterClose QuickRaceMenu", "frames 2");
        // Two frames after OpenMenuAfterClose, the main menu is still closing and the quick race
        // menu has not appeared yet.
        Assert.True(Play.Find(Menu).activeSelf);
        Assert.False(Play.Find(Quick).activeSelf);

        // Six more frames finish the close. The quick race menu then starts from zero scale, is
        // part-grown at this point, and reaches full scale 20 frames later.
        Play.Run("frames 6");
        Assert.False(Play.Find(Menu).activeSelf);
        GameObject quick = Play.Find(Quick);
        Assert.True(quick.activeSelf);
        Assert.InRange(quick.transform.localScale.y, 0.01f, 0.99f);
        Play.Run("frames 20");
        Assert.Equal(1f, quick.transform.localScale.y);
    }

    [Fact]
    public void UnknownMenuNameReopensTheMainMenu()
    {
        Play.Load("MainMenu");
        // "Garage" matches no menu, so once the close ends the main menu opens again. Sixty frames
        // cover both the close and the reopening.
        Play.Run("call " + Menu + " OpenMenuAfterClose Garage", "frames 60");
        Assert.True(Play.Find(Menu).activeSelf);
        Assert.Equal(1f, Play.Find(Menu).transform.localScale.y);
        Assert.False(Play.Find(Quick).activeSelf);
    }

    [Fact]
    public void CarPickerFillsCardsAndMovesTheHighlightOnClick()
    {
        Play.Load("MainMenu");
        Play.Run("call " + Menu + " QuickRace");
        Transform grid = Play.Find(CarGrid).transform;
        // One card per loaded car. Each car's driveForm of 0, 1 or 2 indexes the forms array for
        // the expected label.
        Assert.Equal(3, grid.childCount);
        string[] forms = { "Front-wheel drive", "Rear-wheel drive", "All-wheel drive" };
        for (int i = 0; i < 3; i++)
        {
            // The car is looked up through the card's CarUI id, so this check does not require
            // cards to be ordered by id.
            Car car = CarManager.GetInstance().carDic[grid.GetChild(i).GetComponent<CarUI>().id];
            Assert.Equal(forms[car.driveForm], grid.GetChild(i).Find("DriveFormLabel").GetComponent<UILabel>().text);
            Assert.Equal(car.horsePower + " BHP", grid.GetChild(i).Find("PowerLabel").GetComponent<UILabel>().text);
            Assert.Equal(car.weight + "KG", grid.GetChild(i).Find("WeightLabel").GetComponent<UILabel>().text);
            // The thumbnail sprite name is the car name with "Thum" appended; for example, a car
            // named "Falcon" expects "FalconThum".
            Assert.Equal(car.name + "Thum", grid.GetChild(i).Find("CarThum").GetComponent<UI2DSprite>().sprite2D.name);
        }
        // With no click yet, the first card is the selected one. Its 1.15 scale comes from the
        // tween, so it is compared to 3 decimals.
        AssertHighlighted(grid, 0);
        Assert.Equal(1.15f, grid.GetChild(0).localScale.x, 3);

        // Cards are children of the grid named by their index, so "/1" in the path addresses the
        // second card.
        Play.Run("call " + CarGrid + "/1 OnClick");
        AssertHighlighted(grid, 1);
        Play.Run("call " + CarGrid + "/2 OnClick");
        AssertHighlighted(grid, 2);
        // The last click decides the race car: its id goes into RaceInfo and its index into
        // SelectCarMenu.
        Assert.Equal(grid.GetChild(2).GetComponent<CarUI>().id, RaceInfo.GetInstance().playerCarID);
        Assert.Equal(2, SelectCarMenu.GetInstance().selectedIndex);
        // The card highlighted before the last click is back at scale 1.
        Assert.Equal(1f, grid.GetChild(1).localScale.x);
    }

    /// <summary>
    /// For each card, the Selected child and the scale tween are on exactly when the index matches,
    /// so a single card is highlighted and every other card is plain.
    /// </summary>
    static void AssertHighlighted(Transform grid, int index)
    {
        for (int i = 0; i < grid.childCount; i++)
        {
            Assert.Equal(i == index, grid.GetChild(i).Find("Selected").gameObject.activeSelf);
            Assert.Equal(i == index, grid.GetChild(i).GetComponent<TweenScale>().enabled);
        }
    }

    [Fact]
    public void UnknownDriveFormLeavesThePrefabLabel()
    {
        // The cars are read again from data because an earlier test may have cleared the
        // dictionary. Id 9 is then added with driveForm 7, outside the 0..2 range the labels
        // cover.
        CarManager.GetInstance().ReadCarsXML();
        CarManager.GetInstance().carDic.Add(9, new Car { id = 9, name = "Odd", driveForm = 7 });
        try
        {
            Play.Load("MainMenu");
            Play.Run("call " + Menu + " QuickRace");
            // The fourth card, "/3", belongs to the added car. Its label keeps the prefab text
            // "Drive", because no drive form text matches 7.
            Assert.Equal("Drive", Play.Find(CarGrid + "/3/DriveFormLabel").GetComponent<UILabel>().text);
        }
        finally { CarManager.GetInstance().carDic.Remove(9); }
    }

    [Fact]
    public void TrackPickerFillsCardsAndHighlightsTheClickedOne()
    {
        Play.Load("MainMenu");
        Play.Run("call " + Menu + " QuickRace");
        Transform grid = Play.Find(TrackGrid).transform;
        // One card per track. Only the first card starts with its Selected child shown.
        Assert.Equal(2, grid.childCount);
        for (int i = 0; i < 2; i++)
        {
            Track track = TrackManager.GetInstance().trackDic[grid.GetChild(i).GetComponent<TrackUI>().id];
            Assert.Equal(track.name, grid.GetChild(i).Find("NameLabel").GetComponent<UILabel>().text);
            Assert.Equal(track.name + "Thum", grid.GetChild(i).Find("TrackThum").GetComponent<UI2DSprite>().sprite2D.name);
            Assert.Equal(i == 0, grid.GetChild(i).Find("Selected").gameObject.activeSelf);
        }
        Play.Run("call " + TrackGrid + "/1 OnClick");
        // Clicking a track stores its id in RaceInfo.trackId and scales that card up to the
        // highlight size.
        Assert.Equal(grid.GetChild(1).GetComponent<TrackUI>().id, RaceInfo.GetInstance().trackId);
        Assert.True(grid.GetChild(1).Find("Selected").gameObject.activeSelf);
        Assert.Equal(1.15f, grid.GetChild(1).localScale.x, 3);
        Assert.Equal(1, SelectTrackMenu.GetInstance().selectedIndex);
    }

    [Fact]
    public void OpeningOnePickerFadesTheOtherOutAndRebuildsItsCards()
    {
        Play.Load("MainMenu");
        // The car and track picks are made first, so the rebuilds checked below must keep them.
        // Ten frames into opening the car picker, the track panel is fading out at 0.6 alpha.
        // Thirty frames later it is deactivated.
        Play.Run("call " + Menu + " QuickRace", "call " + CarGrid + "/2 OnClick", "call " + TrackGrid + "/1 OnClick",
            "call " + Quick + "/SelectCarMenu OpenSelectCarMenu", "frames 10");
        Assert.Equal(1f, Play.Find(Quick + "/SelectCarMenu").GetComponent<UIPanel>().alpha);
        GameObject tracks = Play.Find(Quick + "/SelectTrackMenu");
        Assert.Equal(0.6f, tracks.GetComponent<UIPanel>().alpha, 3);
        Play.Run("frames 30");
        Assert.False(tracks.activeSelf);

        // Reopening the track picker hides the car picker. Its two cards are laid out again 300
        // apart, and the earlier click on index 1 is still marked.
        Play.Run("call " + Quick + "/SelectTrackMenu OpenSelectTrackMenu", "frames 40");
        Assert.True(tracks.activeSelf);
        Assert.True(tracks.GetComponent<UIPanel>().alpha >= 1);
        Assert.False(Play.Find(Quick + "/SelectCarMenu").activeSelf);
        AssertRebuilt(Play.Find(TrackGrid).transform, 2, 300, 1);

        Play.Run("call " + Quick + "/SelectCarMenu OpenSelectCarMenu", "frames 40");
        // The car grid rebuilds with 220 between cards and keeps index 2, which was clicked before
        // any picker was switched.
        AssertRebuilt(Play.Find(CarGrid).transform, 3, 220, 2);
        AssertHighlighted(Play.Find(CarGrid).transform, 2);

        // Switching back before a fade ends turns it round; the pickers do not stop half-faded.
        Play.Run("call " + Quick + "/SelectTrackMenu OpenSelectTrackMenu", "frames 5",
            "call " + Quick + "/SelectCarMenu OpenSelectCarMenu", "frames 40");
        Assert.True(Play.Find(Quick + "/SelectCarMenu").GetComponent<UIPanel>().alpha >= 1);
        Assert.False(tracks.activeSelf);
    }

    /// <summary>
    /// Card i must sit at x = i * spacing, compared exactly. For example, with spacing 300 the two
    /// track cards sit at 0 and 300. Only the index given as selected may show its Selected child.
    /// </summary>
    static void AssertRebuilt(Transform grid, int cards, float spacing, int selected)
    {
        Assert.Equal(cards, grid.childCount);
        for (int i = 0; i < cards; i++)
        {
            Assert.Equal(i * spacing, grid.GetChild(i).localPosition.x);
            Assert.Equal(i == selected, grid.GetChild(i).Find("Selected").gameObject.activeSelf);
        }
    }

    [Fact]
    public void BannerShowsAtStartAndIsDestroyedWhenTheSceneIsLeft()
    {
        Play.Load("MainMenu");
        Play.Run("frames 1");
        // Play.Private reads the controller's private bannerView field by reflection, so renaming
        // that field breaks this test.
        var banner = Play.Private<BannerView>(Play.Find("MenuControllers").GetComponent<MainMenuADController>(), "bannerView");
        Assert.True(banner.loaded);
        Assert.True(banner.visible);
        Assert.Equal(AdPosition.TopRight, banner.position);
        // Reloading the scene counts as leaving it. The banner captured before the reload must end
        // up hidden and unloaded.
        Play.Run("load MainMenu");
        Assert.False(banner.visible);
        Assert.False(banner.loaded);
    }

    [Fact]
    public void ScreenWidthIsSavedAndTheControlTypeReadBack()
    {
        // Save and then Reload store the control type before the scene loads, so the scene must
        // read it back from prefs.
        PlayerPrefs.SetInt("controlType", (int)ControlType.Joy);
        PlayerPrefs.Save();
        PlayerPrefs.Reload();
        Play.Load("MainMenu");
        Play.Run("frames 1");
        Assert.Equal((int)ControlType.Joy, GlobalConfigController.GetInstance().globalConfig.controlType);
        Assert.Equal(1920, GlobalConfigController.GetInstance().globalConfig.screenWidth);
        // The prefs are reloaded before being read, so these checks see the stored values and not
        // only the ones held in the config.
        PlayerPrefs.Reload();
        Assert.Equal(1920, PlayerPrefs.GetInt("screenWidth"));
        Assert.Equal((int)ControlType.Joy, PlayerPrefs.GetInt("controlType"));
    }
}
