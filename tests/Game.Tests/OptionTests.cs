// J7: options — change each setting, apply, save, reset a tab to defaults, discard on cancel.
// J8: key binding — rebind an action for keyboard/mouse or pad, restore defaults, keep it saved.
using System.Linq;
using Host;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using Xunit;

public class OptionTests
{
    [Fact]
    public void ChangeApplySaveResetATabToDefaultsAndDiscardOnCancel()
    {
        TestGame.Boot();
        UIOption.Instance.Show();
        TestGame.Wait(0.5f);
        // The options screen opens with the first row of the first tab, Language, selected.
        Assert.Contains("Page0/Viewport/Content/Row0/label: Language", TestGame.Selected());

        TestGame.Press("UINextTab");
        TestGame.Press("UINextTab");                            // AUDIO
        TestGame.Press("UIHorizontal", -1);                     // マスター音量 8 → 7（即時反映）
        Assert.Contains("Page2/Viewport/Content/Row0/value: 7", TestGame.Selected());
        // The change reaches OptionData at once, before Apply.
        Assert.Equal(7, OptionData.Instance.m_masterVolume);

        TestGame.Press("UIApply");                              // 反映して保存
        TestGame.Answer(UIConfirm.ConfirmType.OK);
        // Apply writes the value to option.sav, so it becomes the value Cancel later falls back
        // to.
        Assert.Equal(7, ES3.Load<int>("masterVolume", "option.sav"));

        TestGame.Press("UIVertical", -1);
        TestGame.Press("UIHorizontal", 1);                      // ボイス 8 → 9
        TestGame.Press("UIDefault");                            // このタブを初期値へ
        // Default resets both rows of the audio tab to 8, including the master volume already
        // saved as 7.
        string screen = Program.Screen();
        Assert.Contains("Row0/value: 8", screen);
        Assert.Contains("Row1/value: 8", screen);

        TestGame.Press("UICancel");                             // 変更を破棄して閉じる
        TestGame.Answer(UIConfirm.ConfirmType.YesOrNo, yes: true);
        TestGame.Wait(0.5f);
        Assert.False(UIOption.Instance.IsShowing);
        // Cancel restores the saved state rather than the defaults: master goes back to 7 and
        // voice to 8.
        Assert.Equal(7, OptionData.Instance.m_masterVolume);    // 保存した値に戻る
        Assert.Equal(8, OptionData.Instance.m_voiceVolume);
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Language, field of view and frame limit are saved, then a restart with the same saves folder
    /// must load them back; a second restart runs with one key removed from option.sav.
    /// </summary>
    [Fact]
    public void OptionsPersistAcrossARestartAndATamperedFileIsRecreated()
    {
        // Boot returns the saves folder; Restart reuses it, so each run loads what the previous
        // one wrote.
        string saves = TestGame.Boot();
        OptionData option = OptionData.Instance;
        option.m_textLanguage = OptionData.Languages.JAPANESE;
        option.m_cameraFieldOfView = OptionData.CameraFovType.FOV_90;
        option.m_fpsLimit = OptionData.FpsLimit.FPS_120;
        // Only values written by SaveOptionData survive the restart.
        option.SaveOptionData();

        TestGame.Restart(saves);
        option = OptionData.Instance;
        Assert.Equal(OptionData.Languages.JAPANESE, option.m_textLanguage);
        // Loading the language option also switches I2 Localization's current language.
        Assert.Equal("Japanese", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal(OptionData.CameraFovType.FOV_90, option.m_cameraFieldOfView);
        // FPS_120 becomes a target frame rate of 120.
        Assert.Equal(120, Application.targetFrameRate);

        ES3.DeleteKey("master_option_nasus", "option.sav");    // 改ざん・破損
        TestGame.Restart(saves);
        // Without that key the stored options are dropped: the field of view is back at FOV_80 and
        // the key is written again.
        Assert.Equal(OptionData.CameraFovType.FOV_80, OptionData.Instance.m_cameraFieldOfView);
        Assert.True(ES3.KeyExists("master_option_nasus", "option.sav"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void AppliedOptionsReachTheSceneCamerasVolumesAndLights()
    {
        Cinemachine.CinemachineVirtualCamera vcam = null;
        LiftGammaGain liftGammaGain = null;
        MotionBlur motionBlur = null;
        HDAdditionalLightData light = null;
        // The setup builds what the option code finds in the scene: a Volume holding
        // LiftGammaGain, an OptionVolume with the overrides the options control, a light and an
        // event virtual camera.
        TestGame.Boot(() =>
        {
            var volume = Prefab.Object("Volume", null, "Volume").AddComponent<Volume>();
            volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            liftGammaGain = volume.sharedProfile.Add<LiftGammaGain>();
            var optionVolume = Prefab.Object("OptionVolume", null, "OptionVolume").AddComponent<Volume>();
            optionVolume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            optionVolume.sharedProfile.Add<ContactShadows>();
            optionVolume.sharedProfile.Add<AmbientOcclusion>();
            optionVolume.sharedProfile.Add<Bloom>();
            motionBlur = optionVolume.sharedProfile.Add<MotionBlur>();
            light = Prefab.Object("Light").AddComponent<HDAdditionalLightData>();
            var eventCamera = Prefab.Object("EventVcam");
            vcam = eventCamera.AddComponent<Cinemachine.CinemachineVirtualCamera>();
            eventCamera.AddComponent<VirtualCameraParamFix>();
        });
        OptionData option = OptionData.Instance;
        option.m_cameraFieldOfView = OptionData.CameraFovType.FOV_70;
        option.m_brightness = 20;
        option.m_vsync = true;
        option.m_motionBlur = false;
        option.m_volumeLight = false;
        // ApplyOptionData pushes every field set above into the scene in one call.
        option.ApplyOptionData();

        Assert.Equal(42.9956664462496f, vcam.m_Lens.FieldOfView, 3);     // VirtualCameraParamFix
        Assert.Equal(0.5f, liftGammaGain.gamma.value.w, 3);                     // 明るさ最大
        Assert.Equal(1, QualitySettings.vSyncCount);
        // With vSync on, the frame rate limit is cleared to -1.
        Assert.Equal(-1, Application.targetFrameRate);
        // Motion blur off is expressed as an active override with intensity 0 on the option
        // volume.
        Assert.True(motionBlur.intensity.overrideState);
        Assert.Equal(0f, motionBlur.intensity.value);
        // m_volumeLight false turns off volumetric lighting on the scene light.
        Assert.False(light.affectsVolumetric);

        // 16:10 の解像度ならレンダーテクスチャも 16:10
        option.m_supportScreenResolutions = new[] { new OptionData.ScreenResolutionData(), new OptionData.ScreenResolutionData { width = 1280, height = 800 } };
        // Index 1 selects the 1280 x 800 entry.
        option.m_screenResolution = 1;
        // RenderTextureCamera copies the template camera; after two frames the copy is found by
        // name, inactive objects included.
        var rtCamera = Prefab.Object("Monitor").AddComponent<RenderTextureCamera>();
        rtCamera.templateCamera = Camera.main;
        FrameDriver.Run(2);
        Camera copy = UnityEngine.Object.FindObjectsOfType<Camera>(true).Single(c => c.name == "RenderTextureCamera");
        // The copy's texture is 800 high, matching the chosen 1280 x 800 resolution.
        Assert.Equal(800, copy.targetTexture.height);
        Assert.False(copy.gameObject.activeSelf);
        // The copy is inactive and carries no AudioListener, so the scene does not end up with two
        // listeners.
        Assert.Null(copy.GetComponent<AudioListener>());
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// With V-Sync on, moving the cursor skips the frame-rate and dynamic-resolution rows in both
    /// directions.
    /// </summary>
    [Fact]
    public void VSyncOnMakesTheFrameRateAndDynamicResolutionRowsUnselectable()
    {
        TestGame.Boot();
        UIOption.Instance.Show();
        TestGame.Wait(0.5f);
        TestGame.Press("UIPrevTab");                            // GRAPHICS
        // Four steps down from Row0 reach Row4.
        TestGame.Press("UIVertical", -1, 4);
        Assert.Contains("Row4/label: V-Sync", TestGame.Selected());
        TestGame.Press("UIHorizontal", 1);                      // 垂直同期 ON
        TestGame.Press("UIVertical", -1);                       // フレームレートと動的解像度を飛ばす
        // Row5 and Row6 are skipped, so one step down lands on Row7 and one step up returns
        // straight to Row4.
        Assert.Contains("Row7/label: Rendering Quality", TestGame.Selected());
        TestGame.Press("UIVertical", 1);
        Assert.Contains("Row4/label: V-Sync", TestGame.Selected());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void RebindAKeyboardActionAndKeepItAcrossARestart()
    {
        string saves = TestGame.Boot();
        // The keyboard page opens with binding 0, Move Forward, selected.
        OpenKeyBinding(pad: false);
        Assert.Contains("KeyBindKeyboard/Viewport/Content/Bind0/label: Move Forward", TestGame.Selected());
        // Binding 4 is Action, E by default.
        UIPartsKeyBindButton action = Bind(false, 4);
        Assert.Equal("E", Key(action));

        TestGame.Press("UIVertical", -1, 4);
        TestGame.Press("UISubmit");                             // 「Action」の入力待ち
        TestGame.Wait(0.2f);
        // The binding that is waiting takes the next key pressed.
        InputFeed.PressKey(KeyCode.G);
        FrameDriver.Run(2);
        Assert.Equal("G", Key(action));
        // G now fires Action in the live input map and E no longer does.
        Assert.True(Pressed(KeyCode.G, "Action"));
        Assert.False(Pressed(KeyCode.E, "Action"));

        TestGame.Press("UICancel");                             // 閉じると保存
        TestGame.Wait(0.3f);
        // After the restart the binding is loaded from the saves folder.
        TestGame.Restart(saves);
        Assert.True(Pressed(KeyCode.G, "Action"));
        Assert.False(Pressed(KeyCode.E, "Action"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void AnUnassignedActionKeepsTheBindingPageOpenAndDefaultsRestoreIt()
    {
        TestGame.Boot();
        OpenKeyBinding(pad: false);
        TestGame.Press("UIVertical", -1, 4);
        TestGame.Press("UISubmit");
        TestGame.Wait(0.2f);
        InputFeed.PressKey(KeyCode.W);                          // 前進のキーを「Action」へ：前進が未割り当てに
        FrameDriver.Run(2);
        // The displaced Move Forward binding shows '-' as unassigned.
        Assert.Equal("-", Key(Bind(false, 0)));

        TestGame.Press("UICancel");                             // 未割り当てがあるので閉じない
        // The warning is acknowledged with OK and the page stays open with Move Forward selected.
        TestGame.Answer(UIConfirm.ConfirmType.OK);
        Assert.True(Bind(false, 0).transform.parent.gameObject.activeInHierarchy);
        Assert.Contains("Bind0/label: Move Forward", TestGame.Selected());

        TestGame.Press("UIDefault");                            // 初期値に戻す
        // Defaults restore both W for Move Forward and E for Action.
        Assert.Equal("W", Key(Bind(false, 0)));
        Assert.Equal("E", Key(Bind(false, 4)));
        TestGame.Press("UICancel");
        TestGame.Wait(0.3f);
        // With no unassigned action left, Cancel closes the page and the selection returns to its
        // entry in the options.
        Assert.Contains("Key Bindings (Keyboard / Mouse)", TestGame.Selected());
        Assert.True(Pressed(KeyCode.E, "Action"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void APadBindingIsKeptForTheSamePadOnly()
    {
        string saves = TestGame.Prepare();
        // Each restart here connects a pad by GUID; the binding saved with one pad must not carry
        // over to another.
        TestGame.Restart(saves, StandInDevices.XboxOneGuid);
        OpenKeyBinding(pad: true);
        // Pad binding 0 is Action, A by default.
        Assert.Equal("A", Key(Bind(true, 0)));
        TestGame.Press("UISubmit");                             // 「Action」の入力待ち
        TestGame.Wait(0.2f);
        StandInDevices.PressJoystickElement("Right Trigger");      // 既定で空いているトリガー
        FrameDriver.Run(2);
        Assert.Equal("Right Trigger", Key(Bind(true, 0)));
        TestGame.Press("UICancel");
        TestGame.Wait(0.3f);

        TestGame.Restart(saves, StandInDevices.XboxOneGuid);
        Assert.True(PressedPad("Right Trigger", "Action"));

        TestGame.Restart(saves, StandInDevices.PlayStation4Guid);       // 別のパッドでは既定の割り当て
        Assert.True(PressedPad("A", "Action"));
        Assert.False(PressedPad("Right Trigger", "Action"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void UnpluggingThePadOnItsBindingPageWarnsAndFallsBackToTheKeyboard()
    {
        TestGame.Boot();
        // ConnectJoystick returns the pad so that it can be unplugged later.
        Joystick pad = StandInDevices.ConnectJoystick(StandInDevices.XboxOneGuid);
        Assert.True(PressedPad("A", "Action"));
        OpenKeyBinding(pad: true);
        // While the pad page is open, the controller kind is XBOX.
        Assert.Equal(NsInputManager.ControllerKind.XBOX, NsInputManager.Instance.GetControllerKind());
        StandInDevices.DisconnectJoystick(pad);                 // 割り当て画面でパッドを抜く
        TestGame.Wait(0.5f);
        // Unplugging opens a warning with this text, which must be dismissed before input
        // continues.
        Assert.Contains("The controller was disconnected.", Program.Screen());
        TestGame.Answer(UIConfirm.ConfirmType.OK);
        TestGame.Press("UIVertical", -1);                       // 次の入力はキーボード扱い
        Assert.Equal(NsInputManager.ControllerKind.MOUSE_KEYBOARD, NsInputManager.Instance.GetControllerKind());
        Assert.Empty(TestGame.Errors);
    }

    // ---- helpers ----

    static void OpenKeyBinding(bool pad)
    {
        // Opens the options, moves to the CONTROLS tab and submits row 6 for keyboard bindings or
        // row 7 for pad bindings.
        UIOption.Instance.Show();
        TestGame.Wait(0.5f);
        TestGame.Press("UINextTab");                            // CONTROLS
        TestGame.Press("UIVertical", -1, pad ? 7 : 6);
        TestGame.Press("UISubmit");
        TestGame.Wait(0.2f);
    }

    /// <summary>
    /// m_keybindParams holds the keyboard page at index 0 and the pad page at index 1; index picks
    /// a button within that page.
    /// </summary>
    static UIPartsKeyBindButton Bind(bool pad, int index)
        => Prefab.Get<UIOption.KeyBindParam[]>(UIOption.Instance, "m_keybindParams")[pad ? 1 : 0].m_keybindButtons[index];

    static string Key(UIPartsKeyBindButton button)
    {
        // A binding is drawn either as an icon or as text: with the icon enabled its sprite name
        // is the key, otherwise the text is, '-' when unassigned.
        var icon = Prefab.Get<Image>(button, "m_icon");
        return icon.enabled ? icon.sprite.name : Prefab.Get<TextMeshProUGUI>(button, "m_text").text;
    }

    /// <summary>
    /// Feeds one key press, advances one frame so NsInputManager sees it, and reports whether the
    /// action counts as held.
    /// </summary>
    static bool Pressed(KeyCode key, string action)
    {
        InputFeed.PressKey(key);
        FrameDriver.Step();
        return NsInputManager.Instance.GetButton(action);
    }

    /// <summary>
    /// Same as Pressed, for a pad element addressed by name.
    /// </summary>
    static bool PressedPad(string element, string action)
    {
        StandInDevices.PressJoystickElement(element);
        FrameDriver.Step();
        return NsInputManager.Instance.GetButton(action);
    }
}
