/*
 * Builds one event whose single page chains caption, picture, fade, sound, camera, light,
 * animation, transform, activation, message, timeline, NPC movement, look-at and time-scale
 * commands. It runs the page directly and checks scene state at fixed times while the waiting
 * commands hold back the ones after them. A second test checks two things: a caption without a
 * time waits for the submit button and blocks the pause menu, and a caption timed in real time
 * still ends while Time.timeScale is zero. Scene objects are made inside the TestGame.Boot
 * callback and kept in locals that the asserts read after boot returns.
 */
using System;
using Host;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using Xunit;
using static EventBuilder;

// J13: event presentation commands — caption, picture, fade, sound, camera, light, animation, transform, set active,
// send message, time scale, timeline, NPC move and look-at.
public class EventPresentationTests
{
    /// <summary>
    /// Playable asset with a fixed length of 0.5s, so the director started by the timeline command
    /// is still playing when it is checked 0.1s later.
    /// </summary>
    class Cut : PlayableAsset { public override double duration => 0.5; }
    /// <summary>
    /// Stores the bool that arrives through SendMessage, so the test can read back the switch value
    /// sent by the message command.
    /// </summary>
    class Receiver : MonoBehaviour { public bool signal; void OnSignal(bool value) { signal = value; } }

    /// <summary>
    /// Searches every AudioSource in the scene for one holding this clip and playing, so the check
    /// does not depend on which object the sound commands play on.
    /// </summary>
    static bool Playing(AudioClip clip) => Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == clip && s.isPlaying);

    [Fact]
    public void PresentationCommandsShowPlayMoveAndSwitch()
    {
        NS_Event ev = null;
        Camera sub = null;
        Light lamp = null;
        Animator door = null;
        GameObject box = null, wall = null;
        NpcUtility npc = null;
        PlayableDirector director = null;
        // The SE starts about 0.7s in and is checked at 0.8s, so its 1s length keeps it playing at
        // the check; the 10s BGM outlasts the check easily.
        var se = AudioClip.Create("se", 1f);
        var bgm = AudioClip.Create("bgm", 10f);
        var sprite = Prefab.Sprite();
        TestGame.Boot(() =>
        {
            sub = Prefab.Object("SubCamera").AddComponent<Camera>();
            // Starts disabled so the asserts can see the sub-camera command enable it and the last
            // command disable it again.
            sub.enabled = false;
            lamp = Prefab.Object("Lamp").AddComponent<Light>();
            door = Prefab.Object("Door").AddComponent<Animator>();
            box = Prefab.Object("Box");
            box.AddComponent<Receiver>();
            wall = Prefab.Object("Wall");
            director = Prefab.Object("Timeline").AddComponent<PlayableDirector>();
            director.playableAsset = ScriptableObject.CreateInstance<Cut>();
            var body = Prefab.Object("Npc");
            body.AddComponent<CharacterController>();
            body.AddComponent<Animator>();
            body.AddComponent<NavMeshAgent>();
            body.AddComponent<LookAtIK>();
            npc = Prefab.Add<NpcUtility>(body);

            // The event has one page with no conditions; commands added to its list run in the
            // order they are added.
            ev = Event("Cutscene", new EventPage());
            var root = ev.eventPages[0].eventCommands;
            // The 0.5s wait means the caption is gone at the first 0.5s check, and the fade only
            // starts then.
            Cmd<EventCommand_ShowCaption>(root, c => { c.key = "LINE1"; c.showTime = 0.5f; c.waitComplete = true; });
            Cmd<EventCommand_ShowPicture>(root, c => { c.id = 1; c.sprite = sprite; c.scale = Vector3.one; c.color = Color.white; });
            // The 0.2s fade with a wait ends about 0.7s in. The picture, sound and camera commands
            // after it do not wait and have run by the 0.8s check.
            Cmd<EventCommand_FadeScreen>(root, c => { c.fadeType = true; c.fadeTime = 0.2f; c.fadeColor = Color.black; c.waitComplete = true; });
            Cmd<EventCommand_PlaySE>(root, c => { c.operation = true; c.audioClip = se; c.volume = c.pitch = 1f; });
            Cmd<EventCommand_PlayBGM>(root, c => { c.m_clip = bgm; c.m_volume = c.m_pitch = 1f; });
            Cmd<EventCommand_ActivateSubCamera>(root, c => c.subCamera = sub);
            // cullingMask is given as a layer index here: 3 becomes the mask 1 << 3 = 8 on the
            // sub-camera.
            Cmd<EventCommand_CameraSettings>(root, c => { c.targetCamera = sub; c.changeCullingMask = true; c.cullingMask = 3; });
            // Intensity rises from Unity's default of 1 to 5 over 0.5s, starting about 0.7s in. It
            // is partway at 0.8s and equals 5 at 1.3s. The wait keeps the animation command from
            // running before then.
            Cmd<EventCommand_SetLightInfo>(root, c => { c.active = true; c.changeIntensity = true; c.intensity = 5f; c.changeTime = 0.5f; c.waitComplete = true; c.targetLight = lamp; });
            // Sets the bool parameter Open on the door. It is still false at 0.8s because the
            // light's wait comes first.
            Cmd<EventCommand_ChangeAnimation>(root, c => { c.target = door; c.controlType = true; c.stringValue = "Open"; c.boolValue = true; });
            // Moves the box to y = 2 over 0.5s, starting about 1.2s in. At 1.3s y lies between 0
            // and 2, and at 1.8s it equals 2.
            Cmd<EventCommand_SetTransform>(root, c => { c.targetObject = box; c.isConstant = true; c.enablePosition = true; c.applyPosition = new Vector3(0f, 2f, 0f); c.transitTime = 0.5f; c.waitComplete = true; });
            // Only a target is given, and the assert expects the wall to end up inactive.
            Cmd<EventCommand_SetActive>(root, c => c.targetObject = wall);
            // VT_Switch with paramId 30 sends the value of switch 30. The test sets that switch
            // true before running, so Receiver.signal becomes true.
            Cmd<EventCommand_SendMessage>(root, c => { c.targetObject = box; c.message = "OnSignal"; c.valueType = EventCommand_SendMessage.SendMessageValueType.VT_Switch; c.paramId = 30; });
            // The director starts about 1.7s in with the 0.5s asset, so it is in the Playing state
            // at the 1.8s check.
            Cmd<EventCommand_TimelineControl>(root, c => { c.playableDirectorObj = director.gameObject; c.waitComplete = true; });
            // The NPC's arrival at x = 3 is checked after the event has ended and two more seconds
            // have passed.
            Cmd<EventCommand_MoveNpc>(root, c => { c.owner = npc; c.targetType = EventCommand_MoveNpc.TargetType.World; c.targetPosition = new Vector3(3f, 0f, 0f); c.moveSpeed = 4f; c.rotateSpeed = 10f; c.acceleration = 100f; c.waitComplete = true; });
            Cmd<EventCommand_ChangeLookAtIK>(root, c => { c.owner = npc; c.target = box.transform; });
            // Order matters: look at the box, remember that target, clear the look-at with a
            // command that has no target, then restore. The final look-at target is the box again
            // only through the restore.
            Cmd<EventCommand_RememberAndRestore>(root, c => { c.type = EventCommand_RememberAndRestore.OperationType.LookAtTarget; c.targetNpc = npc; });
            Cmd<EventCommand_ChangeLookAtIK>(root, c => c.owner = npc);    // 注視をやめて、覚えた注視先に戻す
            Cmd<EventCommand_RememberAndRestore>(root, c => { c.type = EventCommand_RememberAndRestore.OperationType.LookAtTarget; c.targetNpc = npc; c.isRestore = true; });
            Cmd<EventCommand_TimeControl>(root, c => c.timeScale = 0.5f);
            Cmd<EventCommand_ActivateSubCamera>(root);                  // 基本カメラに戻す
        });
        // The main camera is registered as the brain holder and primary camera before the run.
        // This lets the sub-camera command replace it and the last command put it back.
        Camera main = Camera.main;                                      // MainCameraControl が覚えるカメラ
        TemporaryData.Instance.m_mainCameraBrain = main.gameObject.AddComponent<Cinemachine.CinemachineBrain>();
        TemporaryData.Instance.m_primaryCamera = main;
        // Switch 30 supplies the value sent by the SendMessage command.
        PlayerData.Instance.m_switches[30] = true;

        ev.ExecuteEventFromDirect(0);
        Assert.Contains("Game/LINE1", Program.Screen());
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("Game/LINE1", Program.Screen());
        // 0.8s in total: the fade ended at 0.7s, and the commands up to the light have started.
        TestGame.Wait(0.3f);
        Assert.True(FadeController.Instance.IsCovered());
        Assert.Contains(UIPicture.Instance.GetComponentsInChildren<UnityEngine.UI.Image>(), i => i.sprite == sprite && i.gameObject.activeInHierarchy);
        Assert.True(Playing(se) && Playing(bgm));
        Assert.Same(sub, TemporaryData.Instance.m_primaryCamera);
        Assert.True(sub.enabled && !main.enabled);
        Assert.Equal(1 << 3, sub.cullingMask);
        Assert.InRange(lamp.intensity, 1.1f, 4.9f);                    // 明るくなっていく途中
        Assert.False(door.GetBool("Open"));
        TestGame.Wait(0.5f);
        Assert.Equal(5f, lamp.intensity);
        Assert.True(door.GetBool("Open"));
        Assert.True(box.transform.position.y > 0f && box.transform.position.y < 2f);
        TestGame.Wait(0.5f);
        Assert.Equal(2f, box.transform.position.y, 3);
        Assert.False(wall.activeSelf);
        Assert.True(box.GetComponent<Receiver>().signal);
        Assert.Equal(PlayState.Playing, director.state);
        // Up to 300 frames for the timeline and the NPC move to finish and the event to end.
        Assert.True(FrameDriver.RunUntil(() => !ev.IsEventing(), 300));
        TestGame.Wait(2f);
        Assert.Equal(3f, npc.transform.position.x, 2);
        // The box is the target again because the restore brought back the remembered look-at
        // after it was cleared.
        Assert.Same(box.transform, npc.GetLookAtTarget());
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Same(main, TemporaryData.Instance.m_primaryCamera);
        Assert.True(main.enabled && !sub.enabled);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void CaptionWaitsForAButtonOrForItsTimeInGameOrRealTime()
    {
        // Tap has no show time and shows an icon, so only UISubmit ends it. Real counts its 0.5s
        // in real time.
        NS_Event tap = null, real = null;
        TestGame.Boot(() =>
        {
            tap = Event("Tap", new EventPage());
            Cmd<EventCommand_ShowCaption>(tap.eventPages[0].eventCommands, c => { c.key = "TAP"; c.showIcon = true; });
            real = Event("Real", new EventPage());
            Cmd<EventCommand_ShowCaption>(real.eventPages[0].eventCommands, c => { c.key = "REAL"; c.showTime = 0.5f; c.timeType = true; c.waitComplete = true; });
        });
        tap.ExecuteEventFromDirect(0);
        // After a full second the caption still waits, so a caption without a time does not end on
        // its own.
        TestGame.Wait(1f);
        Assert.True(tap.IsEventing());                              // ボタンを待つ間はポーズメニューを開けない
        Assert.False(TemporaryData.Instance.IsCanPauseMenu());
        TestGame.Press("UISubmit");
        Assert.False(tap.IsEventing());
        Assert.DoesNotContain("Game/TAP", Program.Screen());
        Assert.True(TemporaryData.Instance.IsCanPauseMenu());

        Time.timeScale = 0f;                                        // 実時間の表示は時間停止中も進む
        real.ExecuteEventFromDirect(0);
        Assert.Contains("Game/REAL", Program.Screen());
        // 0.6s passes with timeScale at 0, and the real-time caption has still ended.
        TestGame.Wait(0.6f);
        Assert.False(real.IsEventing());
        Assert.DoesNotContain("Game/REAL", Program.Screen());
        Assert.Empty(TestGame.Errors);
    }
}
