/*
 * A third-person follow camera rig that runs its per-frame work in LateUpdate. It turns input into
 * pitch and yaw angles (m_rotX, m_rotY), clamps them, picks a follow distance from the target's
 * speed, and shortens the offset with sphere casts. It then places and rotates the rig behind and
 * beside a tagged target. It also drives a focus zoom through an FOV offset, switches two
 * look-back virtual cameras on a button, and pushes lean offsets into components under the
 * player's "graphic/Head" path. The public methods mostly start DOTween tweens on the same angle,
 * weight and FOV fields that LateUpdate reads, and Start must run first because it caches every
 * object the other methods use.
 */
using UnityEngine;
using DG.Tweening;
using Cinemachine;

public class MainCameraControl : MonoBehaviour
{
    // 固有定数
    private const int CHASE_SWITCH_ID = 1;
    
    /// <summary>
    /// Row of the speed-to-distance table: a target speed in units per second and the follow
    /// distance used at that speed.
    /// </summary>
    [System.Serializable]
    public class SpeedAndDistance
    {
        public float m_speed;
        public float m_distance;
    }
    [Header("距離")]
    public SpeedAndDistance[] m_distances;
    [Header("横方向ずらし距離")]
    public float m_width;
    [Header("縦方向ずらし距離")]
    public float m_height = 1.75f;
    [Header("上を向ける最大角度")]
    public float m_angleLimitUp = 20.0f;
    [Header("下を向ける最大角度")]
    public float m_angleLimitDown = 30.0f;
    [Space]
    [Header("移動を滑らかにする")]
    public bool m_enableMoveSmooth = true;
    [Header("移動のスムース値")]
    public float m_moveSmoothness = 16.0f;
    [Header("距離補正のスムース値")]
    public float m_distanceSmoothness = 1.0f;
    [Header("回転を滑らかにする")]
    public bool m_enableRotateSmooth = true;
    [Header("回転のスムース値")]
    public float m_rotateSmoothness = 16.0f;
    [Space]
    [Header("レイキャストを有効にする")]
    public bool m_enableRaycast = true;
    [Header("レイキャストの半径")]
    public float m_raycastRadius = 0.2f;
    [Space]
    [Header("接近退避を有効にする")]
    public bool m_enableEscape = true;
    [Header("接近退避の距離")]
    public Vector2 m_escapeDistance = new Vector2(1.0f, 0.5f);
    [Header("接近退避の高さ")]
    public float m_escapeHeight = 2.0f;
    [Header("接近退避の角度制限")]
    public float m_escapeAngleLimit = 15.0f;
    [Space]
    [Header("リセット時間")]
    public float m_cameraResetTime = 0.5f;
    [Header("リセットの遷移タイプ")]
    public Ease m_cameraResetEaseType = Ease.Linear;
    [Space]
    [Header("【以下 ゲーム固有】")]
    [Header("フォーカス時のFOV絞り")]
    [SerializeField] float m_focusFovFix;
    [Header("フォーカスの遷移時間")]
    [SerializeField] float m_focusTransitTime;
    [Header("フォーカスの遷移タイプ")]
    [SerializeField] Ease m_focusEaseType;
    [Header("リーンを行うオブジェクト名")]
    [SerializeField] string[] m_leanObjNames;
    [Header("リーン距離")]
    [SerializeField] float m_leanDistance;
    [Header("リーン角度")]
    [SerializeField] float m_leanAngle;
    [Header("リーンのスムース値")]
    [SerializeField] float m_leanSmoothness;
    [Header("リーンのレイキャスト距離")]
    [SerializeField] float m_leanRaycastDistance;
    [Header("リーンのレイキャスト半径")]
    [SerializeField] float m_leanRaycastRadius;
    [Header("リーンのレイキャストレイヤーマスク")]
    [SerializeField] LayerMask m_leanRaycastLayerMask;
    [Header("振り返りカメラ(左)")]
    [SerializeField] GameObject m_lookBackCameraL;
    [Header("振り返りカメラ(右)")]
    [SerializeField] GameObject m_lookBackCameraR;
    [Header("振り返り時坂道補正の最大角度")]
    [SerializeField] float m_lookBackMaxSlopeAngle;
    [Header("振り返り補正のスムース値")]
    [SerializeField] float m_lookBackSlopeFixSmoothness;
    [Space]
    [Header("【以下 デバッグ用】")]
    public float m_rotX = 0.0f;
    /// <summary>
    /// Yaw in degrees, wrapped toward 0–360 one step per frame.
    /// </summary>
    public float m_rotY = 0.0f;
    /// <summary>
    /// Mirrors the sideways offset to the other side; toggled by SideChange.
    /// </summary>
    public bool m_reverseFlag = false;

