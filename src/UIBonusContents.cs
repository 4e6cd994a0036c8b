/*
 * A bonus-contents screen that shows an enemy model the player can rotate and zoom, and that
 * writes each item's value into SystemData variables. Show freezes the rest of the scene's cloth
 * simulation, loads item values, and fades the canvas in; _ShowEnd then focuses the first item and
 * may reserve a one-time tutorial. While the screen is showing and not fading, Update runs the
 * tutorial, rebuilds wrap-around up/down navigation, drives the model camera, and starts the
 * fade-out on cancel. _HideEnd restores cloth updates, refreshes other enemies in the scene,
 * resets everything through Init, and saves when data changed. Items report back through
 * SelectItem and ChangeValue.
 */
using MagicaCloth;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The component is enabled only between Show and the end of the fade-out, so Update does no work
/// while the screen is hidden.
/// </summary>
public class UIBonusContents : SingletonMonoBehaviour<UIBonusContents>
{
    /// <summary>
    /// 項目(タイプ)
    /// </summary>
    public enum BonusContentsItemType
    {
        /// <summary>
        /// IsEnabledType reports one of these types as disabled when any item lists it in
        /// GetDisableItemTypes.
        /// </summary>
        Head,       // 頭
        HairColor,  // 髪カラー
        Face,       // 顔
        Neck,       // 首
        Hand,       // 手
        Waist,      // 腰
        Foot,       // 足
        Voice,      // ボイス
        ChaseBGM,   // 追いかけられるBGM
    }

    /// <summary>
    /// 【編集禁止】アイテム表示の初回チュートリアルを表示するスイッチID
    /// </summary>
    private const int TUTORIAL_DETAIL_SYSTEM_SWITCH_ID = 28;

    /// <summary>
    /// カンバス
    /// </summary>
    [Header("カンバス")]
    [SerializeField]
    private GameObject m_canvas;

    /// <summary>
    /// カンバスグループ
    /// </summary>
    [Header("カンバスグループ")]
    [SerializeField]
    private CanvasGroup m_canvasGroup;

    /// <summary>
    /// フェード時間
    /// </summary>
    [Header("フェード時間")]
    [SerializeField]
    private float m_fadeTime = 0f;

    /// <summary>
    /// 土台オブジェクト
    /// </summary>
    [Header("土台オブジェクト")]
    [SerializeField]
    private RectTransform m_baseObj;

    /// <summary>
    /// レンダー用オブジェクト
    /// </summary>
    [Header("レンダー用オブジェクト")]
    [SerializeField]
    private GameObject m_renderObj;

    /// <summary>
    /// 敵の元トランスフォーム
    /// </summary>
    [Header("敵の元トランスフォーム")]
    [SerializeField]
    private Transform m_enemyParentTransform;

    /// <summary>
    /// 回転速度
    /// </summary>
    [Header("回転速度")]
    [SerializeField]
    private float m_rotateSpeed;

    /// <summary>
    /// 回転速度(マウスドラッグ)
    /// </summary>
    [Header("回転速度(マウスドラッグ)")]
    [SerializeField]
    private float m_rotateSpeedMouseDrag;

    /// <summary>
    /// 敵位置(最小ズーム)
    /// </summary>
    [Header("敵位置(最小ズーム)")]
    [SerializeField]
    private Vector3 m_enemyPosZoomOut = Vector3.zero;

    /// <summary>
    /// 敵位置(最大ズーム)
    /// </summary>
    [Header("敵位置(最大ズーム)")]
    [SerializeField]
    private Vector3 m_enemyPosZoomIn = Vector3.zero;

    /// <summary>
    /// 拡大速度(マウス)
    /// </summary>
    [Header("拡大速度(マウス)")]
    [SerializeField]
    private float m_zoomSpeedMouse = 0.0f;

    /// <summary>
    /// 拡大速度(コントローラー)
    /// </summary>
    [Header("拡大速度(コントローラー)")]
	[SerializeField]
	private float m_zoomSpeedJoystick = 0.0f;

