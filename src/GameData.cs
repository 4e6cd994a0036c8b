using MagicaCloth;
using System;
using UnityEngine;

/// <summary>
/// ゲームデータ
/// </summary>
public class GameData : SingletonMonoBehaviour<GameData>
{
	[Header("アイテムDB")]
	/// <summary>
	/// アイテムDB
	/// </summary>
	public Database_item m_itemDB = null;

	[Header("ファイルDB")]
	/// <summary>
	/// ファイルDB
	/// </summary>
	public Database_file m_fileDB = null;

	[Header("エフェクトDB")]
	/// <summary>
	/// エフェクトDB
	/// </summary>
	public Database_effect m_effectDB = null;

	[Header("アクションアイコン")]
	[SerializeField]
	public ActionIconData[] m_actionIconDatas = null;

	/// <summary>
	/// アクションアイコンデータ
	/// </summary>
	[Serializable]
	public class ActionIconData
	{
		/// <summary>
		/// アイコンのスプライト
		/// </summary>
		public Sprite m_sprite = null;

		/// <summary>
		/// アイコンの表示色
		/// </summary>
		public Color m_color;
	};

	#region  変数の初期値

	[Header("体力の最大値")]
	/// <summary>
	/// 体力の最大値
	/// </summary>
	public float m_maxHealth = 0.0f;

	[Header("体力の回復待機時間")]
	/// <summary>
	/// 体力の回復待機時間
	/// </summary>
	public float m_healthRecoveryInterval = 0.0f;

	[Header("体力の回復速度")]
	/// <summary>
	/// 体力の回復速度
	/// </summary>
	public float m_healthRecoverySpeed = 0.0f;

	/// <summary>
	/// Holds several thresholds rather than a single one. It stays null unless it is filled in the
	/// inspector.
	/// </summary>
	[Header("体力の回復閾値")]
	/// <summary>
	/// 体力の回復閾値
	/// </summary>
	public float[] m_healthThreshold = null;

	[Header("スタミナの最大値")]
	/// <summary>
	/// スタミナの最大値
	/// </summary>
	public float m_maxStamina = 0.0f;

	[Header("スタミナの減少速度")]
	/// <summary>
	/// スタミナの減少速度
	/// </summary>
	public float m_staminaDecreaseSpeed = 0.0f;

	[Header("スタミナの回復速度")]
	/// <summary>
	/// スタミナの回復速度
	/// </summary>
	public float m_staminaRecoverySpeed = 0.0f;

	[Header("疲労状態になるスタミナの閾値")]
	/// <summary>
	/// 疲労状態になるスタミナの閾値
	/// </summary>
	public float m_staminaThreshold = 0.0f;


	/// <summary>
	/// Position and rotation shakes are kept as separate parameter sets for damage, death and ofuda
	/// activation.
	/// </summary>
	[Header("ダメージ時のカメラシェイク(位置)")]
	public DataTable.ShakeParam m_damageCameraShakePos = null;

	[Header("ダメージ時のカメラシェイク(回転)")]
	public DataTable.ShakeParam m_damageCameraShakeRot = null;

	[Header("死亡時のカメラシェイク(位置)")]
	public DataTable.ShakeParam m_deadCameraShakePos = null;

	[Header("死亡時のカメラシェイク(回転)")]
	public DataTable.ShakeParam m_deadCameraShakeRot = null;

	[Header("護符発動時のカメラシェイク(位置)")]
	public DataTable.ShakeParam m_ofudaCameraShakePos = null;

	[Header("護符発動時のカメラシェイク(回転)")]
	public DataTable.ShakeParam m_ofudaCameraShakeRot = null;

	#endregion

	/// <summary>
	/// Serializable so that entries of m_difficultyData can be edited in the inspector. Fields
	/// ending in Fix or Rate are coefficients, not absolute values.
	/// </summary>
	[System.Serializable]
	public class DifficultyData
	{
        /// <summary>
        /// 回復までの時間の係数
        /// </summary>
        public float m_healthRecoveryIntervalFix;

        /// <summary>
        /// 回復スピードの係数
        /// </summary>
        public float m_healthRecoverySpeedFix;

        /// <summary>
        /// 追跡している時のみ疲労するか
        /// </summary>
        public bool m_staminaDecreaseOnlyChase = false;

        /// <summary>
        /// 疲労スピードの係数
        /// </summary>
        public float m_staminaDecreaseSpeedFix;

        /// <summary>
        /// 疲労回復速度の係数
        /// </summary>
        public float m_staminaRecoverySpeedFix;

        /// <summary>
        /// ダメージの係数
        /// </summary>
        public float m_damageFix;

        /// <summary>
        /// 音の探知範囲
        /// </summary>
        public float m_soundDetectFix;

        /// <summary>
        /// 敵の走るときのスピード
        /// </summary>
        public float m_enemyRunSpeedFix;

        /// <summary>
        /// 敵の視野の長さ
        /// </summary>
        public float m_enemySightLength = 0.0f;

        /// <summary>
        /// 敵の視野の角度
        /// </summary>
        public float m_enemySightFov = 0.0f;

        /// <summary>
        /// 敵の視野の精度
        /// </summary>
        public float m_enemySightAccurate = 0.0f;

        /// <summary>
        /// 敵の追跡時の視野の精度減少時間の係数
        /// </summary>
        public float m_enemyChaseAccuracyLossFix;

        /// <summary>
        /// 敵が視野内に居なくなったら追跡を中断する時間
        /// </summary>
        public float m_enemyOutSightTime;

        /// <summary>
        /// 敵の一撃死攻撃の割合
        /// </summary>
        public float m_enemyInstantDeathAttackRatio = 0.0f;

        /// <summary>
        /// 侵入攻撃インターバルの係数
        /// </summary>
        public float m_enemyEnterIntervalRate;

        /// <summary>
        /// 敵の行動確率の追加値
        /// </summary>
        public float m_enemyActionProbabilityAdd = 0.0f;

        /// <summary>
        /// 視野が近いとみなす距離の2乗距離
        /// </summary>
        public float m_enemyNearSightSqrDistance = 0.0f;

        /// <summary>
        /// 視野外にプレイヤーが居る時に発見するまでの時間
        /// </summary>
        public float m_enemyFarSightDetectTime = 0.0f;
    };

    /// <summary>
    /// One DifficultyData per difficulty level. m_enemyNearSightSqrDistance is a squared distance,
    /// so 25 means 5 units.
    /// </summary>
    [Header("難易度による違い")]
	/// <summary>
	/// 難易度による違い
	/// </summary>
	public DifficultyData[] m_difficultyData = null;
}
