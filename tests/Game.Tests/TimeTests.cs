/*
 * Runs time-control and rigidbody-simulation event commands and direct TimeController calls. The
 * tests check Time.timeScale, Physics.autoSimulation, a PlayableDirector's speed and time, and a
 * switch set when the event ends. The first test chains timeline play, a one-shot slow-down and a
 * pause with waitComplete, so switch 401 is set only after both time commands finish. It also
 * checks that a pause issued mid-transition wins and later restores scale 1.
 */
using Host;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using static EventBuilder;

// J38: time scale, slow motion, pause, manual physics steps, timeline freeze (TimeController, TimelineController).
public class TimeTests
{
    [Fact]
    public void EventSlowsTimeThenPausesWhileTheTimelineHolds()
    {
        NS_Event ev = null;
        PlayableDirector director = null;
        EventCommand_ControlSwitches done = null;
        TestGame.Boot(() =>
        {
            director = Prefab.Object("Cutscene").AddComponent<PlayableDirector>();
            // A fixed 6 s duration gives the timeline a known end, which the later 6 s wait relies
            // on.
            director.playableAsset = new TimelineAsset { fixedDuration = 6.0 };
            ev = Event("SlowMotion",
                Command<EventCommand_TimelineControl>(c => { c.playableDirectorObj = director.gameObject; c.controlType = EventCommand_TimelineControl.TimelineControlType.Play; }),
                Command<EventCommand_TimeControl>(c =>
                {
                    c.controlType = EventCommand_TimeControl.TimeControlType.ChangeTimeScaleOneShot;
                    c.timeScale = 0.2f; c.duration = 1f; c.inTransitTime = 0.5f; c.outTransitTime = 0.5f; c.waitComplete = true;
                }),
                Command<EventCommand_TimeControl>(c => { c.controlType = EventCommand_TimeControl.TimeControlType.Pause; c.duration = 1f; c.waitComplete = true; }),
                done = Switch(401));
        });
        ev.ExecuteEventFromDirect(0);
        FrameDriver.Run(1);
        // Playing the timeline adds a TimelineController to the director's object.
        Assert.NotNull(director.GetComponent<TimelineController>());
        TestGame.Wait(0.25f);
        // At 0.25 s, a linear move from 1 to 0.2 over 0.5 s would give 0.6; the range allows for
        // easing and frame steps.
        Assert.InRange(Time.timeScale, 0.4f, 0.8f);         // 0.5秒かけて 0.2 へ
        TestGame.Wait(0.5f);
        Assert.Equal(0.2f, Time.timeScale, 3);
        TestGame.Wait(1f);                                  // 1秒（実時間）待って 1 へ戻る
        Assert.InRange(Time.timeScale, 0.3f, 1f);
        Assert.False(PlayerData.Instance.m_switches[401]);

        Assert.True(FrameDriver.RunUntil(() => Time.timeScale == 0f, 60));  // 一時停止
        FrameDriver.Run(2);
        // Taken two frames into the pause; the director's time must not move over the next 0.5 s.
        double frozenAt = director.time;
        Assert.Equal(0.0, director.playableGraph.GetRootPlayable(0).GetSpeed());   // タイムラインも止まる
        TestGame.Wait(0.5f);
        Assert.Equal(frozenAt, director.time);
        // 0.5 + 0.6 s passes the 1 s pause, so both the time scale and the playable speed are back
        // to 1.
        TestGame.Wait(0.6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(1.0, director.playableGraph.GetRootPlayable(0).GetSpeed());
        Assert.True(PlayerData.Instance.m_switches[401]);  // 待ち終えてイベントが進む

        TestGame.Wait(6f);                                  // 終わったタイムラインから外れる
        Assert.Null(director.GetComponent<TimelineController>());

        // The pause starts while the scale is still moving toward 0.2. After 1.1 s in all the
        // scale is 1, not 0.2.
        TimeController.Instance.ChangeTimeScale(0.2f, 0.5f);
        TimeController.Instance.Pause(1f);                  // 遷移の途中で一時停止
        TestGame.Wait(0.6f);
        Assert.Equal(0f, Time.timeScale);
        TestGame.Wait(0.5f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EventStepsRigidbodiesByHandWhileAutoSimulationIsOff()
    {
        NS_Event begin = null, end = null;
        TestGame.Boot(() =>
        {
            Prefab.Object("Crate").AddComponent<Rigidbody>();
            // allRigidbodyFlag makes the command cover every rigidbody, here the Crate's.
            begin = Event("Begin", Command<EventCommand_SimulateRigidbody>(c => { c.simulateFlag = true; c.allRigidbodyFlag = true; }));
            end = Event("End", Command<EventCommand_SimulateRigidbody>(c => c.simulateFlag = false));
        });
        begin.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.False(Physics.autoSimulation);
        TestGame.Wait(0.5f);                                // 手動で物理を進める間も自動には戻らない
        Assert.False(Physics.autoSimulation);
        end.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.True(Physics.autoSimulation);
        Assert.Empty(TestGame.Errors);
    }
}
