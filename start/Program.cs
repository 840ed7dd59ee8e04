// The console player: builds the scene, then plays the commands read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        bool quit = false;
        // The flag lets a command that quits the application end the read loop once its output is
        // printed.
        Application.quitting += () => quit = true;
        var scene = MainScene.Build();
        Player.Frame();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            foreach (var output in Execute(scene, line.Trim())) Console.WriteLine(output);
        }
        Player.Clear();
    }

    public static IEnumerable<string> Execute(GameObject scene, string line)
    {
        // Splits into at most two parts, the command word and everything after it, so "click Play
        // Button" gives the command click and the argument "Play Button".
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words.Length > 0 ? words[0] : string.Empty)
        {
            case "click":
                string said = Click(scene, argument);
                return said.Length > 0 ? new[] { said } : new string[0];
            case "key":
                // The argument must name a KeyCode member with matching case, for example "key
                // Escape".
                if (!Enum.TryParse(argument, out KeyCode key)) return new[] { "no key " + argument };
                Player.Press(key);
                Player.Frame();
                break;
            case "tap":
                Player.Tap();
                Player.Frame();
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same under every locale.
                if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return new[] { "no time " + argument };
                Player.Run(seconds);
                break;
            case "focus":
                Player.Send("OnApplicationFocus", false);
                break;
            case "look":
                return Look(scene);
            case "":
                break;
            default:
                return new[] { "unknown command: " + line };
        }
        return new string[0];
    }

    public static string Click(GameObject scene, string name)
    {
        var buttons = Visible<Button>(scene).Where(b => b.name == name).ToList();
        var button = buttons.FirstOrDefault(b => b.interactable);
        // Only an interactable button with that name is clicked; if every matching button is not
        // interactable, the reply says so instead of reporting the button as missing.
        if (button == null) return buttons.Count > 0 ? name + " is not interactable" : "no button " + name;
        button.onClick.Invoke();
        return string.Empty;
    }

    public static List<string> Look(GameObject scene)
    {
        var lines = Visible<Text>(scene).Select(t => t.name + ": " + t.text).ToList();
        // Distinct keeps one entry per name when several visible buttons share it.
        lines.Add("buttons: " + string.Join(", ", Visible<Button>(scene).Select(b => b.name).Distinct()));
        return lines;
    }

    private static IEnumerable<T> Visible<T>(GameObject scene) where T : Behaviour
    {
        return scene.GetComponentsInChildren<T>().Where(c => c.enabled && Shown(c.transform));
    }

    /// <summary>
    /// Counts a node as shown when its world scale is nonzero on x and y, and either it or an
    /// ancestor has a ScrollRect or its world position lies within half the screen of the origin;
    /// with a 1920 by 1080 screen that means |x| at most 960 and |y| at most 540.
    /// </summary>
    private static bool Shown(Transform node)
    {
        Vector3 scale = node.lossyScale;
        Vector3 position = node.position;
        bool scrolled = false;
        for (var parent = node; parent != null; parent = parent.parent)
        {
            scrolled |= parent.GetComponent<ScrollRect>() != null;
        }
        return scale.x != 0 && scale.y != 0 && (scrolled || (Math.Abs(position.x) <= Screen.width / 2 && Math.Abs(position.y) <= Screen.height / 2));
    }
}
