// The host's set-up and its commands: what Unity does at start (BeforeSceneLoad methods, the assets, the scenes, MasterScene),
// then frames run and input fed by one command a line. The tests call Start() to run the same set-up.
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.SceneManagement;

public static class GameHost
{
    static Gamepad _gamepad;

    /// <summary>The assets made for this run (as the scenes reference them).</summary>
    public static HostAssets Assets { get; private set; }

    /// <summary>Set by the program: `wait` runs its frames at real time.</summary>
    public static bool RealTime { get; set; }

    public static void Start()
    {
        _gamepad = null;
        EngineLoop.RunInitializeOnLoadMethods(typeof(GlobalExceptionHandler).Assembly, RuntimeInitializeLoadType.BeforeSceneLoad);
        Assets = HostAssets.Create();
        HostScenes.Register(Assets);
        HostMonitor.Attach();
        SceneManager.LoadScene(nameof(SceneName.MasterScene));
        EngineLoop.RunFrame();
    }

    /// <summary>Runs one command line; false when the program should end.</summary>
    public static bool Execute(string line)
    {
        var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) return true;
        try
        {
            switch (parts[0])
            {
                case "press": SetKey(parts[1], true); break;
                case "release": SetKey(parts[1], false); break;
                case "tap":
                    SetKey(parts[1], true);
                    EngineLoop.RunFrame();
                    SetKey(parts[1], false);
                    EngineLoop.RunFrame();
                    break;
                case "stick":
                    bool left = parts[1].Equals("left", StringComparison.OrdinalIgnoreCase);
                    if (!left && !parts[1].Equals("right", StringComparison.OrdinalIgnoreCase)) throw new FormatException();
                    var value = new Vector2(Number(parts[2]), Number(parts[3]));
                    Pad().SetStick(left, value);
                    break;
                case "wait": Wait(int.Parse(parts[1])); break;
                case "quit": return false;
                default: Console.WriteLine($"[host] unknown command: {line}"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException)
        {
            Console.WriteLine($"[host] bad command: {line}");
        }
        return !Application.QuitRequested;
    }

    /// <summary>Ends the run as quitting the player does.</summary>
    public static void Quit()
    {
        if (!Application.QuitRequested) Application.Quit();
    }

    static void SetKey(string name, bool down)
    {
        if (Enum.TryParse<KeyCode>(name, true, out var key))
        {
            if (down) Input.Press(key); else Input.Release(key);
        }
        else
        {
            var button = Enum.Parse<GamepadButton>(name, true);
            Pad().SetButton(button, down);
        }
    }

    /// <summary>Runs the frames; paced at 1/60 s of real time when RealTime is set (the program, as Unity's player runs), unpaced for the tests.</summary>
    static void Wait(int frames)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (int i = 1; i <= frames; i++)
        {
            EngineLoop.RunFrame();
            if (!RealTime) continue;
            var ahead = TimeSpan.FromSeconds(i * EngineLoop.FrameSeconds) - clock.Elapsed;
            if (ahead > TimeSpan.Zero) System.Threading.Thread.Sleep(ahead);
        }
    }

    static Gamepad Pad() => _gamepad ??= InputSystem.AddDevice(new Gamepad());

    static float Number(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
}
