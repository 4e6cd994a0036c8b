/*
 * Keeps a Cinemachine virtual camera's field of view in line with the FOV option in OptionData and
 * copies its clip planes from the main camera's virtual camera. The values are applied in Start,
 * in each later OnEnable, whenever the camera goes live, and whenever another script calls
 * UpdateParams.
 */
using UnityEngine;
using Cinemachine;

public class VirtualCameraParamFix : MonoBehaviour
{
    [Header("FOV")]
    [SerializeField]
    private bool    m_enableFov = true;

    [Header("ClipPlane")]
    [SerializeField]
    private bool    m_enableClipPlane = true;


    private CinemachineVirtualCamera m_virtualCamera;


    /*
     * パラメータを常に修正する場合は有効.
     */
    private void OnEnable()
    {
        // The camera reference is null before Start, so the first enable is skipped and Start
        // applies the values.
        if (m_virtualCamera)
        {
            _UpdateParams();
        }
    }

    /*
     * 初期化.
     */
    void Start ()
    {
        m_virtualCamera = GetComponent<CinemachineVirtualCamera>();
        // The two-argument overload matches the live event's signature.
        m_virtualCamera.m_Transitions.m_OnCameraLive.AddListener(UpdateParams);

        _UpdateParams();
    }

    /*
     * パラメータ修正.
     * FOVとClipPlaneが更新された可能性がある場合に呼ぶ.
     */
    public void UpdateParams()
    {
        if (m_virtualCamera)
        {
            _UpdateParams();
        }
    }
    public void UpdateParams(ICinemachineCamera incomingVcam, ICinemachineCamera outgoingVcam)
    {
        if(m_virtualCamera)
        {
            _UpdateParams();
        }
    }
    private void _UpdateParams()
    {
        // FOV.
        if(m_enableFov && SingletonMonoBehaviour<OptionData>.Instance)
        {
            m_virtualCamera.m_Lens.FieldOfView = SingletonMonoBehaviour<OptionData>.Instance.GetCamereFov(SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView);
        }

        // ClipPlane.
        if(m_enableClipPlane && SingletonMonoBehaviour<TemporaryData>.Instance && SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl)
        {
            // The main camera control must return a virtual camera, since its lens is read here
            // without a check.
            CinemachineVirtualCamera mainVcam = SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.GetVirtualCamera();
            m_virtualCamera.m_Lens.NearClipPlane = mainVcam.m_Lens.NearClipPlane;
            m_virtualCamera.m_Lens.FarClipPlane = mainVcam.m_Lens.FarClipPlane;
        }
    }
}
