/*
 * Moves, rotates, scales, shakes, punches or re-parents a target Transform as one event command,
 * mostly through DOTween. Start resolves the target once, by tag or by direct reference, and
 * caches it in targetTransform; ExecuteEventCommand does nothing if that cache is null. Each tween
 * is started with _EndTween as its completion callback, which clears the nowTweening flag that the
 * coroutine polls each frame when waitComplete is set. Whenever the position may have changed in
 * Normal or Jump mode, _UpdateNavMeshPosition warps any NavMeshAgent to the new position so the
 * agent agrees with the Transform.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

/// <summary>
/// Transformを制御するイベントコマンド
/// </summary>
public class EventCommand_SetTransform : EventCommand
{
    /// <summary>
    /// Chooses the branch in ExecuteEventCommand. Parent assigns Transform.parent, which keeps the
    /// object's world position, and ignores every timing and tween setting.
    /// </summary>
    public enum TransformControlType
    {
        Normal,     // 通常移動
        Jump,       // ジャンプ移動
        Shake,      // シェイク
        Punch,      // パンチ
        Parent,     // 親の設定
    }

    /// <summary>
    /// With useTag set, tagName is looked up once in Start and the found object replaces
    /// targetObject; otherwise targetObject must already be assigned.
    /// </summary>
    [Header("ターゲット")]
    public bool useTag;                 // タグを使用するかどうか
    public string tagName;              // タグ名
    public GameObject targetObject;     // 対象オブジェクト
    
    [Header("変形チェック")]
    public TransformControlType controlType;    // 変形のタイプ
    /// <summary>
    /// True uses the applyPosition/applyRotation/applyScale vectors; false reads applyTransform's
    /// values at the moment the command runs, so a moving reference is sampled only once.
    /// </summary>
    [Header("定数移動か参照移動か")]
    public bool isConstant;
    /// <summary>
    /// Only the constant Normal and constant Jump paths read this; reference paths always use world
    /// position and rotation, and scale is always localScale.
    /// </summary>
    [Header("ローカル移動か")]
    public bool isLocal;
    /// <summary>
    /// Only constant-mode Normal rotation tweens use it, switching RotateMode.Fast to
    /// FastBeyond360, so a target of 720 on Y spins two full turns instead of reaching the same
    /// orientation by the shortest path.
    /// </summary>
    [Header("360度以上も方向決定に影響するか")]
    public bool beyond360;
    
    /// <summary>
    /// Passed to SetUpdate, where true makes the tween run independent of Time.timeScale.
    /// </summary>
    [Header("時間設定")]
    public bool timeType;       // アニメーション時間に対する時間操作の影響を受けるかどうか
    /// <summary>
    /// A value approximately 0 in Normal mode applies the result instantly with no tween; in Jump,
    /// Shake and Punch it is always the tween duration.
    /// </summary>
    public float transitTime;   // 変形にかかる時間
    public Ease easeType;       // イージング
    
    [Header("チェックで有効になる変形")]
    public bool enablePosition; // 位置を変化させるかどうか
    public bool enableRotation; // 回転させるかどうか
    public bool enableScale;    // 拡縮させるかどうか
    
    /// <summary>
    /// In Punch mode the three vectors are the punch direction and size rather than a destination,
    /// and in Parent mode applyTransform becomes the new parent.
    /// </summary>
    [Header("変形先")]
    public Transform applyTransform;    // 適用する対象 (定数指定の場合は利用しない)
    public Vector3 applyPosition;       // 適用する位置 (定数指定の場合のみ利用する)
    public Vector3 applyRotation;       // 適用する回転 (定数指定の場合のみ利用する)
    public Vector3 applyScale;          // 適用する拡縮 (定数指定の場合のみ利用する)
    
    [Header("待ち時間")]
    public bool waitComplete;   // 完了するまで次に移らないかどうか
    public bool killTween;      // 既定のトゥイーンを終了するかのフラグ
    
    /// <summary>
    /// Jump passes these as number of jumps and jump power, Shake as vibrato and strength, and
    /// Punch as vibrato and elasticity.
    /// </summary>
    [Header("ジャンプ・シェイク・パンチ")]
    public int count;           // 振動回数 (ジャンプの場合はジャンプ回数)
    public float strength;      // 強度 (ジャンプの場合は上昇高度)

    /// <summary>
    /// Cached once in Start; changing targetObject or the tagged object later does not retarget the
    /// command.
    /// </summary>
    private Transform targetTransform;              // 対象オブジェクトのTransform
    /// <summary>
    /// Set true before tweens start and cleared by _EndTween; several tweens share it, so a wait
    /// ends when the first of them completes.
    /// </summary>
    private bool nowTweening;                       // Tween中かどうかのフラグ
    
    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        // タグが有効になっている場合
        if (useTag)
        {
            // If no object carries the tag, targetTransform stays null and ExecuteEventCommand
            // skips all work.
            GameObject findObject = GameObject.FindWithTag(tagName);
            if (findObject)
            {
                targetObject = findObject;
                targetTransform = targetObject.transform;
            }
        }
        else
        {
            targetTransform = targetObject.transform;
        }
    }
    
    
    /// <summary>
    /// イベントコマンドを実行
    /// </summary>
    public override IEnumerator ExecuteEventCommand()
    {
        // トランスフォームが取得できている場合
        if (targetTransform)
        {
            // 途中で実行を終了するフラグがONの場合
            if (killTween)
            {
                // DOTween shortcut tweens use the Transform as their target, so this stops every
                // running tween on it, including ones started by other commands, before new ones
                // begin.
                targetTransform.DOKill();
            }

            // 制御の種類
            switch (controlType)
            {
                // 通常移動
                case TransformControlType.Normal:
                {
                    // 定数指定の場合
                    if (isConstant)
                    {
                        // 変化にかかる時間が0の場合
                        if (Mathf.Approximately(transitTime, 0f))
                        {
                            // 位置指定が有効になっている場合
                            if (enablePosition)
                            {
                                // An enabled CharacterController keeps its own position, so it is
                                // turned off while the Transform is written directly and the new
                                // position is not overwritten.
                                CharacterController characterController = targetTransform.GetComponent<CharacterController>();
                                bool prevControllerActiveFlag = false;
                                if (characterController)
                                {
                                    prevControllerActiveFlag = characterController.enabled;
                                    characterController.enabled = false;
                                }
                                
                                if (isLocal)
                                {
                                    targetTransform.localPosition = applyPosition;
                                }
                                else
                                {
                                    targetTransform.position = applyPosition;
                                }

                                // Re-enabled only if it was enabled before, so a controller that
                                // was already off stays off.
                                if (prevControllerActiveFlag)
                                {
                                    characterController.enabled = true;
                                }
                                
                                // Warp happens after the controller is restored, using the final
                                // world position, also when isLocal placed the object relative to
                                // its parent.
                                _UpdateNavMeshPosition();
                            }
                        
                            // 回転指定が有効になっている場合
                            if (enableRotation)
                            {
                                if (isLocal)
                                {
                                    // applyRotation holds Euler angles in degrees, turned into a
                                    // quaternion for the instant set.
                                    targetTransform.localRotation = Quaternion.Euler(applyRotation);
                                }
                                else
                                {
                                    targetTransform.rotation = Quaternion.Euler(applyRotation);
                                }
                            }
                        
                            // 拡縮指定が有効になっている場合
                            if (enableScale)
                            {
                                // Scale is always local, whatever isLocal says.
                                targetTransform.localScale = applyScale;
                            }
                            
                            // コルーチンを終了
                            yield break;
                        }
                        // 時間指定ありの場合
                        else
                        {
                            // Tween中のフラグを有効化
                            nowTweening = true;

                            // 位置指定が有効になっている場合
                            if (enablePosition)
                            {
                                if (isLocal)
                                {
                                    // Position, rotation and scale tweens run in parallel with the
                                    // same duration, ease and update mode.
                                    targetTransform.DOLocalMove(applyPosition, transitTime)
                                        .SetEase(easeType)
                                        .SetUpdate(timeType)
                                        .OnComplete(_EndTween);
                                }
                                else
                                {
                                    targetTransform.DOMove(applyPosition, transitTime)
                                        .SetEase(easeType)
                                        .SetUpdate(timeType)
                                        .OnComplete(_EndTween);
                                }
                            }

                            // 回転指定が有効になっている場合
                            if (enableRotation)
                            {
                                // Fast takes the shortest path to the final orientation;
                                // FastBeyond360 keeps angles above 360 as extra turns.
                                RotateMode rotateMode = RotateMode.Fast;
                                if (beyond360)
                                {
                                    rotateMode = RotateMode.FastBeyond360;
                                }
                                
                                if (isLocal)
                                {
                                    targetTransform.DOLocalRotate(applyRotation, transitTime, rotateMode)
                                        .SetEase(easeType)
                                        .SetUpdate(timeType)
                                        .OnComplete(_EndTween);
                                }
                                else
                                {
                                    targetTransform.DORotate(applyRotation, transitTime, rotateMode)
                                        .SetEase(easeType)
                                        .SetUpdate(timeType)
                                        .OnComplete(_EndTween);
                                }
                            }
                        
                            // 拡縮指定が有効になっている場合
                            if (enableScale)
                            {
                                targetTransform.DOScale(applyScale, transitTime)
                                    .SetEase(easeType)
                                    .SetUpdate(timeType)
                                    .OnComplete(_EndTween);
                            }

                            // 移行するまで待機するかどうかのフラグがONの場合
                            if (waitComplete)
                            {
                                // The do-while yields at least one frame even if the tweens
                                // already ended, then polls nowTweening each frame.
                                do
                                {
                                    yield return null;
                                } while (nowTweening);
                            }
                            
                            // 位置を変形する場合
                            if (enablePosition)
                            {
                                // Without waitComplete this runs right after the tweens start,
                                // before the object has moved.
                                _UpdateNavMeshPosition();
                            }
                        }
                        
                        // コルーチンを終了
                        yield break;
                    }
                    // 参照指定の場合
                    else
                    {
                        // 変化にかかる時間が0の場合
                        if (Mathf.Approximately(transitTime, 0f))
                        {
                            // 位置指定が有効になっている場合
                            if (enablePosition)
                            {
                                CharacterController characterController = targetTransform.GetComponent<CharacterController>();
                                bool prevControllerActiveFlag = false;
                                if (characterController)
                                {
                                    prevControllerActiveFlag = characterController.enabled;
                                    characterController.enabled = false;
                                }
                                
                                // Reference mode copies world position and rotation, but
                                // localScale, from applyTransform.
                                targetTransform.position = applyTransform.position;
                                
                                if (prevControllerActiveFlag)
                                {
                                    characterController.enabled = true;
                                }
                                
                                _UpdateNavMeshPosition();
                            }
                        
                            // 回転指定が有効になっている場合
                            if (enableRotation)
                            {
                                // Rotation is copied as a quaternion, so no Euler conversion or
                                // beyond360 handling applies.
                                targetTransform.rotation = applyTransform.rotation;
                            }
                        
                            // 拡縮指定が有効になっている場合
                            if (enableScale)
                            {
                                // Copies the reference's local scale, so a differently scaled
                                // parent of either object gives a different world size.
                                targetTransform.localScale = applyTransform.localScale;
                            }
                            
                            // コルーチンを終了
                            yield break;
                        }
                        // 時間指定ありの場合
                        else
                        {
                            // Tween中のフラグを有効化
                            nowTweening = true;

                            // 位置指定が有効になっている場合
                            if (enablePosition)
                            {
                                // The destination is fixed when the tween starts; later motion of
                                // applyTransform is not followed.
                                targetTransform.DOMove(applyTransform.position, transitTime)
                                    .SetEase(easeType)
                                    .SetUpdate(timeType)
                                    .OnComplete(_EndTween);
                            }

                            // 回転指定が有効になっている場合
                            if (enableRotation)
                            {
                                // Tweens straight to the reference quaternion, so beyond360 has no
                                // effect here.
                                targetTransform.DORotateQuaternion(applyTransform.rotation, transitTime)
                                    .SetEase(easeType)
                                    .SetUpdate(timeType)
                                    .OnComplete(_EndTween);
                            }
                        
                            // 拡縮指定が有効になっている場合
                            if (enableScale)
                            {
                                targetTransform.DOScale(applyTransform.localScale, transitTime)
                                    .SetEase(easeType)
                                    .SetUpdate(timeType)
                                    .OnComplete(_EndTween);
                            }

                            // 移行するまで待機するかどうかのフラグがONの場合
                            if (waitComplete)
                            {
                                do
                                {
                                    yield return null;
                                } while (nowTweening);
                            }
                            
                            // 位置を変形する場合
                            if (enablePosition)
                            {
                                _UpdateNavMeshPosition();
                            }
                        }
                        
                        // コルーチンを終了
                        yield break;
                    }
                }
                
                // ジャンプ移動
                case TransformControlType.Jump:
                {
                    // Tween中のフラグを有効化
                    nowTweening = true;

                    // 定数指定の場合
                    if (isConstant)
                    {
                        if (isLocal)
                        {
                            // DOLocalJump/DOJump take destination, jump power, number of jumps and
                            // duration; for example strength 2 and count 3 gives three hops of
                            // power 2 during transitTime.
                            targetTransform.DOLocalJump(applyPosition, strength, count, transitTime)
                                .SetEase(easeType)
                                .SetUpdate(timeType)
                                .OnComplete(_EndTween);
                        }
                        else
                        {
                            targetTransform.DOJump(applyPosition, strength, count, transitTime)
                                .SetEase(easeType)
                                .SetUpdate(timeType)
                                .OnComplete(_EndTween);
                        }
                    }
                    // 参照指定の場合
                    else
                    {
                        // The reference path always jumps in world space; isLocal is not checked
                        // here.
                        targetTransform.DOJump(applyTransform.position, strength, count, transitTime)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }
                    
                    // 完了するまで待つ場合
                    if (waitComplete)
                    {
                        do
                        {
                            yield return null;
                        } while (nowTweening);
                    }
                    
                    // Runs whether or not the coroutine waited, so without waitComplete the agent
                    // is warped to the position at the jump's start.
                    _UpdateNavMeshPosition();
                    
                    break;
                }

                // シェイク
                case TransformControlType.Shake:
                {
                    // Tween中のフラグを有効化
                    nowTweening = true;

                    // 位置指定が有効になっている場合
                    if (enablePosition)
                    {
                        // Shake tweens take duration, strength and vibrato and end near the
                        // starting value; the position is not passed to _UpdateNavMeshPosition
                        // here.
                        targetTransform.DOShakePosition(transitTime, strength, count)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }

                    // 回転指定が有効になっている場合
                    if (enableRotation)
                    {
                        targetTransform.DOShakeRotation(transitTime, strength, count)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }
                    
                    // 拡縮指定が有効になっている場合
                    if (enableScale)
                    {
                        targetTransform.DOShakeScale(transitTime, strength, count)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }
                    
                    // 完了するまで待つ場合
                    if (waitComplete)
                    {
                        do
                        {
                            yield return null;
                        } while (nowTweening);
                    }
                    
                    break;
                }
                
                // パンチ
                case TransformControlType.Punch:
                {
                    // Tween中のフラグを有効化
                    nowTweening = true;

                    // 位置指定が有効になっている場合
                    if (enablePosition)
                    {
                        // DOPunchPosition takes the punch vector, duration, vibrato and
                        // elasticity, so strength is used as elasticity here, not as size; the
                        // size comes from applyPosition.
                        targetTransform.DOPunchPosition(applyPosition, transitTime, count, strength)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }

                    // 回転指定が有効になっている場合
                    if (enableRotation)
                    {
                        targetTransform.DOPunchRotation(applyRotation, transitTime, count, strength)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }
                    
                    // 拡縮指定が有効になっている場合
                    if (enableScale)
                    {
                        targetTransform.DOPunchScale(applyScale, transitTime, count, strength)
                            .SetEase(easeType)
                            .SetUpdate(timeType)
                            .OnComplete(_EndTween);
                    }
                    
                    // 完了するまで待つ場合
                    if (waitComplete)
                    {
                        do
                        {
                            yield return null;
                        } while (nowTweening);
                    }

                    break;
                }
                
                // 親指定の場合
                case TransformControlType.Parent:
                {
                    // 親を変更
                    targetTransform.parent = applyTransform;
                    
                    // Without a yield on this path the coroutine ends in the same step.
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 変形を終了する
    /// </summary>
    private void _EndTween()
    {
        // Registered as OnComplete on every tween this command starts; the waits in
        // ExecuteEventCommand end only after it runs.
        nowTweening = false;
    }

    /// <summary>
    /// NavMeshAgentがアタッチされている場合はAgentの座標も更新する
    /// </summary>
    private void _UpdateNavMeshPosition()
    {
        // Looked up on each call so an agent added after Start is still found.
        NavMeshAgent navMeshAgent = targetTransform.GetComponent<NavMeshAgent>();
        if (navMeshAgent)
        {
            // Warp moves the agent to the Transform's current world position, so the agent and the
            // Transform agree on where the object is.
            navMeshAgent.Warp(targetTransform.position);
        }
    }
}
