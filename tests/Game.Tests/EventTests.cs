/*
 * Drives events through the game's triggers and checks their effects in PlayerData, SystemData and
 * TemporaryData. Events are started by action button, touch, auto, parallel and direct call, and
 * the page that runs is chosen by its conditions. Other tests cover the state left when a running
 * event is destroyed or deactivated, EventManager turning off events by distance, conditions
 * checked through EventCommand_ConditionalBranches.IsMatched, and how ActionTrigger chooses its
 * target. Each test builds its scene inside TestGame.Boot, advances frames with FrameDriver or
 * TestGame, and ends by asserting that no errors were logged.
 */
using Host;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J10: events — a page chosen by its conditions, started by the action button, by touch or directly, runs its command tree.
public class EventTests
{
    [Fact]
    public void EventRunsItsLastMatchingPageByActionTouchOrDirectly()
    {
        NS_Event door = null, trap = null;
        PlayerControl player = null;
        TestGame.Boot(() =>
        {
            player = ActorScene.Player(Vector3.zero);
            var manager = Prefab.Object("EventManager").AddComponent<EventManager>();
            // A squared distance: 100 means a range of 10m, as the later test notes.
            Prefab.Set(manager, "m_sqrRangeOutDistance", 100f);
            Prefab.Set(manager, "m_processEventPerFrame", 4);
            // 扉: ページ0 でスイッチ50をオン、スイッチ50がオンならページ1（変数3を加算して待つ）
            var opened = new EventPage { conditions = new[] { new Conditions { dataId = 50 } } };
            // Page 0 has no conditions; page 1 needs switch 50 on. A Conditions with only dataId
            // set is a switch-on check, as ConditionsOfEachFamilyAndComparisons also shows.
            door = Event("Door", new EventPage(), opened);
            // The collider is what gets passed to the action trigger's OnTriggerEnter below.
            door.gameObject.AddComponent<BoxCollider>();
            Cmd<EventCommand_ControlSwitches>(door.eventPages[0].eventCommands, c => { c.switchId = 50; c.switchState = true; });
            AddVar(opened.eventCommands, 3, 1);
            // The 10-frame wait keeps page 1 running, so the third press lands during the event.
            Cmd<EventCommand_Wait>(opened.eventCommands, c => { c.isFrame = true; c.waitFrame = 10; });
            // 罠: プレイヤーが触れると変数4を加算
            trap = Event("Trap", new EventPage { trigger = EventTrigger.Touch });
            trap.gameObject.AddComponent<EventCollider>();
            AddVar(trap.eventPages[0].eventCommands, 4, 1);
        });
        // OnTriggerEnter is sent straight to the trigger with the door's collider. Two frames then
        // let it settle on the door as its target.
        var actionTrigger = GameObject.FindWithTag("ActionTrigger");
        actionTrigger.SendMessage("OnTriggerEnter", door.GetComponent<Collider>());
        FrameDriver.Run(2);
        Assert.Same(door, actionTrigger.GetComponent<ActionTrigger>().GetCurrentTarget());

        TestGame.Press("Action");                                   // PlayerControl → ActionTrigger → ページ0
        // Switch 50 is on but variable 3 is unchanged, so only page 0 ran.
        Assert.True(PlayerData.Instance.m_switches[50]);
        Assert.Equal(0, PlayerData.Instance.m_variables_int[3]);
        TestGame.Press("Action");                                   // 条件を満たす最後のページ1
        Assert.Equal(1, PlayerData.Instance.m_variables_int[3]);
        Assert.True(door.IsEventing());
        Assert.True(TemporaryData.Instance.m_isEvent);
        // The press lands inside the 10-frame wait. After the wait, variable 3 is still 1, so the
        // event was not started a second time.
        TestGame.Press("Action");                                   // イベント中は調べられない
        FrameDriver.Run(10);
        Assert.False(TemporaryData.Instance.m_isEvent);
        Assert.Equal(1, PlayerData.Instance.m_variables_int[3]);

        // Contact comes through the player's CharacterController. Over five frames of contact,
        // variable 4 is raised only once.
        trap.SendMessage("OnTriggerEnter", player.GetComponent<CharacterController>());
        FrameDriver.Run(5);                                         // 触れている間は一度だけ
        Assert.Equal(1, PlayerData.Instance.m_variables_int[4]);

        // Page 1 runs inside the call itself, taking variable 3 from 1 to 2 before any frame
        // passes.
        door.ExecuteEventFromDirect(1);
        Assert.Equal(2, PlayerData.Instance.m_variables_int[3]);
        Assert.Empty(TestGame.Errors);
    }

