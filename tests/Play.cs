using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Drives the game as the player program does: load a scene, then run its commands.</summary>
static class Play
{
    public static void Load(string scene)
    {
        Console.SetError(TextWriter.Null);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        Engine.LoadScene(scene);
        CheckErrors();
    }

    /// <summary>Runs player commands; a refused command or a logged script error fails the test.</summary>
    public static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            var answer = new StringWriter();
            Player.Execute(line, answer);
            string text = answer.ToString();
            Assert.False(text.Contains("no object at") || text.Contains("bad command") || text.Contains("unknown command"), line + ": " + text);
            CheckErrors();
        }
    }

    static void CheckErrors()
    {
        Assert.Empty(Engine.errors);
    }

    public static GameObject Find(string path) { return Engine.Find(path); }

    /// <summary>Picks a car and a track in the main menu and starts the race, as a player does.</summary>
    public static GameObject StartRace(int carIndex, int trackIndex)
    {
        const string pickers = "UIRoot/Menus/QuickRaceMenu/";
        Load("MainMenu");
        Run("frames 1", "call UIRoot/Menus/MainMenu QuickRace",
            "call " + pickers + "SelectCarMenu/CarScrollView/ScrollArea/Grid/" + carIndex + " OnClick",
            "call " + pickers + "SelectTrackMenu/TrackScrollView/ScrollArea/Grid/" + trackIndex + " OnClick",
            "call UIRoot/Menus/QuickRaceMenu StartRace", "frames 2");
        return GameObject.FindGameObjectWithTag("Player");
    }

    /// <summary>Runs frames until the given time after the countdown began.</summary>
    public static void RunTo(float secondsAfterCountdown)
    {
        float end = RaceController.getInstance().CountBeginTime + secondsAfterCountdown;
        while (Time.time < end - 0.001f) Engine.Frame();
        CheckErrors();
    }

    public static T Private<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
