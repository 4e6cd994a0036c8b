using System;
using UnityEngine;

/// <summary>Event objects as a scene holds them, for the HUD tests (J25-J27).</summary>
internal static class HudEvents
{
    /// <summary>An event with a collider and one page whose root command runs the given commands in order.</summary>
    public static NS_Event Make(string name, Vector3 position, EventTrigger trigger, params EventCommand[] commands)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        var root = go.AddComponent<EventCommand>();
        root.childCommands = commands;
        foreach (EventCommand c in commands)
        {
            c.transform.SetParent(go.transform, false);
            c.parentCommand = root;
        }
        var ev = go.AddComponent<NS_Event>();
        ev.eventPages = new[] { new EventPage { trigger = trigger, eventCommands = root } };
        return ev;
    }

    public static T Command<T>(Action<T> set) where T : EventCommand
    {
        var c = new GameObject(typeof(T).Name).AddComponent<T>();
        set(c);
        return c;
    }

    /// <summary>The sound manager's preset sounds, as the system prefab holds them (the screens play them).</summary>
    public static void PresetSounds()
    {
        var presets = new DataTable.AudioPlayData[Enum.GetValues(typeof(AudioManager.PresetSeType)).Length];
        for (int i = 0; i < presets.Length; i++) presets[i] = new DataTable.AudioPlayData { clip = AudioClip.Create("preset" + i, 0.2f) };
        Host.Prefab.Set(Host.GameScenes.SystemPrefab.GetComponent<AudioManager>(), "m_presetSeDatas", presets);
    }

    public static Sprite Sprite() => UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
}