    // 敵が扉を開ける: Update の中から一瞬だけ一時スイッチを入れる
    class DoorOpener : MonoBehaviour
    {
        public GameObject target;
        /// <summary>
        /// Only on frame 5 does this send temp switch 7 as a one-frame pulse from inside Update.
        /// The auto page that needs it must catch that pulse.
        /// </summary>
        void Update() { if (Time.frameCount == 5) target.SendMessage("MsgTempSwitchOnMoment", 7); }
    }

    [Fact]
    public void AutoAndParallelPagesAndMomentaryTempSwitch()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            Prefab.Object("Opener").AddComponent<DoorOpener>();
            // Page 1 is automatic and needs temp switch 7. Page 0 is parallel and runs from the
            // start.
            var open = new EventPage { trigger = EventTrigger.Auto, conditions = new[] { new Conditions { type = ConditionType.TempSwitch, dataId = 7 } } };
            ev = Event("Door", new EventPage { trigger = EventTrigger.Parallel }, open);
            AddVar(ev.eventPages[0].eventCommands, 6, 1);
            // The 100-frame wait keeps the parallel page running, so IsSubThreding is still true
            // at frame 10.
            Cmd<EventCommand_Wait>(ev.eventPages[0].eventCommands, c => { c.isFrame = true; c.waitFrame = 100; });
            AddVar(open.eventCommands, 7, 1);
            UnityEngine.Object.FindObjectOfType<DoorOpener>().target = ev.gameObject;
        });
        // Ten frames include the pulse at frame 5. Variable 7 at 1 shows the auto page ran once.
        // Variable 6 at 1 shows the parallel page did not restart.
        FrameDriver.Run(10);
        Assert.Equal(1, PlayerData.Instance.m_variables_int[7]);
        Assert.Equal(1, PlayerData.Instance.m_variables_int[6]);
        Assert.True(ev.IsSubThreding());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EventStoppedByDestroyOrDeactivationLeavesNoEventStateBehind()
    {
        NS_Event cutscene = null, talk = null, ambient = null;
        TestGame.Boot(() =>
        {
            cutscene = Event("Cutscene", new EventPage());
            Cmd<EventCommand_Wait>(cutscene.eventPages[0].eventCommands, c => { c.isFrame = true; c.waitFrame = 100; });
            talk = Event("Talk", new EventPage());
            AddVar(talk.eventPages[0].eventCommands, 3, 1);
            ambient = Event("Ambient", new EventPage { trigger = EventTrigger.Parallel });
            AddVar(ambient.eventPages[0].eventCommands, 6, 1);
            Cmd<EventCommand_Wait>(ambient.eventPages[0].eventCommands, c => { c.isFrame = true; c.waitFrame = 100; });
        });
        cutscene.ExecuteEventFromDirect(0);
        // After one frame the talk event runs and m_isEvent is false again, so the destroyed
        // cutscene left no event flag set.
        UnityEngine.Object.Destroy(cutscene.gameObject);           // シーン切り替えなどで実行中に破棄
        FrameDriver.Run(1);
        talk.ExecuteEventFromDirect(0);
        Assert.False(TemporaryData.Instance.m_isEvent);

        // Deactivating stops the parallel page during its wait. After reactivation it starts from
        // the top, raising variable 6 a second time, from 1 to 2.
        ambient.gameObject.SetActive(false);                        // 並列ページが止まる
        ambient.gameObject.SetActive(true);
        FrameDriver.Run(1);
        Assert.Equal(2, PlayerData.Instance.m_variables_int[6]);    // 再開する
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EventManagerSwitchesOffEventsOutOfRangeButNotRunningOnes()
    {
        NS_Event near = null, far = null, busy = null;
        GameObject player = null;
        TestGame.Boot(() =>
        {
            player = Prefab.Object("Player", null, "Player");
            var manager = Prefab.Object("EventManager").AddComponent<EventManager>();
            Prefab.Set(manager, "m_sqrRangeOutDistance", 100f);     // 10m
            Prefab.Set(manager, "m_processEventPerFrame", 2);
            near = Event("Near", new EventPage());
            far = Event("Far", new EventPage());
            busy = Event("Busy", new EventPage());
            Cmd<EventCommand_Wait>(busy.eventPages[0].eventCommands, c => { c.isFrame = true; c.waitFrame = 100; });
        });
        // Busy starts its 100-frame wait before it is moved out of range.
        busy.ExecuteEventFromDirect(0);
        // Far and busy sit 50m away, outside the 10m range, while near stays where it was created.
        far.transform.position = busy.transform.position = new Vector3(0f, 0f, 50f);
        // Four frames are enough for the manager to visit all three events.
        FrameDriver.Run(4);
        Assert.True(near.enabled);
        Assert.False(far.enabled);
        Assert.True(busy.enabled);                                   // 実行中は止めない
        // At z = 45 the player is 5m from far and 45m from near, so their enabled states swap.
        player.transform.position = new Vector3(0f, 0f, 45f);
        FrameDriver.Run(4);
        Assert.True(far.enabled);
        Assert.False(near.enabled);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ConditionsOfEachFamilyAndComparisons()
    {
        NS_Event ev = null;
        EventCollider zone = null;
        GameObject player = null;
        TestGame.Boot(() =>
        {
            player = Prefab.Object("Player", null, "Player");
            ev = Event("Event", new EventPage());
            zone = Prefab.Object("Zone").AddComponent<EventCollider>();
        });
        // Checks one condition against the player's transform and this event, so each assert tests
        // a single Conditions value.
        bool M(Conditions c) => EventCommand_ConditionalBranches.IsMatched(c, player.transform, ev);
        var pd = PlayerData.Instance;
        var sd = SystemData.Instance;

        // スイッチ・システムスイッチ・一時スイッチ
        pd.m_switches[8] = true;
        sd.m_switches[2] = true;
        // Temp switches belong to the event itself, which is passed to IsMatched.
        ev.SetTempSwitch(1, true);
        Assert.True(M(new Conditions { dataId = 8 }));
        // boolValue false asks for the switch to be off, and switch 9 was never set.
        Assert.True(M(new Conditions { dataId = 9, boolValue = false }));
        Assert.True(M(new Conditions { type = ConditionType.SystemSwitch, dataId = 2 }));
        Assert.True(M(new Conditions { type = ConditionType.TempSwitch, dataId = 1 }));
        Assert.False(M(new Conditions { type = ConditionType.TempSwitch, dataId = 2 }));

        // 比較の種類: 値 3,4,5 を 4 と比べる（定数、変数、システム変数と変数、float）
        string[] expected = { "010", "011", "110", "001", "100", "101" };
        // Each string holds the results for values 3, 4 and 5 against 4, and its index is cast to
        // ComparisonType. Row 0, "010", matches only 4, so type 0 is the equality test that the
        // default comparison uses at the 0.3f check below.
        pd.m_variables_int[2] = 4;
        for (int t = 0; t < expected.Length; t++)
            for (int v = 0; v < 3; v++)
            {
                var cmp = (ComparisonType)t;
                // The same number goes into int variable 1, system variable 1 and float variable
                // 1, so all four condition forms compare one value.
                pd.m_variables_int[1] = sd.m_variables[1] = 3 + v;
                pd.m_variables_float[1] = 3f + v;
                bool want = expected[t][v] == '1';
                Assert.Equal(want, M(new Conditions { type = ConditionType.VariableInt, dataId = 1, intValue = 4, comparisonType = cmp }));
                // With idFlag set, the comparison uses variable idValue (2, which holds 4) in
                // place of intValue.
                Assert.Equal(want, M(new Conditions { type = ConditionType.VariableInt, dataId = 1, idFlag = true, idValue = 2, comparisonType = cmp }));
                // The system variable is compared with PlayerData int variable 2.
                Assert.Equal(want, M(new Conditions { type = ConditionType.SystemVariable, dataId = 1, idFlag = true, idValue = 2, comparisonType = cmp }));
                Assert.Equal(want, M(new Conditions { type = ConditionType.VariableFloat, dataId = 1, floatValue = 4f, comparisonType = cmp }));
            }
        pd.m_variables_float[1] = 0.1f + 0.2f;                          // float の等号はほぼ等しいで判定
        Assert.True(M(new Conditions { type = ConditionType.VariableFloat, dataId = 1, floatValue = 0.3f }));

        // アイテム個数とファイル
        pd.GetItem(10, 2);
        pd.GetFile(4, true);
        // The player holds 2 of item 10: a count of 2 matches and 3 does not. boolValue false asks
        // for not holding the item.
        Assert.True(M(new Conditions { type = ConditionType.HaveItem, dataId = 10, intValue = 2 }));
        Assert.False(M(new Conditions { type = ConditionType.HaveItem, dataId = 10, intValue = 3 }));
        Assert.False(M(new Conditions { type = ConditionType.HaveItem, dataId = 10, boolValue = false }));
        Assert.True(M(new Conditions { type = ConditionType.HaveItem, dataId = 11, boolValue = false }));
        Assert.True(M(new Conditions { type = ConditionType.HaveFile, dataId = 4 }));
        Assert.True(M(new Conditions { type = ConditionType.HaveFile, dataId = 5, boolValue = false }));

        // 向き: min > max は 360 をまたぐ範囲
        player.transform.eulerAngles = new Vector3(0f, 10f, 0f);
        Camera.main.transform.eulerAngles = new Vector3(0f, 200f, 0f);
        // Player yaw 10 lies in 300..60, which wraps through 0, and not in 30..90. Camera yaw 200
        // lies in 180..270 and not in 300..60.
        Assert.True(M(new Conditions { type = ConditionType.PlayerRotation, minFloatValue = 300f, maxFloatValue = 60f }));
        Assert.False(M(new Conditions { type = ConditionType.PlayerRotation, minFloatValue = 30f, maxFloatValue = 90f }));
        Assert.False(M(new Conditions { type = ConditionType.MainCameraRotation, minFloatValue = 300f, maxFloatValue = 60f }));
        Assert.True(M(new Conditions { type = ConditionType.MainCameraRotation, minFloatValue = 180f, maxFloatValue = 270f }));

        // イベントコライダー（空のタグは何でも）
        zone.AddObject(player);
        // With the player inside: tag Player matches, and tag Enemy with boolValue false matches
        // because no enemy is inside.
        Assert.True(M(new Conditions { type = ConditionType.EventCollider, eventCollider = zone, tagName = "Player" }));
        Assert.True(M(new Conditions { type = ConditionType.EventCollider, eventCollider = zone, tagName = "Enemy", boolValue = false }));
        Assert.True(M(new Conditions { type = ConditionType.EventCollider, eventCollider = zone }));
        zone.ResetEventCollider();
        var box = Prefab.Object("Box", null, "Enemy");
        zone.AddObject(box);
        Object.Destroy(box);                                            // 中で壊れたものは数えない
        FrameDriver.Run(1);
        // The destroyed box is no longer counted, so the zone reads as empty for any tag and for
        // Enemy.
        Assert.True(M(new Conditions { type = ConditionType.EventCollider, eventCollider = zone, boolValue = false }));
        Assert.True(M(new Conditions { type = ConditionType.EventCollider, eventCollider = zone, tagName = "Enemy", boolValue = false }));

        // 画面とゲームの状態
        Assert.True(M(new Conditions { type = ConditionType.Caption, boolValue = false }));
        // The Caption condition is false before ShowCaption and true after it.
        UICaptionAndChoices.Instance.ShowCaption("CAPTION", false);
        Assert.True(M(new Conditions { type = ConditionType.Caption }));
        Assert.True(M(new Conditions { type = ConditionType.TutorialSimple, boolValue = false }));
        Assert.False(M(new Conditions { type = ConditionType.Eventing }));
        pd.m_health = 30f;
        Assert.True(M(new Conditions { type = ConditionType.Health, floatValue = 0.5f, comparisonType = ComparisonType.LessThan }));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ActionTargetIsTheNearestEventThatCanBeActedOnInItsRange()
    {
        NS_Event near = null, far = null;
        TestGame.Boot(() =>
        {
            Prefab.Object("ActionTrigger", null, "ActionTrigger").AddComponent<ActionTrigger>();
            // Near's page 1 uses a touch trigger and needs switch 50, so page 0 applies while the
            // switch is off.
            near = Event("Near", new EventPage(), new EventPage { trigger = EventTrigger.Touch, conditions = new[] { new Conditions { dataId = 50 } } });
            far = Event("Far", new EventPage());
            near.transform.position = Vector3.forward;
            far.transform.position = Vector3.forward * 2f;
        });
        TemporaryData.Instance.m_primaryCamera = Camera.main;      // 面の MainCameraControl がする(アイコンの位置)
        var trigger = GameObject.FindWithTag("ActionTrigger");
        var actionTrigger = trigger.GetComponent<ActionTrigger>();
        // Far enters first and near second, yet near becomes the target, so the choice goes by
        // distance and not by order of entry.
        trigger.SendMessage("OnTriggerEnter", far.gameObject.AddComponent<BoxCollider>());
        trigger.SendMessage("OnTriggerEnter", near.gameObject.AddComponent<BoxCollider>());
        FrameDriver.Run(2);
        Assert.Same(near, actionTrigger.GetCurrentTarget());
        PlayerData.Instance.m_switches[50] = true;                  // 近い方は接触で起動するページに
        // Near's touch page now applies, so near is passed over and far, still in the trigger,
        // becomes the target.
        FrameDriver.Run(2);
        Assert.Same(far, actionTrigger.GetCurrentTarget());
        // A squared range of 1 leaves out far, which is 2 units forward.
        far.eventPages[0].actionIconSqrRange = 1f;                  // アイコン半径の外
        FrameDriver.Run(2);
        Assert.Null(actionTrigger.GetCurrentTarget());
        far.eventPages[0].actionIconSqrRange = -1f;
        // After far leaves, near is still passed over for its touch page, so no target remains.
        trigger.SendMessage("OnTriggerExit", far.GetComponent<Collider>());
        FrameDriver.Run(2);
        Assert.Null(actionTrigger.GetCurrentTarget());
        Assert.Empty(TestGame.Errors);
    }
}