	/// <summary>
	/// 拡大スムース値
	/// </summary>
	[Header("拡大スムース値")]
    [SerializeField]
    private float m_zoomSmoothness = 0.0f;

    /// <summary>
    /// カメラリセット時間
    /// </summary>
    [Header("カメラリセット時間")]
    [SerializeField]
    private float m_cameraResetTime = 0.0f;

    /// <summary>
    /// カメラリセット遷移タイプ
    /// </summary>
    [Header("カメラリセット遷移タイプ")]
    [SerializeField]
    private Ease m_cameraResetEaseType;

    /// <summary>
    /// 敵の着せ替えマネージャー
    /// </summary>
    [Header("敵の着せ替えマネージャー")]
    [SerializeField]
    private EnemyBonusContentsManager m_enemyManager = default;

    /// <summary>
    /// 項目リスト
    /// </summary>
    [Header("項目リスト")]
    [SerializeField]
    private UIPartsBonusContentsItem[] m_items = default;

    /// <summary>
    /// チュートリアルを表示予約しているかのフラグ
    /// </summary>
    private bool m_reserveTutorial = false;

    /// <summary>
    /// チュートリアルを表示しているかのフラグ
    /// </summary>
    private bool m_showTutorial = false;

    /// <summary>
    /// フェード中のフラグ
    /// </summary>
    private bool m_nowFading = false;

    /// <summary>
    /// 表示中か
    /// </summary>
    public bool IsShowing { get; private set; } = false;

    /// <summary>
    /// 初期化フラグ
    /// </summary>
    private bool m_isInit = false;

    /// <summary>
    /// カーソルのSEをスキップするフラグ
    /// </summary>
    private bool m_skipCursorSeFlag = false;

    /// <summary>
    /// カメラリセットフラグ
    /// </summary>
    private bool m_isResetCamera = false;

    /// <summary>
    /// ズーム値
    /// </summary>
    private float m_zoomValue = 0.0f;

    /// <summary>
    /// 現在の項目
    /// </summary>
    private UIPartsBonusContentsItem m_currentItem = null;

