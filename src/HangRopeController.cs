/*
 * Shakes a rope's pivot with per-event strengths and toggles rope physics. Each shake kills any
 * running pivot tween, shakes the position, and then eases back to the local position recorded in
 * Start. Holding makes the rope body kinematic, releasing gives it gravity again, and breaking
 * frees the listed segment bodies.
 */
using UnityEngine;
using DG.Tweening;

public class HangRopeController : MonoBehaviour
{
    [System.Serializable]
    public class ShakeParam
    {
        public float m_strength;
        public float m_duration;
        public int m_vibrato;
    }

    [Header("視点トランスフォーム")]
    [SerializeField] private Transform m_pivotTransform;

    [Header("リジッドボディ")]
    [SerializeField] private Rigidbody m_rigidbody;

    [Header("特殊攻撃時の揺れ")]
    [SerializeField] private ShakeParam m_attackShakeParam;

    [Header("ダメージ時の揺れ")]
    [SerializeField] private ShakeParam m_damageShakeParam;

    [Header("破壊時の揺れ")]
    [SerializeField] private ShakeParam m_brokenShakeParam;

    [Header("全破壊時の揺れ")]
    [SerializeField] private ShakeParam m_completeShakeParam;

    [Header("壊れ時に開放するリジッドボディ")]
    [SerializeField] private Rigidbody[] m_brokenRigidbody;

    private Vector3 m_initPosition;

    // Start is called before the first frame update
    void Start()
    {
        // Recorded once in Start; shakes always return here, so it must be the rest position.
        m_initPosition = m_pivotTransform.localPosition;
    }

    public void AttackShake()
    {
        // Killing first also cancels a pending return move, so overlapping shakes start from the
        // current offset and still end at rest.
        m_pivotTransform.DOKill();
        m_pivotTransform.DOShakePosition(m_attackShakeParam.m_duration, m_attackShakeParam.m_strength, m_attackShakeParam.m_vibrato).OnComplete(() =>
        {
            // The 0.1 s move removes any offset the shake leaves behind.
            m_pivotTransform.DOLocalMove(m_initPosition, 0.1f);
        });
    }

    public void DamageShake()
    {
        m_pivotTransform.DOKill();
        m_pivotTransform.DOShakePosition(m_damageShakeParam.m_duration, m_damageShakeParam.m_strength, m_damageShakeParam.m_vibrato).OnComplete(() =>
        {
            m_pivotTransform.DOLocalMove(m_initPosition, 0.1f);
        });
    }

    public void BrokenShake()
    {
        m_pivotTransform.DOKill();
        m_pivotTransform.DOShakePosition(m_brokenShakeParam.m_duration, m_brokenShakeParam.m_strength, m_brokenShakeParam.m_vibrato).OnComplete(() =>
        {
            m_pivotTransform.DOLocalMove(m_initPosition, 0.1f);
        });
    }

    public void CompleteShake()
    {
        m_pivotTransform.DOKill();
        m_pivotTransform.DOShakePosition(m_completeShakeParam.m_duration, m_completeShakeParam.m_strength, m_completeShakeParam.m_vibrato).OnComplete(() =>
        {
            m_pivotTransform.DOLocalMove(m_initPosition, 0.1f);
        });
    }

    /// <summary>
    /// Kinematic with gravity off, so physics no longer moves the rope while it is held.
    /// </summary>
    public void HoldRope()
    {
        m_rigidbody.useGravity = false;
        m_rigidbody.isKinematic = true;
    }

    public void ReleaseRope()
    {
        m_rigidbody.useGravity = true;
        m_rigidbody.isKinematic = false;
    }

    /// <summary>
    /// Only the kinematic flag is cleared; each body keeps its own gravity setting.
    /// </summary>
    public void BrokenRope()
    {
        foreach(var rb in m_brokenRigidbody)
        {
            rb.isKinematic = false;
        }
    }
}
