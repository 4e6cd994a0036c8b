/*
 * Controls Time.timeScale. ChangeTimeScale tweens a shadow value on unscaled time, Update copies
 * that value into Time.timeScale each frame, and the tween's completion sets the exact target.
 * ChangeTimeScaleOneShot and Pause start a wait measured in real seconds; when it ends, the scale
 * returns to 1 over the stored out-transition time. While rigidbody simulation is on, Update steps
 * physics by hand with unscaled time, so physics keeps real-time pace during slow motion or a
 * pause.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TimeController : SingletonMonoBehaviour<TimeController>
{
    //! タイムスケール変更時間計測用.
    private float m_tmpTimeScale;

    //! 待機時間計測用.
    private float m_tmpWaitTime;

    //! 復帰にかかる時間計測用.
    private float m_tmpOutTransitTime;

    //! Rigidbody シミュレート用.
    private bool m_isSimulateRigidbody;

    //! Rigidbody シミュレート対象.
    private Rigidbody[] m_rigidbodys;

    //! Rigidbody シミュレート時間.
    private float m_simulateTime;


    /*
     * タイムスケール遷移中かどうか.
     */
    public bool IsTransitTimeScale { get; private set; }


    /*
     * 待機中かどうか.
     */
    public bool IsWaiting { get; private set; }


    /*
     * タイムスケールを変更する.
     */
    public void ChangeTimeScale(float timeScale, float transitTime)
    {
        // Kills any earlier tween aimed at this object, so only the latest transition is running.
        DOTween.Kill(this);
        // A zero transition time applies the scale at once and clears IsTransitTimeScale.
        if(Mathf.Approximately(transitTime, 0.0f))
        {
            _EndChangeTimeScale(timeScale);
            return;
        }

        m_tmpTimeScale = Time.timeScale;

        // SetUpdate(true) runs the tween on unscaled time; otherwise a tween toward 0 would slow
        // itself down as the scale dropped.
        DOTween.To(() => m_tmpTimeScale, x => m_tmpTimeScale = x, timeScale, transitTime).SetTarget(this).SetEase(Ease.Linear).SetUpdate(true).OnComplete(() =>
        {
            _EndChangeTimeScale(timeScale);
        });

        IsTransitTimeScale = true;
    }
    private void _EndChangeTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;

        IsTransitTimeScale = false;
    }

    /*
     * 指定したタイムスケールに変更し、指定した時間待機後、解除する.
     * 変更、解除ともに遷移名.
     */
    public void ChangeTimeScaleOneShot(float timeScale, float duration, float inTransitTime, float outTransitTime)
    {
        // Update checks the transition before the wait, so the countdown starts only after the
        // in-transition ends. With inTransitTime 0.5 and duration 2, the restore begins after
        // about 2.5 real seconds.
        ChangeTimeScale(timeScale, inTransitTime);

        IsWaiting = true;
        m_tmpWaitTime = duration;
        m_tmpOutTransitTime = outTransitTime;
    }

    /*
     * ポーズ状態に変更する.
     */
    public void Pause(float duration)
    {
        // Sets the scale to zero at once, and on expiry it returns to 1 at once.
        ChangeTimeScale(0.0f, 0.0f);

        IsWaiting = true;
        m_tmpWaitTime = duration;
        m_tmpOutTransitTime = 0.0f;
    }

    /*
     * Rigidbodyシミュレートを開始する.
     */
    public void BeginRigidbodySimulate(ref List<Rigidbody> rigidbodys)
    {
        Physics.autoSimulation = false;
        m_isSimulateRigidbody = true;
        m_rigidbodys = rigidbodys.ToArray();
        m_simulateTime = 0.0f;
    }

    /*
     * Rigidbodyシミュレートを終了する.
     */
    public void EndRigidbodySimulate()
    {
        Physics.autoSimulation = true;
        m_isSimulateRigidbody = false;
        m_rigidbodys = new Rigidbody[0];
    }

    /*
     * 待機時間を消費する.
     */
    void Update()
    {
        // タイムスケールの更新.
        if (IsTransitTimeScale)
        {
            Time.timeScale = m_tmpTimeScale;
        }
        // 待機中.
        else if (IsWaiting)
        {
            m_tmpWaitTime -= Time.unscaledDeltaTime;
            if (m_tmpWaitTime <= 0.0f)
            {
                // Always restores 1.0, not the scale that was in effect before the one-shot.
                ChangeTimeScale(1.0f, m_tmpOutTransitTime);
                IsWaiting = false;
            }
        }

        // Rigidbody シミュレート.
        if(m_isSimulateRigidbody)
        {
            m_simulateTime += Time.unscaledDeltaTime;
            // Runs whole fixed steps and carries the rest forward. With fixedDeltaTime 0.02 and
            // 0.05 accumulated, two steps run and 0.01 is kept; an exact 0.02 waits for the next
            // frame because the test is strict.
            while(m_simulateTime > Time.fixedDeltaTime)
            {
                Physics.Simulate(Time.fixedDeltaTime);
                m_simulateTime -= Time.fixedDeltaTime;
            }
        }
    }
}