    /// <summary>
    /// 起動
    /// </summary>
    private void Start()
    {
        // Starts the screen hidden, with state cleared and the component disabled.
        Init();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init()
    {
        // カンバスを非表示
        m_canvasGroup.alpha = 0.0f;
        // The canvas group alpha is zeroed before deactivation so the next Show's fade starts from
        // transparent.
        m_canvas.SetActive(false);

        // 敵の位置を初期化
        m_enemyParentTransform.DOKill(false);
        // Tweens are killed without completing, so a running camera reset's OnComplete never
        // fires; that is why m_isResetCamera is also cleared below.
        m_enemyParentTransform.localPosition = m_enemyPosZoomOut;
        m_enemyParentTransform.localRotation = Quaternion.identity;

        IsShowing = false;
        m_reserveTutorial = false;
        m_showTutorial = false;
        m_nowFading = false;
        // Init also runs from _HideEnd, so every flag and the zoom go back to their start values
        // for the next Show.
        m_isInit = false;
        m_skipCursorSeFlag = false;
        m_isResetCamera = false;
        m_zoomValue = 0f;
        m_currentItem = null;

        // 自身を無効化
        enabled = false;
    }

    /// <summary>
    /// 更新
    /// </summary>
    private void Update()
    {
        // Input and tutorial handling pause during both fades, which also stops cancel from
        // starting a second fade-out.
        if (IsShowing && !m_nowFading)
        {
            // チュートリアル予約中であればチュートリアルを表示
            if (m_reserveTutorial)
            {
                // The tutorial opens one frame after being reserved, with selection cleared so the
                // items get no input beneath it.
                m_reserveTutorial = false;
                m_showTutorial = true;
                EventSystem.current.SetSelectedGameObject(null);
                UITutorialDetail.Instance.Show(UITutorialDetail.TutorialDetailType.BonusContents);
                return;
            }
            // チュートリアル表示中であればチュートリアルが終わるまで待つ
            if (m_showTutorial)
            {
                // Focus returns to the first item only once the tutorial reports it is closed;
                // until then all other input is skipped.
                if (!UITutorialDetail.Instance.IsShowing)
                {
                    m_showTutorial = false;
                    EventSystem.current.SetSelectedGameObject(m_items[0].GetSelectable().gameObject);
                }
                return;
            }

            // ナビゲーションの更新
            for (int i = 0; i < m_items.Length; ++i)
            {
                // Navigation is rebuilt every frame, so items that become unselectable are skipped
                // right away.
                Selectable selectOnUp = null;
                Selectable selectOnDown = null;

                // 上のSelectableを決定
                for (int j = 0; j < m_items.Length - 1; ++j)
                {
                    // Searches upward with wrap-around and never picks the item itself; with 5
                    // items and i = 0, the candidates are 4, 3, 2, 1. If no candidate is enabled,
                    // or there is only one item, up stays null.
                    int index = i - (j + 1);
                    if (index < 0)
                    {
                        index += m_items.Length;
                    }

                    if (m_items[index].IsEnableSelected())
                    {
                        selectOnUp = m_items[index].GetSelectable();
                        break;
                    }
                }

                // 下のSelectableを決定
                for (int j = 0; j < m_items.Length - 1; ++j)
                {
                    // Mirrors the upward search; with 5 items and i = 4, the candidates are 0, 1,
                    // 2, 3.
                    int index = i + (j + 1);
                    if (index >= m_items.Length)
                    {
                        index -= m_items.Length;
                    }

                    if (m_items[index].IsEnableSelected())
                    {
                        selectOnDown = m_items[index].GetSelectable();
                        break;
                    }
                }

                // ナビゲーションで上下にSelectableを設定
                Navigation navInfo = m_items[i].GetSelectable().navigation;
                // Navigation is a struct, so the copy is edited and then assigned back to take
                // effect.
                navInfo.selectOnUp = selectOnUp;
                navInfo.selectOnDown = selectOnDown;
                m_items[i].GetSelectable().navigation = navInfo;
            }

            // Unscaled time keeps rotation, zoom and smoothing working while the game is paused.
            float deltaTime = Time.unscaledDeltaTime;

            // リセット中でなければ
            if (!m_isResetCamera)
            {
                // 回転
                float rotateValue = 0.0f;
                // The tab buttons take priority over the stick, and the stick is read only when
                // the controller kind is not mouse/keyboard.
                if (NsInputManager.Instance.GetButton("UINextTab"))
                {
                    rotateValue = 1.0f;
                }
                else if (NsInputManager.Instance.GetButton("UIPrevTab"))
                {
                    rotateValue = -1.0f;
                }
                else if(NsInputManager.Instance.GetControllerKind() !=  NsInputManager.ControllerKind.MOUSE_KEYBOARD)
                {
                    rotateValue = NsInputManager.Instance.GetAxis("CameraHorizontal");
                }
                // The model turns around its own position on world up, by rotate speed × seconds
                // in degrees, with the sign flipped, so UINextTab gives a negative angle.
                m_enemyParentTransform.RotateAround(m_enemyParentTransform.position, Vector3.up, -rotateValue * m_rotateSpeed * deltaTime);

                // ズーム
                float zoomValue = NsInputManager.Instance.GetAxis("UIZoom");
                // Zoom builds up in a 0..1 value; for example, an axis of 0.1 at speed 2 adds 0.2,
                // and the value clamps at 0 and 1.
                if (!Mathf.Approximately(zoomValue, 0.0f))
                {
                    float zoomSpeed = 1.0f;
                    if(NsInputManager.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
                    {
                        zoomSpeed = m_zoomSpeedMouse;
                    }
                    else
                    {
                        zoomSpeed = m_zoomSpeedJoystick;
                    }	

                    // Mouse and controller have separate speeds because they are chosen by
                    // controller kind.
                    m_zoomValue = Mathf.Clamp01(m_zoomValue + zoomValue * zoomSpeed);
                }
                // Each frame the position moves a fraction smoothness × deltaTime of the remaining
                // distance toward the zoom target; smoothness 10 at 60 fps closes about one sixth
                // per frame, and a factor of 1 or more snaps because Lerp clamps.
                m_enemyParentTransform.localPosition = Vector3.Lerp(m_enemyParentTransform.localPosition, Vector3.Lerp(m_enemyPosZoomOut, m_enemyPosZoomIn, m_zoomValue), m_zoomSmoothness * deltaTime);

                // リセット
                if (NsInputManager.Instance.GetButtonDown("UIDefault"))
                {
                    // The flag blocks rotation, zoom and a second reset until the rotation tween
                    // completes; the zoom target is set back to fully zoomed out.
                    m_isResetCamera = true;
                    m_zoomValue = 0.0f;

                    // 位置と回転のアニメーション
                    m_enemyParentTransform.DOKill(false);
                    // Both tweens share one duration, so clearing the flag on rotation completion
                    // also covers the move.
                    m_enemyParentTransform.DOLocalMove(m_enemyPosZoomOut, m_cameraResetTime).SetUpdate(true).SetEase(m_cameraResetEaseType);
                    m_enemyParentTransform.DOLocalRotateQuaternion(Quaternion.identity, m_cameraResetTime).SetUpdate(true).SetEase(m_cameraResetEaseType).OnComplete(() => { m_isResetCamera = false; });
                }
            }

            // キャンセル
            if (NsInputManager.Instance.GetButtonDown("UICancel"))
            {
                // Cancel is checked outside the reset guard, so it works during a camera reset
                // too.
                AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);

                // Hiding starts with a fade, and the actual teardown happens in _HideEnd.
                _Hide();
            }
        }
    }

    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="posX">X座標</param>
    public void Show(float posX = 0f)
    {
        // 裏で動いているものを止める
        _ChangeMagicaClothUpdateMode(true);
        // Unscaled physics updates let the menu's own cloth keep simulating while the game may be
        // paused.
        MagicaPhysicsManager.Instance.IsEnableUnscaledUpdate = true;

        // 位置を移動
        TransformHelper.SetLocalPositionX(m_baseObj, posX);

        // レンダー用オブジェクトを表示
        m_renderObj.SetActive(true);

        // 着せ替えを更新
        if (m_enemyManager)
        {
            // The model is refreshed before the items take their values from system data.
            m_enemyManager.UpdateBonusContents();
        }
        // Until _ShowEnd clears this flag, ChangeValue ignores every call, so changes during item
        // setup and the fade-in neither write data nor play sounds.
        m_isInit = true;

        // 項目を更新
        _UpdateItems();

        // カンバスを表示(フェードイン開始)
        m_canvas.SetActive(true);
        // The fading flag stops Update from handling input until _ShowEnd runs.
        m_nowFading = true;
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true).OnComplete(_ShowEnd);

        IsShowing = true;
        // The first SelectItem or ChangeValue after showing consumes this flag and plays no cursor
        // sound.
        m_skipCursorSeFlag = true;

        // 自身を有効化
        enabled = true;
    }

