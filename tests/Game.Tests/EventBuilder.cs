using System;
using System.Collections.Generic;
using Host;
using UnityEngine;

/// <summary>
/// Builds events as the editor tool and the scenes hold them: event objects with pages, command trees, the player.
/// </summary>
public static class EventBuilder
{
    // A command object under the event object, linked into its parent's children as the editor tool does.
    internal static T Cmd<T>(EventCommand parent, Action<T> set = null) where T : EventCommand
    {
        Transform owner = parent.transform.parent ? parent.transform.parent : parent.transform;
        var c = Prefab.Object(typeof(T).Name, owner).AddComponent<T>();
        c.parentCommand = parent;
        parent.childCommands = new List<EventCommand>(parent.childCommands) { c }.ToArray();
        set?.Invoke(c);
        return c;
    }

    // An event object with a root command for each page.
    internal static NS_Event Event(string name, params EventPage[] pages)
    {
        var ev = Prefab.Object(name).AddComponent<NS_Event>();
        foreach (var page in pages)
            page.eventCommands = Prefab.Object("Commands", ev.transform).AddComponent<EventCommand>();
        ev.eventPages = pages;
        return ev;
    }

    internal static EventCommand_ControlVariables AddVar(EventCommand parent, int id, int value) =>
        Cmd<EventCommand_ControlVariables>(parent, c => { c.variableId = id; c.calcType = EventCommand_ControlVariables.CalculationType.Add; c.constantValueInt = value; });

    // The preset sounds (cursor, decide …) the system prefab's AudioManager holds.
    internal static void PresetSe()
    {
        var datas = new DataTable.AudioPlayData[Enum.GetValues(typeof(AudioManager.PresetSeType)).Length];
        for (int i = 0; i < datas.Length; i++) datas[i] = new DataTable.AudioPlayData { clip = AudioClip.Create("se" + i, 0.2f) };
        Prefab.Set(AudioManager.Instance, "m_presetSeDatas", datas);
    }

    // The player as its prefab holds it: PlayerControl with its bodies and the ActionTrigger.
    internal static PlayerControl Player()
    {
        var go = Prefab.Object("Player", null, "Player");
        go.AddComponent<CharacterController>();
        go.AddComponent<Animator>();
        foreach (var body in new[] { "InsightBody", "BlockBody", "DamageTrigger" })
            Prefab.Object(body, go.transform).AddComponent<CapsuleCollider>();
        Prefab.Object("ActionTrigger", go.transform, "ActionTrigger").AddComponent<ActionTrigger>();
        return Prefab.Add<PlayerControl>(go);
    }
}
