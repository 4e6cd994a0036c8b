/*
 * Plays a one-time scripted scare on a separate canvas. While system switch 37 is on and switch 38
 * is off, Update draws a random chance at set intervals, and a hit calls BeginHorrorFace. That
 * starts a coroutine that fades in a dark noisy overlay, shakes and then scrolls the camera,
 * blocks input, brings a face forward, and fades everything back out. The coroutine sets
 * m_cameraState, and Update reads it each frame to move the camera. The coroutine also sets switch
 * 38, so the scare cannot be drawn again, and disables the component when it finishes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI怖い顔 クラス
/// </summary>
public class UIHorrorFace : MonoBehaviour
{
    // **********************************
    // ■ 定数宣言
    // **********************************
    // システムスイッチ番号
    private const int TV_HORROR_FACE_SYSTEM_SWITCH_ID  = 37; // テレビの中が見える発生フラグ
    /// <summary>
    /// Switch 37 must be on and switch 38 off for the scare to be drawn. The sequence turns 38 on
    /// itself.
    /// </summary>
    private const int TITLE_HORROR_FACE_SYSTEM_SWITCH_ID  = 38; // テレビの中が見える発生済みフラグ

    // **********************************
    // ■ クラス宣言
    // **********************************

    // **********************************
    // ■ メンバ変数宣言
    // **********************************
    [Header("カンバス")]
    [SerializeField] private GameObject m_canvas;

    [Header("カンバスグループ")]
    [SerializeField] private CanvasGroup m_canvasGroup;

    [Header("ブロックオブジェクト")]
    [SerializeField] private GameObject m_raycastBlockObj;

    [Header("黒背景カンバスグループ")]
    [SerializeField] private CanvasGroup m_backgroundCanvasGroup;

    [Header("顔カンバスグループ")]
    [SerializeField] private CanvasGroup m_faceCanvasGroup;

    [Header("ノイズカンバスグループ")]
    [SerializeField] private CanvasGroup m_noiseCanvasGroup;

    [Header("開始ノイズSE")]
    [SerializeField] private DataTable.AudioPlayData m_beginNoiseSe;
    [Header("ノイズSE")]
    [SerializeField] private AudioClip[] m_noiseSeList;
    [Header("ノイズSEの音量")]
    [SerializeField] private float m_noiseSeVolume;

    [Header("TVループノイズオーディオソース")]
    [SerializeField] private AudioSource m_tvLoopNoiseAudioSource;
    [Header("TVループノイズのフェード時間")]
    [SerializeField] private Vector2 m_tvLoopNoiseFadeTime;

    [Header("顔トランスフォーム")]
    [SerializeField] private RectTransform m_faceRectTransform;
    [Header("顔子トランスフォーム")]
    [SerializeField] private RectTransform m_faceChildRectTransform;
    /// <summary>
    /// Maximum offset of the face child, in local UI units, on each axis.
    /// </summary>
    [Header("顔の振幅")]
    [SerializeField] private Vector2 m_faceAmplitude;
    /// <summary>
    /// Scales elapsed time before sampling Perlin noise, so a larger value makes the face wobble
    /// faster.
    /// </summary>
    [Header("顔のオフセット周期")]
    [SerializeField] private Vector2 m_facePeriod;

    [Header("カメラのトランスフォーム")]
    [SerializeField] private Transform m_cameraTransform;

    /// <summary>
    /// World Y the camera is tweened back to near the end of the sequence.
    /// </summary>
    [Header("カメラの初期位置")]
    [SerializeField] private float m_cameraInitPos;
    /// <summary>
    /// x is the lower Y bound and y the upper one, both for the random jumps and for the scroll
    /// wrap.
    /// </summary>
    [Header("カメラの動く範囲")]
    [SerializeField] private Vector2 m_cameraMoveRange;
    [Header("カメラの動く速さ")]
    [SerializeField] private float m_cameraSpeed;

    [Header("怖い顔の抽選間隔")]
    [SerializeField] private float m_activateIntervalTime;
    [Header("怖い顔の発生確率")]
    [SerializeField] private float m_activateProbability;

    private bool m_isHorrorFace; // 怖い顔フラグ
    private bool m_isHorrorFaceMove; // 怖い顔動作フラグ
    /// <summary>
    /// 0 means Update does not move the camera, 1 means random jumps every 0.1 s, and 2 means a
    /// steady downward scroll that wraps.
    /// </summary>
    private int m_cameraState; // カメラの状態
    /// <summary>
    /// Shared timer with three uses: the countdown between draws while on standby, the step clock
    /// for camera state 1, and the elapsed time for the face noise.
    /// </summary>
    private float m_timer; // タイマー

    /// <summary>
    /// 開始処理
    /// </summary>
    private void Start()
    {
        //　システムスイッチが成立しない場合は怖い顔を無効化
        if(!SingletonMonoBehaviour<SystemData>.Instance.m_switches[TV_HORROR_FACE_SYSTEM_SWITCH_ID] ||
                SingletonMonoBehaviour<SystemData>.Instance.m_switches[TITLE_HORROR_FACE_SYSTEM_SWITCH_ID])
        {
            // Stops Update only. The public BeginHorrorFace can still be called, and the timer
            // below is still set.
            enabled = false;
        }

        // The first draw comes 5 s after enabling; later draws use m_activateIntervalTime.
        m_timer = 5.0f; // 抽選を始めるまで時間を空ける
    }

    /// <summary>
    /// 毎フレーム処理
    /// </summary>
    private void Update()
    {
        // 怖い顔中処理
        if (m_isHorrorFace)
        {
            // 怖い顔動作中処理
            if (m_isHorrorFaceMove)
            {
                // パーリンノイズを使ってオフセットを加算
                m_timer += Time.deltaTime;
                // PerlinNoise gives roughly 0 to 1, so times 2 minus 1 gives roughly -1 to 1. For
                // example, with period.x 2 and timer 0.5 it samples (1, 1). The offset therefore
                // stays near plus or minus amplitude.
                float x = Mathf.PerlinNoise(m_facePeriod.x * m_timer, m_facePeriod.x * m_timer) * 2.0f - 1.0f;
                float y = Mathf.PerlinNoise(m_facePeriod.y * m_timer, m_facePeriod.y * m_timer) * 2.0f - 1.0f;
                m_faceChildRectTransform.localPosition = new Vector2(x * m_faceAmplitude.x, y * m_faceAmplitude.y);
            }

            // カメラの動き処理
            switch (m_cameraState)
            {
                case 1: // ランダムに位置変更
                    // The face-move flag is only set after state 2 begins, so the timer is never
                    // advanced twice in one frame.
                    m_timer += Time.deltaTime;
                    // Every 0.1 s the timer resets and a new random Y is chosen. DOKill first
                    // drops the unfinished jump so two tweens do not fight.
                    if (m_timer >= 0.1f)
                    {
                        m_timer = 0.0f;
                        m_cameraTransform.DOKill();
                        m_cameraTransform.DOMoveY(Random.Range(m_cameraMoveRange.x, m_cameraMoveRange.y), 0.1f).SetEase(Ease.InOutElastic);
                    }
                    break;

                case 2: // 上から下に一定速さで移動
                    // Moves down at m_cameraSpeed units per second. Once below range.x it snaps to
                    // range.y; for example, with range (0, 3) the camera scrolls from 3 to 0 and
                    // repeats.
                    TransformHelper.SetPositionY(m_cameraTransform, m_cameraTransform.position.y - (m_cameraSpeed * Time.deltaTime));
                    if (m_cameraTransform.position.y < m_cameraMoveRange.x)
                    {
                        TransformHelper.SetPositionY(m_cameraTransform, m_cameraMoveRange.y);
                    }
                    break;
            }
        }
        // 怖い顔スタンバイ中処理
        else
        {
            //　システムスイッチが成立しない場合は怖い顔を無効化
            if (!SingletonMonoBehaviour<SystemData>.Instance.m_switches[TV_HORROR_FACE_SYSTEM_SWITCH_ID] ||
                    SingletonMonoBehaviour<SystemData>.Instance.m_switches[TITLE_HORROR_FACE_SYSTEM_SWITCH_ID])
            {
                // Re-checked every frame, so changing a switch elsewhere pauses the draws without
                // disabling the component.
                return;
            }

            // 怖い顔の発生抽選開始
            m_timer -= Time.deltaTime;
            // Random.value is compared with the probability, so 0.2 gives a hit on about one draw
            // in five. On a hit the timer is not refilled, because BeginHorrorFace resets it and
            // the standby branch stops running.
            if (m_timer < 0.0f)
            {
                // 一定の確率で怖い顔を発生
                if (Random.value < m_activateProbability)
                {
                    BeginHorrorFace();
                }
                // 発生しない場合はリセット
                else
                {
                    m_timer = m_activateIntervalTime;
                }
            }
        }
    }

    /// <summary>
    /// 怖い顔 開始
    /// </summary>
    public void BeginHorrorFace()
    {
        // 怖い顔開始
        m_isHorrorFace = true;
        // Background and face start fully transparent so they can fade in, while the outer canvas
        // group is made fully opaque.
        m_isHorrorFaceMove = false;
        m_canvas.SetActive(true);
        m_canvasGroup.alpha = 1.0f;
        m_backgroundCanvasGroup.alpha = 0.0f;
        m_faceCanvasGroup.alpha = 0.0f;
        m_cameraState = 0;
        m_timer = 0.0f;

        StartCoroutine(HorrorFaceSequence());
    }

    /// <summary>
    /// 怖い顔 シーケンス
    /// </summary>
    /// <returns></returns>
    private IEnumerator HorrorFaceSequence()
    {
        // カメラ初期状態
        m_cameraState = 1;

        // 開始ノイズSE再生
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_beginNoiseSe.clip, m_beginNoiseSe.volume, m_beginNoiseSe.pitch);

        // TVループノイズ開始
        m_tvLoopNoiseAudioSource.gameObject.SetActive(true);
        // Loop noise fades to volume 0.1 over the x fade time.
        m_tvLoopNoiseAudioSource.DOFade(0.1f, m_tvLoopNoiseFadeTime.x);

        // 黒背景フェードイン
        m_backgroundCanvasGroup.DOFade(1.0f, 4.0f).SetEase(Ease.InOutBounce);
        // ノイズフェードイン
        m_noiseCanvasGroup.DOFade(1.0f, 4.0f).SetEase(Ease.InOutBounce);

        // Time.timeScaleが利用できないため専用SEを使わずに動的に鳴らす
        _PlayNoiseSe();
        // Nine noise SEs 0.5 s apart take 4 s, matching the 4-second fades started above.
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();
        yield return new WaitForSeconds(0.5f);
        _PlayNoiseSe();

        // 他の操作を禁止
        m_raycastBlockObj.SetActive(true);
        // Input is blocked both by the raycast blocker object and by the input manager; both are
        // released together before the final fade.
        SingletonMonoBehaviour<NsInputManager>.Instance.SetEnableInput(false);

        // カメラの動き変更
        m_cameraState = 2;

        // 1秒待つ
        yield return new WaitForSeconds(1.0f);

        _PlayNoiseSe();

        // ノイズ薄くする
        m_backgroundCanvasGroup.DOFade(0.75f, 2.0f).SetEase(Ease.InOutElastic);
        m_noiseCanvasGroup.DOFade(0.75f, 2.0f).SetEase(Ease.InOutElastic);

        // 2秒待つ
        yield return new WaitForSeconds(2.0f);

        // 怖い顔発生済みフラグをONにして以後は発生しないように
        SingletonMonoBehaviour<SystemData>.Instance.m_switches[TITLE_HORROR_FACE_SYSTEM_SWITCH_ID] = true;
        // Tells other code that system data has changed, so that switch 38 is kept.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = true; // システムデータ更新フラグON

        // 怖い顔子の動き始める
        m_isHorrorFaceMove = true;

        // 顔を近づける
        m_timer = 0.0f;
        // Over 4 s the face slides to x -380 and grows to 1.4 scale, while its alpha reaches 0.5
        // in the first 2 s.
        m_faceRectTransform.DOLocalMoveX(-380, 4.0f);
        m_faceRectTransform.DOScale(1.4f, 4.0f);
        m_faceCanvasGroup.DOFade(0.5f, 2.0f).SetEase(Ease.OutBounce);

        // 2秒待つ
        yield return new WaitForSeconds(2.0f);

        _PlayNoiseSe();

        // ノイズ濃くする
        m_backgroundCanvasGroup.DOFade(1.0f, 1.0f).SetEase(Ease.InOutElastic);
        m_noiseCanvasGroup.DOFade(1.0f, 1.0f).SetEase(Ease.InOutElastic);

        // カメラの動き変更
        m_cameraState = 0;
        // 位置を戻す
        m_cameraTransform.DOKill();
        // State 0 is set first so Update stops driving the camera. DOKill then drops any leftover
        // jump tween before the return move.
        m_cameraTransform.DOMoveY(m_cameraInitPos, 1).SetEase(Ease.InOutElastic);

        // 1秒待つ
        yield return new WaitForSeconds(1.0f);

        _PlayNoiseSe();

        // 全体を透明に
        m_canvasGroup.DOFade(0.0f, 1.0f).SetEase(Ease.InOutElastic);

        // 他の操作の禁止を解除
        m_raycastBlockObj.SetActive(false);
        SingletonMonoBehaviour<NsInputManager>.Instance.SetEnableInput(true);

        // TVループノイズ終了
        m_tvLoopNoiseAudioSource.DOFade(0.0f, 1);

        // 1秒待つ
        yield return new WaitForSeconds(1.0f);

        // Disabling the component ends Update as well, so no further draws happen even though
        // m_isHorrorFace stays true.
        m_isHorrorFaceMove = false;
        m_canvas.SetActive(false);
        enabled = false;
        m_tvLoopNoiseAudioSource.gameObject.SetActive(false);
    }

    /// <summary>
    /// ノイズSE再生
    /// (シーケンス中タイムスケールが動かせないため、ランダムにSEを鳴らす)
    /// </summary>
    private void _PlayNoiseSe()
    {
        // The integer Random.Range excludes its upper bound, so index runs from 0 to Length-1; the
        // list must not be empty.
        int index = Random.Range(0, m_noiseSeList.Length);
        // Volume is 1 to 2 times the base, so a base of 0.3 gives 0.3 to 0.6, and pitch is 0.5 to
        // 1.5, so repeated calls sound different.
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySe(m_noiseSeList[index], m_noiseSeVolume * Random.Range(1.0f, 2.0f), Random.Range(0.5f, 1.5f));
    }
}
