// The start's command loop: runs frames at wall-clock speed and takes typed commands from standard input,
// so a file of commands can be piped in. Commands: show [path], tap <path>, press <path>, release <path>,
// swipe <path> <dx> <dy>, type <path> <text>, wait <seconds>, quit.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        // The first argument names the settings file; without it, settings.json is read from the
        // program's own folder.
        string settingsFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "settings.json");
        Player.Realtime = true;
        Start.Boot(Settings.Read(settingsFile));

        BlockingCollection<string> commands = new BlockingCollection<string>();
        // Standard input is read on its own thread so the main loop can keep running frames while
        // no command has arrived. When input ends, "quit" is queued, so a piped file ends the run.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                commands.Add(line);
            commands.Add("quit");
        });
        // A background thread does not keep the process alive once Main returns.
        reader.IsBackground = true;
        reader.Start();

        while (true)
        {
            string command;
            // TryTake does not wait. When no command is pending, one frame runs, so the game keeps
            // moving at wall-clock speed between commands.
            if (!commands.TryTake(out command))
            {
                Player.Frame();
                continue;
            }
            command = command.Trim();
            // Blank lines and lines starting with # are skipped, so command files can hold
            // comments.
            if (command.Length == 0 || command.StartsWith("#"))
                continue;
            Console.WriteLine("> " + command);
            if (command == "quit")
                return 0;
            try
            {
                Run(command);
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                Console.WriteLine("! " + e.Message);
            }
            // At least one frame follows every command, so its effect is processed before the next
            // one.
            Player.Frame();
        }
    }

    static float Number(string text)
    {
        // The invariant culture makes "0.5" parse the same on every machine's locale.
        return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    static void Run(string command)
    {
        string[] parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "show":
                Console.Write(Start.Show(parts.Length > 1 ? Start.Find(parts[1]) : null));
                break;
            case "tap":
                Start.Tap(parts[1]);
                break;
            case "press":
                Start.Press(parts[1]);
                break;
            case "release":
                Start.Release(parts[1]);
                break;
            case "swipe":
                // For "swipe Btn 10 -5", parts[2] is "10 -5" and splits into ["10", "-5"]. A
                // missing dy throws IndexOutOfRangeException, which is reported.
                string[] delta = parts[2].Split(' ');
                Start.Swipe(parts[1], Number(delta[0]), Number(delta[1]));
                break;
            case "type":
                // "type" with no text sets the input to empty.
                Start.Type(parts[1], parts.Length > 2 ? parts[2] : "");
                break;
            case "wait":
                Player.Wait(Number(parts[1]));
                break;
            default:
                throw new ArgumentException("unknown command " + parts[0]);
        }
    }
}