    /// <summary>
    /// 表示終了
    /// </summary>
    private void _ShowEnd()
    {
        // Clearing both flags here enables value changes and input only once the fade-in is
        // complete.
        m_isInit = false;
        m_nowFading = false;

        // 子供の先頭にフォーカス
        EventSystem.current.SetSelectedGameObject(m_items[0].GetSelectable().gameObject);

        // まだチュートリアルを表示していなければ
        if (!SystemData.Instance!.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID])
        {
            // チュートリアル表示フラグを設定
            SystemData.Instance.m_switches[TUTORIAL_DETAIL_SYSTEM_SWITCH_ID] = true;
            // The switch is set first and marked dirty, so it is saved in _HideEnd even if no item
            // changes.
            TemporaryData.Instance!.m_isUpdateSystemData = true;
            // Focus is cleared again, and the next Update opens the tutorial.
            m_reserveTutorial = true;
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// 非表示
    /// </summary>
    private void _Hide()
    {
        // カンバスを非表示(フェードアウト開始)
        m_nowFading = true;
        // Update stays active during the fade-out, but the fading flag blocks its input handling.
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }

    /// <summary>
    /// 非表示終了
    /// </summary>
    private void _HideEnd()
    {
        // 戻す
        _ChangeMagicaClothUpdateMode(false);
        // Undoes the unscaled physics setting made in Show.
        MagicaPhysicsManager.Instance.IsEnableUnscaledUpdate = false;

        // BonusContentsオンのEnemyが存在しないかチェック
        var enemyAll = ObjectExtension.GetComponentsInActiveScene<EnemyBonusContentsManager>(true);
        foreach (EnemyBonusContentsManager enemy in enemyAll)
        {
            // 自分以外
            if (enemy != m_enemyManager)
            {
                enemy.UpdateBonusContents();

                // ガード状態であれば
                AIEnemy aiEnemy = enemy.GetComponent<AIEnemy>();
                // Enemies whose current state is the HIDE state are reset after the refresh.
                if (aiEnemy && aiEnemy.m_fsmBehavior!.GetCurrentState() == aiEnemy.m_states[(int)AIEnemy.EState.HIDE])
                {
                    enemy.ResetBonusContents();
                }

                // ガード状態であれば
                AIEnemyBoss aiEnemyBoss = enemy.GetComponent<AIEnemyBoss>();
                if (aiEnemyBoss && aiEnemyBoss.m_fsmBehavior!.GetCurrentState() == aiEnemyBoss.m_states[(int)AIEnemyBoss.EState.HIDE])
                {
                    enemy.ResetBonusContents();
                }
            }
        }

        // 元に戻す
        TransformHelper.SetLocalPositionX(m_baseObj, 0.0f);
        // Init then clears all flags and disables this component.
        m_renderObj.SetActive(false);
        Init();

        // システムデータ更新する
        if (TemporaryData.Instance!.m_isUpdateSystemData)
        {
            // Saves only when a value or the tutorial switch changed while the screen was open.
            UISaveIcon.Instance.ShowSavingIcon();
            SystemData.Instance!.SaveSystemData();
        }
    }

    /// <summary>
    /// 項目を更新
    /// </summary>
    private void _UpdateItems()
    {
        // システムデータをUIに反映
        foreach (UIPartsBonusContentsItem item in m_items)
        {
            // Each item reads the variable at its own ID, so items must have distinct IDs to avoid
            // sharing a value.
            item.SetValue(SystemData.Instance!.m_variables[item.GetSystemVariableId()]);
        }
    }

    /// <summary>
    /// 項目を選択
    /// </summary>
    /// <param name="selectItem">項目</param>
    public void SelectItem(UIPartsBonusContentsItem selectItem)
    {
        // カーソルのSEをスキップするフラグが立っていないものは、カーソルSEをならす
        if (m_skipCursorSeFlag)
        {
            // After the silent first selection, a sound plays only when the selection moves to a
            // different item.
            m_skipCursorSeFlag = false;
        }
        else if (selectItem != m_currentItem)
        {
            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        }

        // 選択した項目以外は選択解除
        foreach (UIPartsBonusContentsItem item in m_items)
        {
            // Keeps a single selection: every other item is deselected, and only the chosen one
            // becomes current.
            if (item == selectItem)
            {
                m_currentItem = selectItem;
            }
            else
            {
                item.Deselect();
            }
        }
    }

    /// <summary>
    /// 値を変更
    /// </summary>
    /// <param name="item">項目</param>
    public void ChangeValue(UIPartsBonusContentsItem item)
    {
        // Calls arriving during setup or the fade-in are dropped entirely.
        if (m_isInit)
        {
            return;
        }

        // カーソルのSEをスキップするフラグが立っていないものは、カーソルSEをならす
        if (m_skipCursorSeFlag)
        {
            m_skipCursorSeFlag = false;
        }
        else
        {
            AudioManager.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);
        }

        // システムデータを更新したかフラグ(更新時のみ)
        if (SystemData.Instance!.m_variables[item.GetSystemVariableId()] != item.GetValue())
        {
            // Data is written and the model refreshed only when the value really differs, so the
            // save flag is not set by no-op changes.
            TemporaryData.Instance!.m_isUpdateSystemData = true;

            // システムを更新する
            SystemData.Instance.m_variables[item.GetSystemVariableId()] = item.GetValue();

            // 着せ替えを更新
            if (m_enemyManager)
            {
                m_enemyManager.UpdateBonusContents();
            }
        }
    }

