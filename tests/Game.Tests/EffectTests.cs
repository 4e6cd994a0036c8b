/*
 * Tests EffectManager's pool of EffectController objects, both through a play-effect event command
 * and through direct calls. Pool reads the manager's private array, so the tests can see which
 * slot an effect came from and whether it went back. A played effect is taken from the pool,
 * placed under its parent and started. Stopping it by tag, id or parent deactivates it and returns
 * it under the manager. When every slot is playing, the oldest effect is replaced.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J34: effects — pooled play and stop by id, parent or tag.
public class EffectTests
{
    /// <summary>
    /// The stop argument sets controlType, so one builder makes both the play event and the stop
    /// event. The stop always matches by tag.
    /// </summary>
    static EventCommand_PlayEffect PlayEffect(bool stop, int id, Transform target, string tag) => Command<EventCommand_PlayEffect>(c =>
    {
        c.controlType = stop; c.stopType = EventCommand_PlayEffect.EffectStopType.Tag; c.effectId = id;
        c.position = new Vector3(0f, 1f, 0f); c.parent = target; c.tagName = tag;
    });

    static EffectController[] Pool => Prefab.Get<EffectController[]>(EffectManager.Instance, "m_effectPool");

    [Fact]
    public void EventPlaysAnEffectUnderItsParentAndStopsItByTag()
    {
        NS_Event play = null, stop = null;
        Transform torch = null;
        TestGame.Boot(() =>
        {
            torch = Prefab.Object("Torch").transform;
            torch.position = new Vector3(5f, 0f, 0f);
            play = Event("PlayEvent", PlayEffect(false, 1, torch, "torch"));
            stop = Event("StopEvent", PlayEffect(true, 1, null, "torch"));
        });
        var preloaded = Pool[1];                    // 各エフェクト1つずつ先読みされている(1 はループするエフェクト)
        Assert.False(preloaded.gameObject.activeSelf);

        play.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.Same(preloaded, torch.GetComponentInChildren<EffectController>());   // プールから再利用
        Assert.True(preloaded.IsPlaying);
        // The position (0, 1, 0) is taken relative to the parent, so an offset from a torch at (5,
        // 0, 0) lands at (5, 1, 0).
        Assert.Equal(new Vector3(5f, 1f, 0f), preloaded.transform.position);
        TestGame.Wait(3f);
        Assert.True(preloaded.IsPlaying);           // ループするエフェクトは止めるまで続く

        stop.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.False(preloaded.IsPlaying);
        Assert.False(preloaded.gameObject.activeSelf);
        Assert.Same(EffectManager.Instance.transform, preloaded.transform.parent);   // プールへ戻る
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void PoolStopsByIdAndParentEndsFinishedEffectsAndReplacesTheOldest()
    {
        TestGame.Boot();
        var manager = EffectManager.Instance;
        var a = new GameObject("A").transform;
        var fire1 = manager.PlayEffect(1, Vector3.zero, Quaternion.identity, DataTable.TimeType.GameTime, a);
        // A second play of the same id while the first still plays must use a different
        // controller. Only the first one has parent A, so stopping by parent leaves the second
        // running.
        var fire2 = manager.PlayEffect(1, Vector3.zero, Quaternion.identity);
        Assert.NotSame(fire1, fire2);               // 再生中のものは使わず、空きに新しく作る
        manager.StopEffectByParent(a);
        Assert.False(fire1.IsPlaying);
        Assert.True(fire2.IsPlaying);
        manager.StopEffectById(1);
        Assert.False(fire2.IsPlaying);

        // Effect 10 runs in real time, so the 2 second wait lets its particles run out and the
        // pool reclaim it without a stop call.
        var smoke = manager.PlayEffect(10, Vector3.zero, Quaternion.identity, DataTable.TimeType.RealTime);   // 一度きりの血
        TestGame.Wait(2f);
        Assert.False(smoke.IsPlaying);              // 粒子が尽きたら自動で戻る
        Assert.False(smoke.gameObject.activeSelf);

        // プールが埋まったら最も古いものを捨てて作り直す
        var playing = new List<EffectController>();
        // Playing Pool.Length looping effects fills every slot, so the next play has no free slot.
        for (int i = 0; i < Pool.Length; i++) playing.Add(manager.PlayEffect(1, Vector3.zero, Quaternion.identity));
        var extra = manager.PlayEffect(1, Vector3.zero, Quaternion.identity);
        FrameDriver.Run(1);
        // The oldest effect has been destroyed. The test uses == because Unity's equality operator
        // reports a destroyed object as null.
        Assert.True(playing[0] == null);
        // The new effect takes the last slot of the pool, and the others, such as playing[2], keep
        // playing.
        Assert.Same(extra, Pool[Pool.Length - 1]);
        Assert.True(extra.IsPlaying && playing[2].IsPlaying);
        Assert.Empty(TestGame.Errors);
    }
}
