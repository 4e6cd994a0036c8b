/*
 * Drives one pooled particle effect from activation to deactivation. Play activates the object and
 * starts every particle system, either normally or by manual simulation when the time type is not
 * game time. Update then advances the elapsed time and counts finished systems. When all systems
 * finish (unless auto-stop is disabled), or the optional lifetime passes, Stop halts emission.
 * After an optional trailing delay, ReturnToPool reparents the object under the EffectManager
 * instance's transform, resets its pose and tag, and deactivates it. Init must run first, since
 * ReturnToPool uses the cached transform.
 */
using System.Collections;
using UnityEngine;

public class EffectController : MonoBehaviour
{
    public int EffectId { get; set; }

    [Header("パーティクルシステム")]
    [SerializeField] private ParticleSystem[] m_particles;

    [Header("エフェクト停止後の余韻時間")]
    [SerializeField] private float m_extraTime;

    [Header("エフェクトを自動で消さない")]
    [SerializeField] private bool m_disableAutoStop;

    [Header("エフェクトの寿命(0で無効)")]
    [SerializeField] private float m_lifeTime;

    private Transform m_transform;
    private float m_playTime;
    private bool m_realTimeFlag;
    private int m_finishCount;
    private bool m_isStopping;

    public bool IsPlaying { get; set; }
    public string Tag { get; set; }

    public void Init()
    {
        m_transform = transform;
        Tag = "";
    }

    public void Play(DataTable.TimeType timeType = DataTable.TimeType.GameTime)
    {
        gameObject.SetActive(true);
        IsPlaying = true;
        m_playTime = 0.0f;
        // Any time type other than GameTime switches this effect to manual simulation driven by
        // unscaled time in Update, so it keeps advancing while the time scale is zero or altered.
        m_realTimeFlag = timeType != DataTable.TimeType.GameTime;
        for (int i = 0; i < m_particles.Length; i++)
        {
            if (timeType == DataTable.TimeType.GameTime)
            {
                m_particles[i].Play();
            }
            else
            {
                // Simulating zero seconds with restart true resets each system to its start; later
                // frames advance it by hand in Update instead of through Play.
                m_particles[i].Simulate(0.0f, true, true);
            }
        }
    }

    public void Stop()
    {
        // Update keeps calling Stop every frame while IsPlaying is still true during the trailing
        // delay, so this guard lets only the first call stop the particles and schedule the
        // return.
        if (!m_isStopping)
        {
            m_isStopping = true;
        }
        else
        {
            return;
        }
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Stop();
        }

        // With no trailing time the object goes back to the pool at once; otherwise a coroutine
        // waits so particles already emitted can fade out.
        if (Mathf.Approximately(m_extraTime, 0.0f))
        {
            ReturnToPool();
        }
        else
        {
            StartCoroutine(DelayStop());
        }
    }

    private IEnumerator DelayStop()
    {
        if (m_realTimeFlag)
        {
            // Real-time effects wait in unscaled seconds, matching how Update advanced them.
            yield return new WaitForSecondsRealtime(m_extraTime);
        }
        else
        {
            yield return new WaitForSeconds(m_extraTime);
        }
        ReturnToPool();
    }

    private void ReturnToPool()
    {
        m_transform.parent = EffectManager.Instance.transform;
        m_transform.localPosition = Vector3.zero;
        m_transform.localRotation = Quaternion.identity;
        Tag = "";
        IsPlaying = false;
        // Clearing the guard here lets the next Play and Stop cycle on this reused object run
        // normally.
        m_isStopping = false;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (IsPlaying)
        {
            if (m_realTimeFlag)
            {
                float deltaTime = Time.unscaledDeltaTime;
                m_playTime += deltaTime;
                // A manually simulated system counts as finished once elapsed time exceeds its
                // main duration; with durations 1.0 and 2.5 the count reaches 2 only after 2.5
                // seconds.
                m_finishCount = 0;
                for (int i = 0; i < m_particles.Length; i++)
                {
                    // Restart false advances each system by one frame of unscaled time without
                    // resetting it.
                    m_particles[i].Simulate(deltaTime, true, false);
                    if (m_playTime > m_particles[i].main.duration)
                    {
                        m_finishCount++;
                    }
                }
            }
            else
            {
                m_playTime += Time.deltaTime;
                m_finishCount = 0;
                for (int i = 0; i < m_particles.Length; i++)
                {
                    // On game time a system counts as finished when IsAlive reports it has nothing
                    // left to emit or show.
                    if (!m_particles[i].IsAlive())
                    {
                        m_finishCount++;
                    }
                }
            }

            // With an empty particle array the count of 0 already equals the length, so the effect
            // stops on its first Update unless auto-stop is disabled.
            if (!m_disableAutoStop && m_finishCount >= m_particles.Length)
            {
                Stop();
            }

            // A lifetime of 0 disables this cap; with lifetime 3 the effect stops on the first
            // frame after 3 seconds even if its particles loop. If both checks fire in one frame,
            // the guard in Stop makes the second call do nothing.
            if (!Mathf.Approximately(m_lifeTime, 0.0f) && m_playTime > m_lifeTime)
            {
                Stop();
            }
        }
    }
}
