/*
 * Runs a hanging pile that the player can damage until it breaks, using the Obi rope simulation,
 * DOTween shakes, sounds, effects and a link to the boss AI. Start reads a life count for the
 * current difficulty and tweens each pivot to its initial pose. It also switches the Obi updater
 * off after a delay, so the simulation runs only while a sequence needs it. ApplyDamage counts
 * hits down and starts either the damage coroutine or the break coroutine. Each coroutine turns
 * the updater on, plays feedback, waits, then turns the updater off again. The trigger callbacks
 * hand this transform to the boss AI while the player is inside, and breaking clears it.
 */
using System.Collections;
using UnityEngine;
using Obi;
using DG.Tweening;
using DataTable;

public class PileController : MonoBehaviour
{
    //----- クラス -----
    [System.Serializable]
    public class PivotPair
    {
        public Transform m_pivotTransform;         //杭の根本
        public Transform m_pivotInitTransform;     //初期姿勢を反映する位置
    }

    //画面揺れのパラメーター
    [System.Serializable]
    public class ShakeParam
    {
        /// <summary>
        /// Values passed to the main camera's position and rotation shakes. Duration and vibrato
        /// are shared by both shakes, while the strengths are separate.
        /// </summary>
        public float m_posStrength;                 //移動の強さ
        public float m_rotStrength;                 //回転の強さ
        public float m_duration;                    //継続時間
        public int m_vibrato;                       //振動数
    }

    //----- 変数 -----
    [Header("敵AI")]
    [SerializeField] private AIEnemyBoss m_aiEnemyBoss;

    [Header("破壊時にオンになるスイッチID")]
    [SerializeField] private int m_brokenSwitchId;

    [Header("位置初期化するトランスフォームリスト")]
    [SerializeField] private PivotPair[] m_transformInitList;
    [Header("位置初期化の移動時間")]
    [SerializeField] private float m_initTransitTime;                //位置移動の時間

    [Header("FixedUpdater")]
    [SerializeField] private Obi.ObiFixedUpdater m_fixedUpdater;
    [Header("初期化後FixedUpdaterを無効にするまでの時間")]
    [SerializeField] private float m_initFixedUpdaterLifeTime;

    /// <summary>
    /// Also the first wait in the damage coroutine. The later waits in both coroutines subtract it,
    /// so both end times below must be larger than this.
    /// </summary>
    [Header("破壊後末端以外のアンカーが外れるまでの時間")]
    [SerializeField] private float m_disableKinematicWaitTime;        //Kinematicを有効にするまでの時間
    [Header("破壊後更新を停止するまでの時間")]
    [SerializeField] private float m_disableFixedUpdaterWaitTimeBroken;        //FixedUpdaterを無効にするまでの時間
    [Header("破壊時にオンにするコライダ")]
    [SerializeField] private Collider[] m_brokenActiveColliders;             //破壊時に有効にするコライダ

    [Header("破壊時のSE")]
    [SerializeField] private AudioRandomPlayGroupRange m_brokenAudio;
    [Header("破壊時の画面揺れ")]
    [SerializeField] private ShakeParam m_brokenCameraShakeParam;

    [Header("ダメージ時の振動時間")]
    [SerializeField] private float m_shakeDuration;
    [Header("ダメージ時の移動振幅")]
    [SerializeField] private float m_shakePositionStrength;
    [Header("ダメージ時の回転角度振幅")]
    [SerializeField] private float m_shakeRotationStrength;
    [Header("ダメージ時の振動数")]
    [SerializeField] private int m_shakeVibrato;
    [Header("ダメージ時の振動遷移タイプ")]
    [SerializeField] private Ease m_shakeEaseType;
    [Header("ダメージ後更新を停止するまでの時間")]
    [SerializeField] private float m_disableFixedUpdaterWaitTimeDamage;        //FixedUpdaterを無効にするまでの時間
    [Header("ダメージ時のSE")]
    [SerializeField] private AudioRandomPlayGroupRange m_damageAudio;
    [Header("ダメージ時の画面揺れ")]
    [SerializeField] private ShakeParam m_damageCameraShakeParam;

    /// <summary>
    /// Indexed by the int value of the player's difficulty, so it needs one entry for each
    /// difficulty value.
    /// </summary>
    [Header("難易度毎の耐久値")]
    [SerializeField] private int[] m_lifeNum;
    [Header("ダメージトリガー")]
    [SerializeField] private GameObject m_damageTrigger;   //ダメージトリガー

    [Header("火花エフェクトの再生位置")]
    [SerializeField] private Transform m_sparkEffectPos;
    private const int SPARK_EFFECT_ID = 34;

    [Header("演出用イベント")]
    [SerializeField] private NS_Event m_event;

