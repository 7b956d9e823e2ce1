// The host's part: starts a scene (argument, default StartGame) and lets a person play by typed
// commands, printing the screen after each.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Parses with the invariant culture, so "0.5" reads the same whatever the machine's locale.
    /// </summary>
    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Main(string[] args)
    {
        Host.echo = true;
        Host.Start(args.Length > 0 ? args[0] : "StartGame");
        Console.Write(Host.ScreenText());
        string line;
        // The loop ends when the scene quits or standard input closes, where ReadLine gives null.
        while (!Host.HasQuit && (line = Console.ReadLine()) != null)
        {
            // w[0] is the command word and rest is the untouched remainder; p splits that
            // remainder on spaces and drops empty pieces.
            string[] w = line.Trim().Split(' ', 2);
            string rest = w.Length > 1 ? w[1] : string.Empty;
            string[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                switch (w[0])
                {
                    case "click":
                        int n = 1;
                        string label = rest;
                        int sp = rest.LastIndexOf(' ');
                        // A trailing whole number is split off as n, so "click New game 2" gives
                        // label "New game" and n 2. Otherwise the whole remainder is the label,
                        // and n is set back to 1 because a failed TryParse leaves it 0.
                        if (sp > 0 && int.TryParse(rest.Substring(sp + 1), out n)) label = rest.Substring(0, sp); else n = 1;
                        if (!Host.Click(label, n)) Console.WriteLine("no button " + label);
                        break;
                    case "at": Host.ClickAt(F(p[0]), F(p[1])); break;
                    case "drag": Host.Drag(F(p[0]), F(p[1]), F(p[2]), F(p[3])); break;
                    case "type": if (!Host.Type(rest)) Console.WriteLine("no keyboard open"); break;
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
                    case "wait": Host.RunRealtime(F(rest)); break;
                    // The argument is everything after the method name with its inner spaces kept,
                    // or null when there is none.
                    case "send": Host.Send(p[0], p.Length > 1 ? rest.Substring(p[0].Length + 1) : null); break;
                    case "screen": foreach (string e in Host.errors) Console.WriteLine(e); break;
                    case "quit": return;
                    // Blank lines and unknown commands go straight to the next line without
                    // reprinting the screen.
                    case "": continue;
                    default: Console.WriteLine("commands: click <label> [n], at <x> <y>, drag <x1> <y1> <x2> <y2>, type <text>, key Escape, wait <seconds>, send <method> [arg], screen, quit"); continue;
                }
            }
            catch (Exception e)
            {
                // A missing argument or an unparsable number or key name ends up here, and the
                // loop goes on.
                Console.WriteLine("bad command: " + e.Message);
            }
            Console.Write(Host.ScreenText());
        }
    }
}
