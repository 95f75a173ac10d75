// Stand-in for the Unity host program: loads a scene, then feeds frames, keys, tilt and button clicks from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Player
{
    public static int Main(string[] args)
    {
        Engine.Reset();
        Engine.LoadScene(args.Length > 0 ? args[0] : "MainMenu");
        string line;
        while (!Engine.quit && (line = Console.In.ReadLine()) != null) Execute(line, Console.Out);
        return 0;
    }

    /// <summary>Runs one command line; an unknown command or path is reported on output.</summary>
    public static void Execute(string line, TextWriter output)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        try { Run(words, output); }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            output.WriteLine("bad command: " + line.Trim());
        }
    }

    static void Run(string[] words, TextWriter output)
    {
        switch (words[0])
        {
            case "frames":
                int n = words.Length > 1 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1;
                for (int i = 0; i < n && !Engine.quit; i++) Engine.Frame();
                break;
            case "key":
                Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words.Length < 3 || words[2] == "down");
                break;
            case "tilt":
                Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0);
                break;
            case "call":
                GameObject target = Engine.Find(words[1]);
                if (target == null) output.WriteLine("no object at " + words[1]);
                else target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words, 3, words.Length - 3) : null);
                break;
            case "show":
                GameObject shown = Engine.Find(words[1]);
                if (shown == null) output.WriteLine("no object at " + words[1]);
                else Show(shown, 0, output);
                break;
            case "load":
                Engine.LoadScene(words[1]);
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
    }

    static void Show(GameObject go, int depth, TextWriter output)
    {
        string text = new string(' ', depth * 2) + go.name + (go.activeInHierarchy ? " active" : " inactive") + " pos=" + go.transform.position;
        var label = go.GetComponent<UILabel>();
        if (label != null) text += " text=\"" + label.text + "\"" + (label.enabled ? "" : " (label off)");
        var panel = go.GetComponent<UIPanel>();
        if (panel != null) text += " alpha=" + panel.alpha.ToString("F2", CultureInfo.InvariantCulture);
        var texture = go.GetComponent<UITexture>();
        if (texture != null) text += " alpha=" + texture.alpha.ToString("F2", CultureInfo.InvariantCulture);
        var audio = go.GetComponent<AudioSource>();
        if (audio != null) text += " volume=" + audio.volume.ToString("F2", CultureInfo.InvariantCulture);
        var particles = go.GetComponent<ParticleSystem>();
        if (particles != null) text += " particles=" + particles.particleCount;
        output.WriteLine(text);
        for (int i = 0; i < go.transform.childCount; i++)
        {
            GameObject child = go.transform.GetChild(i).gameObject;
            if (child.activeSelf) Show(child, depth + 1, output);
        }
    }
}
