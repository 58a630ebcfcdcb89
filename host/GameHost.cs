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
                    Pad().SetStick(parts[1] == "left", new Vector2(Number(parts[2]), Number(parts[3])));
                    break;
                case "wait": EngineLoop.RunFrames(int.Parse(parts[1])); break;
                case "quit": return false;
                default: Console.WriteLine($"[host] unknown command: {line}"); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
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
        else Pad().SetButton(Enum.Parse<GamepadButton>(name, true), down);
    }

    static Gamepad Pad() => _gamepad ??= InputSystem.AddDevice(new Gamepad());

    static float Number(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
}
