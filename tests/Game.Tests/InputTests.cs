// J39: input — buttons and axes by action, short/long press, vibration, controller kind.
using System;
using Rewired;
using UnityEngine;
using Xunit;

public class InputTests
{
    [Fact]
    public void ButtonsAndAxesByActionPressLengthsControllerKindAndVibration()
    {
        TestGame.Boot();
        NsInputManager input = NsInputManager.Instance;
        // S gives -1 on MoveVertical and also counts as that axis's negative button going down.
        InputFeed.PressKey(KeyCode.S);
        FrameDriver.Step();
        Assert.Equal(-1f, input.GetAxis("MoveVertical"));
        Assert.True(input.GetNegativeButtonDown("MoveVertical"));
        // E maps to Action. One step later the key is released, so GetButtonUp is true then.
        InputFeed.PressKey(KeyCode.E);
        FrameDriver.Step();
        Assert.True(input.GetButtonDown("Action"));
        Assert.True(input.GetAnyButtonDown());
        FrameDriver.Step();
        Assert.True(input.GetButtonUp("Action"));

        InputFeed.HoldKey(KeyCode.E, 0.2f);                     // 短押し
        // A 0.2s hold gives one short-press release and no long press. A 1.5s hold gives one long
        // press and no short release. So the long-press threshold lies between the two.
        Assert.Equal((1, 0), Count(1.5f, () => input.GetButtonShortPressUp("Action"), () => input.GetButtonLongPressDown("Action")));
        InputFeed.HoldKey(KeyCode.E, 1.5f);                     // 長押し
        Assert.Equal((0, 1), Count(2f, () => input.GetButtonShortPressUp("Action"), () => input.GetButtonLongPressDown("Action")));

        // Pressing a button on the PlayStation 4 pad makes it the active controller, which is
        // reported as PLAYSTATION.
        StandInDevices.ConnectJoystick(StandInDevices.PlayStation4Guid);
        StandInDevices.PressJoystickElement("A");
        FrameDriver.Step();
        Assert.True(input.GetButton("Action"));
        Assert.Equal(NsInputManager.ControllerKind.PLAYSTATION, input.GetControllerKind());
        // A 0.2s vibration is on at once and off again after 0.3s.
        input.PlayVibration(0.5f, 0.2f);
        Assert.True(input.IsVibrated());
        TestGame.Wait(0.3f);
        Assert.False(input.IsVibrated());

        InputFeed.PressKey(KeyCode.E);                          // キーボードに戻ると振動しない
        FrameDriver.Step();
        Assert.Equal(NsInputManager.ControllerKind.MOUSE_KEYBOARD, input.GetControllerKind());
        input.PlayVibration(0.5f, 0.2f);
        Assert.False(input.IsVibrated());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void VibrationFollowsTheOptionAndInputCanBeSwitchedOff()
    {
        TestGame.Boot();
        NsInputManager input = NsInputManager.Instance;
        StandInDevices.ConnectJoystick(new Guid("00000000-0000-0000-0000-000000000001"));   // 知らないパッド
        StandInDevices.PressJoystickElement("B");
        FrameDriver.Step();
        Assert.Equal(NsInputManager.ControllerKind.GAMEPAD, input.GetControllerKind());
        // With the vibration option off, PlayVibration leaves the pad still.
        OptionData.Instance.m_enableVibration = false;
        input.PlayVibration(1f, 0f);
        Assert.False(input.IsVibrated());
        OptionData.Instance.m_enableVibration = true;
        input.PlayVibration(1f, 0f, NsInputManager.VibrationMotorType.LEFT);   // 0秒は止めるまで続く
        TestGame.Wait(1f);
        Assert.True(input.IsVibrated());
        input.StopVibration();
        Assert.False(input.IsVibrated());

        input.SetEnableInput(false);                            // 操作を受け付けない
        InputFeed.PressKey(KeyCode.E);
        // Both a keyboard key and a direct action press are ignored while input is off.
        InputFeed.PressAction("UISubmit");
        FrameDriver.Step();
        Assert.False(input.GetButton("Action"));
        Assert.False(input.GetButton("UISubmit"));
        input.SetEnableInput(true);
        InputFeed.PressKey(KeyCode.E);
        FrameDriver.Step();
        Assert.True(input.GetButton("Action"));
        Assert.Empty(TestGame.Errors);
    }

    // Runs frames for the given seconds and counts the frames each condition held.
    static (int, int) Count(float seconds, Func<bool> a, Func<bool> b)
    {
        int na = 0, nb = 0;
        // The frame count is seconds divided by FrameDriver.StepSeconds, rounded up. Each frame is
        // stepped before both conditions are read.
        for (int i = 0; i < Math.Ceiling(seconds / FrameDriver.StepSeconds); i++)
        {
            FrameDriver.Step();
            if (a()) na++;
            if (b()) nb++;
        }
        return (na, nb);
    }
}
