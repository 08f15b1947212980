/*
 * Runs the host from standard input. It takes the data folder from --data, else HOST_DATA, else a
 * VideoMakerHost folder under local application data. It copies the sample downloads, builds the
 * scene and ticks one frame. Then it reads one command per line until input ends or quit arrives.
 * frames, touch and key escape are handled here. Any other command goes to RecieveDeviceMsgManager
 * as a message with the rest of the line as its argument. Each handled command, except frames,
 * advances exactly one frame.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The host example: plays the Unity player (HostScene, the frame loop) and the Android app (the
// content it downloads, the messages it sends; every call back is printed as "android: ...").
public static class Program
{
    public static void Main(string[] args)
    {
        // The invariant culture makes float.Parse expect "." as the decimal point on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string data = Environment.GetEnvironmentVariable("HOST_DATA");
        // A trailing --data with no value is ignored; when --data appears twice, the later one
        // wins.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[i + 1];
        }
        // An empty HOST_DATA also falls back to the default folder.
        if (string.IsNullOrEmpty(data))
        {
            data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideoMakerHost");
        }
        InstallDownloads();
        HostScene.Build(data);
        Engine.Tick();
        Console.WriteLine("ready (persistentDataPath " + data + ")");

        // Holds the previous position of up to two fingers across touch lines. For example, "touch
        // began 100 200" then "touch moved 110 190" gives a delta of (10, -10).
        Vector2[] last = new Vector2[2];
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // Splits at the first space: "touch moved 1 2" gives command "touch" and argument
            // "moved 1 2".
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                if (command == "quit") break;
                if (command == "frames")
                {
                    // An empty or non-numeric count throws FormatException, which is reported
                    // below.
                    Engine.Tick(int.Parse(argument));
                }
                else if (command == "touch")
                {
                    Input.SetTouches(Touches(argument.Split(' ', StringSplitOptions.RemoveEmptyEntries), last));
                    Engine.Tick();
                }
                else if (command == "key" && argument == "escape")
                {
                    Input.SetKeyUp(KeyCode.Escape);
                    Engine.Tick();
                }
                else if (Engine.SendMessage("RecieveDeviceMsgManager", command, argument))
                {
                    Engine.Tick();
                }
                else
                {
                    Console.WriteLine("unknown command: " + command);
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad arguments: " + line);
            }
        }
    }

    /// <summary>"phase x y [x2 y2]": one or two fingers, each moved from where it was last.</summary>
    static Touch[] Touches(string[] a, Vector2[] last)
    {
        // Matching ignores case, so "began" works; an unknown phase name throws ArgumentException.
        TouchPhase phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), a[0], true);
        // An odd trailing number is dropped: "began 1 2 3" gives one touch. Three pairs index past
        // last, and the caller reports that as bad arguments.
        Touch[] touches = new Touch[(a.Length - 1) / 2];
        for (int i = 0; i < touches.Length; i++)
        {
            Vector2 pos = new Vector2(float.Parse(a[1 + 2 * i]), float.Parse(a[2 + 2 * i]));
            // A Began touch always starts with zero movement.
            Vector2 delta = phase == TouchPhase.Began ? Vector2.zero : new Vector2(pos.x - last[i].x, pos.y - last[i].y);
            touches[i] = new Touch(phase, pos, delta);
            last[i] = pos;
        }
        return touches;
    }

    /// <summary>Puts the sample downloads where the Android app keeps what it downloads.</summary>
    public static void InstallDownloads()
    {
        string from = Path.Combine(HostScene.RepoRoot(), "examples", "Host", "face3d");
        try
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // Keeps each file's path relative to the sample folder under FolderRootPath.
                string to = Path.Combine(GameManagerEx.FolderRootPath, Path.GetRelativePath(from, file));
                // Skips a file whose copy already has identical bytes.
                if (File.Exists(to) && File.ReadAllBytes(to).AsSpan().SequenceEqual(File.ReadAllBytes(file))) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to, true);
            }
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Console.WriteLine("could not install the sample downloads in " + GameManagerEx.FolderRootPath + ": " + e.Message);
        }
    }
}