    CinemachineVirtualCamera m_virtualCamera;
    Transform m_transform;
    Transform m_targetTransform;
    /// <summary>
    /// Smoothed rig position before the escape lift is added; CameraResetImmediate overwrites it
    /// directly.
    /// </summary>
    Vector3 m_basicPosition = Vector3.zero;
    /// <summary>
    /// Current follow distance, eased toward the table value and used as the back-cast length.
    /// </summary>
    float m_distance = 0.0f;
    /// <summary>
    /// Upward pitch limit after escape, recomputed every frame before the clamp.
    /// </summary>
    float m_fixAngleLimitUp;
    /// <summary>
    /// True from CameraReset until its yaw tween completes; input is ignored meanwhile.
    /// </summary>
    bool m_isCameraReset = false;
    Transform m_focusTarget = null;
    /// <summary>
    /// Rotation captured when focus is set or removed, used as the fixed start of the focus blend.
    /// </summary>
    Quaternion m_focusInitRot = Quaternion.identity;
    /// <summary>
    /// Focus blend weight, tweened 0→1 on SetFocusTarget and back to 0 on DeleteFocusTarget; input
    /// stays off until it is about 0.
    /// </summary>
    float m_focusWeight;
    /// <summary>
    /// Shared scratch result for every sphere cast in this class.
    /// </summary>
    RaycastHit m_hit;
    /// <summary>
    /// Target position from the end of the previous frame, used to measure the target's speed.
    /// </summary>
    Vector3 m_prevTargetPosition = Vector3.zero;
    /// <summary>
    /// Base FOV from the options; refreshed only by UpdateFov.
    /// </summary>
    float m_fov;
    /// <summary>
    /// Additive FOV offset shared by the focus tween and Set/AddFovFix. While a "Focus" tween runs,
    /// it writes this field every update and overrides the setters.
    /// </summary>
    float m_fovFix;
    float m_initNearClip;
    bool m_isFocus;
    bool m_isLookBack;
    Vector3 m_initLookBackCameraRotationL;
    Vector3 m_initLookBackCameraRotationR;

    PlayerControl m_playerControl;
    /// <summary>
    /// 0 = no lean, 1 = left, 2 = right, as set in LateUpdate.
    /// </summary>
    int m_leanState;
    Transform m_leanBaseTransform;
    /// <summary>
    /// Local offset and Euler rotation pushed into every lean component; both ease back to zero
    /// when no lean applies.
    /// </summary>
    Vector3 m_leanPos;
    Vector3 m_leanRot;
    SinMoveAndRotate[] m_leanComponents;

    /// <summary>
    /// Every FindWithTag, Find and GetComponent here must succeed, or a null dereference follows.
    /// m_virtualCamera and both look-back cameras must be assigned before UpdateFov, which writes
    /// their lenses.
    /// </summary>
    void Start()
    {
        // The rig's first child must hold the Cinemachine virtual camera; shakes and lens changes
        // act on it, not on the rig root.
        m_virtualCamera = transform.GetChild(0).GetComponent<CinemachineVirtualCamera>();

        m_initNearClip = m_virtualCamera.m_Lens.NearClipPlane;
        m_transform = transform;
        m_targetTransform = GameObject.FindWithTag("PlayerCameraTarget").transform;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_audioListenerVirtualTransform = m_targetTransform;
        m_basicPosition = m_transform.position;
        m_distance = m_distances[0].m_distance;
        m_fixAngleLimitUp = m_angleLimitUp;
        // Seeded here so the first frame's speed uses the target's real position and not the
        // origin.
        m_prevTargetPosition = m_targetTransform.position;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl = this;
        SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraBrain = Camera.main.GetComponent<CinemachineBrain>();
        SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera = Camera.main;
        UpdateFov();
        m_initLookBackCameraRotationL = m_lookBackCameraL.transform.localEulerAngles;
        m_initLookBackCameraRotationR = m_lookBackCameraR.transform.localEulerAngles;
        m_fovFix = 0.0f;
        m_isFocus = false;
        m_playerControl = GameObject.FindWithTag("Player").GetComponent<PlayerControl>();
        m_leanBaseTransform = m_playerControl.transform.Find("graphic/Head");
        m_leanPos = Vector3.zero;
        m_leanRot = Vector3.zero;
        m_leanComponents = new SinMoveAndRotate[m_leanObjNames.Length];
        for (int i = 0; i < m_leanObjNames.Length; i++)
        {
            m_leanComponents[i] = m_playerControl.transform.Find("graphic/Head/" + m_leanObjNames[i]).GetComponent<SinMoveAndRotate>();
        }
    }

