using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the game for a test: a fresh engine and save folder, the system prefabs as the start builds
/// them, frames and input; collects the exceptions scripts throw.
/// </summary>
public static class TestGame
{
    /// <summary>The exceptions scripts threw since the last Prepare (or Boot): a test asserts it empty.</summary>
    public static readonly List<Exception> Errors = new List<Exception>();

    /// <summary>
    /// Subscribed once per process. Errors is static and emptied only by Prepare, so Restart keeps
    /// what came before.
    /// </summary>
    static TestGame() { FrameDriver.ExceptionLogged += Errors.Add; }

    /// <summary>Resets the engine and registers the game's prefabs and scenes, with a new save folder.</summary>
    public static string Prepare()
    {
        // A new folder for every Prepare, so one test's saves never show up in another's.
        string saves = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Errors.Clear();
        GameScenes.Prepare(saves);
        return saves;
    }

    /// <summary>Prepares, then builds a scene holding a SystemLoader (so the system prefabs exist) and the given objects.</summary>
    public static string Boot(Action buildScene = null) => Load(Prepare(), buildScene);

    /// <summary>The game started again on the same save folder (with that pad plugged in); the errors seen so far are kept.</summary>
    public static void Restart(string saves, Guid? pad = null)
    {
        GameScenes.Prepare(saves);
        if (pad.HasValue) StandInDevices.ConnectJoystick(pad.Value);
        Load(saves, null);
    }

    static string Load(string saves, Action buildScene)
    {
        // "test" is registered again on each load, so the scene is rebuilt with the loader first
        // and the test's objects after it.
        SceneManager.RegisterScene("test", () => { GameScenes.AddSystemLoader(); buildScene?.Invoke(); });
        SceneManager.LoadScene("test");
        // Two frames are run so the scene and the system prefabs are in place before the caller
        // goes on.
        FrameDriver.Run(2);
        return saves;
    }

    /// <summary>Prepares, loads the title scene as the start has it and runs until its menu can be used.</summary>
    public static void Title(Action before = null)
    {
        Boot();
        // Runs after Boot but before the title loads, so the title reads these values when it
        // starts.
        before?.Invoke();
        SceneManager.LoadScene(GameScenes.TitleScene);
        FrameDriver.Run(2);
        Wait(2f);
        // The title waits for any key. The two 2 s waits cover its intro and the menu coming in.
        Press("UISubmit");                                       // any key
        Wait(2f);
    }

    /// <summary>A level scene: the engine scene is not written, but every level holds the SystemLoader and a camera.</summary>
    public static void Level(string name) => SceneManager.RegisterScene(name, () => GameScenes.AddSystemLoader());

    /// <summary>An action pressed for one frame (value 1, or -1 for the negative side of an axis), then two frames run; as often as asked.</summary>
    public static void Press(string action, float value = 1f, int times = 1)
    {
        for (int i = 0; i < times; i++)
        {
            // Held for exactly one step, so the action is down for a single frame.
            InputFeed.HoldAction(action, value, FrameDriver.StepSeconds);
            FrameDriver.Run(2);
        }
    }

    public static void Wait(float seconds) => FrameDriver.RunSeconds(seconds);

    /// <summary>The selected lines of the screen (">" marks them).</summary>
    public static string Selected()
        => string.Join("\n", Program.Screen().Split('\n').Where(l => l.StartsWith("> ")));

    /// <summary>Answers the confirm dialog once it shows, as its button's onClick does (no, yes, ok).</summary>
    public static void Answer(UIConfirm.ConfirmType type, bool yes = false)
    {
        Assert.True(FrameDriver.RunUntil(() => UIConfirm.Instance.IsShowing, 60));
        Wait(0.5f);
        // Decide takes the button index: 0 for no, 1 for yes, 2 for ok.
        UIConfirm.Instance.Decide(type == UIConfirm.ConfirmType.OK ? 2 : yes ? 1 : 0);
        Wait(0.5f);
    }
}
