// The start: does the engine's part for the game's scripts. It builds scene 0, runs one frame (Unity
// runs Start before any input), then reads typed commands from stdin, one a line.
using System;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scene0.Load();
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null) Console.Write(Run(line));
    }

    // Runs one typed command and returns what it prints.
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case "name": PlayerManager.Instance.PlayerName = line.Trim().Substring(4).Trim(); break;
                case "host": Scene0.menu.hostButton.onClick.Invoke(); break;
                case "join": Scene0.menu.joinButton.onClick.Invoke(); break;
                case "scene": Scene0.menu.SetScene(int.Parse(words[1])); break;
                case "axis": Input.SetAxis(words[1], float.Parse(words[2])); break;
                case "key": Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[2] == "down"); break;
                case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2])); break;
                case "press": Input.SetMouseButton(int.Parse(words[1]), true); break;
                case "release": Input.SetMouseButton(int.Parse(words[1]), false); break;
                case "frames": for (int i = int.Parse(words[1]); i > 0; i--) Engine.Frame(); break;
                case "show": return Show();
                default: return $"unknown command: {line}\n";
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
        {
            return $"cannot read: {line}\n";
        }
        return "";
    }

    // The screen: every active text, every active object with an enabled sprite, every enabled line.
    static string Show()
    {
        var screen = new StringBuilder();
        foreach (var t in Engine.Active<TextMeshProUGUI>())
            screen.AppendLine($"text {t.gameObject.name}: {(t.text ?? "").TrimEnd('\n').Replace("\n", " / ")}");
        foreach (var s in Engine.Active<SpriteRenderer>().Where(s => s.enabled))
            screen.AppendLine($"sprite {s.gameObject.name} at {s.transform.position} {s.color}");
        foreach (var l in Engine.Active<LineRenderer>().Where(l => l.enabled))
            screen.AppendLine($"line {l.gameObject.name}: {l.GetPosition(0)} to {l.GetPosition(1)}");
        return screen.ToString();
    }
}