    void LateUpdate()
    {
        float deltaTime = Time.deltaTime;

        m_virtualCamera.m_Lens.FieldOfView = m_fov + m_fovFix;

        // When the camera is not controllable, the else branch below cancels focus and look-back
        // at once and relaxes the lean.
        if (SingletonMonoBehaviour<TemporaryData>.Instance.IsCameraControllable() == true)
        {
            // Input is read only with no reset tween, no focus target and a focus weight of about
            // zero, so it cannot fight tweens that write the same angles.
            if (m_isCameraReset == false && !m_focusTarget && Mathf.Approximately(m_focusWeight, 0.0f) == true)
            {
                // The sensitivity call is given deltaTime, so speed is already per frame.
                var speed = SingletonMonoBehaviour<NsInputManager>.Instance.GetCameraSensitivity(deltaTime);
                float verFix = 1.0f;
                float horFix = 1.0f;
                // Option types other than the three listed keep both multipliers at 1.
                switch(SingletonMonoBehaviour<OptionData>.Instance.m_cameraInvertType)
                {
                    case OptionData.CameraInvertType.VERTICAL:
                        verFix = -1.0f;
                        break;
                    case OptionData.CameraInvertType.HORIZONTAL:
                        horFix = -1.0f;
                        break;
                    case OptionData.CameraInvertType.BOTH:
                        verFix = -1.0f;
                        horFix = -1.0f;
                        break;
                }
                // Multiplying by timeScale freezes input and the recovery lerps while time is
                // paused.
                float timeScale = Time.timeScale;
                // During look-back, pitch eases to level and horizontal input is ignored.
                if (m_isLookBack == true)
                {
                    m_rotX = Mathf.Lerp(m_rotX, 0.0f, 8.0f * deltaTime * timeScale);
                }
                else
                {
                    // Status 0 gives free pitch input, 1 pulls the pitch toward -20 (looking up),
                    // and 2 levels it; other values leave the pitch unchanged.
                    switch (m_playerControl.GetRecoveryStatus())
                    {
                        case 0:
                            m_rotX -= SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("CameraVertical") * speed * verFix * timeScale;
                            break;
                        case 1:
                            m_rotX = Mathf.Lerp(m_rotX, -20.0f, 4.0f * deltaTime * timeScale);
                            break;
                        case 2:
                            m_rotX = Mathf.Lerp(m_rotX, 0.0f, 8.0f * deltaTime * timeScale);
                            break;
                    }
                    m_rotY += SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("CameraHorizontal") * speed * horFix * timeScale;
                }
            }

            // _Focus runs only when the held state changes, so its tween is not restarted every
            // frame. Starting to run also releases focus.
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("Focus") == true && m_playerControl.GetGroundMoveState() != PlayerControl.GroundMoveState.RUN && m_playerControl.GetGroundMoveState() != PlayerControl.GroundMoveState.TIRED_RUN)
            {
                if (m_isFocus == false)
                {
                    _Focus(true);
                }
            }
            else
            {
                if (m_isFocus == true)
                {
                    _Focus(false);
                }
            }

            // Tilts both look-back cameras' local pitch by the ground slope, weighted by how the
            // slope's horizontal direction lines up with the rig's forward.
            var groundNormal = m_playerControl.GetGroundNormal();
            var groundNormalAngle = Vector3.Angle(Vector3.up, groundNormal);
            // Flat ground, or ground steeper than m_lookBackMaxSlopeAngle, eases the cameras back
            // to their initial rotation.
            if (!Mathf.Approximately(groundNormalAngle, 0.0f) && groundNormalAngle <= m_lookBackMaxSlopeAngle)
            {
                var xzGroundNormal = groundNormal;
                xzGroundNormal.y = 0.0f;
                var xzForward = m_transform.forward;
                xzForward.y = 0.0f;
                var xzGroundNormalAngle = Vector3.Angle(xzForward, xzGroundNormal);
                // A normal whose horizontal part points within 90° of forward subtracts the slope
                // from the pitch; otherwise the slope is added. The weight comes from
                // MathExtension.Percentile over the matching range.
                if (xzGroundNormalAngle <= 90.0f)
                {
                    var xzLerpValue = MathExtension.Percentile(xzGroundNormalAngle, 90.0f, 0.0f);
                    // Unlike the input lerps, this factor is not scaled by timeScale.
                    m_lookBackCameraL.transform.localRotation = Quaternion.Lerp(m_lookBackCameraL.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationL - new Vector3(groundNormalAngle * xzLerpValue, 0.0f, 0.0f)), m_lookBackSlopeFixSmoothness * deltaTime);
                    m_lookBackCameraR.transform.localRotation = Quaternion.Lerp(m_lookBackCameraR.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationR - new Vector3(groundNormalAngle * xzLerpValue, 0.0f, 0.0f)), m_lookBackSlopeFixSmoothness * deltaTime);
                }
                else
                {
                    var xzLerpValue = MathExtension.Percentile(xzGroundNormalAngle, 90.0f, 180.0f);
                    m_lookBackCameraL.transform.localRotation = Quaternion.Lerp(m_lookBackCameraL.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationL + new Vector3(groundNormalAngle * xzLerpValue, 0.0f, 0.0f)), m_lookBackSlopeFixSmoothness * deltaTime);
                    m_lookBackCameraR.transform.localRotation = Quaternion.Lerp(m_lookBackCameraR.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationR + new Vector3(groundNormalAngle * xzLerpValue, 0.0f, 0.0f)), m_lookBackSlopeFixSmoothness * deltaTime);
                }
            }
            else
            {
                m_lookBackCameraL.transform.localRotation = Quaternion.Lerp(m_lookBackCameraL.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationL), m_lookBackSlopeFixSmoothness * deltaTime);
                m_lookBackCameraR.transform.localRotation = Quaternion.Lerp(m_lookBackCameraR.transform.localRotation, Quaternion.Euler(m_initLookBackCameraRotationR), m_lookBackSlopeFixSmoothness * deltaTime);
            }

            // Look-back starts only when no Cinemachine blend is running. The side is left for
            // negative horizontal move input, right for positive, toward the enemy when chasing,
            // and right otherwise.
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("LookBack") == true && m_playerControl.IsItemRecovery() == false)
            {
                if (m_isLookBack == false && SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraBrain.IsBlending == false)
                {
                    m_isLookBack = true;
                    if (SingletonMonoBehaviour<NsInputManager>.Instance.GetNegativeButton("MoveHorizontal") == true)
                    {
                        m_lookBackCameraL.SetActive(true);
                    }
                    else if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("MoveHorizontal") == true)
                    {
                        m_lookBackCameraR.SetActive(true);
                    }
                    else if (SingletonMonoBehaviour<TemporaryData>.Instance.m_enemyTransform && SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID])
                    {
                        // Cross(forward, toEnemy).y is positive when the enemy is on the right. An
                        // enemy 90° right gives angle 90 and lerpAngle 0.5, so R. Dead ahead or
                        // behind gives y 0, which also picks R.
                        var cross = Vector3.Cross(m_transform.forward, SingletonMonoBehaviour<TemporaryData>.Instance.m_enemyTransform.position - m_transform.position);
                        var angle = Vector3.Angle(m_transform.forward, SingletonMonoBehaviour<TemporaryData>.Instance.m_enemyTransform.position - m_transform.position) * (cross.y < 0.0f ? -1 : 1);
                        var lerpAngle = angle / 180.0f;
                        if (lerpAngle >= 0.0f)
                        {
                            m_lookBackCameraR.SetActive(true);
                        }
                        else
                        {
                            m_lookBackCameraL.SetActive(true);
                        }
                    }
                    else
                    {
                        m_lookBackCameraR.SetActive(true);
                    }
                }
            }
            else
            {
                // Exit also waits for any blend to finish, so a button released mid-blend ends
                // look-back on a later frame.
                if (m_isLookBack == true && SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraBrain.IsBlending == false)
                {
                    m_isLookBack = false;
                    m_lookBackCameraL.SetActive(false);
                    m_lookBackCameraR.SetActive(false);
                }
            }

            // Lean applies only when not looking back and not running; otherwise it eases back to
            // neutral.
            if (m_isLookBack == false && m_playerControl.GetGroundMoveState() != PlayerControl.GroundMoveState.RUN && m_playerControl.GetGroundMoveState() != PlayerControl.GroundMoveState.TIRED_RUN)
            {
                var onLeanLeft = SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("LeanLeft");
                var onLeanRight = SingletonMonoBehaviour<NsInputManager>.Instance.GetButton("LeanRight");
                // Holding both lean buttons cancels the lean.
                if (onLeanLeft && onLeanRight)
                {
                    m_leanState = 0;
                    m_leanPos = Vector3.Lerp(m_leanPos, Vector3.zero, m_leanSmoothness * deltaTime);
                    m_leanRot = Vector3.Lerp(m_leanRot, Vector3.zero, m_leanSmoothness * deltaTime);
                }
                else if (onLeanLeft)
                {
                    m_leanState = 1;
                    var leanDistance = m_leanDistance;
                    // A sphere cast from the lean base toward its left shortens the lean to the
                    // hit distance. With a lean of 0.5 and a wall at 0.3, the target is -0.3. A
                    // cast shorter than m_leanDistance can never shorten it.
                    if (Physics.SphereCast(m_leanBaseTransform.position, m_leanRaycastRadius, m_leanBaseTransform.right * -1, out m_hit, m_leanRaycastDistance, m_leanRaycastLayerMask))
                    {
                        leanDistance = m_hit.distance;
                    }
                    m_leanPos = Vector3.Lerp(m_leanPos, new Vector3(-leanDistance, 0.0f, 0.0f), m_leanSmoothness * deltaTime);
                    // Left lean rolls by +m_leanAngle on Z; right lean uses the negated angle.
                    m_leanRot = Vector3.Lerp(m_leanRot, new Vector3(0.0f, 0.0f, m_leanAngle), m_leanSmoothness * deltaTime);
                }
                else if (onLeanRight)
                {
                    m_leanState = 2;
                    var leanDistance = m_leanDistance;
                    if (Physics.SphereCast(m_leanBaseTransform.position, m_leanRaycastRadius, m_leanBaseTransform.right, out m_hit, m_leanRaycastDistance, m_leanRaycastLayerMask))
                    {
                        leanDistance = m_hit.distance;
                    }
                    m_leanPos = Vector3.Lerp(m_leanPos, new Vector3(leanDistance, 0.0f, 0.0f), m_leanSmoothness * deltaTime);
                    m_leanRot = Vector3.Lerp(m_leanRot, new Vector3(0.0f, 0.0f, -m_leanAngle), m_leanSmoothness * deltaTime);
                }
                else
                {
                    m_leanState = 0;
                    m_leanPos = Vector3.Lerp(m_leanPos, Vector3.zero, m_leanSmoothness * deltaTime);
                    m_leanRot = Vector3.Lerp(m_leanRot, Vector3.zero, m_leanSmoothness * deltaTime);
                }
            }
            else
            {
                m_leanState = 0;
                m_leanPos = Vector3.Lerp(m_leanPos, Vector3.zero, m_leanSmoothness * deltaTime);
                m_leanRot = Vector3.Lerp(m_leanRot, Vector3.zero, m_leanSmoothness * deltaTime);
            }
            // Pushed every frame, so the components always receive the current eased lean.
            foreach (var lean in m_leanComponents)
            {
                lean.SetInitPosition(m_leanPos);
                lean.SetInitRotation(m_leanRot);
            }
        }
        else
        {
            // Focus and look-back are dropped at once here, with no blend check.
            if (m_isFocus == true)
            {
                _Focus(false);
            }
            if (m_isLookBack == true)
            {
                m_isLookBack = false;
                m_lookBackCameraL.SetActive(false);
                m_lookBackCameraR.SetActive(false);
            }
            m_leanState = 0;
            m_leanPos = Vector3.Lerp(m_leanPos, Vector3.zero, m_leanSmoothness * deltaTime);
            m_leanRot = Vector3.Lerp(m_leanRot, Vector3.zero, m_leanSmoothness * deltaTime);
            foreach (var lean in m_leanComponents)
            {
                lean.SetInitPosition(m_leanPos);
                lean.SetInitRotation(m_leanRot);
            }
        }

        var escapeHeight = 0.0f;
        if (m_enableEscape == true)
        {
            // Uses only the horizontal (XZ) distance between the target and the rig's current
            // position.
            float distance = Vector2.Distance(new Vector2(m_targetTransform.position.x, m_targetTransform.position.z), new Vector2(m_transform.position.x, m_transform.position.z));

            if (distance < m_escapeDistance.x)
            {
                // Below m_escapeDistance.y, lerpValue goes past 1. Mathf.Lerp clamps the angle
                // limit, but the height lift has no clamp and keeps growing.
                var lerpValue = 1.0f - (distance - m_escapeDistance.y) / (m_escapeDistance.x - m_escapeDistance.y);
                escapeHeight = (m_escapeHeight - m_height) * lerpValue;
                m_fixAngleLimitUp = Mathf.Lerp(m_angleLimitUp, -m_escapeAngleLimit, lerpValue);
            }
            else
            {
                m_fixAngleLimitUp = m_angleLimitUp;
            }
        }
        else
        {
            m_fixAngleLimitUp = m_angleLimitUp;
        }

        // This clamp runs after input and any tweens have written m_rotX, so tweened pitch is
        // limited too.
        if (m_rotX > m_angleLimitDown)
        {
            m_rotX = m_angleLimitDown;
        }
        else if (m_rotX < -m_fixAngleLimitUp)
        {
            m_rotX = -m_fixAngleLimitUp;
        }

        // One 360° correction per frame; a value beyond ±360 past the range takes more than one
        // frame to come back.
        if (m_rotY > 360.0f)
        {
            m_rotY -= 360.0f;
        }
        else if (m_rotY < 0.0f)
        {
            m_rotY += 360.0f;
        }

        var moveSmooth = m_enableMoveSmooth;
        var rotateSmooth = m_enableRotateSmooth;
        // While the fade controller reports the screen covered, position, distance and rotation
        // snap instead of easing.
        if (SingletonMonoBehaviour<FadeController>.Instance.IsCovered() == true)
        {
            moveSmooth = false;
            rotateSmooth = false;
        }

        var rot = Quaternion.Euler(m_rotX, m_rotY, 0.0f);
        var basePosition = m_targetTransform.position + new Vector3(0.0f, m_height, 0.0f);

        if (m_distances.Length != 0)
        {
            if (m_distances.Length == 1)
            {
                m_distance = m_distances[0].m_distance;
            }
            else
            {
                // Speed is the target's displacement since last frame divided by deltaTime.
                var movementSpeed = (m_targetTransform.position - m_prevTargetPosition).magnitude / deltaTime;
                var isFix = false;
                for (int i = 1; i < m_distances.Length; ++i)
                {
                    if (movementSpeed <= m_distances[i].m_speed)
                    {
                        // Example: rows (0, 3) and (5, 5) with a speed of 2.5 give lerpValue 0.5
                        // and a distance of 4. A speed below the first row's speed gives a
                        // negative t, which Mathf.Lerp clamps to the first distance.
                        var lerpValue = (movementSpeed - m_distances[i - 1].m_speed) / (m_distances[i].m_speed - m_distances[i - 1].m_speed);
                        var fix = Mathf.Lerp(m_distances[i - 1].m_distance, m_distances[i].m_distance, lerpValue);
                        m_distance = moveSmooth ? Mathf.Lerp(m_distance, fix, m_distanceSmoothness * deltaTime) : fix;
                        isFix = true;
                        break;
                    }
                }
                // A speed above every row uses the last row's distance.
                if (isFix == false)
                {
                    m_distance = moveSmooth ? Mathf.Lerp(m_distance, m_distances[m_distances.Length - 1].m_distance, m_distanceSmoothness * deltaTime) : m_distances[m_distances.Length - 1].m_distance;
                }
            }
        }

        var reverseFlag = 1.0f;
        if (m_reverseFlag == true)
        {
            reverseFlag = -1.0f;
        }

        var targetWidth = m_width * reverseFlag;
        var targetDistance = m_distance;

        if (m_enableRaycast == true)
        {
            // Layer mask 1 casts only against the Default layer. The side cast, then the back
            // cast, each shorten their component to the hit distance.
            if (Physics.SphereCast(basePosition, m_raycastRadius, rot * Vector3.right * reverseFlag, out m_hit, m_width, 1))
            {
                targetWidth = m_hit.distance * reverseFlag;
            }
            if (Physics.SphereCast(basePosition, m_raycastRadius, rot * Vector3.back, out m_hit, m_distance, 1))
            {
                targetDistance = m_hit.distance;
            }
        }

        var moveDistance = rot * Vector3.right * targetWidth + rot * Vector3.back * targetDistance;
        // Length of the combined offset. A width of 0.5 and a distance of 3 give sqrt(9.25) ≈
        // 3.04; the diagonal cast below can shorten it further.
        var roundMoveDistance = Mathf.Sqrt(targetWidth * targetWidth + targetDistance * targetDistance);
        if (m_enableRaycast == true)
        {
            if (Physics.SphereCast(basePosition, m_raycastRadius, moveDistance, out m_hit, roundMoveDistance, 1))
            {
                roundMoveDistance = m_hit.distance;
            }
        }

        if (moveSmooth == true)
        {
            m_basicPosition = Vector3.Lerp(m_basicPosition, basePosition + moveDistance.normalized * roundMoveDistance, m_moveSmoothness * deltaTime);
        }
        else
        {
            m_basicPosition = basePosition + moveDistance.normalized * roundMoveDistance;
        }
        // The escape lift is added after smoothing, so it changes immediately.
        m_transform.position = m_basicPosition + new Vector3(0.0f, escapeHeight, 0.0f);

        if (m_focusTarget)
        {
            // The rig looks at the focus target; the weight tween blends from the captured
            // rotation to that look rotation.
            var focusRotation = Quaternion.LookRotation(m_focusTarget.position - m_transform.position, Vector3.up);
            m_transform.rotation = Quaternion.Lerp(m_focusInitRot, focusRotation, Mathf.Clamp01(m_focusWeight));
        }
        else
        {
            if (rotateSmooth == true)
            {
                // After focus is removed, the rotation blends from the captured rotation back to
                // the orbit rotation as the weight falls. Normal smoothing resumes once the weight
                // is about 0.
                if (Mathf.Approximately(m_focusWeight, 0.0f) == true)
                {
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, rot, m_rotateSmoothness * deltaTime);
                }
                else
                {
                    m_transform.rotation = Quaternion.Lerp(m_focusInitRot, rot, Mathf.Clamp01(1.0f - m_focusWeight));
                }
            }
            else
            {
                m_transform.rotation = rot;
            }
        }

        // Stored last, so the next frame's speed covers a full frame of movement.
        m_prevTargetPosition = m_targetTransform.position;
    }

    /// <summary>
    /// Flips the sideways offset; the change is eased only by move smoothing.
    /// </summary>
    public void SideChange()
    {
        m_reverseFlag = !m_reverseFlag;
    }

    /// <summary>
    /// Tweens the pitch to 0 and the yaw to the target's yaw. LerpAngle with t=1 returns the target
    /// angle on the near side of m_rotY, so 350 → 10 tweens to 370, and LateUpdate then wraps it
    /// back to 10. Input stays blocked until the yaw tween completes.
    /// </summary>
    public void CameraReset()
    {
        m_isCameraReset = true;

        DOTween.To(() => m_rotX, x => m_rotX = x, 0, m_cameraResetTime).SetId("CameraResetX").SetEase(m_cameraResetEaseType);
        DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, m_targetTransform.transform.rotation.eulerAngles.y, 1.0f), m_cameraResetTime).SetId("CameraResetY").OnComplete(_CameraResetEnd).SetEase(m_cameraResetEaseType);
    }

    /// <summary>
    /// Both tweens use the same duration. Killing X here stops any remainder before input resumes.
    /// </summary>
    void _CameraResetEnd()
    {
        DOTween.Kill("CameraResetX");
        DOTween.Kill("CameraResetY");

        m_isCameraReset = false;
    }

    /// <summary>
    /// Snaps the rig at once with no collision casts, smoothing or escape lift, using the current
    /// m_distance. The pitch is clamped only on the next LateUpdate.
    /// </summary>
    public void CameraResetImmediate(float rotX = 0.0f)
    {
        m_rotX = rotX;
        m_rotY = m_targetTransform.transform.rotation.eulerAngles.y;

        var rot = Quaternion.Euler(m_rotX, m_rotY, 0.0f);
        var basePosition = m_targetTransform.position + new Vector3(0.0f, m_height, 0.0f);

        var reverseFlag = 1.0f;
        if (m_reverseFlag == true)
        {
            reverseFlag = -1.0f;
        }

        var targetWidth = m_width * reverseFlag;
        var targetDistance = m_distance;

        var moveDistance = rot * Vector3.right * targetWidth + rot * Vector3.back * targetDistance;
        var roundMoveDistance = Mathf.Sqrt(targetWidth * targetWidth + targetDistance * targetDistance);

        m_basicPosition = basePosition + moveDistance.normalized * roundMoveDistance;
        m_transform.position = m_basicPosition;
        m_transform.rotation = rot;
    }

    public Vector2 GetCameraRot()
    {
        return new Vector2(m_rotX, m_rotY);
    }

    /// <summary>
    /// Running transit, reset or focus tweens are not killed, so they overwrite these values on
    /// their next update.
    /// </summary>
    public void SetCameraRot(float rotX, float rotY)
    {
        m_rotX = rotX;
        m_rotY = rotY;
    }

    /// <summary>
    /// Restarts only the "TransitRot" tweens and does not set m_isCameraReset, so input is still
    /// read while they run. Yaw uses the same LerpAngle short-way target as CameraReset.
    /// </summary>
    public void TransitCameraRot(float time, Ease easeType, float rotX, float rotY)
    {
        DOTween.Kill("TransitRotX");
        DOTween.Kill("TransitRotY");

        DOTween.To(() => m_rotX, x => m_rotX = x, rotX, time).SetId("TransitRotX").SetEase(easeType);
        DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, rotY, 1.0f), time).SetId("TransitRotY").SetEase(easeType);
    }

    /// <summary>
    /// Captures the current rotation as the blend start, restarts the weight and angle tweens, and
    /// blocks input while the target is set. With offsetFlag, rotY is added to the target's yaw;
    /// otherwise it is an absolute yaw.
    /// </summary>
    public void SetFocusTarget(Transform target, float time, Ease easeType, float rotX = 0.0f, float rotY = 0.0f, bool offsetFlag = true)
    {
        m_focusTarget = target;
        m_focusInitRot = m_transform.rotation;
        m_focusWeight = 0.0f;
        DOTween.Kill("FocusWeight");
        DOTween.Kill("FocusRotX");
        DOTween.Kill("FocusRotY");
        DOTween.To(() => m_focusWeight, x => m_focusWeight = x, 1.0f, time).SetId("FocusWeight").SetEase(easeType);
        DOTween.To(() => m_rotX, x => m_rotX = x, rotX, time).SetId("FocusRotX").SetEase(easeType);
        if (offsetFlag == true)
        {
            DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, m_targetTransform.transform.rotation.eulerAngles.y + rotY, 1.0f), time).SetId("FocusRotY").SetEase(easeType);
        }
        else
        {
            DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, rotY, 1.0f), time).SetId("FocusRotY").SetEase(easeType);
        }
    }

    /// <summary>
    /// Clears the target and tweens the weight back to 0. keepRot copies the current view into the
    /// angles so the orbit resumes from what is on screen; otherwise the angles are tweened like in
    /// SetFocusTarget.
    /// </summary>
    public void DeleteFocusTarget(float time, Ease easeType, float rotX = 0.0f, float rotY = 0.0f, bool offsetFlag = false, bool keepRot = true)
    {
        m_focusTarget = null;
        m_focusInitRot = m_transform.rotation;
        DOTween.Kill("FocusWeight");
        DOTween.Kill("FocusRotX");
        DOTween.Kill("FocusRotY");
        DOTween.To(() => m_focusWeight, x => m_focusWeight = x, 0.0f, time).SetId("FocusWeight").SetEase(easeType);
        if (keepRot == true)
        {
            // eulerAngles.x lies in 0–360, so 350 becomes -10 to match the signed range the clamp
            // expects.
            if (m_transform.rotation.eulerAngles.x < 180.0f)
            {
                m_rotX = m_transform.rotation.eulerAngles.x;
            }
            else
            {
                m_rotX = m_transform.rotation.eulerAngles.x - 360.0f;
            }
            m_rotY = m_transform.rotation.eulerAngles.y;
        }
        else
        {
            DOTween.To(() => m_rotX, x => m_rotX = x, rotX, time).SetId("FocusRotX").SetEase(easeType);
            if (offsetFlag == true)
            {
                DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, m_targetTransform.transform.rotation.eulerAngles.y + rotY, 1.0f), time).SetId("FocusRotY").SetEase(easeType);
            }
            else
            {
                DOTween.To(() => m_rotY, x => m_rotY = x, Mathf.LerpAngle(m_rotY, rotY, 1.0f), time).SetId("FocusRotY").SetEase(easeType);
            }
        }
    }

    public CinemachineVirtualCamera GetVirtualCamera()
    {
        return m_virtualCamera;
    }

    /// <summary>
    /// Shakes the child virtual camera, so LateUpdate's placement of the root does not cancel it.
    /// The return-to-zero tween shares the id, so a new shake also kills a pending return.
    /// </summary>
    public void ShakeCameraPosition(float duration, float strength, int vibrato, bool fadeOut)
    {
        DOTween.Kill("CameraShakePos");

        m_virtualCamera.transform.DOShakePosition(duration, strength, vibrato, 90, false, fadeOut).SetId("CameraShakePos").OnComplete(() =>
        {
            m_virtualCamera.transform.DOLocalMove(Vector3.zero, 0.1f).SetId("CameraShakePos");
        });
    }

    public void ShakeCameraRotation(float duration, float strength, int vibrato, bool fadeOut)
    {
        DOTween.Kill("CameraShakeRot");

        m_virtualCamera.transform.DOShakeRotation(duration, strength, vibrato, 90, fadeOut).SetId("CameraShakeRot").OnComplete(() =>
        {
            m_virtualCamera.transform.DOLocalRotate(Vector3.zero, 0.1f).SetId("CameraShakeRot");
        });
    }

    /// <summary>
    /// Killing the previous "Focus" tween lets a toggle reverse from the current m_fovFix. Each
    /// change starts after a 0.1 s delay.
    /// </summary>
    void _Focus(bool enabled)
    {
        DOTween.Kill("Focus");
        if (enabled == true)
        {
            DOTween.To(() => m_fovFix, x => m_fovFix = x, -m_focusFovFix, m_focusTransitTime).SetId("Focus").SetEase(m_focusEaseType).SetDelay(0.1f);
        }
        else
        {
            DOTween.To(() => m_fovFix, x => m_fovFix = x, 0.0f, m_focusTransitTime).SetId("Focus").SetEase(m_focusEaseType).SetDelay(0.1f);
        }
        m_isFocus = enabled;
    }

    public void SetCameraDutch(float degree)
    {
        m_virtualCamera.m_Lens.Dutch = degree;
    }

    public void AddCameraDutch(float degree)
    {
        m_virtualCamera.m_Lens.Dutch += degree;
    }

    /// <summary>
    /// Shares m_fovFix with the focus tween, so a running "Focus" tween overrides this value.
    /// </summary>
    public void SetFovFix(float fix)
    {
        m_fovFix = fix;
    }

    public void AddFovFix(float fix)
    {
        m_fovFix += fix;
    }

    public void SetNearClipPlane(float nearClipPlane)
    {
        m_virtualCamera.m_Lens.NearClipPlane = nearClipPlane;
    }

    /// <summary>
    /// Restores the near clip plane that Start cached.
    /// </summary>
    public void ResetNearClipPlane()
    {
        m_virtualCamera.m_Lens.NearClipPlane = m_initNearClip;
    }

    public bool IsLookBack()
    {
        return m_isLookBack;
    }

    /// <summary>
    /// Reads the FOV option and applies it to the main virtual camera with the current offset. Both
    /// look-back cameras get the base FOV without m_fovFix.
    /// </summary>
    public void UpdateFov()
    {
        m_fov = SingletonMonoBehaviour<OptionData>.Instance.GetCamereFov(SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView);
        m_virtualCamera.m_Lens.FieldOfView = m_fov + m_fovFix;
        m_lookBackCameraL.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = SingletonMonoBehaviour<OptionData>.Instance.GetCamereFov(SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView);
        m_lookBackCameraR.GetComponent<CinemachineVirtualCamera>().m_Lens.FieldOfView = SingletonMonoBehaviour<OptionData>.Instance.GetCamereFov(SingletonMonoBehaviour<OptionData>.Instance.m_cameraFieldOfView);
    }

    public int GetLeanState()
    {
        return m_leanState;
    }
}
