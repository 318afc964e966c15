// The start: plays the engine's part. Registers the scenes, loads "Main Menu", then runs a person's commands
// from standard input, one a line, in frames of 1/30 s, and prints what a person would see.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        // One frame runs after loading and before the first command, as the scene command also
        // does after its own Load.
        Host.Load("Main Menu");
        Host.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without being echoed, so a command
            // file can carry notes.
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try { Run(line); }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                // Only parse and argument errors are caught: a bad number, a touch with too few
                // fields, or an unknown key or phase name prints this and the loop goes on. Any
                // other exception ends the program.
                Console.WriteLine("cannot read that: " + line);
            }
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" reads as a half whatever the machine's locale.
    /// </summary>
    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    // the frame that takes the input, then the few that show its result
    static void Frames()
    {
        for (int i = 0; i < 3; i++) Host.Step();
    }

    static void Run(string line)
    {
        // The command is the text before the first space and the argument is everything after it,
        // trimmed: "touch 10 20 began" gives touch and "10 20 began".
        int space = line.IndexOf(' ');
        string command = space < 0 ? line : line.Substring(0, space);
        string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
        switch (command)
        {
            case "click":
                // Checked first, so a name that is not on screen neither clicks nor spends frames.
                if (!Host.OnScreen(arg))
                {
                    Console.WriteLine("nothing named " + arg + " on screen");
                    return;
                }
                Host.Click(arg);
                Frames();
                break;
            case "type":
                Host.Type(arg);
                Frames();
                break;
            case "slide":
                Host.Slide(Number(arg));
                Frames();
                break;
            case "touch":
                string[] t = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // The fields are x, y, a phase name in any case, and an optional finger id that is
                // 0 when left out. With only two fields, t[2] throws and is reported as
                // unreadable.
                Host.Touch(Number(t[0]), Number(t[1]), Enum.Parse<TouchPhase>(t[2], true), t.Length > 3 ? int.Parse(t[3]) : 0);
                Frames();
                break;
            case "key":
                Host.Key(Enum.Parse<KeyCode>(arg, true));
                Frames();
                break;
            case "wait":
                // Unlike the input commands, wait adds no Frames after it.
                Host.Run(Number(arg));
                break;
            case "show":
                foreach (Control c in Host.controls) Console.WriteLine("  " + c);
                break;
            case "where":
                GameObject g = Host.Find(arg);
                Console.WriteLine(g == null ? "nothing named " + arg : arg + " at " + g.transform.position + " facing " + g.transform.eulerAngles + (g.activeInHierarchy ? string.Empty : " (inactive)"));
                break;
            case "scene":
                Host.Load(arg);
                Host.Step();
                break;
            default:
                Console.WriteLine("unknown command " + command + " (click, type, slide, touch, key, wait, show, where, scene)");
                break;
        }
    }
}
