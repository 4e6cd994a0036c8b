/*
 * Builds events from command objects with EventBuilder, runs them with ExecuteEventFromDirect, and
 * checks PlayerData, SystemData, TemporaryData and UI singletons afterwards. Commands run in the
 * order they were linked. A command that opens a screen holds the event until the test answers
 * with a simulated press and a wait, so presses must follow command order. The tests cover one
 * command of each kind, every arithmetic operation and operand source, and the skipped item screen
 * with the cancel branch of item use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static EventBuilder;
using Calc = EventCommand_ControlVariables.CalculationType;
using Operand = EventCommand_ControlVariables.VariableOperandType;

// J12: event data commands — switches, temp switches, variables, items, files, player status, control locks.
public class EventDataTests
{
    /// <summary>
    /// The whole chain runs as one event, with button presses answering the item, file and item-use
    /// screens in turn.
    /// </summary>
    [Fact]
    public void DataCommandsChangeSwitchesVariablesItemsFilesStatusAndLocks()
    {
        NS_Event ev = null;
        PlayerControl player = null;
        TestGame.Boot(() =>
        {
            player = ActorScene.Player(Vector3.zero);
            ev = Event("Event", new EventPage());
            var root = ev.eventPages[0].eventCommands;
            Cmd<EventCommand_ControlSwitches>(root, c => { c.switchId = 30; c.switchState = true; });
            // The range is given high to low, 12 down to 10, yet switches 10 through 12 are all
            // set. Writing system switches also flags system data for update.
            Cmd<EventCommand_ControlSwitches>(root, c => { c.controlType = true; c.minSwitchId = 12; c.maxSwitchId = 10; c.switchState = true; c.isSystemSwitch = true; });
            Cmd<EventCommand_ControlTempSwitches>(root, c => { c.switchId = 2; c.switchState = true; });
            // With no calculation type set, the constant is assigned: variable 5 becomes 7.
            Cmd<EventCommand_ControlVariables>(root, c => { c.variableId = 5; c.constantValueInt = 7; });
            // variableType true selects the float variables.
            Cmd<EventCommand_ControlVariables>(root, c => { c.variableType = true; c.variableId = 2; c.constantValueFloat = 1.5f; });
            // System variable 3 starts at 0, so adding 4 leaves 4.
            Cmd<EventCommand_ControlVariables>(root, c => { c.isSystemVariable = true; c.variableId = 3; c.calcType = Calc.Add; c.constantValueInt = 4; });
            Cmd<EventCommand_ChangeItems>(root, c => { c.itemId = 12; c.constantValue = 3; c.showGetScreen = true; });
            // operationType true subtracts, taking the amount from variable 6, which the test sets
            // to 1 before running: 3 - 1 leaves 2.
            Cmd<EventCommand_ChangeItems>(root, c => { c.itemId = 12; c.operationType = true; c.operandType = true; c.variableId = 6; });
            Cmd<EventCommand_ViewFile>(root, c => { c.fileId = 3; c.getFile = true; });
            // The item-use command's children are branches: the first runs for item 12, the last
            // for cancel.
            var use = Cmd<EventCommand_UseItem>(root, c => c.useItems = new List<int> { 12 });
            AddVar(Cmd<EventCommand>(use), 8, 1);                  // アイテム12を使った
            AddVar(Cmd<EventCommand>(use), 8, 100);                // キャンセル
            Cmd<EventCommand_ChangePlayerStatus>(root, c => { c.statusType = EventCommand_ChangePlayerStatus.StatusType.ForceCrouch; c.isEnabled = true; });
            Cmd<EventCommand_SetControlPermission>(root, c => c.m_controlType = EventCommand_SetControlPermission.ControlPermissionType.PlayerAndCamera);
            Cmd<EventCommand_SetControlPermission>(root, c => { c.m_controlType = EventCommand_SetControlPermission.ControlPermissionType.Camera; c.m_permission = true; });
        });
        var pd = PlayerData.Instance;
        // Set before the event runs, because the second item command reads this variable.
        pd.m_variables_int[6] = 1;

        ev.ExecuteEventFromDirect(0);
        Assert.True(pd.m_switches[30]);
        Assert.True(SystemData.Instance.m_switches[10] && SystemData.Instance.m_switches[11] && SystemData.Instance.m_switches[12]);
        Assert.True(TemporaryData.Instance.m_isUpdateSystemData);
        Assert.True(ev.GetTempSwitch(2));
        Assert.Equal(7, pd.m_variables_int[5]);
        Assert.Equal(1.5f, pd.m_variables_float[2]);
        Assert.Equal(4, SystemData.Instance.m_variables[3]);
        // An item never obtained before shows the get screen and holds the event there.
        Assert.True(UIItem.Instance.IsShowing);                     // 初めてのアイテムは入手画面で待つ
        TestGame.Wait(1f);
        TestGame.Press("UICancel");
        TestGame.Wait(1f);
        Assert.Equal(2, pd.GetItemNum(12));                         // 3 個入手して変数6の 1 個を減らす
        Assert.True(pd.m_switches[5]);                              // インベントリ案内
        Assert.True(UIFile.Instance.IsShowing);
        TestGame.Press("UICancel");
        TestGame.Wait(1f);
        Assert.True(pd.HaveFile(3));
        Assert.True(pd.m_switches[241]);
        // Submitting picks item 12, so only the first branch adds to variable 8.
        TestGame.Press("UISubmit");                                 // アイテム12を使う
        TestGame.Wait(1f);
        Assert.Equal(1, pd.m_variables_int[8]);
        Assert.True(player.GetPlayerStatus(EventCommand_ChangePlayerStatus.StatusType.ForceCrouch));
        // The first permission command locks both player and camera; the second unlocks only the
        // camera.
        Assert.False(TemporaryData.Instance.IsPlayerControllable());
        Assert.True(TemporaryData.Instance.IsCameraControllable());
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void VariablesTakeEachOperandAndCalculation()
    {
        NS_Event ev = null;
        TestGame.Boot(() => ev = Event("Event", new EventPage()));
        var pd = PlayerData.Instance;
        var root = ev.eventPages[0].eventCommands;
        // Cmd invokes the setter at once, so each lambda in the loop reads the current i even
        // though the loop variable is shared.
        void V(Action<EventCommand_ControlVariables> set) => Cmd(root, set);
        // Each variable 20 + i starts at 17 and takes 5 under calculation i. Integer division
        // gives 3 and the float gives 3.4; 17 mod 5 is 2 and 17 × 5 is 85.
        for (int i = 0; i < 6; i++)                                 // 17 と 5 で Set Add Sub Mul Div Mod
        {
            pd.m_variables_int[20 + i] = 17;
            pd.m_variables_float[20 + i] = 17f;
            V(c => { c.variableId = 20 + i; c.calcType = (Calc)i; c.constantValueInt = 5; });
            V(c => { c.variableType = true; c.variableId = 20 + i; c.calcType = (Calc)i; c.constantValueFloat = 5f; });
        }
        pd.m_variables_int[9] = 5;
        pd.GetItem(12, 5);
        // The difficulty operand is expected to give 2 for HARD.
        pd.m_difficulty = PlayerData.Difficulty.HARD;
        V(c => { c.variableId = 30; c.operandType = Operand.Variable; c.variableValueId = 9; });
        V(c => { c.variableId = 31; c.operandType = Operand.Item; c.variableValueId = 12; });
        V(c => { c.variableId = 32; c.operandType = Operand.Difficulty; });
        // The random bounds are given high to low, and the result still falls between 5 and 6.
        V(c => { c.variableId = 33; c.operandType = Operand.Random; c.randomMinValueInt = 6; c.randomMaxValueInt = 5; });
        // Variables 42 down to 40 each get 1 added to 0.
        V(c => { c.controlType = true; c.minVariableId = 42; c.maxVariableId = 40; c.calcType = Calc.Add; c.constantValueInt = 1; });
        V(c => { c.isSystemVariable = true; c.variableId = 4; c.operandType = Operand.Variable; c.variableValueId = 9; });

        ev.ExecuteEventFromDirect(0);
        Assert.Equal(new[] { 5, 22, 12, 85, 3, 2 }, pd.m_variables_int[20..26]);
        Assert.Equal(new[] { 5f, 22f, 12f, 85f, 3.4f, 2f }, pd.m_variables_float[20..26]);
        Assert.Equal(new[] { 5, 5, 2 }, pd.m_variables_int[30..33]);
        Assert.InRange(pd.m_variables_int[33], 5, 6);
        Assert.Equal(new[] { 1, 1, 1 }, pd.m_variables_int[40..43]);
        Assert.Equal(5, SystemData.Instance.m_variables[4]);         // システム変数も演算子はプレイヤー変数
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Checks the toast for a known item and the cancel branch of item use, which ends the event
    /// early.
    /// </summary>
    [Fact]
    public void KnownItemOnlyToastsAndCancelledItemUseRunsTheLastBranch()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            ev = Event("Event", new EventPage());
            var root = ev.eventPages[0].eventCommands;
            Cmd<EventCommand_ChangeItems>(root, c => { c.itemId = 12; c.constantValue = 1; c.showGetScreen = true; });
            var use = Cmd<EventCommand_UseItem>(root, c => c.useItems = new List<int> { 12, 13 });
            AddVar(Cmd<EventCommand>(use), 8, 1);
            AddVar(Cmd<EventCommand>(use), 8, 2);
            // The cancel branch is the last child. It adds 100 and then ends the event, so the
            // final root command never runs.
            var cancel = Cmd<EventCommand>(use);
            AddVar(cancel, 8, 100);
            Cmd<EventCommand_EndEvent>(cancel);
            AddVar(root, 9, 1);                                     // 実行されない
        });
        var pd = PlayerData.Instance;
        // Item 12 is marked as already obtained, and system switch 7 is on, so no screen waits and
        // switch 5 stays off.
        pd.m_alreadyGetItems.Add(12);
        SystemData.Instance.m_switches[7] = true;                   // インベントリ案内は済み

        ev.ExecuteEventFromDirect(0);
        Assert.False(UIItem.Instance.IsShowing);                    // 入手済みなら待たない
        Assert.Contains("Item 12\n", Host.Program.Screen());
        Assert.False(pd.m_switches[5]);
        TestGame.Wait(0.5f);
        Assert.True(UIUseItem.Instance.IsShowing);
        // Cancelling the use screen runs the last branch.
        TestGame.Press("UICancel");
        TestGame.Wait(1f);
        Assert.Equal(100, pd.m_variables_int[8]);
        Assert.Equal(0, pd.m_variables_int[9]);
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }
}