    [Header("首吊りロープ")]
    [SerializeField] private HangRopeController m_hangRopeController;

    /// <summary>
    /// Remaining hits; at 1, the next ApplyDamage breaks the pile.
    /// </summary>
    private int m_life;

    //----- メソッド -----
    void Start()
    {
        m_life = m_lifeNum[(int)PlayerData.Instance.m_difficulty];

        //初期姿勢からの遷移
        foreach(var pair in m_transformInitList)
        {
            // Both tweens use the same duration, so position and rotation arrive together. The
            // first damage shake kills pivot 0's tweens.
            pair.m_pivotTransform.DOMove(pair.m_pivotInitTransform.position, m_initTransitTime);
            pair.m_pivotTransform.DORotateQuaternion(pair.m_pivotInitTransform.rotation, m_initTransitTime);
        }

        // The Obi updater runs during the initial transition and goes off after
        // m_initFixedUpdaterLifeTime. After that, only the damage and break sequences switch it on
        // again, and only while they play.
        StartCoroutine(_DisableFixedUpdater());
    }

    //FixedUpdater無効化コルーチン
    private IEnumerator _DisableFixedUpdater()
    {
        yield return new WaitForSeconds(m_initFixedUpdaterLifeTime);

        m_fixedUpdater.enabled = false;
    }

    //ダメージ適用
    public void ApplyDamage()
    {
        // Example: with a life of 3, the first two calls run Damage and the third reaches 0 and
        // runs Broken.
        --m_life;

        if(m_life <= 0)
        {
            Broken();
            return;
        }

        Damage();
    }

    //ダメージ処理
    public void Damage()
    {
        StartCoroutine(_DamageSequence());
    }

    private IEnumerator _DamageSequence()
    {
        // Temp switch 0 marks damage on m_event; breaking sets temp switch 1 instead. The damage
        // trigger object stays inactive until the end of this sequence.
        m_event.SetTempSwitch(0, true);

        //ダメージトリガーをオフにする
        m_damageTrigger.SetActive(false);

        //オブジェクトを振動
        m_hangRopeController.DamageShake();

        //ダメージSE再生
        foreach (var x in m_damageAudio.GetPlayDatas())
        {
            // Plays every entry the random group returns, positioned at this transform.
            AudioManager.Instance.PlaySe(x.clip, x.volume, x.pitch, this.transform, 2, 16);
        }

        // Uses the same spark effect and position as the break sequence, timed in game time.
        EffectManager.Instance.PlayEffect
            (
                SPARK_EFFECT_ID,
                m_sparkEffectPos.position,
                m_sparkEffectPos.rotation,
                DataTable.TimeType.GameTime
            );

        //フレーム更新を始める
        m_fixedUpdater.enabled = true;

        //杭の端を振動
        m_transformInitList[0].m_pivotTransform.DOKill();
        // DOKill runs first and stops the start transition or an earlier shake on pivot 0.
        // Repeated hits therefore restart the shake rather than stacking tweens.
        m_transformInitList[0].m_pivotTransform.DOShakePosition(m_shakeDuration, m_shakePositionStrength, m_shakeVibrato).SetEase(m_shakeEaseType);
        m_transformInitList[0].m_pivotTransform.DOShakeRotation(m_shakeDuration, m_shakeRotationStrength, m_shakeVibrato).SetEase(m_shakeEaseType);

        //壊れ始めの時間を待つ
        yield return new WaitForSeconds(m_disableKinematicWaitTime);
        //コントローラーを小さく振動
        NsInputManager.Instance.PlayVibration(0.1f, 3f, NsInputManager.VibrationMotorType.BOTH);

        //少し時間を置いて再びダメージトリガーをオンにする
        yield return new WaitForSeconds(m_disableFixedUpdaterWaitTimeDamage - m_disableKinematicWaitTime);
        // The second wait is the difference of the two settings, so the trigger returns and the
        // updater stops m_disableFixedUpdaterWaitTimeDamage seconds after the sequence began. For
        // example, settings of 0.5 and 2.0 give waits of 0.5 then 1.5.
        m_damageTrigger.SetActive(true);

        //フレーム更新を止める
        m_fixedUpdater.enabled = false;
    }

    //画面揺れ
    public void DamageCameraShake()
    {
        // Kills running tweens with these two ids and zeroes the virtual camera's local pose. The
        // new shake then starts from rest, not from an earlier shake's offset.
        DOTween.Kill("CameraShakePos");
        DOTween.Kill("CameraShakeRot");

        Transform camTransform = TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().transform;
        camTransform.localPosition = Vector3.zero;
        camTransform.localRotation = Quaternion.identity;

        TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(m_damageCameraShakeParam.m_duration, m_damageCameraShakeParam.m_posStrength, m_damageCameraShakeParam.m_vibrato, true);
        TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(m_damageCameraShakeParam.m_duration, m_damageCameraShakeParam.m_rotStrength, m_damageCameraShakeParam.m_vibrato, true);
    }

