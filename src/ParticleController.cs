/*
 * Starts and stops a set of particle systems together, and passes particle collisions on this
 * object to another object as one configured message with one integer argument.
 */
using UnityEngine;

// パーティクル操作管理オブジェクトにアタッチ
public class ParticleController : MonoBehaviour
{

    [Header("操作パーティクル一覧")]
    [SerializeField]
    ParticleSystem[] m_particles;

    [Header("衝突時のメッセージ送信先")]
    [SerializeField]
    GameObject m_collisionObj;

    [Header("衝突時のメッセージ")]
    [SerializeField]
    string m_collisionMessage;

    [Header("衝突時のメッセージ引数")]
    [SerializeField]
    int m_collisionParam;


    //--------------------

    // パーティクルを開始
    public void PlayParticles()
    {
        // Every entry in the array is played in order.
        foreach (var particle in m_particles)
        {
            particle.Play();
        }
    }

    // パーティクルを停止
    public void StopParticles()
    {
        foreach (var particle in m_particles)
        {
            particle.Stop();
        }
    }

    // パーティクルの衝突
    public void OnParticleCollision(GameObject obj)
    {
        // DontRequireReceiver means nothing happens if no component on the target has the method.
        // The colliding object is ignored, so every collision sends the same message and value.
        m_collisionObj.SendMessage(m_collisionMessage, m_collisionParam, SendMessageOptions.DontRequireReceiver);
    }
}
