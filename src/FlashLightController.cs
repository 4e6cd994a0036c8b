/*
 * Drives a flashlight rig that follows the primary camera and sways with the player's movement.
 * Each LateUpdate, a parent frame eases toward the camera rotation within an angle limit. The
 * root's local pose is tweened for look-back, lean and event poses, and the graphic child blends
 * between idle, walk, run and tired anchor transforms. In FixedUpdate, a sphere cast sets the spot
 * light's intensity, range and volumetric dimmer and sizes a capsule trigger; this only runs after
 * EnableLight(true). External control detaches the graphic and blends it to another transform, and
 * Dead() drops it as a physics body after a delay.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering.HighDefinition;
using Rewired;

public class FlashLightController : MonoBehaviour
{
    /// <summary>
    /// Per-pattern light settings; LateUpdate picks the highest-index entry whose switch is on, and
    /// entry 0 is the fallback.
    /// </summary>
    [System.Serializable]
    public class FlashLightData
    {
        [Header("有効になるスイッチID")]
        public int m_enableSwitchId;

        [Header("光の強さ範囲（カンデラ）")]
        public Vector2 m_lightIntensityRange;

        [Header("光の強さ変動距離範囲")]
        public Vector2 m_lightIntensityChangeDistanceRange;

        [Header("光の届く距離")]
        public float m_lightDistance;

        [Header("Volumetric Multiplierの値")]
        public float m_volumetricMultiplier;
    }

    private const int PLAYER_HIDE_SWITCH_ID = 17;   //隠れているか？（かくれんぼから引退用スイッチ）

    [Header("親トランスフォーム")]
    [SerializeField] private Transform m_rootTransform;

    [Header("変更トランスフォーム")]
    [SerializeField] private Transform m_graphicTransform;

    [Header("待機トランスフォーム")]
    [SerializeField] private Transform m_idleTransform;

    [Header("待機移行時間")]
    [SerializeField] private float m_idleTransitTime;

    [Header("歩きトランスフォーム")]
    [SerializeField] private Transform m_walkTransform;

    [Header("歩き移行時間")]
    [SerializeField] private float m_walkTransitTime;

    [Header("走りトランスフォーム")]
    [SerializeField] private Transform m_runTransform;

    [Header("走り移行時間")]
    [SerializeField] private float m_runTransitTime;

    [Header("疲労トランスフォーム")]
    [SerializeField] private Transform m_tiredTransform;

    [Header("疲労移行時間")]
    [SerializeField] private float m_tiredTransitTime;

    [Header("遷移タイプ")]
    [SerializeField] private Ease m_easeType;

    [Header("親のスムース値")]
    [SerializeField] private float m_parentSmoothness; //追尾速度

    [Header("子のスムース値")]
    [SerializeField] private float m_childSmoothness;  //変動中に追尾する速度

    [Header("最大角度")]
    [SerializeField] private float m_maxAngle; //どれだけ離れられるか

    [Header("ライト一覧")]
    [SerializeField] private Light[] m_lights;

    [Header("メインスポットライト")]
    [SerializeField] private Light m_mainSpotLight;

    [Header("メインスポットHDライトデータ")]
    [SerializeField] private HDAdditionalLightData m_mainSpotHdLightData;

    [Header("ライトのパターン（ID:0はデフォルトとして使用）")]
    [SerializeField] private FlashLightData[] m_lightPatterns;

    [Header("光の強さ変更スムース値")]
    [SerializeField] private float m_lightIntensitySmoothness;

    [Header("ライトコライダー")]
    [SerializeField] private CapsuleCollider m_lightCollider;

    [Header("キャスト距離")]
    [SerializeField] private float m_raycastDist;

    [Header("キャスト半径 (通常)")]
    [SerializeField] private float m_raycastRadius;

    [Header("キャスト半径 (イベント)")]
    [SerializeField] private float m_raycastRadiusEvent;

    [Header("キャストするレイヤー")]
    [SerializeField] private LayerMask m_raycastMask;

    /// <summary>
    /// Cached own transform, the parent frame that follows the camera; the sphere cast starts here
    /// in event and external modes.
    /// </summary>
    private Transform m_transform;    // 自トランスフォーム

    /// <summary>
    /// Anchor the graphic blends from and to during a movement-state transition, weighted by
    /// m_transitRatio.
    /// </summary>
    private Transform m_fromTarget;
    private Transform m_toTarget;
    /// <summary>
    /// Non-null from BeginExternalControl until EndExternalControl's return tween completes; while
    /// set, the normal movement blend is skipped.
    /// </summary>
    private Transform m_externalTarget;
    private Vector3 m_externalFromPos;
    private Quaternion m_externalFromRot;

    private PlayerControl m_playerControl;
    private PlayerControl.GroundMoveState m_prevGroundMoveState;

    /// <summary>
    /// Blend weight from 0 to 1, driven by the single tween tagged "FlashLightTransit" that
    /// movement changes and external control share.
    /// </summary>
    private float m_transitRatio;
    private bool m_enabled;
    private bool m_isInitialized;
    private bool m_isExternaled;
    private bool m_isLookBack;
    private bool m_isLeanLeft;
    private bool m_isEventMode;
    private int m_patternId;

    private RaycastHit m_hitInfo;

    private Vector3 m_eventModeTargetOffset;
    private float m_eventModeTargetSmoothness;

    /// <summary>
    /// Saved so EndEventMode can restore the values that BeginEventMode overwrites.
    /// </summary>
    private float m_initParentSmoothness;
    private float m_initMaxAngle;

    private bool m_isDead;
    private float m_deadTimer;
    private const float DEAD_RELEASE_TIME = 1.0f;

    /// <summary>
    /// Both anchors start on idle so the first blend has valid endpoints even before any movement
    /// state change.
    /// </summary>
    void Start()
    {
        m_transform = transform;

        m_fromTarget = m_idleTransform;
        m_toTarget = m_idleTransform;

        m_playerControl = SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl;

        m_transitRatio = 0.0f;

        m_patternId = 0;

        m_initParentSmoothness = m_parentSmoothness;
        m_initMaxAngle = m_maxAngle;

        //影の品質の設定に応じて影のサイズを変更
        foreach (Light light in m_lights)
        {
            // Every entry in m_lights needs both HDAdditionalLightData and LightInitialValueData
            // components, or these calls fail.
            var lightData = light.GetComponent<HDAdditionalLightData>();

            lightData.SetShadowResolutionLevel((int)SingletonMonoBehaviour<OptionData>.Instance.m_shadowQuality);

            var initLightData = light.GetComponent<LightInitialValueData>();

            // Volumetrics are on only when the light is marked volumetric and the volume-light
            // option is set.
            if (initLightData.m_volumetric)
            {
                lightData.affectsVolumetric = SingletonMonoBehaviour<OptionData>.Instance.m_volumeLight;
            }
            else
            {
                lightData.affectsVolumetric = false;
            }
        }

        // 即座にカメラに追従させる
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera)
        {
            var cameraTransform = SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.transform;

            // Snapping here keeps the first LateUpdate's slerp from sweeping in from the prefab's
            // initial orientation.
            m_transform.position = cameraTransform.position;
            m_transform.rotation = cameraTransform.rotation;
        }
    }

    private void OnDestroy()
    {
        if(m_graphicTransform != null)
        {
            if(m_graphicTransform.parent == null)
            {
                Destroy(m_graphicTransform.gameObject);
            }
        }
    }

    /// <summary>
    /// Order matters: the pattern is chosen first, then the parent follows the camera, the root is
    /// posed, and the graphic is placed relative to it.
    /// </summary>
    void LateUpdate()
    {
        //ライトパターンの更新
        for (int i = m_lightPatterns.Length - 1; i >= 0; --i)
        {
            if (i > 0)
            {
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_lightPatterns[i].m_enableSwitchId] == false)
                {
                    continue;
                }

                m_patternId = i;

                break;
            }

            m_patternId = 0;
        }

        //パラメータの初期化
        if (m_isInitialized == false)
        {
            m_isInitialized = true;

            _UpdateLightParam(true);
        }

        float deltaTime = Time.deltaTime;

        // 親フレームの更新
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera)
        {
            var cameraTransform = SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.transform;

            m_transform.position = cameraTransform.position;
            // The Slerp factor is smoothness times deltaTime, and Slerp clamps it to 1; with 10
            // and 0.016 s, about 16% of the remaining angle closes each frame.
            m_transform.rotation = Quaternion.Slerp(m_transform.rotation, cameraTransform.rotation, m_parentSmoothness * deltaTime);

            // When lagging more than m_maxAngle behind, forward is rebuilt exactly m_maxAngle from
            // the camera's forward, rotating about the axis perpendicular to both directions.
            // LookAt then uses world up, which also drops any roll.
            if (Vector3.Angle(m_transform.forward, cameraTransform.forward) > m_maxAngle)
            {
                Vector3 axis = Vector3.Cross(cameraTransform.forward, m_transform.forward);
                Vector3 newForward = Quaternion.AngleAxis(m_maxAngle, axis) * cameraTransform.forward;

                m_transform.LookAt(cameraTransform.position + newForward);
            }
        }

        // 子フレームの更新
        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl)
        {
            if (m_isEventMode)
            {
                m_isLookBack = false;
                m_isLeanLeft = false;

                // The offset is taken in the parent frame's space, and the two extra flips
                // reorient the look rotation to the axes the root model uses.
                Quaternion targetRotation = Quaternion.LookRotation(m_transform.rotation * m_eventModeTargetOffset + m_rootTransform.position - m_rootTransform.position, Vector3.up);
                targetRotation *= Quaternion.Euler(0, 0, 180.0f);
                targetRotation *= Quaternion.Euler(90, 0, 0);

                m_rootTransform.rotation = Quaternion.Slerp(m_rootTransform.rotation, targetRotation, m_eventModeTargetSmoothness * deltaTime);
            }
            else
            {
                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.IsLookBack())//後ろを確認するときの動き
                {
                    // Pose changes start only after any running root tween ends, so a look-back or
                    // lean request waits until the previous move finishes.
                    if (m_isLookBack == false 
                        && DOTween.IsTweening(m_rootTransform) == false)
                    {
                        m_isLookBack = true;
                        m_isLeanLeft = false;

                        // 後ろ確認
                        m_rootTransform.DOKill();
                        m_rootTransform.DOLocalMove(m_playerControl.GetFlashLightStayPos() + Vector3.down * 0.1f, 0.5f).SetEase(Ease.OutBack); //基準点だと帽子のあたり判定にあたるのでY軸を少し下げる
                    }
                }
                else
                {
                    // Returning from look-back takes priority over lean handling; leaning is
                    // evaluated only in frames without a pending return.
                    if (m_isLookBack
                        && DOTween.IsTweening(m_rootTransform) == false)
                    {
                        m_isLookBack = false;
                        m_isLeanLeft = false;

                        // 元の位置に戻る
                        m_rootTransform.DOKill();
                        m_rootTransform.DOLocalMove(m_playerControl.GetFlashLightStayPos(), 0.5f).SetEase(Ease.OutBack);
                    }
                    else
                    {
                        if (SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl.GetLeanState() == 1)
                        {
                            if (m_isLeanLeft == false 
                                && DOTween.IsTweening(m_rootTransform) == false)
                            {
                                m_isLeanLeft = true;

                                m_rootTransform.DOKill();
                                // Mirrors the stay position across X to move the light to the
                                // other hand: (0.3, -0.2, 0.4) becomes (-0.3, -0.2, 0.4). The
                                // negative jump power makes the path dip downward.
                                m_rootTransform.DOLocalJump(Vector3.Scale(m_playerControl.GetFlashLightStayPos(), new Vector3(-1.0f, 1.0f, 1.0f)), -0.3f, 1, 0.75f).SetEase(Ease.OutSine);
                            }
                        }
                        else
                        {
                            if (m_isLeanLeft && DOTween.IsTweening(m_rootTransform) == false)
                            {
                                m_isLeanLeft = false;

                                m_rootTransform.DOKill();
                                m_rootTransform.DOLocalJump(m_playerControl.GetFlashLightStayPos(), -0.3f, 1, 0.75f).SetEase(Ease.OutSine);
                            }
                        }
                    }
                }
            }
        }

        // 外部制御
        if (m_externalTarget)
        {
            // Both branches blend from the world pose captured when control began or ended, so the
            // motion stays continuous across the switch.
            if (m_isExternaled)
            {
                m_graphicTransform.position = Vector3.Lerp(m_externalFromPos, m_externalTarget.position, m_transitRatio);
                m_graphicTransform.rotation = Quaternion.Lerp(m_externalFromRot, m_externalTarget.rotation, m_transitRatio);
            }
            else
            {
                m_graphicTransform.position = Vector3.Lerp(m_externalFromPos, m_rootTransform.position, m_transitRatio);
                m_graphicTransform.rotation = Quaternion.Lerp(m_externalFromRot, m_rootTransform.rotation, m_transitRatio);
            }
        }
        else
        {
            // 通常フレーム制御
            PlayerControl.GroundMoveState groundMoveState = m_playerControl.GetGroundMoveState();

            // The first frame also counts as a change whenever the state differs from the enum's
            // default value.
            if (m_prevGroundMoveState != groundMoveState)
            {
                // 現在の場所を更新
                m_fromTarget = m_toTarget;

                float transitTime = 0.0f;

                switch (groundMoveState)
                {
                    case PlayerControl.GroundMoveState.IDLE:
                    case PlayerControl.GroundMoveState.TIRED_IDLE:
                    case PlayerControl.GroundMoveState.CROUCH_IDLE:
                        {
                            m_toTarget = m_idleTransform;
                            transitTime = m_idleTransitTime;

                            break;
                        }
                    case PlayerControl.GroundMoveState.WALK:
                    case PlayerControl.GroundMoveState.TIRED_WALK:
                    case PlayerControl.GroundMoveState.CROUCH_WALK:
                        {
                            m_toTarget = m_walkTransform;
                            transitTime = m_walkTransitTime;

                            break;
                        }
                    case PlayerControl.GroundMoveState.RUN:
                        {
                            m_toTarget = m_runTransform;
                            transitTime = m_runTransitTime;

                            break;
                        }
                    case PlayerControl.GroundMoveState.TIRED_RUN:
                        {
                            m_toTarget = m_tiredTransform;
                            transitTime = m_tiredTransitTime;

                            break;
                        }
                    // For other states, from and to both equal the previous target and the time is
                    // 0, so the graphic holds still.
                    default:
                        {
                            break;
                        }
                }

                // Killing by id keeps only one ratio tween alive; a stale tween would otherwise
                // keep writing m_transitRatio.
                DOTween.Kill("FlashLightTransit");

                m_transitRatio = 0.0f;

                DOTween.To(() => m_transitRatio, x => m_transitRatio = x, 1.0f, transitTime).SetId("FlashLightTransit").SetEase(m_easeType);
            }

            m_prevGroundMoveState = m_playerControl.GetGroundMoveState();

            // Two-stage blend: the blended anchor pose is the target, and the graphic closes
            // childSmoothness times deltaTime of the gap per frame.
            m_graphicTransform.localPosition = Vector3.Lerp(m_graphicTransform.localPosition, Vector3.Lerp(m_fromTarget.localPosition, m_toTarget.localPosition, m_transitRatio), m_childSmoothness * deltaTime);
            m_graphicTransform.localRotation = Quaternion.Lerp(m_graphicTransform.localRotation, Quaternion.Lerp(m_fromTarget.localRotation, m_toTarget.localRotation, m_transitRatio), m_childSmoothness * deltaTime);
        }

        if (m_isDead)
        {
            m_deadTimer += deltaTime;

            // After one second the component disables itself, stopping LateUpdate, and the
            // detached graphic falls under gravity with its mesh collider on.
            if(m_deadTimer > DEAD_RELEASE_TIME)
            {
                enabled = false;
                m_graphicTransform.parent = null;
                m_graphicTransform.GetComponent<MeshCollider>().enabled = true;

                Rigidbody rb = m_graphicTransform.GetComponent<Rigidbody>();
                rb.isKinematic = false;
                rb.useGravity = true;
                rb.interpolation = RigidbodyInterpolation.Interpolate;
                rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
            }
        }
    }

    /// <summary>
    /// Light parameters follow physics timing, so smoothing uses fixedDeltaTime; nothing updates
    /// while the light is disabled.
    /// </summary>
    void FixedUpdate()
    {
        if (m_enabled)
        {
            _UpdateLightParam(false, Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// With immediate set, values are written directly; otherwise each value closes smoothness
    /// times deltaTime of its gap. If nothing is hit, the full distance, a radius of 1 and the
    /// pattern's maximum intensity are used.
    /// </summary>
    private void _UpdateLightParam(bool immediate, float deltaTime = 0.0f)
    {
        float dist = m_raycastDist;

        float targetIntensity = m_lightPatterns[m_patternId].m_lightIntensityRange.y;

        float colliderRadius = 1.0f;

        // In event or external mode, the cast follows the camera-following frame's forward with
        // the event radius; otherwise it follows the root's up axis.
        if (m_isEventMode || m_isExternaled)
        {
            if (Physics.SphereCast(m_transform.position, m_raycastRadiusEvent, m_transform.forward, out m_hitInfo, m_raycastDist, m_raycastMask))
            {
                dist = m_hitInfo.distance;

                //距離が近くなると光が弱くなり広がりが狭くなる（同時比較ライン.1）
                {
                    colliderRadius = MathExtension.Percentile(dist, 0, m_raycastDist);
                    // Mathf.Lerp clamps its factor, so the intensity always stays within the
                    // pattern's x to y range.
                    targetIntensity = Mathf.Lerp(m_lightPatterns[m_patternId].m_lightIntensityRange.x, m_lightPatterns[m_patternId].m_lightIntensityRange.y, MathExtension.Percentile(dist, m_lightPatterns[m_patternId].m_lightIntensityChangeDistanceRange.x, m_lightPatterns[m_patternId].m_lightIntensityChangeDistanceRange.y));
                }
            }
        }
        else
        {
            if (Physics.SphereCast(m_rootTransform.position, m_raycastRadius, m_rootTransform.up, out m_hitInfo, m_raycastDist, m_raycastMask))
            {
                dist = m_hitInfo.distance;

                //距離が近くなると光が弱くなり広がりが狭くなる（同時比較ライン.1）
                {
                    colliderRadius = MathExtension.Percentile(dist, 0, m_raycastDist);
                    targetIntensity = Mathf.Lerp(m_lightPatterns[m_patternId].m_lightIntensityRange.x, m_lightPatterns[m_patternId].m_lightIntensityRange.y, MathExtension.Percentile(dist, m_lightPatterns[m_patternId].m_lightIntensityChangeDistanceRange.x, m_lightPatterns[m_patternId].m_lightIntensityChangeDistanceRange.y));
                }
            }
        }

        //隠れているか？
        if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[PLAYER_HIDE_SWITCH_ID] &&
            SingletonMonoBehaviour<TemporaryData>.Instance.IsPlayerControllable())
        {
            // While the hide switch is on and the player can act, the collider is pinned to a
            // fixed size instead of tracking the hit distance.
            m_lightCollider.transform.SetLocalPositionZ(1.25f);
            m_lightCollider.transform.SetLocalScaleZ(1.0f);

            m_lightCollider.radius = 1.0f;
        }
        else
        {
            //近接コライダーの更新
            m_lightCollider.transform.SetLocalPositionZ(dist * 0.5f);
            // Centres the collider halfway along the cast and stretches it to the distance: a hit
            // at 4 gives Z position 2 and Z scale 4.
            m_lightCollider.transform.SetLocalScaleZ(dist);

            m_lightCollider.radius = colliderRadius;
        }

        if (immediate)
        {
            m_mainSpotLight.intensity = targetIntensity;
            m_mainSpotLight.range = m_lightPatterns[m_patternId].m_lightDistance;
            m_mainSpotHdLightData.volumetricDimmer = m_lightPatterns[m_patternId].m_volumetricMultiplier;
        }
        else
        {
            m_mainSpotLight.intensity = Mathf.Lerp(m_mainSpotLight.intensity, targetIntensity, m_lightIntensitySmoothness * deltaTime);
            m_mainSpotLight.range = Mathf.Lerp(m_mainSpotLight.range, m_lightPatterns[m_patternId].m_lightDistance, m_lightIntensitySmoothness * deltaTime);
            m_mainSpotHdLightData.volumetricDimmer = Mathf.Lerp(m_mainSpotHdLightData.volumetricDimmer, m_lightPatterns[m_patternId].m_volumetricMultiplier, m_lightIntensitySmoothness * deltaTime);
        }
    }

    /// <summary>
    /// Also clears the look-back and lean flags when turning off, so the next enable re-evaluates
    /// poses from scratch.
    /// </summary>
    public void EnableLight(bool enabled)
    {
        m_enabled = enabled;

        m_lightCollider.enabled = enabled;

        foreach(var light in m_lights)
        {
            light.enabled = enabled;
        }

        if (enabled == false)
        {
            m_isLookBack = false;
            m_isLeanLeft = false;
        }
    }

    /// <summary>
    /// Ignored while the light is off, so callers cannot turn the collider on without the light.
    /// </summary>
    public void SetEnableLightCollider(bool enabled)
    {
        if(m_enabled == false)
        {
            return;
        }

        m_lightCollider.enabled = enabled;
    }

    /// <summary>
    /// Ignored while the light is off. Replaces the parent-follow smoothing and angle limit until
    /// EndEventMode, and moves the root to the stay position plus offset.
    /// </summary>
    public void BeginEventMode(float transitTime, Ease transitEaseType, Vector3 offset, float smoothness, float maxAngle, Vector3 targetOffset, float targetSmoothness)
    {
        if (m_enabled == false)
        {
            return;
        }

        m_isLookBack = false;
        m_isLeanLeft = false;

        m_isEventMode = true;
        m_eventModeTargetOffset = targetOffset;
        m_eventModeTargetSmoothness = targetSmoothness;

        m_parentSmoothness = smoothness;
        m_maxAngle = maxAngle;

        m_rootTransform.DOKill();
        m_rootTransform.DOLocalMove(m_playerControl.GetFlashLightStayPos() + offset, transitTime).SetEase(transitEaseType);
    }

    /// <summary>
    /// Not gated on m_enabled, so it always restores the saved follow settings and tweens the root
    /// back, rotation included.
    /// </summary>
    public void EndEventMode(float transitTime, Ease transitEaseType)
    {
        m_isEventMode = false;

        m_parentSmoothness = m_initParentSmoothness;
        m_maxAngle = m_initMaxAngle;

        m_rootTransform.DOKill();
        m_rootTransform.DOLocalMove(m_playerControl.GetFlashLightStayPos(), transitTime).SetEase(transitEaseType);
        m_rootTransform.DOLocalRotate(m_playerControl.GetFlashLightStayRot(), transitTime, RotateMode.Fast).SetEase(transitEaseType);
    }

    /// <summary>
    /// Unparenting leaves the graphic in world space, so LateUpdate's lerp from the captured world
    /// pose is not dragged by the rig.
    /// </summary>
    public void BeginExternalControl(Transform target, float transitTime)
    {
        m_externalTarget = target;

        m_isExternaled = true;

        m_externalFromPos = m_graphicTransform.position;
        m_externalFromRot = m_graphicTransform.rotation;

        m_graphicTransform.parent = null;

        DOTween.Kill("FlashLightTransit");

        m_transitRatio = 0.0f;

        DOTween.To(() => m_transitRatio, x => m_transitRatio = x, 1.0f, transitTime).SetId("FlashLightTransit").SetEase(m_easeType);
    }

    /// <summary>
    /// m_externalTarget stays set until the return tween completes, so LateUpdate keeps blending
    /// toward the root in world space during it.
    /// </summary>
    public void EndExternalControl(float transitTime)
    {
        m_isExternaled = false;

        m_externalFromPos = m_graphicTransform.position;
        m_externalFromRot = m_graphicTransform.rotation;

        DOTween.Kill("FlashLightTransit");

        m_transitRatio = 0.0f;

        DOTween.To(() => m_transitRatio, x => m_transitRatio = x, 1.0f, transitTime).SetId("FlashLightTransit").SetEase(m_easeType).OnComplete(() =>
        {
            m_externalTarget = null;

            m_graphicTransform.parent = m_rootTransform;

            m_fromTarget = m_idleTransform;
            m_toTarget = m_idleTransform;

            m_idleTransform.GetComponent<SinMoveAndRotate>().ResetTransform();
            m_walkTransform.GetComponent<SinMoveAndRotate>().ResetTransform();
            m_runTransform.GetComponent<SinMoveAndRotate>().ResetTransform();
            m_tiredTransform.GetComponent<SinMoveAndRotate>().ResetTransform();
        });
    }

    /// <summary>
    /// Relies on Unity's object-to-bool conversion; it stays true through the return transition.
    /// </summary>
    public bool IsExternalControlled()
    {
        return m_externalTarget;
    }

    public void Shake(float duration, float strength, int vibrato, bool fadeOut = false)
    {
        // The shake is applied to the graphic's rotation on top of whatever pose the blends set.
        m_graphicTransform.DOShakeRotation(duration, strength, vibrato, 90, fadeOut);
    }

    /// <summary>
    /// Only sets the flag; the release happens in LateUpdate after DEAD_RELEASE_TIME.
    /// </summary>
    public void Dead()
    {
        m_isDead = true;
    }
}
