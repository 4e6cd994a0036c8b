/*
 * Sets the footstep id on each FootstepPlayer of a collider tagged Player, NPC or Enemy when it
 * enters, stays in or leaves this trigger, with each case switched by its own flag. Enter and stay
 * apply the enter id, and exit applies the exit id. The enum value is cast to int because
 * FootstepPlayer uses the id as an array index.
 */
using UnityEngine;

public class FootstepTrigger : MonoBehaviour
{
    [Header("入る時に変更")]
    [SerializeField] private bool m_enableEnter = true;
    [Header("入った時の足音ID")]
    [SerializeField] private DataTable.FootstepType m_enterId;

    [Header("出る時に変更")]
    [SerializeField] private bool m_enableExit;
    [Header("出た時の足音ID")]
    [SerializeField] private DataTable.FootstepType m_exitId;

    [Header("トリガー内で毎フレーム更新する")]
    [SerializeField] private bool m_stayUpdateFlag;

    private void OnTriggerEnter(Collider other)
    {
        if (m_enableEnter)
        {
            if (other.CompareTag("Player") || other.CompareTag("NPC") || other.CompareTag("Enemy"))
            {
                // GetComponents looks only at the collider's own game object, and every
                // FootstepPlayer found there gets the id.
                foreach (var v in other.GetComponents<FootstepPlayer>())
                {
                    v.SetFootstepId((int)m_enterId);
                }
            }
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Reapplying the enter id while inside restores it if another trigger changed it. For
        // example, leaving an overlapping trigger that sets an exit id puts this surface back on
        // the next stay callback.
        if (m_stayUpdateFlag)
        {
            if (other.CompareTag("Player") || other.CompareTag("NPC") || other.CompareTag("Enemy"))
            {
                foreach (var v in other.GetComponents<FootstepPlayer>())
                {
                    v.SetFootstepId((int)m_enterId);
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (m_enableExit)
        {
            if (other.CompareTag("Player") || other.CompareTag("NPC") || other.CompareTag("Enemy"))
            {
                foreach (var v in other.GetComponents<FootstepPlayer>())
                {
                    // Exit only changes the id when m_enableExit is on, which defaults to false;
                    // otherwise the last id stays after leaving.
                    v.SetFootstepId((int)m_exitId);
                }
            }
        }
    }
}
