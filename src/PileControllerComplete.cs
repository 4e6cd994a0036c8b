/*
 * Plays the final shake for a full break: it shakes the hanging rope through its controller, then
 * shakes the main camera with its own parameter set.
 */
using UnityEngine;
using DG.Tweening;
using DataTable;

public class PileControllerComplete : MonoBehaviour
{
    //画面揺れのパラメーター
    [System.Serializable]
    public class ShakeParam
    {
        public float m_posStrength;                 //移動の強さ
        public float m_rotStrength;                 //回転の強さ
        public float m_duration;                    //継続時間
        public int m_vibrato;                       //振動数
    }

    [Header("全破壊時の画面揺れ")]
    [SerializeField] private ShakeParam m_completeCameraShakeParam;

    [Header("首吊りロープ")]
    [SerializeField] private HangRopeController m_hangRopeController;

    //画面揺れ
    public void CompleteCameraShake()
    {
        m_hangRopeController.CompleteShake();

        // Tweens with these ids are killed and the virtual camera's local pose is zeroed before
        // both shakes start, so they begin from rest.
        DOTween.Kill("CameraShakePos");
        DOTween.Kill("CameraShakeRot");

        Transform camTransform = TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().transform;
        camTransform.localPosition = Vector3.zero;
        camTransform.localRotation = Quaternion.identity;

        TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(m_completeCameraShakeParam.m_duration, m_completeCameraShakeParam.m_posStrength, m_completeCameraShakeParam.m_vibrato, true);
        TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(m_completeCameraShakeParam.m_duration, m_completeCameraShakeParam.m_rotStrength, m_completeCameraShakeParam.m_vibrato, true);
    }
}