    //破壊処理
    public void Broken()
    {
        StartCoroutine(_BrokenSequence());
    }

    //破壊シーケンス
    private IEnumerator _BrokenSequence()
    {
        // The broken flag goes into the persistent switch table. This object's collider is
        // disabled and the AI's reference cleared before any wait, so all three take effect in the
        // frame the break starts.
        PlayerData.Instance.m_switches[m_brokenSwitchId] = true;
        transform.GetComponent<Collider>().enabled = false;
        m_aiEnemyBoss.SetPileTransform(null);

        //オブジェクトを崩す
        m_hangRopeController.BrokenShake();

        m_event.SetTempSwitch(1, true);

        //ダメージトリガーをオフにする
        m_damageTrigger.SetActive(false);

        //破壊SE再生
        foreach (var x in m_brokenAudio.GetPlayDatas())
        {
            AudioManager.Instance.PlaySe(x.clip, x.volume, x.pitch, this.transform, 2, 16);
        }

        EffectManager.Instance.PlayEffect
            (
                SPARK_EFFECT_ID,
                m_sparkEffectPos.position,
                m_sparkEffectPos.rotation,
                DataTable.TimeType.GameTime
            );

        //フレーム更新を始める
        m_fixedUpdater.enabled = true;

        // Only pivot 0, the end, is released at once. The other anchors stay kinematic for
        // m_disableKinematicWaitTime.
        m_transformInitList[0].m_pivotTransform.GetComponent<Rigidbody>().isKinematic = false;

        yield return new WaitForSeconds(m_disableKinematicWaitTime);

        //末端以外のアンカーを外す
        for (int pivotId = 1; pivotId < m_transformInitList.Length; ++pivotId)
        {
            // Starts at 1 because pivot 0 was already released.
            m_transformInitList[pivotId].m_pivotTransform.GetComponent<Rigidbody>().isKinematic = false;
        }

        //コライダを有効に
        foreach(var collider in m_brokenActiveColliders)
        {
            collider.enabled = true;
        }

        //強めに振動
        NsInputManager.Instance.PlayVibration(0.2f, 3f, NsInputManager.VibrationMotorType.BOTH);

        // As in the damage sequence, this wait is the difference of the two settings. Cleanup
        // therefore happens m_disableFixedUpdaterWaitTimeBroken seconds after the break began.
        yield return new WaitForSeconds(m_disableFixedUpdaterWaitTimeBroken - m_disableKinematicWaitTime);

        //フレーム更新を止める
        m_fixedUpdater.enabled = false;

        // After the simulation stops, every pivot, pivot 0 included, is made kinematic again and
        // the extra colliders are turned off. Deactivating the object also stops any coroutine
        // still running on this component.
        for (int pivotId = 0; pivotId < m_transformInitList.Length; ++pivotId)
        {
            m_transformInitList[pivotId].m_pivotTransform.GetComponent<Rigidbody>().isKinematic = true;
        }

        //コライダを無効に
        foreach (var collider in m_brokenActiveColliders)
        {
            collider.enabled = false;
        }

        gameObject.SetActive(false);
    }

    //破壊時画面揺れ
    public void BrokenCameraShake()
    {
        DOTween.Kill("CameraShakePos");
        DOTween.Kill("CameraShakeRot");

        Transform camTransform = TemporaryData.Instance.m_mainCameraControl.GetVirtualCamera().transform;
        camTransform.localPosition = Vector3.zero;
        camTransform.localRotation = Quaternion.identity;

        TemporaryData.Instance.m_mainCameraControl.ShakeCameraPosition(m_brokenCameraShakeParam.m_duration, m_brokenCameraShakeParam.m_posStrength, m_brokenCameraShakeParam.m_vibrato, true);
        TemporaryData.Instance.m_mainCameraControl.ShakeCameraRotation(m_brokenCameraShakeParam.m_duration, m_brokenCameraShakeParam.m_rotStrength, m_brokenCameraShakeParam.m_vibrato, true);
    }

    //プレイヤーが範囲に入った時
    private void OnTriggerEnter(Collider other)
    {
        // While the player is inside this trigger the boss AI holds this pile's transform; leaving
        // clears it.
        if(other.CompareTag("Player"))
        {
            m_aiEnemyBoss.SetPileTransform(transform);
        }
    }

    //プレイヤーが範囲から出た時
    private void OnTriggerExit(Collider other)
    {
        if(other.CompareTag("Player"))
        {
            m_aiEnemyBoss.SetPileTransform(null);
        }
    }
}
