/*
 * Drives one NPC's body on behalf of higher-level AI code. It handles movement along a NavMesh
 * path, turning over a set time or at a set speed, and the two movement floats fed to the
 * Animator. It also manages a smoothed LookAtIK point, FullBodyBipedIK effector commands, and
 * remembering and restoring animation states and look targets. The NavMeshAgent only plans: Awake
 * stops it from moving the transform, MoveNpc warps it onto the NPC and sets a destination, and
 * each Update moves the CharacterController toward the next path corner and writes the result back
 * into the agent's nextPosition. Weight changes are blended with DOTween tweens whose ids include
 * the GameObject's instance id, so each call kills the previous blend of the same kind on the same
 * NPC before starting a new one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using RootMotion.FinalIK;

/// <summary>
/// NpcUtility gives an NPC its movement, turning, animator and IK helpers.
/// AI classes or agent models attach to it and call these functions
/// instead of handling the low level motion themselves.
/// </summary>
public class NpcUtility : MonoBehaviour
{
    // Default values used for LookAtIK.
    private const float c_DefaultLookAtSpeed = 8.0f;
    /// <summary>
    /// Default blend time in seconds for SetLookAtTarget to raise the LookAtIK weight to 1; the
    /// constant below is the matching default for DeleteLookAtTarget to lower it to 0.
    /// </summary>
    private const float c_DefaultLookAtBeginTime = 0.5f;
    private const float c_DefaultLookAtEndTime = 0.5f;
    /// <summary>
    /// Defaults for SetLookAtWeights, applied to the LookAtIK solver's body, head and eye weights
    /// and to its three clamp weights.
    /// </summary>
    private const float c_DefaultBodyWeight = 0.2f;
    private const float c_DefaultHeadWeight = 1.0f;
    private const float c_DefaultEyeWeight = 1.0f;
    private const float c_DefaultClampWeight = 0.8f;
    private const float c_DefaultClampWeightHead = 0.8f;
    private const float c_DefaultClampWeightEye = 0.5f;

    // Constant used when sampling the navigation mesh.
    private const float DESTINATION_SAMPLE_RADIUS = 1.0f;  // Radius of the sphere around the destination.

    /// <summary>
    /// Point the look-at object returns to when no target is set; _UpdateLookAtIK reads its
    /// position every frame while LookAtIK is present.
    /// </summary>
    [Header("デフォルト視点位置")]
    [SerializeField]
    private Transform m_defaultLookAtTransform;

    // Runtime state.
    private Transform m_transform;
    /// <summary>
    /// Components fetched once in Awake. MoveNpc, GeneratePath and StopNpc read m_agent without
    /// checking it, so they need a NavMeshAgent on this GameObject, and movement needs the
    /// CharacterController.
    /// </summary>
    private CharacterController m_controller;
    private Animator m_animator;
    private NavMeshAgent m_agent;
    /// <summary>
    /// Shared output of NavMesh.SamplePosition. Both samples in GeneratePath and MoveNpc write into
    /// it, so after both succeed it holds the destination sample.
    /// </summary>
    private NavMeshHit m_hit;
    /// <summary>
    /// True from MoveNpc until the agent's path request stops pending; during this phase Update
    /// keeps the NPC drifting forward at its current speed instead of steering.
    /// </summary>
    private bool m_isMovingBegin;
    /// <summary>
    /// True while a move is active; it is cleared only by StopNpc, which Update calls on arrival,
    /// inside the stop distance, or when the agent has no path.
    /// </summary>
    private bool m_isMoving;
    private bool m_isTurning;
    /// <summary>
    /// Destination snapped onto the NavMesh by MoveNpc; Update re-requests a path to it every
    /// frame.
    /// </summary>
    private Vector3 m_movePosition;
    /// <summary>
    /// Point the NPC is heading for, either the next path corner or a turn target; _UpdateAnimator
    /// derives the signed MoveAngle from it.
    /// </summary>
    private Vector3 m_frontPosition;
    /// <summary>
    /// Current speed, eased toward m_moveSpeed each frame and zeroed by StopNpc. MoveNpc does not
    /// reset it, so a move issued during another move starts at whatever speed the last one
    /// reached.
    /// </summary>
    private float m_nowMoveSpeed;
    private float m_moveSpeed;
    private float m_rotateSpeed;
    /// <summary>
    /// Lerp factor per second used to ease m_nowMoveSpeed toward m_moveSpeed.
    /// </summary>
    private float m_acceleration;
    /// <summary>
    /// Braking and early-stop settings apply only on the final straight leg, when the path has no
    /// intermediate corners.
    /// </summary>
    private bool m_useBrake;
    private float m_brakeDistance;
    private bool m_useStop;
    private float m_stopDistance;
    /// <summary>
    /// When set, every movement step adds a constant downward displacement of -Physics.gravity.y
    /// per second rather than an accumulating fall speed.
    /// </summary>
    private bool m_useGravity;
    /// <summary>
    /// Whether Update should write the MoveSpeed and MoveAngle Animator floats during a move or
    /// turn; StopNpc and _EndTurn clear it after zeroing those floats.
    /// </summary>
    private bool m_updateAnimator;
    private FullBodyBipedIK m_fullBodyIK;
    /// <summary>
    /// Runtime-created point assigned as the LookAtIK solver target. The NPC looks at this point,
    /// which chases m_lookAtTarget, rather than at the target itself.
    /// </summary>
    private Transform m_lookAtObject;
    private LookAtIK m_lookAtIK;
    private Transform m_lookAtTarget;
    /// <summary>
    /// Keeps _UpdateLookAtIK easing the look point. It stays true after DeleteLookAtTarget until
    /// the IK weight has faded to zero.
    /// </summary>
    private bool m_isLookAt;
    private float m_lookAtSpeed;
    /// <summary>
    /// Maps an Animator layer index to the short name hash of the state stored by
    /// RememberAnimation; RestoreAnimation removes the entry after using it.
    /// </summary>
    private Dictionary<int, int> m_rememberAnimations;
    /// <summary>
    /// Look-at target saved by RememberLookAtTarget. It may be null, in which case
    /// RestoreLookAtTarget fades the look-at out.
    /// </summary>
    private Transform m_rememberLookAtTarget;

    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        // Caches the transform for the per-frame code.
        m_transform = transform;
        m_controller = GetComponent<CharacterController>();
        m_animator = GetComponent<Animator>();
        m_agent = GetComponent<NavMeshAgent>();
        // The agent is used for path planning only. With these three switched off it never moves
        // or rotates the transform, and Update writes the CharacterController's result back into
        // nextPosition instead.
        if (m_agent)
        {
            m_agent.updatePosition = false;
            m_agent.updateRotation = false;
            m_agent.updateUpAxis = false;
        }
        m_fullBodyIK = GetComponent<FullBodyBipedIK>();
        m_lookAtIK = GetComponent<LookAtIK>();
        if (m_lookAtIK)
        {
            // The look point is a new GameObject with no parent, so it does not move with the NPC.
            // OnEnable, OnDisable and OnDestroy keep its lifetime in step with this component.
            m_lookAtObject = new GameObject("dLookAtPoint_" + gameObject.name).transform;
            m_lookAtIK.solver.target = m_lookAtObject;
            // Set only when LookAtIK exists; SetLookAtSpeed can change it later.
            m_lookAtSpeed = c_DefaultLookAtSpeed;
        }
        m_rememberAnimations = new Dictionary<int, int>();
    }

    // Update is called once per frame
    void Update()
    {
        // Frame time.
        float deltaTime = Time.deltaTime;

        // CharacterController movement.
        if (m_isMovingBegin)
        {
            // The begin phase ends on the first frame the path request is no longer pending. This
            // frame's drift below still runs, and steering starts on the next frame.
            if (!m_agent.pathPending)
            {
                m_isMovingBegin = false;
            }

            // With zero current speed, as after StopNpc or on a fresh NPC, nothing moves during
            // the begin phase. A move issued while already moving keeps coasting forward here.
            if (!Mathf.Approximately(m_nowMoveSpeed, 0.0f))
            {
                // Accelerate towards the move speed.
                m_nowMoveSpeed = Mathf.Lerp(m_nowMoveSpeed, m_moveSpeed, m_acceleration * deltaTime);

                // Apply gravity.
                float gravity = 0.0f;
                if (m_useGravity)
                {
                    // Physics.gravity.y is negative, so negating it gives a positive downward
                    // speed: with the default -9.81 and deltaTime 0.02, the step adds about 0.196
                    // units down.
                    gravity = -Physics.gravity.y;
                }

                // Moves straight along the current facing; no steering happens until the path is
                // ready.
                m_controller.Move(m_transform.forward * m_nowMoveSpeed * deltaTime + Vector3.down * gravity * deltaTime);
                // Keeps the agent's simulated position on the NPC, since the agent never moves
                // itself.
                m_agent.nextPosition = m_transform.position;
            }
        }
        else if (m_isMoving)
        {
            // Re-issued every frame to the stored destination, so the path is replanned from the
            // agent's synced position as the NPC moves.
            m_agent.SetDestination(m_movePosition);
            // When a path exists, speed eases toward its target. Mathf.Lerp clamps its factor to
            // 0..1, so each frame closes acceleration × deltaTime of the gap: from 0 toward 2 with
            // acceleration 5 and deltaTime 0.02 it becomes 0.2, then 0.38. A factor of 1 or more
            // jumps straight to the target.
            if (m_agent.hasPath)
            {
                // Accelerate towards the move speed.
                m_nowMoveSpeed = Mathf.Lerp(m_nowMoveSpeed, m_moveSpeed, m_acceleration * deltaTime);

                // Pick the next point along the path and the direction to it.
                Vector3 frontPos;
                // NavMesh path corners include the start and the end, so more than two means at
                // least one intermediate corner, and corners[1] is the first point after the
                // start. With two or fewer, the NPC heads straight for m_movePosition.
                if (m_agent.path.corners.Length > 2)
                {
                    frontPos = m_agent.path.corners[1];
                }
                else
                {
                    frontPos = m_movePosition;
                }
                // Stored for _UpdateAnimator's MoveAngle.
                m_frontPosition = frontPos;
                Vector3 direction = frontPos - m_transform.position;
                // Direction and distance are measured on the horizontal plane only, so height
                // differences on slopes or steps do not count toward the remaining distance.
                direction.y = 0.0f;
                float distance = direction.magnitude;
                direction.Normalize();

                // Apply gravity.
                float gravity = 0.0f;
                if (m_useGravity)
                {
                    gravity = -Physics.gravity.y;
                }

                // Arrival, early stop and braking are checked only on the final straight leg;
                // while corners remain, the NPC moves at full current speed. The checks run in
                // order: exact arrival, then the stop distance when useStop is set, then braking
                // when useBrake is set, and otherwise plain movement.
                if (m_agent.path.corners.Length <= 2)
                {
                    // Heading straight for the destination.
                    if (Mathf.Approximately(distance, 0.0f))
                    {
                        // Arrived.
                        StopNpc();
                    }
                    else if (m_useStop && distance <= m_stopDistance)
                    {
                        // Within stop distance.
                        StopNpc();
                    }
                    else if (m_useBrake && distance < m_brakeDistance)
                    {
                        // Braking.
                        // Speed factor relative to the brake distance.
                        float moveSpeed = Mathf.Max(distance / m_brakeDistance, 0.1f);
                        // Distance covered this frame.
                        float moveValue = m_nowMoveSpeed * moveSpeed * deltaTime;
                        // Braking scales speed by the remaining fraction of the brake distance,
                        // floored at 0.1 so it never drops below a tenth of the current speed.
                        // With brakeDistance 0.1, distance 0.05, speed 2 and deltaTime 0.02, the
                        // factor is 0.5 and the step is 0.02.
                        if (distance < moveValue)
                        {
                            // Do not overshoot the destination.
                            moveValue = distance;
                        }

                        m_controller.Move(direction * moveValue + Vector3.down * gravity * deltaTime);
                    }
                    else
                    {
                        // Normal movement without braking.
                        float move = m_nowMoveSpeed * deltaTime;
                        // Applies the same overshoot cap as the braking branch, used when braking
                        // is off or the NPC is still outside the brake distance.
                        if (distance < move)
                        {
                            move = distance;
                        }

                        m_controller.Move(direction * move + Vector3.down * gravity * deltaTime);
                    }
                }
                else
                {
                    // Following the path corners.
                    m_controller.Move(direction * m_nowMoveSpeed * deltaTime + Vector3.down * gravity * deltaTime);
                }

                // Syncs the agent after every branch, so the next SetDestination plans from where
                // the controller actually ended up, including after collisions.
                m_agent.nextPosition = m_transform.position;

                // Rotation.
                if (distance > 0.0f)
                {
                    Quaternion lookAtRotation = Quaternion.LookRotation(direction);
                    // The turn rate is scaled by how close the speed is to its target, so the NPC
                    // turns more slowly while accelerating. rotateSpeed 10, current speed 1,
                    // target 2 and deltaTime 0.02 give a lerp factor of 0.1.
                    m_transform.rotation = Quaternion.Lerp(m_transform.rotation, lookAtRotation, m_rotateSpeed * (m_nowMoveSpeed / m_moveSpeed) * deltaTime);
                }
            }
            else if (m_agent.pathPending)
            {
                // Path is still being computed.
                // Apply gravity.
                float gravity = 0.0f;
                if (m_useGravity)
                {
                    gravity = -Physics.gravity.y;
                }
                // While a re-requested path is still pending, the NPC coasts forward at its
                // current speed rather than stopping.
                m_controller.Move(m_transform.forward * m_nowMoveSpeed * deltaTime + Vector3.down * gravity * deltaTime);
                m_agent.nextPosition = m_transform.position;
            }
            else
            {
                // The NavMeshAgent has no path.
                // Stop.
                StopNpc();
            }
        }

        // Animator floats are written only during a move or a turn. By the time either ends,
        // StopNpc or _EndTurn has already zeroed them.
        if (m_isMoving || m_isTurning)
        {
            // Update the Animator only while moving or turning.
            if (m_updateAnimator)
            {
                _UpdateAnimator(deltaTime);
            }
        }

        // Runs every frame regardless of movement, so the look point keeps following its target
        // while the NPC is idle.
        _UpdateLookAtIK(deltaTime);
    }

    /// <summary>
    /// The look point is not a child of this object, so it is shown here and hidden in OnDisable to
    /// match the component's enabled state.
    /// </summary>
    void OnEnable()
    {
        if (m_lookAtObject)
        {
            m_lookAtObject.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (m_lookAtObject)
        {
            m_lookAtObject.gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        if (m_lookAtObject)
        {
            // Destroys the separately created look point, which would otherwise stay in the scene
            // after the NPC is gone.
            GameObject.Destroy(m_lookAtObject.gameObject);
        }
    }

    /// <summary>
    /// Builds a path.
    /// </summary>
    /// <param name="position">Destination</param>
    /// <returns>Whether a path could be set</returns>
    public bool GeneratePath(Vector3 position)
    {
        // Sample the navigation mesh at the start and the destination.
        if (NavMesh.SamplePosition(m_transform.position, out m_hit, m_agent.radius, NavMesh.AllAreas) &&
            NavMesh.SamplePosition(position, out m_hit, m_agent.radius, NavMesh.AllAreas))
        {
            // Move the NavMeshAgent.
            m_agent.Warp(m_transform.position);
            // Warp and nextPosition put the agent exactly on the NPC before planning, since the
            // agent does not follow the transform on its own. Both samples above use the agent
            // radius as their search radius.
            m_agent.nextPosition = m_transform.position;
            // Targets the NavMesh point found by the second sample, not the raw position. No
            // movement flags or parameters are set, so Update does not move the NPC; only the
            // agent's path changes, which GetPathLength and GetMoveNextPosition read.
            m_agent.SetDestination(m_hit.position);
            // True means only that a destination was requested; the path itself may still be
            // pending.
            return true;
        }
        // Returned when either the NPC or the destination has no NavMesh within the agent radius;
        // the agent is left as it was.
        return false;
    }

    /// <summary>
    /// Moves the NPC.
    /// </summary>
    /// <param name="position">Destination</param>
    /// <param name="speed">Speed</param>
    /// <param name="rotateSpeed">Rotation speed</param>
    /// <param name="acceleration">Acceleration</param>
    /// <param name="useBrake">Whether to brake</param>
    /// <param name="brakeDistance">Distance at which braking starts</param>
    /// <param name="useGravity">Whether to apply gravity</param>
    /// <param name="updateAnimator">Whether to update the animator</param>
    /// <param name="useStop">Whether to stop early</param>
    /// <param name="stopDistance">Distance at which to stop</param>
    /// <returns>Whether the NPC can move</returns>
    public bool MoveNpc(Vector3 position, float speed, float rotateSpeed, float acceleration,
        bool useBrake = true, float brakeDistance = 0.1f, bool useGravity = true, bool updateAnimator = false, bool useStop = false, float stopDistance = 0.0f)
    {
        // Sample the navigation mesh at the start and the destination.
        if (NavMesh.SamplePosition(m_transform.position, out m_hit, Mathf.Max(m_agent.radius, 0.1f), NavMesh.AllAreas) &&
            NavMesh.SamplePosition(position, out m_hit, DESTINATION_SAMPLE_RADIUS, NavMesh.AllAreas))
        {
            // Move the NavMeshAgent.
            m_agent.Warp(m_transform.position);
            // Syncing the agent first lets the path be planned from the NPC's true position after
            // any earlier movement.
            m_agent.nextPosition = m_transform.position;
            // The start is searched within at least 0.1 units even for a tiny agent radius, and
            // the destination within DESTINATION_SAMPLE_RADIUS. After both calls m_hit holds the
            // destination sample, so a destination up to one unit off the NavMesh is snapped onto
            // it.
            m_agent.SetDestination(m_hit.position);

            // Store the parameters.
            m_movePosition = m_hit.position;
            m_moveSpeed = speed;
            m_rotateSpeed = rotateSpeed;
            m_acceleration = acceleration;
            m_useBrake = useBrake;
            m_brakeDistance = brakeDistance;
            m_useGravity = useGravity;
            m_updateAnimator = updateAnimator;
            m_useStop = useStop;
            m_stopDistance = stopDistance;
            // Starting in the begin phase lets Update coast until the agent has computed the path.
            m_isMovingBegin = true;
            m_isMoving = true;
            return true;
        }
        // Returned when either point cannot be placed on the NavMesh. No stored parameters or
        // flags change, so an ongoing move continues toward its old destination.
        return false;
    }

    /// <summary>
    /// Stops the NPC.
    /// </summary>
    public void StopNpc()
    {
        // Clears the agent's path so that hasPath reads false for GetMoveNextPosition and
        // GetPathLength after stopping.
        if (m_agent.hasPath)
        {
            m_agent.ResetPath();
        }

        if (m_isTurning)
        {
            // Kills the turn tween without completing it, so _EndTurn is not called; the flags
            // below are reset here instead.
            m_transform.DOKill(false);
        }

        // Reset the values sent to the Animator.
        if (m_updateAnimator)
        {
            // The flag is cleared before zeroing, so Update will not write the Animator again
            // until a new move or turn asks for it.
            m_updateAnimator = false;
            _ResetAnimator();
        }

        // With the speed at zero, the next MoveNpc starts from rest and its begin phase does not
        // coast.
        m_nowMoveSpeed = 0.0f;
        m_isMovingBegin = false;
        // Clearing both movement phases makes Update skip movement entirely; clearing m_isTurning
        // also stops Animator updates for turns.
        m_isMoving = false;
        m_isTurning = false;
    }

    /// <summary>
    /// Gets the Animator.
    /// </summary>
    /// <returns>The Animator</returns>
    public Animator GetAnimator()
    {
        return m_animator;
    }

    /// <summary>
    /// Gets the NavMeshAgent.
    /// </summary>
    /// <returns>The NavMeshAgent</returns>
    public NavMeshAgent GetNavMeshAgent()
    {
        return m_agent;
    }

    /// <summary>
    /// Returns true while moving.
    /// </summary>
    /// <returns>Whether moving</returns>
    public bool IsMoving()
    {
        return m_isMoving;
    }

    /// <summary>
    /// Returns true while turning.
    /// </summary>
    /// <returns>Whether turning</returns>
    public bool IsTurning()
    {
        return m_isTurning;
    }

    /// <summary>
    /// Gets the next point the NPC moves to.
    /// </summary>
    /// <returns>The next point</returns>
    public Vector3 GetMoveNextPosition()
    {
        // Mirrors the corner choice in Update. m_movePosition is assigned only by MoveNpc, so the
        // straight-leg case returns the last MoveNpc destination even after GeneratePath. With no
        // path it returns Vector3.zero.
        if (m_agent.hasPath)
        {
            // A path exists.
            if (m_agent.path.corners.Length > 2)
            {
                // There are corners in between.
                return m_agent.path.corners[1];
            }
            else
            {
                // No corners in between.
                return m_movePosition;
            }
        }
        // No path.
        return Vector3.zero;
    }

    /// <summary>
    /// Gets the remaining path length.
    /// </summary>
    /// <returns>Path length</returns>
    public float GetPathLength()
    {
        // Sums 3D segment lengths, replacing the path's first corner with the NPC's current
        // position. Corners (0,0,0), (3,0,0), (3,0,4) with the NPC at (1,0,0) give 2 + 4 = 6. With
        // no path or a single corner, the result is 0.
        float dist = 0.0f;
        if (m_agent.hasPath)
        {
            Vector3[] arr = m_agent.path.corners;

            for (int i = 1; i < arr.Length; ++i)
            {
                if (i == 1)
                {
                    dist += Vector3.Distance(arr[i], m_transform.position);
                }
                else
                {
                    dist += Vector3.Distance(arr[i], arr[i - 1]);
                }
            }
        }
        return dist;
    }

    /// <summary>
    /// Gets the LookAtIK.
    /// </summary>
    /// <returns>The LookAtIK</returns>
    public LookAtIK GetLookAtIK()
    {
        return m_lookAtIK;
    }

    /// <summary>
    /// Gets the current look-at target.
    /// </summary>
    /// <returns>The target Transform</returns>
    public Transform GetLookAtTarget()
    {
        return m_lookAtTarget;
    }

    #region LookAt target
    /// <summary>
    /// Sets the look-at target.
    /// </summary>
    /// <param name="targetTransform">Target to look at</param>
    /// <param name="time">Blend time</param>
    public void SetLookAtTarget(Transform targetTransform, float time = c_DefaultLookAtBeginTime)
    {
        if (m_lookAtIK)
        {
            // The target is assigned at once; _UpdateLookAtIK moves the look point toward it while
            // the weight blends up.
            m_lookAtTarget = targetTransform;

            // Replace any running tween.
            DOTween.Kill("ChangeLookAtTarget" + gameObject.GetInstanceID(), false);
            // Killing by this per-NPC id first stops a fade started by DeleteLookAtTarget from
            // pulling the weight down while this tween raises it. The new tween starts from
            // whatever weight is current and runs for time seconds.
            DOTween
               .To(() => m_lookAtIK.solver.IKPositionWeight, (x) => m_lookAtIK.solver.IKPositionWeight = x, 1.0f, time)
               .SetId("ChangeLookAtTarget" + gameObject.GetInstanceID());
            // Enables the per-frame easing of the look point.
            m_isLookAt = true;
        }
        else
        {
            // Without LookAtIK nothing changes; only a message is logged, as in the other look-at
            // helpers.
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }

    /// <summary>
    /// Clears the look-at target and blends back to the default view.
    /// </summary>
    /// <param name="time">Blend time</param>
    public void DeleteLookAtTarget(float time = c_DefaultLookAtEndTime)
    {
        if (m_lookAtIK)
        {
            // Clearing the target makes _UpdateLookAtIK steer the look point back to the default
            // transform.
            m_lookAtTarget = null;

            // Replace any running tween.
            DOTween.Kill("ChangeLookAtTarget" + gameObject.GetInstanceID(), false);
            // Shares its tween id with SetLookAtTarget, so either call replaces the other's blend.
            DOTween
               .To(() => m_lookAtIK.solver.IKPositionWeight, (x) => m_lookAtIK.solver.IKPositionWeight = x, 0.0f, time)
               .SetId("ChangeLookAtTarget" + gameObject.GetInstanceID());
            // Stays true so the look point keeps easing back during the fade; _UpdateLookAtIK
            // clears it once the weight reaches zero.
            m_isLookAt = true;
        }
        else
        {
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }

    /// <summary>
    /// Sets how fast the look-at point follows its target.
    /// </summary>
    /// <param name="speed">Speed</param>
    public void SetLookAtSpeed(float speed = c_DefaultLookAtSpeed)
    {
        if (m_lookAtIK)
        {
            // Higher values make the look point catch its target faster: the per-frame lerp factor
            // is speed × deltaTime, clamped to 1.
            m_lookAtSpeed = speed;
        }
        else
        {
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }
    #endregion

    #region LookAt weights
    /// <summary>
    /// Changes the LookAtIK weights.
    /// </summary>
    /// <param name="bodyWeight">Body weight</param>
    /// <param name="headWeight">Head weight</param>
    /// <param name="eyeWeight">Eye weight</param>
    /// <param name="clampWeight">Body clamp weight</param>
    /// <param name="clampWeightHead">Head clamp weight</param>
    /// <param name="clampWeightEye">Eye clamp weight</param>
    /// <param name="time">Blend time</param>
    public void SetLookAtWeights(float bodyWeight = c_DefaultBodyWeight, float headWeight = c_DefaultHeadWeight, float eyeWeight = c_DefaultEyeWeight,
        float clampWeight = c_DefaultClampWeight, float clampWeightHead = c_DefaultClampWeightHead, float clampWeightEye = c_DefaultClampWeightEye, float time = 0.5f)
    {
        if (m_lookAtIK)
        {
            // A zero time applies all six weights immediately instead of tweening them.
            if (Mathf.Approximately(time, 0.0f))
            {
                m_lookAtIK.solver.bodyWeight = bodyWeight;
                m_lookAtIK.solver.headWeight = headWeight;
                m_lookAtIK.solver.eyesWeight = eyeWeight;
                m_lookAtIK.solver.clampWeight = clampWeight;
                m_lookAtIK.solver.clampWeightHead = clampWeightHead;
                m_lookAtIK.solver.clampWeightEyes = clampWeightEye;
            }
            else
            {
                // Replace any running tween.
                DOTween.Kill("ChangeLookAtWeights" + gameObject.GetInstanceID(), false);
                // All six tweens share one id, so the single Kill above stops every weight blend
                // left from a previous call before the new ones start.
                DOTween
                   .To(() => m_lookAtIK.solver.bodyWeight, (x) => m_lookAtIK.solver.bodyWeight = x, bodyWeight, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
                DOTween
                   .To(() => m_lookAtIK.solver.headWeight, (x) => m_lookAtIK.solver.headWeight = x, headWeight, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
                DOTween
                   .To(() => m_lookAtIK.solver.eyesWeight, (x) => m_lookAtIK.solver.eyesWeight = x, eyeWeight, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
                DOTween
                   .To(() => m_lookAtIK.solver.clampWeight, (x) => m_lookAtIK.solver.clampWeight = x, clampWeight, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
                DOTween
                   .To(() => m_lookAtIK.solver.clampWeightHead, (x) => m_lookAtIK.solver.clampWeightHead = x, clampWeightHead, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
                DOTween
                   .To(() => m_lookAtIK.solver.clampWeightEyes, (x) => m_lookAtIK.solver.clampWeightEyes = x, clampWeightEye, time)
                   .SetId("ChangeLookAtWeights" + gameObject.GetInstanceID());
            }
        }
        else
        {
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }
    #endregion

    /// <summary>
    /// Applies an EventCommand_ControlFullBodyIK command to the FullBodyBipedIK.
    /// </summary>
    /// <param name="command">The command to execute</param>
    public void ExecControlIKEventCommand(EventCommand_ControlFullBodyIK command)
    {
        if (m_fullBodyIK)
        {
            // Each control type owns one tween id per NPC, so a new command for the same body part
            // replaces that part's running weight blends. Chain and mapping values are applied
            // immediately and are never tweened.
            switch (command.type)
            {
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.Base:
                    {
                        // Blend the overall FullBodyIK weight.
                        DOTween.Kill("FullBodyIKWeight" + gameObject.GetInstanceID(), false);
                        // Base blends the solver's overall IKPositionWeight using the command's
                        // target weight, duration and ease.
                        DOTween
                            .To(() => m_fullBodyIK.solver.IKPositionWeight, (x) => m_fullBodyIK.solver.IKPositionWeight = x, command.weight, command.weightTransitTime)
                            .SetEase(command.weightEaseType)
                            .SetId("FullBodyIKWeight" + gameObject.GetInstanceID());
                    }
                    break;
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.Body:
                    {
                        // Unity's object test sends a null or destroyed target to the release
                        // branch.
                        if (command.target)
                        {
                            // Set the body target.
                            m_fullBodyIK.solver.bodyEffector.target = command.target;

                            // Weights.
                            if (command.changeWeight)
                            {
                                // The body effector has only its position weight blended; the
                                // command's rotation and relative-position weights are not used
                                // here.
                                DOTween.Kill("BodyPositionWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.bodyEffector.positionWeight, (x) => m_fullBodyIK.solver.bodyEffector.positionWeight = x, command.weight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("BodyPositionWeight" + gameObject.GetInstanceID());
                            }
                            // Chain settings.
                            if (command.changeChain)
                            {
                                m_fullBodyIK.solver.spineStiffness = command.spineStiffness;
                                m_fullBodyIK.solver.pullBodyVertical = command.pullBodyVertical;
                                m_fullBodyIK.solver.pullBodyHorizontal = command.pullBodyHorizontal;
                            }
                            // Mapping settings.
                            if (command.changeMapping)
                            {
                                m_fullBodyIK.solver.spineMapping.twistWeight = command.spineTwistWeight;
                                m_fullBodyIK.solver.headMapping.maintainRotationWeight = command.maintainHeadRot;
                            }

                        }
                        // No target: release.
                        else
                        {
                            // With changeWeight set, the release fades the weight to zero and
                            // clears the target only when that fade completes. If a later Body
                            // command kills the tween first, its OnComplete never runs, and the
                            // target stays as that later command leaves it.
                            if (command.changeWeight)
                            {
                                DOTween.Kill("BodyPositionWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.bodyEffector.positionWeight, (x) => m_fullBodyIK.solver.bodyEffector.positionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("BodyPositionWeight" + gameObject.GetInstanceID())
                                    .OnComplete(delegate { m_fullBodyIK.solver.bodyEffector.target = null; });
                            }
                            else
                            {
                                // Without changeWeight, the effector is released instantly.
                                m_fullBodyIK.solver.bodyEffector.target = null;
                                m_fullBodyIK.solver.bodyEffector.positionWeight = 0.0f;
                            }
                        }
                    }
                    break;
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.LeftArm:
                    {
                        if (command.target)
                        {
                            // Set the left hand target.
                            m_fullBodyIK.solver.leftHandEffector.target = command.target;

                            // Weights.
                            if (command.changeWeight)
                            {
                                // Arms and legs blend position, rotation and
                                // maintain-relative-position weights together under one id, each
                                // with the same duration and ease.
                                DOTween.Kill("LeftArmWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.positionWeight, (x) => m_fullBodyIK.solver.leftHandEffector.positionWeight = x, command.weight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.rotationWeight, (x) => m_fullBodyIK.solver.leftHandEffector.rotationWeight = x, command.rotationWeight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = x, command.maintainRelativePos, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID());
                            }
                            // Chain settings.
                            if (command.changeChain)
                            {
                                // pull, reach, push and pushParent are copied straight from the
                                // command onto this arm's chain.
                                m_fullBodyIK.solver.leftArmChain.pull = command.pull;
                                m_fullBodyIK.solver.leftArmChain.reach = command.reach;
                                m_fullBodyIK.solver.leftArmChain.push = command.push;
                                m_fullBodyIK.solver.leftArmChain.pushParent = command.pushParent;
                            }
                            // Mapping settings.
                            if (command.changeMapping)
                            {
                                m_fullBodyIK.solver.leftArmMapping.weight = command.mappingWeight;
                                m_fullBodyIK.solver.leftArmMapping.maintainRotationWeight = command.maintainHandRot;
                            }
                        }
                        // No target: release.
                        else
                        {
                            if (command.changeWeight)
                            {
                                DOTween.Kill("LeftArmWeight" + gameObject.GetInstanceID(), false);
                                // Only the position fade clears the target on completion. The
                                // rotation and relative-position fades share its duration, so all
                                // three reach zero together as the target is dropped.
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.positionWeight, (x) => m_fullBodyIK.solver.leftHandEffector.positionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID())
                                    .OnComplete(delegate { m_fullBodyIK.solver.leftHandEffector.target = null; });
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.rotationWeight, (x) => m_fullBodyIK.solver.leftHandEffector.rotationWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftArmWeight" + gameObject.GetInstanceID());
                            }
                            else
                            {
                                // An instant release zeroes all three weights along with the
                                // target.
                                m_fullBodyIK.solver.leftHandEffector.target = null;
                                m_fullBodyIK.solver.leftHandEffector.positionWeight = 0.0f;
                                m_fullBodyIK.solver.leftHandEffector.rotationWeight = 0.0f;
                                m_fullBodyIK.solver.leftHandEffector.maintainRelativePositionWeight = 0.0f;
                            }
                        }
                    }
                    break;
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.RightArm:
                    {
                        if (command.target)
                        {
                            // Set the right hand target.
                            m_fullBodyIK.solver.rightHandEffector.target = command.target;

                            // Weights.
                            if (command.changeWeight)
                            {
                                // Follows the same scheme as the left arm, under this part's own
                                // tween id.
                                DOTween.Kill("RightArmWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.positionWeight, (x) => m_fullBodyIK.solver.rightHandEffector.positionWeight = x, command.weight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.rotationWeight, (x) => m_fullBodyIK.solver.rightHandEffector.rotationWeight = x, command.rotationWeight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = x, command.maintainRelativePos, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID());
                            }
                            // Chain settings.
                            if (command.changeChain)
                            {
                                m_fullBodyIK.solver.rightArmChain.pull = command.pull;
                                m_fullBodyIK.solver.rightArmChain.reach = command.reach;
                                m_fullBodyIK.solver.rightArmChain.push = command.push;
                                m_fullBodyIK.solver.rightArmChain.pushParent = command.pushParent;
                            }
                            // Mapping settings.
                            if (command.changeMapping)
                            {
                                m_fullBodyIK.solver.rightArmMapping.weight = command.mappingWeight;
                                m_fullBodyIK.solver.rightArmMapping.maintainRotationWeight = command.maintainHandRot;
                            }
                        }
                        // No target: release.
                        else
                        {
                            if (command.changeWeight)
                            {
                                DOTween.Kill("RightArmWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.positionWeight, (x) => m_fullBodyIK.solver.rightHandEffector.positionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID())
                                    .OnComplete(delegate { m_fullBodyIK.solver.rightHandEffector.target = null; });
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.rotationWeight, (x) => m_fullBodyIK.solver.rightHandEffector.rotationWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightArmWeight" + gameObject.GetInstanceID());
                            }
                            else
                            {
                                m_fullBodyIK.solver.rightHandEffector.target = null;
                                m_fullBodyIK.solver.rightHandEffector.positionWeight = 0.0f;
                                m_fullBodyIK.solver.rightHandEffector.rotationWeight = 0.0f;
                                m_fullBodyIK.solver.rightHandEffector.maintainRelativePositionWeight = 0.0f;
                            }
                        }
                    }
                    break;
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.LeftLeg:
                    {
                        if (command.target)
                        {
                            // Set the left foot target.
                            m_fullBodyIK.solver.leftFootEffector.target = command.target;

                            // Weights.
                            if (command.changeWeight)
                            {
                                // Follows the same scheme as the arms, under the left leg's own
                                // tween id.
                                DOTween.Kill("LeftLegWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.positionWeight, (x) => m_fullBodyIK.solver.leftFootEffector.positionWeight = x, command.weight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.rotationWeight, (x) => m_fullBodyIK.solver.leftFootEffector.rotationWeight = x, command.rotationWeight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = x, command.maintainRelativePos, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID());
                            }
                            // Chain settings.
                            if (command.changeChain)
                            {
                                m_fullBodyIK.solver.leftLegChain.pull = command.pull;
                                m_fullBodyIK.solver.leftLegChain.reach = command.reach;
                                m_fullBodyIK.solver.leftLegChain.push = command.push;
                                m_fullBodyIK.solver.leftLegChain.pushParent = command.pushParent;
                            }
                            // Mapping settings.
                            if (command.changeMapping)
                            {
                                m_fullBodyIK.solver.leftLegMapping.weight = command.mappingWeight;
                                // Legs use maintainFootRot for the mapping's rotation weight,
                                // where arms use maintainHandRot.
                                m_fullBodyIK.solver.leftLegMapping.maintainRotationWeight = command.maintainFootRot;
                            }
                        }
                        // No target: release.
                        else
                        {
                            if (command.changeWeight)
                            {
                                DOTween.Kill("LeftLegWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.positionWeight, (x) => m_fullBodyIK.solver.leftFootEffector.positionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID())
                                    .OnComplete(delegate { m_fullBodyIK.solver.leftFootEffector.target = null; });
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.rotationWeight, (x) => m_fullBodyIK.solver.leftFootEffector.rotationWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("LeftLegWeight" + gameObject.GetInstanceID());
                            }
                            else
                            {
                                m_fullBodyIK.solver.leftFootEffector.target = null;
                                m_fullBodyIK.solver.leftFootEffector.positionWeight = 0.0f;
                                m_fullBodyIK.solver.leftFootEffector.rotationWeight = 0.0f;
                                m_fullBodyIK.solver.leftFootEffector.maintainRelativePositionWeight = 0.0f;
                            }
                        }
                    }
                    break;
                case EventCommand_ControlFullBodyIK.FullBodyIkControlType.RightLeg:
                    {
                        if (command.target)
                        {
                            // Set the right foot target.
                            m_fullBodyIK.solver.rightFootEffector.target = command.target;

                            // Weights.
                            if (command.changeWeight)
                            {
                                // Follows the same scheme as the left leg, with the right foot
                                // effector and its own tween id.
                                DOTween.Kill("RightLegWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.positionWeight, (x) => m_fullBodyIK.solver.rightFootEffector.positionWeight = x, command.weight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.rotationWeight, (x) => m_fullBodyIK.solver.rightFootEffector.rotationWeight = x, command.rotationWeight, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = x, command.maintainRelativePos, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID());
                            }
                            // Chain settings.
                            if (command.changeChain)
                            {
                                m_fullBodyIK.solver.rightLegChain.pull = command.pull;
                                m_fullBodyIK.solver.rightLegChain.reach = command.reach;
                                m_fullBodyIK.solver.rightLegChain.push = command.push;
                                m_fullBodyIK.solver.rightLegChain.pushParent = command.pushParent;
                            }
                            // Mapping settings.
                            if (command.changeMapping)
                            {
                                m_fullBodyIK.solver.rightLegMapping.weight = command.mappingWeight;
                                m_fullBodyIK.solver.rightLegMapping.maintainRotationWeight = command.maintainFootRot;
                            }
                        }
                        // No target: release.
                        else
                        {
                            if (command.changeWeight)
                            {
                                DOTween.Kill("RightLegWeight" + gameObject.GetInstanceID(), false);
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.positionWeight, (x) => m_fullBodyIK.solver.rightFootEffector.positionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID())
                                    .OnComplete(delegate { m_fullBodyIK.solver.rightFootEffector.target = null; });
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.rotationWeight, (x) => m_fullBodyIK.solver.rightFootEffector.rotationWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID());
                                DOTween
                                    .To(() => m_fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight, (x) => m_fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = x, 0.0f, command.weightTransitTime)
                                    .SetEase(command.weightEaseType).SetId("RightLegWeight" + gameObject.GetInstanceID());
                            }
                            else
                            {
                                m_fullBodyIK.solver.rightFootEffector.target = null;
                                m_fullBodyIK.solver.rightFootEffector.positionWeight = 0.0f;
                                m_fullBodyIK.solver.rightFootEffector.rotationWeight = 0.0f;
                                m_fullBodyIK.solver.rightFootEffector.maintainRelativePositionWeight = 0.0f;
                            }
                        }
                    }
                    break;
                // Any other control type is ignored.
                default:
                    break;
            }
        }
        else
        {
            // Without FullBodyBipedIK the command is dropped and only a message is logged.
            Debug.Log("警告:FullBodyIKがアタッチされていません.");
        }
    }

    /// <summary>
    /// Turns the NPC toward a point over a given time.
    /// </summary>
    /// <param name="point">Point to face</param>
    /// <param name="time">Turn duration</param>
    /// <param name="easeType">Easing</param>
    /// <param name="updateAnimator">Whether to update the animator</param>
    public void TurnToPointByTime(Vector3 point, float time, Ease easeType, bool updateAnimator = false)
    {
        // Sets the turning state before the tween, so Update feeds the Animator during the turn;
        // m_frontPosition supplies the angle toward the point.
        m_isTurning = true;
        m_frontPosition = point;
        m_updateAnimator = updateAnimator;
        // Kills any previous turn without completing it, so that turn's _EndTurn does not run and
        // cannot clear the flags just set.
        m_transform.DOKill(false);
        // AxisConstraint.Y limits the turn to rotation about the vertical axis; time is a duration
        // in seconds.
        m_transform.DOLookAt(point, time, AxisConstraint.Y).SetEase(easeType).OnComplete(_EndTurn);
    }

    /// <summary>
    /// Turns the NPC toward a point at a given speed.
    /// </summary>
    /// <param name="point">Point to face</param>
    /// <param name="speed">Turn speed</param>
    /// <param name="updateAnimator">Whether to update the animator</param>
    public void TurnToPointBySpeed(Vector3 point, float speed, bool updateAnimator)
    {
        m_isTurning = true;
        m_frontPosition = point;
        m_updateAnimator = updateAnimator;
        m_transform.DOKill(false);
        // SetSpeedBased makes DOTween treat the speed argument as a rate rather than a duration,
        // so wider turns take longer.
        m_transform.DOLookAt(point, speed, AxisConstraint.Y).SetSpeedBased(true).OnComplete(_EndTurn);
    }

    /// <summary>
    /// Called when a turn started by TurnToPointByTime or TurnToPointBySpeed ends.
    /// </summary>
    private void _EndTurn()
    {
        // Reset the values sent to the Animator.
        if (m_updateAnimator)
        {
            // Zeroing the floats here keeps the Animator from holding the last MoveSpeed and
            // MoveAngle once the turn ends.
            m_updateAnimator = false;
            _ResetAnimator();
        }
        m_isTurning = false;
    }

    /// <summary>
    /// Updates the movement values sent to the Animator.
    /// </summary>
    private void _UpdateAnimator(float deltaTime)
    {
        // MoveSpeed is the horizontal speed of the controller's movement, with the vertical
        // gravity component removed.
        Vector3 velocity = m_controller.velocity;
        velocity.y = 0.0f;
        m_animator.SetFloat("MoveSpeed", velocity.magnitude);
        Vector3 cross = Vector3.Cross(m_transform.forward, m_frontPosition - m_transform.position);
        // Vector3.Angle gives 0 to 180 degrees; the result is signed by the cross product's y and
        // divided by 180, so MoveAngle runs from -1 to 1. With forward (0,0,1) and the target
        // along +x, the cross is (0,1,0) and the angle is 90, giving 0.5; a target on the left
        // gives -0.5.
        float angle = Vector3.Angle(m_transform.forward, m_frontPosition - m_transform.position) * (cross.y < 0.0f ? -1 : 1) / 180.0f;
        m_animator.SetFloat("MoveAngle", angle);
    }

    /// <summary>
    /// Resets the movement values sent to the Animator.
    /// </summary>
    private void _ResetAnimator()
    {
        m_animator.SetFloat("MoveSpeed", 0.0f);
        m_animator.SetFloat("MoveAngle", 0.0f);
    }

    /// <summary>
    /// Moves the LookAtIK point toward its target.
    /// </summary>
    /// <param name="deltaTime">Frame time</param>
    private void _UpdateLookAtIK(float deltaTime)
    {
        if (m_lookAtIK)
        {
            if (m_isLookAt)
            {
                if (m_lookAtTarget)
                {
                    // The look point closes lookAtSpeed × deltaTime of the gap each frame: with
                    // the default speed 8 and deltaTime 0.02, it covers 16 percent of the
                    // remaining distance.
                    m_lookAtObject.position = Vector3.Lerp(m_lookAtObject.position, m_lookAtTarget.transform.position, m_lookAtSpeed * deltaTime);
                }
                // No target: return to the default view point.
                else
                {
                    // With no target, the point eases back to the default transform while
                    // DeleteLookAtTarget's tween lowers the weight.
                    m_lookAtObject.position = Vector3.Lerp(m_lookAtObject.position, m_defaultLookAtTransform.position, m_lookAtSpeed * deltaTime);

                    // Once the weight has faded out, snap back and stop looking.
                    if (Mathf.Approximately(m_lookAtIK.solver.IKPositionWeight, 0.0f))
                    {
                        // Once the weight is effectively zero, the point is snapped home and
                        // easing stops, so later frames take the idle branch below.
                        m_lookAtObject.position = m_defaultLookAtTransform.position;
                        m_isLookAt = false;
                    }
                }
            }
            else
            {
                // While not looking, the point is pinned to the default transform, so a later
                // SetLookAtTarget starts blending from there.
                m_lookAtObject.position = m_defaultLookAtTransform.position;
            }
        }
    }

    /// <summary>
    /// Gets the current move speed.
    /// </summary>
    /// <returns>Current move speed</returns>
    public float GetNowMoveSpeed()
    {
        // Reports the eased speed value, not the controller's actual velocity.
        return m_nowMoveSpeed;
    }

    /// <summary>
    /// Remembers the current animation state of a layer so it can be restored with RestoreAnimation.
    /// </summary>
    /// <param name="layerId">Animator layer</param>
    public void RememberAnimation(int layerId)
    {
        if (m_animator)
        {
            // Storing again for the same layer overwrites the earlier state. Only the state's
            // short name hash is kept, not its playback time.
            if (m_rememberAnimations.ContainsKey(layerId))
            {
                m_rememberAnimations[layerId] = m_animator.GetCurrentAnimatorStateInfo(layerId).shortNameHash;
            }
            else
            {
                m_rememberAnimations.Add(layerId, m_animator.GetCurrentAnimatorStateInfo(layerId).shortNameHash);
            }
        }
        else
        {
            Debug.Log("警告:Animatorがアタッチされていません.");
        }
    }

    /// <summary>
    /// Cross-fades a layer back to the state stored by RememberAnimation.
    /// </summary>
    /// <param name="layerId">Animator layer</param>
    /// <param name="time">Cross-fade time</param>
    public void RestoreAnimation(int layerId, float time)
    {
        if (m_animator)
        {
            if (m_rememberAnimations.ContainsKey(layerId))
            {
                // Cross-fades by the stored hash over time seconds, then drops the entry, so a
                // second restore without a new remember only logs a message.
                m_animator.CrossFadeInFixedTime(m_rememberAnimations[layerId], time, layerId);
                m_rememberAnimations.Remove(layerId);
            }
            else
            {
                Debug.Log("警告:アニメーションが記憶されていません.");
            }
        }
        else
        {
            Debug.Log("警告:Animatorがアタッチされていません.");
        }
    }

    #region Remember/restore look-at target
    /// <summary>
    /// Remembers the current look-at target so it can be restored with RestoreLookAtTarget.
    /// </summary>
    public void RememberLookAtTarget()
    {
        if (m_lookAtIK)
        {
            // Stores the current target even when it is null; restoring then fades the look-at
            // out.
            m_rememberLookAtTarget = m_lookAtTarget;
        }
        else
        {
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }

    /// <summary>
    /// Restores the look-at target stored by RememberLookAtTarget.
    /// </summary>
    /// <param name="time">Blend time</param>
    public void RestoreLookAtTarget(float time)
    {
        if (m_lookAtIK)
        {
            // A remembered target that has since been destroyed also tests false here, so
            // restoring falls back to DeleteLookAtTarget.
            if (m_rememberLookAtTarget)
            {
                // Look at the remembered target again.
                SetLookAtTarget(m_rememberLookAtTarget, time);
            }
            else
            {
                DeleteLookAtTarget(time);
            }
        }
        else
        {
            Debug.Log("警告:LookAtIKがアタッチされていません.");
        }
    }
    #endregion
}
