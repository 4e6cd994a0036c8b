/*
 * Plays the item's animation and calls the player's Recovery from AniRecovery. Destroys the object
 * once layer 0's current state has played past its end.
 */
using UnityEngine;

public class PillsController : MonoBehaviour
{
    //----- 変数 -----
    private Animator m_animator;
    private PlayerControl m_playerControl;

    //----- メソッド -----
    void Start()
    {
        m_animator = GetComponent<Animator>();

        m_playerControl = TemporaryData.Instance.m_playerControl;
    }

    void Update()
    {
        if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1.0f)
        {
            Destroy(gameObject);
        }
    }

    //アイテム回収
    public void AniRecovery()
    {
        m_playerControl.Recovery();
    }
}
