/*
 * Holds runtime-only game state that this class never writes to disk: per-category input lock
 * counters, pause, menu and event flags, cached references to the player, cameras, audio listener
 * and enemies, and per-play values. Locks are reference counts, so each SetControlLock must be
 * matched by a ResetControlLock, and a category is usable only while its count is zero. This lets
 * several callers lock the same input without releasing each other's lock. ResetTemporaryData
 * clears most of this state and, if m_isUpdateSystemData is set, triggers a SystemData save, which
 * clears that flag. Update finds the audio listener again when it is lost and applies the cursor
 * state every frame.
 */
using UnityEngine;
using Cinemachine;

public class TemporaryData : SingletonMonoBehaviour<TemporaryData>
{
    /// <summary>
    /// Each value maps to one counter in SetControlLock and ResetControlLock. Neither switch has a
    /// default case, so a new value without matching cases is silently ignored.
    /// </summary>
    public enum ControlLockType
    {
        PLAYER = 0,
        CAMERA,
        RUN,
        CROUCH,
        MOVE,
        LIGHT_ITEM,
        PAUSE_MENU
    }

    public enum ConfirmStatus
    {
        NONE = 0,
        SHOW,
        NO,
        YES,
        OK
    }

    /// <summary>
    /// Raised by SetControlLock, lowered by ResetControlLock and clamped at zero;
    /// IsPlayerControllable is true only at zero. The other counters below follow the same rule.
    /// </summary>
    [Header("プレイヤー操作禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_playerControlLockCount;

    [Header("カメラ操作禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_cameraControlLockCount;

    [Header("走り操作禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_runControlLockCount;

    [Header("しゃがみ操作禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_crouchControlLockCount;

    [Header("移動操作禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_moveControlLockCount;

    [Header("明かりアイテム禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_lightItemControlLockCount;

    [Header("ポーズメニュー禁止カウント")]
    [SerializeField, ReadOnly]
    private int m_pauseMenuControlLockCount;


    [Space]
    [Header("ポーズ中")]
    [ReadOnly]
    public bool m_isPause = false;

    [Header("メニュー表示中")]
    [ReadOnly]
    public bool m_isMenu = false;

    [Header("イベント中")]
    [ReadOnly]
    public bool m_isEvent = false;

    /// <summary>
    /// ResetTemporaryData does not touch this flag, the blackout flag, m_isClearEndingId or
    /// m_isClearReturnToTitle, so they survive a reset.
    /// </summary>
    [Header("シーン切り替え中")]
    [ReadOnly]
    public bool m_isChangeScene = false;

    [Header("シーン切り替え暗転中")]
    [ReadOnly]
    public bool m_isChangeSceneBlackOut = false;

    [Header("クリア時のエンディングID")]
    [ReadOnly]
    public int m_isClearEndingId = 0;

    [Header("クリア時のタイトル遷移中")]
    [ReadOnly]
    public bool m_isClearReturnToTitle = false;


    [Space]
    [Header("マウスカーソル表示中")]
    [ReadOnly]
    public bool m_isShowMouseCursor = false;

    [Header("確認ウィンドウの状態")]
    [ReadOnly]
    public ConfirmStatus m_confirmStatus = ConfirmStatus.NONE;

    [Header("ゲームオーバー画面で音声フェードアウトした")]
    [ReadOnly]
    public bool m_gameOverAudioFadeOutFlag = false;


    [Space]
    [Header("プレイヤーコントローラ")]
    [ReadOnly]
    public PlayerControl m_playerControl = null;

    [Header("メインカメラ")]
    [ReadOnly]
    public MainCameraControl m_mainCameraControl = null;

    [Header("メインカメラブレイン")]
    [ReadOnly]
    public CinemachineBrain m_mainCameraBrain = null;

    [Header("メインカメラ状態")]
    [ReadOnly]
    public MainCameraStatus m_mainCameraStatus = null;

    [Header("表示中のカメラ")]
    [ReadOnly]
    public Camera m_primaryCamera = null;

    [Header("オーディオリスナー")]
    [ReadOnly]
    public AudioListener m_audioListener = null;

    [Header("オーディオリスナー仮想位置")]
    [ReadOnly]
    public Transform m_audioListenerVirtualTransform = null;


    [Space]
    [Header("敵トランスフォーム")]
    [ReadOnly]
    public Transform m_enemyTransform = null;

    [Header("敵AI")]
    [ReadOnly]
    public AIEnemy m_aiEnemy = null;

    [Header("ボス敵AI")]
    [ReadOnly]
    public AIEnemyBoss m_aiEnemyBoss = null;


    /// <summary>
    /// -1 means no choice; ResetTemporaryData restores it.
    /// </summary>
    [Space]
    [Header("選択肢のID")]
    [ReadOnly]
    public int m_selectChoiceIndex = -1;

    [Header("使用アイテムのID")]
    [ReadOnly]
    public int m_useItemIndex = -1;


    /// <summary>
    /// ResetTemporaryData restores -100.
    /// </summary>
    [Header("リトライ時の再開セーブID")]
    [ReadOnly]
    public int m_retrySaveId = -100;


    /// <summary>
    /// Set by other code when system data changes. SaveSystemData clears it, and ResetTemporaryData
    /// saves only while it is true.
    /// </summary>
    [Space]
    [Header("システムデータに更新有り")]
    [ReadOnly]
    public bool m_isUpdateSystemData = false;

    [Header("難易度変更予約")]
    [ReadOnly]
    public bool m_reserveChangeDifficulty = false;

    /// <summary>
    /// Both hide counters return to zero on ResetTemporaryData.
    /// </summary>
    [Header("隠れ回避の成功回数")]
    [ReadOnly]
    public int m_hideSuccessCount = 0;

    [Header("隠れ回避の失敗回数")]
    [ReadOnly]
    public int m_hideFailCount = 0;


    /// <summary>
    /// Found once by tag and kept across resets, since ResetTemporaryData searches only while it is
    /// null.
    /// </summary>
    [Space]
    [Header("SteamWorksオブジェクト")]
    [ReadOnly]
    public GameObject m_steamWorksObj = null;


    /*
     * 初期化.
     */
    public void Init()
    {
        ResetTemporaryData();
    }

    /*
     * オーディオリスナーとマウスカーソルの状態を更新する.
     */
    private void Update()
    {
        // オーディオリスナーが無い場合は取得する.
        if(!m_audioListener)
        {
            // A tagged object takes priority over the main camera. If neither supplies a listener,
            // the field stays null and the search repeats next frame.
            GameObject obj = GameObject.FindWithTag("AudioListener");
            if(obj)
            {
                m_audioListener = obj.GetComponent<AudioListener>();
            }
            else
            {
                m_audioListener = Camera.main.GetComponent<AudioListener>();
            }
        }
        
        // カーソル表示時に強制ポインタ表示.
        if (m_isShowMouseCursor)
        {
            // With mouse and keyboard the cursor is confined and shown. With any other controller
            // it stays locked and hidden, even while the flag asks for a cursor.
            if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() == NsInputManager.ControllerKind.MOUSE_KEYBOARD)
            {
                Cursor.lockState = CursorLockMode.Confined;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
    }

    /*
     * 一時データを初期化する.
     */
    public void ResetTemporaryData()
    {
        ResetAllControlLock();
        m_isPause = false;
        m_isMenu = false;
        m_isEvent = false;
        // Hiding also locks and hides the system cursor right away, instead of waiting for Update.
        ShowMouseCursor(false);
        m_selectChoiceIndex = -1;
        m_useItemIndex = -1;
        m_confirmStatus = ConfirmStatus.NONE;
        m_retrySaveId = -100;
        m_gameOverAudioFadeOutFlag = false;
        m_playerControl = null;
        m_mainCameraControl = null;
        m_mainCameraBrain = null;
        m_mainCameraStatus = null;
        m_primaryCamera = null;
        m_audioListener = null;
        m_audioListenerVirtualTransform = null;
        m_enemyTransform = null;
        m_aiEnemy = null;
        m_aiEnemyBoss = null;

        // システムデータの更新がある場合は保存する.
        if(m_isUpdateSystemData)
        {
            // The references are cleared before saving. SaveSystemData clears
            // m_isUpdateSystemData, so a later reset does not save again.
            SingletonMonoBehaviour<UISaveIcon>.Instance.ShowSavingIcon();
            SingletonMonoBehaviour<SystemData>.Instance.SaveSystemData();
        }

        m_reserveChangeDifficulty = false;
        m_hideSuccessCount = 0;
        m_hideFailCount = 0;

        if (!m_steamWorksObj)
        {
            m_steamWorksObj = GameObject.FindWithTag("SteamWorks");
        }
    }

    /*
     * マウスカーソル表示状態を操作する.
     */
    public void ShowMouseCursor(bool show)
    {
        // Showing only sets the flag; Update applies the lock mode and visibility for the current
        // controller on the next frame. Hiding applies at once.
        if (show)
        {
            m_isShowMouseCursor = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            m_isShowMouseCursor = false;
        }
    }

    /*
     * 指定したロック対象のロックカウントを加算する.
     */
    public void SetControlLock(ControlLockType lockType)
    {
        switch(lockType)
        {
            case ControlLockType.PLAYER:
                m_playerControlLockCount++;
                break;
            case ControlLockType.CAMERA:
                m_cameraControlLockCount++;
                break;
            case ControlLockType.RUN:
                m_runControlLockCount++;
                break;
            case ControlLockType.CROUCH:
                m_crouchControlLockCount++;
                break;
            case ControlLockType.MOVE:
                m_moveControlLockCount++;
                break;
            case ControlLockType.LIGHT_ITEM:
                m_lightItemControlLockCount++;
                break;
            case ControlLockType.PAUSE_MENU:
                m_pauseMenuControlLockCount++;
                break;
        }
    }

    /*
     * 指定したロック対象のロックカウントを解除する.
     */
    public void ResetControlLock(ControlLockType lockType)
    {
        // Each decrement is clamped at zero with a warning, so an extra release cannot push a
        // count negative. For example, at count 1, two resets give 0, then -1, which is clamped
        // back to 0 and logged.
        switch (lockType)
        {
            case ControlLockType.PLAYER:
                m_playerControlLockCount--;
                if(m_playerControlLockCount < 0)
                {
                    m_playerControlLockCount = 0;
                    Debug.LogWarning("プレイヤー操作許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.CAMERA:
                m_cameraControlLockCount--;
                if (m_cameraControlLockCount < 0)
                {
                    m_cameraControlLockCount = 0;
                    Debug.LogWarning("カメラ操作許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.RUN:
                m_runControlLockCount--;
                if (m_runControlLockCount < 0)
                {
                    m_runControlLockCount = 0;
                    Debug.LogWarning("走り操作許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.CROUCH:
                m_crouchControlLockCount--;
                if (m_crouchControlLockCount < 0)
                {
                    m_crouchControlLockCount = 0;
                    Debug.LogWarning("しゃがみ操作許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.MOVE:
                m_moveControlLockCount--;
                if (m_moveControlLockCount < 0)
                {
                    m_moveControlLockCount = 0;
                    Debug.LogWarning("移動操作許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.LIGHT_ITEM:
                m_lightItemControlLockCount--;
                if (m_lightItemControlLockCount < 0)
                {
                    m_lightItemControlLockCount = 0;
                    Debug.LogWarning("明かりアイテム許可カウンタが負になりました. (0に復元)");
                }
                break;
            case ControlLockType.PAUSE_MENU:
                m_pauseMenuControlLockCount--;
                if (m_pauseMenuControlLockCount < 0)
                {
                    m_pauseMenuControlLockCount = 0;
                    Debug.LogWarning("ポーズメニュー許可カウンタが負になりました. (0に復元)");
                }
                break;
        }
    }

    /*
     * すべてのロックカウントを全解除する.
     */
    public void ResetAllControlLock()
    {
        // Clears every lock at once, whoever still holds it; later releases from those holders
        // then hit the zero clamp.
        m_playerControlLockCount = 0;
        m_cameraControlLockCount = 0;
        m_runControlLockCount = 0;
        m_crouchControlLockCount = 0;
        m_moveControlLockCount = 0;
        m_lightItemControlLockCount = 0;
        m_pauseMenuControlLockCount = 0;
    }


    /*
     * プレイヤー情報が操作可能かどうかを取得する.
     */
    public bool IsPlayerControllable()
    {
        // Any positive count blocks, so with two holders both must release before control returns.
        // The other checks below work the same way.
        if(m_playerControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * カメラ情報が操作可能かどうかを取得する.
     */
    public bool IsCameraControllable()
    {
        if (m_cameraControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * プレイヤーが走れるかどうかを取得する.
     */
    public bool IsCanRun()
    {
        if (m_runControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * プレイヤーがしゃがめるかどうかを取得する.
     */
    public bool IsCanCrouch()
    {
        if (m_crouchControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * プレイヤーが移動できるかどうかを取得する.
     */
    public bool IsCanMove()
    {
        if (m_moveControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * プレイヤーが明かりアイテムを使えるかどうかを取得する.
     */
    public bool IsCanLightItem()
    {
        if (m_lightItemControlLockCount == 0)
        {
            return true;
        }
        return false;
    }

    /*
     * プレイヤーがポーズメニューを開けるかどうかを取得する.
     */
    public bool IsCanPauseMenu()
    {
        if (m_pauseMenuControlLockCount == 0)
        {
            return true;
        }
        return false;
    }
}
