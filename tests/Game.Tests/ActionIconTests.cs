using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EventBuilder;

// J26: action icons over events (the player's ActionTrigger over NS_Event pages with trigger Action).
public class ActionIconTests
{
    // The player's trigger (the camera stands where the player looks from, as MainCameraControl makes it primary).
    static ActionTrigger Player()
    {
        var player = Prefab.Object("Player", null, "Player");
        return Prefab.Object("ActionTrigger", player.transform, "ActionTrigger").AddComponent<ActionTrigger>();
    }

    static UIPartsActionIcon IconOf(NS_Event ev) => UnityEngine.Object.FindObjectsOfType<UIPartsActionIcon>().FirstOrDefault(i => i.GetOwnerEvent() == ev);

    static float ActionAlpha(NS_Event ev) => Prefab.Get<Image>(IconOf(ev), "m_actionIcon").color.a;

    static void Enter(ActionTrigger trigger, params NS_Event[] events)
    {
        // Nothing in this scene makes the main camera primary, so it is set by hand before the
        // trigger sees any event.
        TemporaryData.Instance.m_primaryCamera = Camera.main;
        // OnTriggerEnter is sent straight to the trigger with each event's collider, in the order
        // given.
        foreach (NS_Event ev in events) trigger.SendMessage("OnTriggerEnter", ev.GetComponent<Collider>());
        TestGame.Wait(0.5f);
    }

    /// <summary>
    /// Only this test checks the whole sequence: the nearest event gets the action icon, the icons
    /// stay hidden while that event runs, and leaving the event hands the target on.
    /// </summary>
    [Fact]
    public void NearestEventGetsActionIconAndIconsStayHiddenWhileItsEventRuns()
    {
        ActionTrigger trigger = null;
        NS_Event door = null, shelf = null;
        TestGame.Boot(() =>
        {
            trigger = Player();
            // The door (z 1) is nearer than the shelf (z 2). Its page hides the icons at once and
            // then waits 1 s, so the event runs for about a second.
            door = Event("Door", new Vector3(0f, 0f, 1f), EventTrigger.Action,
                Command<EventCommand_ControlUI>(c => { c.hideActionIcons = true; c.hideActionIconImmediate = true; }),
                Command<EventCommand_Wait>(c => c.waitTime = 1f));
            shelf = Event("Shelf", new Vector3(0f, 0f, 2f), EventTrigger.Action);
        });

        Enter(trigger, door, shelf);
        Assert.Same(door, trigger.GetCurrentTarget());
        Assert.Equal(1f, ActionAlpha(door));                     // the nearest: action icon
        Assert.Equal(0f, ActionAlpha(shelf));                    // in reach: sight icon only
        Assert.Equal(1f, Prefab.Get<Image>(IconOf(shelf), "m_sightIcon").color.a);
        // Switch 6 is raised because SystemData switch 2 is still false here. The second test sets
        // switch 2 and expects switch 6 to stay false.
        Assert.True(PlayerData.Instance.m_switches[6]);          // the "examine" tutorial is due

        trigger.GetCurrentTarget().ExecuteEventFromAction();      // PlayerControl on "Action"
        TestGame.Wait(0.5f);
        Assert.True(TemporaryData.Instance.m_isEvent);
        Assert.False(UIActionIcon.Instance.IsShowIcon(door));     // the event hid the icons ...
        Assert.False(UIActionIcon.Instance.IsShowIcon(shelf));    // ... and they stay hidden while it runs
        // This covers the door's 1 s wait, so the event has ended by the checks below.
        TestGame.Wait(1f);
        Assert.False(door.IsEventing());
        Assert.Equal(1f, ActionAlpha(door));
        Assert.True(UIActionIcon.Instance.IsShowIcon(shelf));

        trigger.SendMessage("OnTriggerExit", door.GetComponent<Collider>());
        TestGame.Wait(0.5f);
        Assert.False(UIActionIcon.Instance.IsShowIcon(door));
        Assert.Same(shelf, trigger.GetCurrentTarget());
        Assert.Equal(1f, ActionAlpha(shelf));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void IconOnlyWithinRangeForActionPagesAndTutorialOnlyUntilDone()
    {
        ActionTrigger trigger = null;
        NS_Event far = null, touch = null;
        TestGame.Boot(() =>
        {
            trigger = Player();
            far = Event("Far", new Vector3(0f, 0f, 2f), EventTrigger.Action);
            // Squared range 1: with the trigger at the origin, far is at squared distance 4,
            // outside the range. After the move to z 1.5 it is at 0.25, inside.
            far.eventPages[0].actionIconSqrRange = 1f;
            touch = Event("Touch", new Vector3(0f, 0f, 0.5f), EventTrigger.Touch);
        });
        // This is set before Enter so that the tutorial switch 6 is not raised.
        SystemData.Instance.m_switches[2] = true;                 // the player has already examined something

        Enter(trigger, far, touch);
        Assert.False(UIActionIcon.Instance.IsShowIcon(far));      // inside the trigger but out of the page's range
        Assert.False(UIActionIcon.Instance.IsShowIcon(touch));    // not an action page
        Assert.Null(trigger.GetCurrentTarget());

        trigger.transform.position = new Vector3(0f, 0f, 1.5f);
        TestGame.Wait(0.5f);
        Assert.Same(far, trigger.GetCurrentTarget());
        Assert.Equal(1f, ActionAlpha(far));
        Assert.False(PlayerData.Instance.m_switches[6]);
    }
}
