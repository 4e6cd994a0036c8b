using System;
using System.IO;
using Host;
using UnityEngine;

/// <summary>
/// Drives the game for a test: a fresh engine and save folder, the system prefabs as the start builds
/// them, frames and input.
/// </summary>
public static class TestGame
{
    /// <summary>Resets the engine and registers the game's prefabs and scenes, with a new save folder.</summary>
    public static string Prepare()
    {
        string saves = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        GameScenes.Prepare(saves);
        return saves;
    }

    /// <summary>Prepares, then builds a scene holding a SystemLoader (so the system prefabs exist) and the given objects.</summary>
    public static string Boot(Action buildScene = null)
    {
        string saves = Prepare();
        UnityEngine.SceneManagement.SceneManager.RegisterScene("test", () => { GameScenes.AddSystemLoader(); buildScene?.Invoke(); });
        UnityEngine.SceneManagement.SceneManager.LoadScene("test");
        FrameDriver.Run(2);
        return saves;
    }

    /// <summary>An action pressed for one frame (value 1, or -1 for the negative side of an axis), then two frames run.</summary>
    public static void Press(string action, float value = 1f)
    {
        InputFeed.HoldAction(action, value, FrameDriver.StepSeconds);
        FrameDriver.Run(2);
    }

    public static void Wait(float seconds) => FrameDriver.RunSeconds(seconds);
}
