/*
 * Runs a screen-space marker that follows a world Transform supplied by an NS_Event owner, scales
 * with camera distance, and animates between an inactive sight look and an active action look with
 * DOTween. Start hides the marker and deactivates its GameObject, so Show must be called before
 * anything appears. Show stores the owner, places the marker at once and fades the canvas group
 * in. ShowSightIcon and ShowActionIcon tween the frame, base and icons toward m_inactiveConfig or
 * m_activeConfig. Hide (faded) and HideImm (instant) both end in _HideComplete, which restores the
 * inactive look, clears the owner and target and deactivates the object. Every tween uses
 * SetUpdate(true), so it runs on unscaled time and keeps working while Time.timeScale is zero.
 */
using System;

using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UIパーツ/アクションアイコン
/// （NS_Eventに対応する、
///   アクションアイコンの土台と視界内アイコンとアクションアイコン）
/// </summary>
public class UIPartsActionIcon : MonoBehaviour
{
    /// <summary>
    /// アイコン設定
    /// </summary>
    [Serializable]
    public class IconConfig
    {
        /// <summary>
        /// m_scale, m_transitTime and m_easeType drive the frame's scale and the frame and base
        /// colour tweens. The alpha, fade-time and m_iconEaseType fields drive the sight and action
        /// icon fades. m_baseColor is read only from the inactive config; the active base colour
        /// comes from GameData.
        /// </summary>
        public float m_scale;
        public float m_transitTime;
        public Ease m_easeType;
        public Color m_frameColor;
        public Color m_baseColor;
        /// <summary>
        /// Target alpha of the sight icon for this state. It is reached over m_sightIconFadeTime
        /// seconds.
        /// </summary>
        public float m_sightIconAlpha;
        public float m_sightIconFadeTime;
        /// <summary>
        /// Target alpha of the action icon for this state. The off icon also reuses the active
        /// config's m_actionIconFadeTime and m_iconEaseType.
        /// </summary>
        public float m_actionIconAlpha;
        public float m_actionIconFadeTime;
        public Ease m_iconEaseType;
    };

    /// <summary>
    /// 距離によるスケール設定
    /// </summary>
    [Serializable]
    public class ScaleByDistance
    {
        /// <summary>
        /// The camera-to-target distance is passed to MathExtension.Percentile with
        /// minScaleDistance and maxScaleDistance. The result is the Lerp factor between minScaleFix
        /// and maxScaleFix.
        /// </summary>
        public float minScaleDistance;
        public float maxScaleDistance;
        public float minScaleFix;
        public float maxScaleFix;
    };

    // カンバスグループ
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup;

    // フェード時間
    [Header("フェード時間")] 
    [SerializeField] 
    private float m_fadeTime;

    // フェード遷移タイプ
    [Header("フェード遷移タイプ")] 
    [SerializeField] 
    private Ease m_fadeEaseType;

    // アイコン枠
    [Header("アイコン枠")] 
    [SerializeField] 
    private Image m_iconFrame;

    // アイコン土台
    [Header("アイコン土台")] 
    [SerializeField] 
    private Image m_iconBase;

    // 視界内アイコン
    [Header("視界内アイコン")] 
    [SerializeField] 
    private Image m_sightIcon;

    // アクションアイコン
    [Header("アクションアイコン")] 
    [SerializeField] 
    private Image m_actionIcon;

    // 無効アイコン
    [Header("無効アイコン")] 
    [SerializeField]
    private Image m_offIcon;

    // 無効アイコンのアルファ値
    [Header("無効アイコンのアルファ値")]
    [SerializeField]
    private float m_offIconAlpha;

    // 非アクティブ時の土台設定
    [Header("非アクティブ時の土台設定")] 
    [SerializeField] 
    private IconConfig m_inactiveConfig;

    // アクティブ時の土台設定
    [Header("アクティブ時の土台設定")] 
    [SerializeField] 
    private IconConfig m_activeConfig;

    // 距離によるスケール設定
    [Header("距離によるスケール設定")]
    [SerializeField]
    private ScaleByDistance m_scaleByDistance;