    /// <summary>
    /// MagicaClothの更新を変更
    /// </summary>
    /// <param name="isStop">停止するか</param>
    private void _ChangeMagicaClothUpdateMode(bool isStop)
    {
        // Inactive objects are included; cloth tagged MenuCloth is never touched, so the preview
        // model keeps its normal updates.
        var allMagicaCloth = ObjectExtension.GetComponentsInActiveScene<BaseCloth>(true);
        foreach (BaseCloth baseCloth in allMagicaCloth)
        {
            if (!baseCloth.gameObject.CompareTag("MenuCloth"))
            {
                // Stopping switches the cloth to UnityPhysics mode, and restoring sets Normal.
                if (isStop)
                {
                    baseCloth.SetUpdateMode(PhysicsTeam.TeamUpdateMode.UnityPhysics);
                }
                else
                {
                    baseCloth.SetUpdateMode(PhysicsTeam.TeamUpdateMode.Normal);
                }
            }
        }
    }

    /// <summary>
    /// 項目が有効か
    /// </summary>
    /// <param name="type">項目(タイプ)</param>
    public bool IsEnabledType(BonusContentsItemType type)
    {
        // With no items, or no item listing the type, the result is true.
        foreach (UIPartsBonusContentsItem item in m_items)
        {
            foreach (BonusContentsItemType disableItemType in item.GetDisableItemTypes())
            {
                if (type == disableItemType)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// レンダー用オブジェクトのアクティブ設定
    /// </summary>
    /// <param name="enabled">有効か</param>
    public void SetActiveRenderObject(bool enabled)
    {
        // Lets other screens show or hide the preview without going through Show.
        m_renderObj.SetActive(enabled);
    }

    /// <summary>
    /// 敵の位置と回転を設定
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="rot">回転</param>
    public void SetEnemyPositionAndRotation(Vector3 pos, Vector3 rot)
    {
        // The rotation is given as Euler angles in degrees.
        m_enemyParentTransform.localPosition = pos;
        m_enemyParentTransform.localRotation = Quaternion.Euler(rot);
    }

    /// <summary>
    /// 敵の着せ替えをショップで更新
    /// </summary>
    /// <param name="partsId">パーツID</param>
    /// <param name="id">描画ID</param>
    /// <param name="disableTypes">無効化項目の配列</param>
    public void UpdateBonusContentsOnShop(int[] partsId, int[] id, BonusContentsItemType[] disableTypes)
    {
        // Forwards the shop's parts data straight to the model's manager.
        m_enemyManager.UpdateBonusContentsOnShop(partsId, id, disableTypes);
    }

    /// <summary>
    /// 敵の初期位置を取得
    /// </summary>
    public Vector3 GetEnemyInitPosition()
    {
        // The zoomed-out position is also where Init and a camera reset place the model.
        return m_enemyPosZoomOut;
    }
}
