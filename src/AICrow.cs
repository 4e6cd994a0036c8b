/*
 * Plays one of two idle clips, picked at 50/50, whenever a countdown expires. Each switch restarts
 * the countdown with a random time from m_idleTime; there is no movement or other state.
 */
using UnityEngine;

/// <summary>
/// カラスAI
/// </summary>
public class AICrow : MonoBehaviour
{
    [Header("待機時間範囲")][SerializeField] private Vector2 m_idleTime;    // 待機時間の範囲

    private Animator m_animator;    // Animatorコンポーネント

    private float m_idleTimer;      // ステートタイマー

    /// <summary>
    /// 起動直後
    /// </summary>
    private void Start()
    {
        m_animator = GetComponent<Animator>();

        // The first switch comes after a random delay, not immediately.
        m_idleTimer = Random.Range(m_idleTime.x, m_idleTime.y);
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // ステートタイマー
        m_idleTimer -= Time.deltaTime;
        if (m_idleTimer < 0)
        {
            // Each new clip starts at a random normalized time.
            m_idleTimer = Random.Range(m_idleTime.x, m_idleTime.y);

            // アニメーション再生
            if (Random.value < 0.5f)
                m_animator.CrossFadeInFixedTime("Idle1", 0.25f, 0, Random.value);
            else
                m_animator.CrossFadeInFixedTime("Idle2", 0.25f, 0, Random.value);
        }
    }
}
