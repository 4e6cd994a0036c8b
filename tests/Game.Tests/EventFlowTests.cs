/*
 * Checks the flow commands: loops, branches, waits, choices, sub-events and ending an event from
 * nested branches. Each test builds an event tree with EventBuilder and advances frames or seconds
 * between checks. Variables record which branches ran.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J11: event flow commands — loop, end loop, conditional branch, choices, end event, sub-event, wait.
public class EventFlowTests
{
    /// <summary>
    /// A conditional branch under the given parent, holding the given condition.
    /// </summary>
    static EventCommand_ConditionalBranches Branch(EventCommand parent, Conditions condition) =>
        Cmd<EventCommand_ConditionalBranches>(parent, c => c.condition = condition);

    [Fact]
    public void LoopBranchWaitChoicesSubEventAndEndEvent()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            // The sub-event waits five frames before adding 1 to variable 3, which exposes whether
            // the caller waited for it.
            var sub = Event("Sub", new EventPage());
            Cmd<EventCommand_Wait>(sub.eventPages[0].eventCommands, c => { c.isFrame = true; c.waitFrame = 5; });
            AddVar(sub.eventPages[0].eventCommands, 3, 1);

            ev = Event("Main", new EventPage());
            var root = ev.eventPages[0].eventCommands;
            // Each pass adds 1 to variable 1. Once it reaches 3, the branch's EndLoop leaves the
            // loop.
            var loop = Cmd<EventCommand_Loop>(root);                 // 変数1が3になるまで加算
            AddVar(loop, 1, 1);
            var enough = Branch(loop, new Conditions { type = ConditionType.VariableInt, dataId = 1, intValue = 3, comparisonType = ComparisonType.GreaterThanEqualTo });
            Cmd<EventCommand_EndLoop>(enough);
            Cmd<EventCommand_Wait>(root, c => c.waitTime = 0.5f);
            var choices = Cmd<EventCommand_ShowChoices>(root, c => { c.captionKey = "QUESTION"; c.choiceKeys = new List<string> { "NO", "YES" }; });
            var no = Cmd<EventCommand>(choices);
            AddVar(no, 2, 10);
            Cmd<EventCommand_EndEvent>(no);
            var yes = Cmd<EventCommand>(choices);
            Cmd<EventCommand_ExecuteSubEvent>(yes, c => { c.targetEvent = sub; c.waitComplete = true; });
            AddVar(root, 2, 1);
        });
        var pd = PlayerData.Instance;

        ev.ExecuteEventFromDirect(0);
        // Ten frames are enough for the three loop passes.
        FrameDriver.Run(10);
        Assert.Equal(3, pd.m_variables_int[1]);                     // EndLoop で抜けた
        Assert.False(UICaptionAndChoices.Instance.IsShowingChoices);   // まだ 0.5 秒待っている
        TestGame.Wait(0.5f);
        Assert.Contains("Game/YES", Program.Screen());
        // One UIVertical step of -1 followed by Action picks YES, the second choice.
        TestGame.Press("UIVertical", -1);
        TestGame.Press("Action");                                   // YES: サブイベントの終了を待つ
        // Straight after the choice neither variable has moved. After five frames both are 1, so
        // the main event waited for the sub-event to finish.
        Assert.Equal(0, pd.m_variables_int[3]);
        Assert.Equal(0, pd.m_variables_int[2]);
        FrameDriver.Run(5);
        Assert.Equal(1, pd.m_variables_int[3]);
        Assert.Equal(1, pd.m_variables_int[2]);
        Assert.False(ev.IsEventing());

        // The second run takes the default choice, NO. It adds 10 to the 1 left from the first
        // run, giving 11, and ends before the final add.
        ev.ExecuteEventFromDirect(0);                               // NO: 選択肢の中の EndEvent でイベント終了
        TestGame.Wait(1f);
        TestGame.Press("Action");
        FrameDriver.Run(2);
        Assert.Equal(11, pd.m_variables_int[2]);
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EndEventInsideABranchInsideALoopEndsTheWholeEvent()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            ev = Event("Main", new EventPage());
            var root = ev.eventPages[0].eventCommands;
            var loop = Cmd<EventCommand_Loop>(root);
            AddVar(loop, 1, 1);
            // The loop stops when variable 1 reaches 2, where the branch's EndEvent ends the whole
            // event. The add after the loop never runs.
            Cmd<EventCommand_EndEvent>(Branch(loop, new Conditions { type = ConditionType.VariableInt, dataId = 1, intValue = 2 }));
            AddVar(root, 2, 1);                                     // 実行されない
        });
        ev.ExecuteEventFromDirect(0);
        FrameDriver.Run(10);
        Assert.Equal(2, PlayerData.Instance.m_variables_int[1]);
        Assert.Equal(0, PlayerData.Instance.m_variables_int[2]);
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void WaitCountsGameTimeOrRealTime()
    {
        NS_Event game = null, real = null;
        TestGame.Boot(() =>
        {
            game = Event("Game", new EventPage());
            Cmd<EventCommand_Wait>(game.eventPages[0].eventCommands, c => c.waitTime = 0.5f);
            real = Event("Real", new EventPage());
            Cmd<EventCommand_Wait>(real.eventPages[0].eventCommands, c => { c.timeType = true; c.isRandom = true; c.waitTimeMin = 0.4f; c.waitTimeMax = 0.5f; });
        });
        // With time stopped, the game-time wait never finishes, while the random real-time wait of
        // 0.4 to 0.5 s ends within the 0.6 s the test waits.
        Time.timeScale = 0f;                                        // 時間停止中
        game.ExecuteEventFromDirect(0);
        real.ExecuteEventFromDirect(0);
        TestGame.Wait(0.6f);
        Assert.True(game.IsEventing());
        Assert.False(real.IsEventing());
        // Restoring the time scale lets the game-time wait complete.
        Time.timeScale = 1f;
        TestGame.Wait(0.6f);
        Assert.False(game.IsEventing());
        Assert.Empty(TestGame.Errors);
    }
}