    // RectTransform
    private RectTransform m_rectTransform;

    // オーナーイベント
    private NS_Event m_owner;

    // アイコン位置Transform
    private Transform m_iconTransform;
 
    /// <summary>
    /// 開始時処理
    /// </summary>
    private void Start()
    {
        // RectTransform設定
        m_rectTransform = GetComponent<RectTransform>();

        // アルファ設定
        m_canvasGroup.alpha = 0f;

        // アイコン枠スケール設定
        TransformHelper.SetLocalScale(m_iconFrame.rectTransform, m_inactiveConfig.m_scale, m_inactiveConfig.m_scale, 1f);

        // アイコン枠色設定
        m_iconFrame.color = m_inactiveConfig.m_frameColor;

        // アイコン土台色設定
        m_iconBase.color = m_inactiveConfig.m_baseColor;

        // 視界内アイコンのアルファ設定
        m_sightIcon.color = new Color(m_sightIcon.color.r, m_sightIcon.color.g, m_sightIcon.color.b, 0f);

        // アクションアイコン
        m_actionIcon.color = new Color(m_actionIcon.color.r, m_actionIcon.color.g, m_actionIcon.color.b, 0f);
 
        // ゲームオブジェクトを無効にする
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 遅延更新処理
    /// </summary>
    private void LateUpdate()
    {
        // The target is fetched again only while the owner's action is enabled. Otherwise the last
        // fetched Transform keeps being tracked.
        if (m_owner && m_owner.IsEnabledAction())
        {
            // アイコン位置TransformをOwnerイベントから取得する
            m_iconTransform = m_owner.GetActionIconTransform();
        }

        // Unity's null check also covers a destroyed target. After _HideComplete clears the field,
        // the marker stops moving.
        if (m_iconTransform)
        {
            _UpdateIcon();
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="owner">オーナーイベント</param>
    public void Show(NS_Event owner)
    {
        // オーナー設定
        m_owner = owner;

        // アクションアイコンの反転フラグによって、アイコンのスケールと座標を反転する
        if (m_owner.IsReverseActionIcon())
        {
            // When the owner asks for a reversed icon, the sight icon is mirrored vertically and
            // moved from a local Y of -2 to 2.
            TransformHelper.SetLocalScaleY(m_sightIcon.rectTransform, -1f);
            TransformHelper.SetLocalPositionY(m_sightIcon.rectTransform, 2f);
        }
        else
        {
            TransformHelper.SetLocalScaleY(m_sightIcon.rectTransform, 1f);
            TransformHelper.SetLocalPositionY(m_sightIcon.rectTransform, -2f);
        }
 
        // アイコン位置TransformをOwnerイベントから取得する
        m_iconTransform = m_owner.GetActionIconTransform();

        // Positioning happens before activation, so the first visible frame is already at the
        // target and not at the marker's last position.
        if (m_iconTransform)
        {
            _UpdateIcon();
        }

        // ゲームオブジェクトを有効にする
        gameObject.SetActive(true);

        // フェードイン
        m_canvasGroup.DOKill();
        // Killing first stops a running Hide fade. Without this, Hide's OnComplete could
        // deactivate the marker right after it is shown.
        m_canvasGroup.DOFade(1f, m_fadeTime).SetEase(m_fadeEaseType).SetUpdate(true);
    }

    /// <summary>
    /// 非表示
    /// </summary>
    public void Hide()
    {
        // フェードアウト
        m_canvasGroup.DOKill();
        // _HideComplete runs only after the fade finishes. A Show called during the fade kills
        // this tween, and the reset never happens.
        m_canvasGroup.DOFade(0f, m_fadeTime).SetEase(m_fadeEaseType).OnComplete(_HideComplete).SetUpdate(true);
    }

    /// <summary>
    /// 即時非表示
    /// </summary>
    public void HideImm()
    {
        // フェードアウト
        m_canvasGroup.DOKill();
        // Alpha is zeroed directly, with no tween.
        m_canvasGroup.alpha = 0f;

        // The reset and deactivation run synchronously here.
        _HideComplete();
    }

    /// <summary>
    /// 完了時隠し
    /// </summary>
    private void _HideComplete()
    {
        // 演出停止
        m_iconFrame.DOKill();
        // The scale tween targets the RectTransform, not the Image, so it needs its own DOKill.
        // The colour and fade tweens target the Images.
        m_iconFrame.rectTransform.DOKill();
        m_iconBase.DOKill();
        m_sightIcon.DOKill();
        m_actionIcon.DOKill();

        // アイコン枠スケール設定
        TransformHelper.SetLocalScale(m_iconFrame.rectTransform, m_inactiveConfig.m_scale, m_inactiveConfig.m_scale, 1f);

        // アイコン枠色設定
        m_iconFrame.color = m_inactiveConfig.m_frameColor;

        // アイコン土台色設定
        m_iconBase.color = m_inactiveConfig.m_baseColor;

        // 視界内アイコンのアルファ設定
        m_sightIcon.color = new Color(m_sightIcon.color.r, m_sightIcon.color.g, m_sightIcon.color.b, 0f);

        // アクションアイコン
        m_actionIcon.color = new Color(m_actionIcon.color.r, m_actionIcon.color.g, m_actionIcon.color.b, 0f);

        // 無効アイコン
        m_offIcon.DOFade(0f, 0f).SetUpdate(true);

        // オーナー設定解除
        m_owner = null;

        // アイコン位置Transform解除
        m_iconTransform = null;

        // ゲームオブジェクトを無効にする
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 視界内アイコン表示
    /// </summary>
    public void ShowSightIcon()
    {
        // 演出停止
        m_iconFrame.DOKill();
        // All running state tweens are stopped so the new targets below do not fight tweens
        // started by an earlier state change.
        m_iconFrame.rectTransform.DOKill();
        m_iconBase.DOKill();
        m_sightIcon.DOKill();
        m_actionIcon.DOKill();

        // アイコン枠スケール変更
        m_iconFrame.rectTransform.DOScale(new Vector3(m_inactiveConfig.m_scale, m_inactiveConfig.m_scale, 1f), m_inactiveConfig.m_transitTime).SetEase(m_inactiveConfig.m_easeType).SetUpdate(true);

        // アイコン枠色変更
        m_iconFrame.DOColor(m_inactiveConfig.m_frameColor, m_inactiveConfig.m_transitTime).SetEase(m_inactiveConfig.m_easeType).SetUpdate(true);

        // アイコン土台色変更
        m_iconBase.DOColor(m_inactiveConfig.m_baseColor, m_inactiveConfig.m_transitTime).SetEase(m_inactiveConfig.m_easeType).SetUpdate(true);

        // 視界内アイコンのアルファ変更
        m_sightIcon.DOFade(m_inactiveConfig.m_sightIconAlpha, m_inactiveConfig.m_sightIconFadeTime).SetEase(m_inactiveConfig.m_iconEaseType).SetUpdate(true);

        // アクションアイコンのアルファ変更
        m_actionIcon.DOFade(m_inactiveConfig.m_actionIconAlpha, m_inactiveConfig.m_actionIconFadeTime).SetEase(m_inactiveConfig.m_iconEaseType).SetUpdate(true);

        // 無効アイコン
        m_offIcon.DOFade(0f, m_activeConfig.m_actionIconFadeTime).SetEase(m_activeConfig.m_iconEaseType).SetUpdate(true);
    }

    /// <summary>
    /// アクションアイコン表示
    /// </summary>
    /// <param name="actionIconType">アクションアイコンタイプ</param>
    /// <param name="offFlag">無効フラグ</param>
    public void ShowActionIcon(ActionIconType actionIconType, bool offFlag)
    {
        // 演出停止
        m_iconFrame.DOKill();
        // Same kill set as ShowSightIcon, so either state can interrupt the other mid-transition.
        m_iconFrame.rectTransform.DOKill();
        m_iconBase.DOKill();
        m_sightIcon.DOKill();
        m_actionIcon.DOKill();

        // アイコン枠スケール変更
        m_iconFrame.rectTransform.DOScale(new Vector3(m_activeConfig.m_scale, m_activeConfig.m_scale, 1f), m_activeConfig.m_transitTime).SetEase(m_activeConfig.m_easeType).SetUpdate(true);

        // アイコン枠色変更
        m_iconFrame.DOColor(m_activeConfig.m_frameColor, m_activeConfig.m_transitTime).SetEase(m_activeConfig.m_easeType).SetUpdate(true);

        // アイコン土台色変更
        m_iconBase.DOColor(SingletonMonoBehaviour<GameData>.Instance.m_actionIconDatas[(int)actionIconType].m_color, m_activeConfig.m_transitTime).SetEase(m_activeConfig.m_easeType).SetUpdate(true);

        // 視界内アイコンのアルファ変更
        m_sightIcon.DOFade(m_activeConfig.m_sightIconAlpha, m_activeConfig.m_sightIconFadeTime).SetEase(m_activeConfig.m_iconEaseType).SetUpdate(true);

        // アクションアイコンのスプライト変更
        m_actionIcon.sprite = SingletonMonoBehaviour<GameData>.Instance.m_actionIconDatas[(int)actionIconType].m_sprite;
        // The sprite is swapped just above, so this fade reveals the new action's icon. The base
        // colour and the sprite both come from GameData.m_actionIconDatas, indexed by the integer
        // value of actionIconType, so that value must be a valid index into the array.
        m_actionIcon.DOFade(m_activeConfig.m_actionIconAlpha, m_activeConfig.m_actionIconFadeTime).SetEase(m_activeConfig.m_iconEaseType).SetUpdate(true);

        // 無効アイコン
        if (offFlag)
        {
            // When offFlag is set, the off icon fades to m_offIconAlpha over the active config's
            // icon fade time.
            m_offIcon.DOFade(m_offIconAlpha, m_activeConfig.m_actionIconFadeTime).SetEase(m_activeConfig.m_iconEaseType).SetUpdate(true);
        }
        else
        {
            // Otherwise the off icon fades out, so a previous off state does not linger.
            m_offIcon.DOFade(0f, m_activeConfig.m_actionIconFadeTime).SetEase(m_activeConfig.m_iconEaseType).SetUpdate(true);
        }
    }

    /// <summary>
    /// オーナーイベントを取得する
    /// </summary>
    /// <returns>オーナーイベント</returns>
    public NS_Event GetOwnerEvent()
    {
        // Returns null before the first Show and after any hide completes.
        return m_owner;
    }

    public Transform GetIconTransform()
    {
        // Returns the last Transform taken from the owner, or null after a hide.
        return m_iconTransform;
    }

    /// <summary>
    /// アイコン更新
    /// </summary>
    private void _UpdateIcon()
    {
        // Projects the target's world position through the primary camera held in TemporaryData
        // and assigns that screen point as the marker's position.
        Vector3 pos = RectTransformUtility.WorldToScreenPoint(SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera, m_iconTransform.position);

        m_rectTransform.position = pos;
        
        // Distance from the primary camera to the target, converted into an interpolation factor
        // by Percentile.
        float distPer = MathExtension.Percentile(Vector3.Distance(SingletonMonoBehaviour<TemporaryData>.Instance.m_primaryCamera.transform.position, m_iconTransform.position), m_scaleByDistance.minScaleDistance, m_scaleByDistance.maxScaleDistance);

        // Mathf.Lerp clamps its factor to the range 0 to 1. For example, with minScaleFix 1,
        // maxScaleFix 0.5 and a factor of 0.5, the scale is 0.75.
        float scale = Mathf.Lerp(m_scaleByDistance.minScaleFix, m_scaleByDistance.maxScaleFix, distPer);

        // Z stays at 1, so only the on-screen width and height change.
        TransformHelper.SetLocalScale(m_rectTransform, scale, scale, 1f);
    }

}
