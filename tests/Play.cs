using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>Drives the game as the player program does: load a scene, then run its commands.</summary>
static class Play
{
    public static readonly StringWriter output = new StringWriter();

    public static void Load(string scene)
    {
        Console.SetError(TextWriter.Null);
        Engine.Reset();
        UnityEngine.Random.InitState(7);
        Engine.LoadScene(scene);
    }

    public static void Run(params string[] lines)
    {
        foreach (string line in lines) Player.Execute(line, output);
    }

    public static GameObject Find(string path) { return Engine.Find(path); }

    public static T Private<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }
}
