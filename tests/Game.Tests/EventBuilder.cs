using System;
using System.Collections.Generic;
using Host;
using UnityEngine;

/// <summary>
/// Builds events as the editor tool and the scenes hold them: event objects with pages and command trees.
/// </summary>
public static class EventBuilder
{
    // A command object under the event object, linked into its parent's children as the editor tool does.
    internal static T Cmd<T>(EventCommand parent, Action<T> set = null) where T : EventCommand
    {
        var c = Link(parent, Prefab.Object(typeof(T).Name).AddComponent<T>());
        set?.Invoke(c);
        return c;
    }

    static T Link<T>(EventCommand parent, T c) where T : EventCommand
    {
        // Commands lie side by side under the event object: a child goes next to its parent, and a
        // root command's children go under the root. Local position is kept.
        c.transform.SetParent(parent.transform.parent ? parent.transform.parent : parent.transform, false);
        c.parentCommand = parent;
        // Appends to a new array, so children run in the order they were built.
        parent.childCommands = new List<EventCommand>(parent.childCommands) { c }.ToArray();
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

    // An event whose one page runs the given commands in order.
    internal static NS_Event Event(string name, params EventCommand[] commands)
    {
        var ev = Event(name, new EventPage());
        // Commands made with Command are linked under the page's root and moved under the event
        // object.
        foreach (var c in commands) Link(ev.eventPages[0].eventCommands, c);
        return ev;
    }

    // The same, with a collider at a place, started by the trigger (as the player's ActionTrigger sees it).
    internal static NS_Event Event(string name, Vector3 position, EventTrigger trigger, params EventCommand[] commands)
    {
        var ev = Event(name, commands);
        ev.transform.position = position;
        ev.gameObject.AddComponent<BoxCollider>();
        // Only the first page gets the trigger.
        ev.eventPages[0].trigger = trigger;
        return ev;
    }

    // A command on its own object, to be run directly or put into an event.
    internal static T Command<T>(Action<T> set = null) where T : EventCommand
    {
        var c = Prefab.Object(typeof(T).Name).AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    internal static EventCommand_ControlVariables AddVar(EventCommand parent, int id, int value) =>
        Cmd<EventCommand_ControlVariables>(parent, c => { c.variableId = id; c.calcType = EventCommand_ControlVariables.CalculationType.Add; c.constantValueInt = value; });

    // A command that turns a player switch on (to see which branch ran).
    internal static EventCommand_ControlSwitches Switch(int id) => Command<EventCommand_ControlSwitches>(c => { c.switchId = id; c.switchState = true; });

    internal static EventCommand_SendMessage Send(GameObject target, string message) =>
        Command<EventCommand_SendMessage>(c => { c.targetObject = target; c.message = message; });

    // Starts the command's coroutine as the event runs it, then lets half a second pass.
    internal static void Run(EventCommand cmd)
    {
        // The command runs as a coroutine; the fixed half second is all the time it gets before
        // the caller checks.
        cmd.StartCoroutine(cmd.ExecuteEventCommand());
        TestGame.Wait(0.5f);
    }
}
