/*
 * Shows a full-screen area map with a player marker that the user can pan, zoom and step through
 * floors. ShowMap opens it during play: it locks player, camera and pause-menu control, pauses
 * sound, changes the time scale, blurs the scene and fades in. The cancel button leads through
 * HideMap to _HideEnd, which undoes these steps. ShowMapFromMenu picks the map from the active
 * scene, shows it at once, and is closed by HideMapFromMenu or EndMapFromMenu. Both paths build
 * the same children under m_mapImage: text objects first and the marker last, the order
 * _UpdateMapImage relies on and _Reset destroys.
 */
using DataTable;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIMap : SingletonMonoBehaviour<UIMap>
{
    #region クラス

    /// <summary>
    /// Per-area settings; from the menu a map is offered only when the active scene name equals
    /// m_mapSceneName and switch m_enableSwitchId is on.
    /// </summary>
    [System.Serializable]
    public class MapData
    {
        /// <summary>
        /// One sprite per floor, indexed by m_floorId; two or more enable floor switching.
        /// </summary>
        public Sprite[] m_mapImages;
        /// <summary>
        /// Instantiated in this order under the map image; the one at index t is shown only while
        /// floor t is displayed.
        /// </summary>
        public GameObject[] m_mapTexts;
        public string m_mapSceneName;
        public int m_enableSwitchId;
        /// <summary>
        /// Key is a floor index and Value a PlayerData switch index; the last entry whose switch is
        /// on decides the player's floor.
        /// </summary>
        public System.Collections.Generic.List<KeyAndValue> m_changeFloorSwitches;
        /// <summary>
        /// Anchored-position corners on the map image that the scene rectangle is mapped onto.
        /// </summary>
        public Vector2 m_leftBottomMapPos;
        public Vector2 m_rightUpperMapPos;
        /// <summary>
        /// World corners of the area, where x is world x and y is world z, so the marker follows
        /// the player's horizontal position only.
        /// </summary>
        public Vector2 m_leftBottomScenePos;
        public Vector2 m_rightUpperScenePos;
    }

    #endregion

    #region 変数

    [Header("カンバス"), SerializeField]
    private GameObject m_canvas;

    [Header("カンバスグループ"), SerializeField]
    private CanvasGroup m_canvasGroup;

    //==========================================

    [Header("黒背景"), SerializeField]
    private GameObject m_backGround;

    [Header("ヘルプ黒背景"), SerializeField]
    private GameObject m_helpBackGround;

    [Header("ヘルプ表示【階層を切替】"), SerializeField]
    private GameObject[] m_floorButton;

    [Header("マップ画像オブジェクト"), SerializeField]
    private Image m_mapImage;

    //==========================================

    [Header("マップ表示SE"), SerializeField]
    private AudioPlayData m_openAudioPlayData;

    //==========================================

    [Header("フェード時間"), SerializeField]
    private float m_fadeTime;

    /// <summary>
    /// x is the smallest and y the largest scale; the map opens at x and zoom is clamped to this
    /// range.
    /// </summary>
    [Header("スケール範囲"), SerializeField]
    private Vector2 m_scaleRange;

    /// <summary>
    /// Multiplied by the zoom factor t in Update to give the largest pivot offset from 0.5.
    /// </summary>
    [Header("ピボット移動幅(X)"), SerializeField]
    private float m_pivotMaxDistX;

    [Header("ピボット移動幅(Y)"), SerializeField]
    private float m_pivotMaxDistY;

    /// <summary>
    /// Pivot units per unscaled second on each axis.
    /// </summary>
    [Header("移動速度"), SerializeField]
    private Vector2 m_moveSpeed;

    [Header("拡大速度(マウス)"), SerializeField]
    private float m_zoomSpeedMouse;

    [Header("拡大速度(コントローラー)"), SerializeField]
    private float m_zoomSpeedJoystick;

    /// <summary>
    /// Multiplied by the frame delta to form the scale Lerp factor; higher values reach the target
    /// sooner.
    /// </summary>
    [Header("拡大スムース値"), SerializeField]
    private float m_zoomSmoothness;

    [Header("現在地マーカープレハブ"), SerializeField]
    private GameObject m_currentMarkerPrefab;

    [Header("マップデータ"), SerializeField]
    private MapData[] m_mapDatas;

    //==========================================

    private bool m_nowFading;

    /// <summary>
    /// Set only by ShowMapFromMenu; while true the cancel button is ignored and the menu decides
    /// when the map closes.
    /// </summary>
    private bool m_isFromMenu;

    private int m_mapId;

    private int m_floorId;

    /// <summary>
    /// Floor where the marker belongs; differs from m_floorId once the user cycles floors.
    /// </summary>
    private int m_playerFloorId;

    /// <summary>
    /// Target scale that the image's actual scale eases toward each frame.
    /// </summary>
    private float m_nowScale;

    //==========================================

    public bool IsShowing { get; private set; }

    #endregion

    private void Start()
    {
        //初期化
        _Reset();
        // Disabled until a show method enables it, so Update does not run while hidden.
        this.enabled = false;
    }

    /// <summary>
    /// Unscaled delta and SetUpdate(true) tweens keep the map working while ShowMap has the time
    /// scale changed.
    /// </summary>
    private void Update()
    {
        //表示中
        if (IsShowing == true && m_nowFading == false)
        {
            //デルタ時間
            float delta = Time.unscaledDeltaTime;

            //【移動】
            //===============================================================================
            Vector2 v = SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis2D("UIHorizontal", "UIVertical");
            if (Mathf.Approximately(v.sqrMagnitude, 0.0f) == false)
            {
                // With anchoredPosition pinned at zero, moving the pivot slides a different point
                // of the image onto the anchor; the product is per axis.
                m_mapImage.rectTransform.pivot += v * m_moveSpeed * delta;
            }

            //【拡大】
            //===============================================================================
            float zoom = SingletonMonoBehaviour<NsInputManager>.Instance.GetAxis("UIZoom");
            if (Mathf.Approximately(zoom, 0.0f) == false)
            {
                float speed = 1.0f;
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetControllerKind() ==
                    NsInputManager.ControllerKind.MOUSE_KEYBOARD)
                {
                    speed = m_zoomSpeedMouse;
                }
                else
                {
                    speed = m_zoomSpeedJoystick;
                }
                // The target comes from the current scale, not the old target: scale 1.2 with zoom
                // 0.1 and speed 4 gives 1.6, then clamped to m_scaleRange.
                m_nowScale = Mathf.Clamp(m_mapImage.rectTransform.localScale.x + zoom * speed, m_scaleRange.x, m_scaleRange.y);
            }
            // Runs every frame even without input; with smoothness 10 at 60 fps about a sixth of
            // the remaining gap closes per frame.
            m_mapImage.rectTransform.localScale = Vector3.Lerp(
                m_mapImage.rectTransform.localScale, Vector3.one * m_nowScale, m_zoomSmoothness * delta);

            //【調整】
            //===============================================================================
            float t = m_mapImage.rectTransform.localScale.x.Percentile(m_scaleRange.x, m_scaleRange.y);
            // The pivot band is 0.5 ± maxDist × t: with m_pivotMaxDistX 0.4 and t 0.5, x stays
            // within 0.3 to 0.7, and at t 0 panning has no effect.
            m_mapImage.rectTransform.pivot = new Vector2(
                Mathf.Clamp(m_mapImage.rectTransform.pivot.x, 0.5f - m_pivotMaxDistX * t, 0.5f + m_pivotMaxDistX * t),
                Mathf.Clamp(m_mapImage.rectTransform.pivot.y, 0.5f - m_pivotMaxDistY * t, 0.5f + m_pivotMaxDistY * t));
            m_mapImage.rectTransform.anchoredPosition = Vector2.zero;

            //【階層切り替え】
            //===============================================================================
            if (m_mapDatas[m_mapId].m_mapImages.Length >= 2)
            {
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UIApply") == true)
                {
                    //カーソルSE再生
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cursor);

                    //階層切り替え
                    m_floorId++;
                    // Wraps around, so three floors cycle 0, 1, 2, 0.
                    if (m_floorId >= m_mapDatas[m_mapId].m_mapImages.Length)
                    {
                        m_floorId = 0;
                    }

                    //更新
                    _UpdateMapImage(m_mapId, m_floorId);
                    // Returning skips the cancel check for this frame.
                    return;
                }
            }

            //【解除】
            //===============================================================================
            if (m_isFromMenu == false)
            {
                if (SingletonMonoBehaviour<NsInputManager>.Instance.GetButtonDown("UICancel") == true)
                {
                    //キャンセルSE再生
                    SingletonMonoBehaviour<AudioManager>.Instance.PlayPresetSe(AudioManager.PresetSeType.Cancel);

                    //解除
                    HideMap();
                }
            }
        }
    }

    /// <summary>
    /// Returns the view to its closed state: hidden, centred, at minimum scale, with no text or
    /// marker children.
    /// </summary>
    private void _Reset()
    {
        //値リセット
        m_canvasGroup.alpha = 0.0f;

        //オブジェクト状態
        m_backGround.SetActive(false);
        m_helpBackGround.SetActive(false);

        //値リセット
        m_mapImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
        m_mapImage.rectTransform.localScale = Vector3.one * m_scaleRange.x;

        //オブジェクト全消去
        foreach (Transform child in m_mapImage.transform)
        {
            // Destroy takes effect at the end of the frame, so these children still count until
            // then.
            Destroy(child.gameObject);
        }

        //状態リセット
        foreach (GameObject go in m_floorButton)
        {
            go.SetActive(false);
        }
        m_canvas.SetActive(false);
    }

    /// <summary>
    /// mapId is stored without a range check, so it must index m_mapDatas.
    /// </summary>
    public void ShowMap(int mapId)
    {
        //制御ロック【操作】
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);

        //制御ロック【カメラ】
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);

        //制御ロック【ポーズメニュー】
        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        //音楽SEをポーズ
        SingletonMonoBehaviour<AudioManager>.Instance.PauseAllSeAndVoice();

        //時間操作
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(0.0f, 0.0f);

        //マップID記録
        m_mapId = mapId;

        //現在のフロアを初期化
        m_floorId = 0;
        m_playerFloorId = 0;
        m_nowScale = m_scaleRange.x;

        //オブジェクト状態
        m_backGround.SetActive(true);
        m_helpBackGround.SetActive(true);

        //マップ上テキスト生成
        for (int t = 0; t < m_mapDatas[m_mapId].m_mapTexts.Length; t++)
        {
            // Creating texts before the marker makes text t child t and the marker the last child.
            Instantiate(m_mapDatas[m_mapId].m_mapTexts[t], m_mapImage.transform).SetActive(false);
        }

        //マップ指定及びスイッチ
        //===========================================================================================
        foreach (KeyAndValue kav in m_mapDatas[m_mapId].m_changeFloorSwitches)
        {
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[kav.Value] == true)
            {
                // There is no break, so a later entry with its switch on overrides an earlier one.
                m_floorId = kav.Key;
                m_playerFloorId = m_floorId;
            }
        }

        //現在地マーカー生成
        //===========================================================================================
        RectTransform currentPos =
            Instantiate(m_currentMarkerPrefab, m_mapImage.transform).GetComponent<RectTransform>();

        //探索マップの左端から右端
        float xRatio =
            (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.transform.position.x - m_mapDatas[mapId].m_leftBottomScenePos.x) /
                (m_mapDatas[mapId].m_rightUpperScenePos.x - m_mapDatas[mapId].m_leftBottomScenePos.x);

        //探索マップの下端から上端
        float zRatio =
            (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.transform.position.z - m_mapDatas[mapId].m_leftBottomScenePos.y) /
                (m_mapDatas[mapId].m_rightUpperScenePos.y - m_mapDatas[mapId].m_leftBottomScenePos.y);

        //マップサイズ
        float xSize = m_mapDatas[mapId].m_rightUpperMapPos.x - m_mapDatas[mapId].m_leftBottomMapPos.x;
        // Scene x from -50 to 50 with the player at 25 gives xRatio 0.75, and map x from -200 to
        // 200 then puts the marker at 100; the ratios are not clamped.
        float ySize = m_mapDatas[mapId].m_rightUpperMapPos.y - m_mapDatas[mapId].m_leftBottomMapPos.y;

        //マーカー位置
        currentPos.anchoredPosition =
            new Vector2(m_mapDatas[mapId].m_leftBottomMapPos.x + xSize * xRatio,
                        m_mapDatas[mapId].m_leftBottomMapPos.y + ySize * zRatio);

        //方向回転
        if (Camera.main)
        {
            // Camera yaw 90 gives a z rotation of 90; without a main camera the prefab's rotation
            // is kept.
            currentPos.localRotation = Quaternion.Euler(0.0f, 0.0f,
                Camera.main.transform.rotation.eulerAngles.y * -1.0f + 180.0f);
        }

        //画像更新
        _UpdateMapImage(m_mapId, m_floorId);

        //表示と非表示
        if (m_mapDatas[m_mapId].m_mapImages.Length >= 2)
        {
            foreach (GameObject go in m_floorButton)
            {
                go.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject go in m_floorButton)
            {
                go.SetActive(false);
            }
        }

        //開く音を再生
        SingletonMonoBehaviour<AudioManager>.Instance
            .PlaySe(m_openAudioPlayData.clip, m_openAudioPlayData.volume, m_openAudioPlayData.pitch);

        //オブジェクト状態
        m_canvas.SetActive(true);

        //表示中の状態に
        m_nowFading = true;
        // m_nowFading blocks input in Update until the canvas fade below completes; the other UI
        // fades in half the map's fade time.
        SingletonMonoBehaviour<VolumeController>.Instance.SetBlur(4.0f, m_fadeTime, Ease.Linear, true);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(false, m_fadeTime * 0.5f);
        m_canvasGroup.DOFade(1.0f, m_fadeTime).SetUpdate(true).OnComplete(() =>
        {
            m_nowFading = false;
        });
        // Set before the fade ends, so callers see the map as showing at once.
        IsShowing = true;
        this.enabled = true;
    }

    /// <summary>
    /// Returns false and changes nothing when no map is enabled for the active scene; otherwise it
    /// shows the map opaque at once, without locks, pausing, time change or blur.
    /// </summary>
    public bool ShowMapFromMenu()
    {
        //有効なマップを調べる
        int mapId = _CheckEnableMap();
        if (mapId < 0)
        {
            //ありませんでした
            return false;
        }

        //メニューからの要求
        m_isFromMenu = true;

        //マップID記録
        m_mapId = mapId;

        //現在のフロアを初期化
        m_floorId = 0;
        m_playerFloorId = 0;
        m_nowScale = m_scaleRange.x;

        //オブジェクト状態
        m_backGround.SetActive(false);
        m_helpBackGround.SetActive(false);

        //マップ上テキスト生成
        for (int t = 0; t < m_mapDatas[m_mapId].m_mapTexts.Length; t++)
        {
            Instantiate(m_mapDatas[m_mapId].m_mapTexts[t], m_mapImage.transform).SetActive(false);
        }

        //マップ指定及びスイッチ
        //===========================================================================================
        foreach (KeyAndValue kav in m_mapDatas[m_mapId].m_changeFloorSwitches)
        {
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[kav.Value] == true)
            {
                m_floorId = kav.Key;
                m_playerFloorId = m_floorId;
            }
        }

        //現在地マーカー生成
        //===========================================================================================
        RectTransform currentPos =
            Instantiate(m_currentMarkerPrefab, m_mapImage.transform).GetComponent<RectTransform>();

        //探索マップの左端から右端
        float xRatio =
            (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.transform.position.x - m_mapDatas[mapId].m_leftBottomScenePos.x) /
                (m_mapDatas[mapId].m_rightUpperScenePos.x - m_mapDatas[mapId].m_leftBottomScenePos.x);

        //探索マップの下端から上端
        float zRatio =
            (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.transform.position.z - m_mapDatas[mapId].m_leftBottomScenePos.y) /
                (m_mapDatas[mapId].m_rightUpperScenePos.y - m_mapDatas[mapId].m_leftBottomScenePos.y);

        //マップサイズ
        float xSize = m_mapDatas[mapId].m_rightUpperMapPos.x - m_mapDatas[mapId].m_leftBottomMapPos.x;
        float ySize = m_mapDatas[mapId].m_rightUpperMapPos.y - m_mapDatas[mapId].m_leftBottomMapPos.y;

        //マーカー位置
        currentPos.anchoredPosition =
            new Vector2(m_mapDatas[mapId].m_leftBottomMapPos.x + xSize * xRatio,
                        m_mapDatas[mapId].m_leftBottomMapPos.y + ySize * zRatio);

        //方向回転
        if (Camera.main)
        {
            currentPos.localRotation = Quaternion.Euler(0.0f, 0.0f,
                Camera.main.transform.rotation.eulerAngles.y * -1.0f + 180.0f);
        }

        //画像更新
        _UpdateMapImage(m_mapId, m_floorId);

        //表示と非表示
        if (m_mapDatas[m_mapId].m_mapImages.Length >= 2)
        {
            foreach (GameObject go in m_floorButton)
            {
                go.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject go in m_floorButton)
            {
                go.SetActive(false);
            }
        }

        //オブジェクト状態
        m_canvas.SetActive(true);

        //データ更新
        m_canvasGroup.alpha = 1.0f;
        // m_nowFading is left as it was; BeginMenuFade can follow to fade in from zero.
        IsShowing = true;
        this.enabled = true;

        return true;
    }

    /// <summary>
    /// Blocks map input, fades out over the menu's duration, then calls EndMapFromMenu.
    /// </summary>
    public void HideMapFromMenu(float fadeTime)
    {
        m_nowFading = true;
        m_canvasGroup.DOFade(0.0f, fadeTime).SetUpdate(true).OnComplete(EndMapFromMenu);
    }

    /// <summary>
    /// Clears the view and the menu flag without touching locks, sound or time, which the menu path
    /// never changes.
    /// </summary>
    public void EndMapFromMenu()
    {
        //初期化
        _Reset();
        m_nowFading = false;
        IsShowing = false;
        m_isFromMenu = false;
        this.enabled = false;
    }

    /// <summary>
    /// Blur and the other UI come back while the canvas fades; the locks are released only in
    /// _HideEnd, after the fade.
    /// </summary>
    public void HideMap()
    {
        //消える状態へ
        m_nowFading = true;
        SingletonMonoBehaviour<VolumeController>.Instance.ResetBlur(m_fadeTime, Ease.Linear, true);
        SingletonMonoBehaviour<UICaptionAndChoices>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UIItemSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        SingletonMonoBehaviour<UITutorialSimple>.Instance.SetVisible(true, m_fadeTime * 0.5f);
        m_canvasGroup.DOFade(0.0f, m_fadeTime).SetUpdate(true).OnComplete(_HideEnd);
    }

    /// <summary>
    /// Reverses ShowMap's setup: releases the three locks, resumes sound, sets the time scale back
    /// to 1, then resets the view.
    /// </summary>
    private void _HideEnd()
    {
        //制御ロック【操作】
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);

        //制御ロック【カメラ】
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);

        //制御ロック【ポーズメニュー】
        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PAUSE_MENU);

        //音楽SEをレジューム
        SingletonMonoBehaviour<AudioManager>.Instance.ResumeAllSeAndVoice();

        //時間操作
        SingletonMonoBehaviour<TimeController>.Instance.ChangeTimeScale(1.0f, 0.0f);

        //初期化
        _Reset();
        m_nowFading = false;
        IsShowing = false;
        this.enabled = false;
    }

    /// <summary>
    /// Restarts the canvas at alpha 0 and fades it to 1, blocking map input until done.
    /// </summary>
    public void BeginMenuFade(float fadeTime)
    {
        m_nowFading = true;
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.DOFade(1.0f, fadeTime).SetUpdate(true).OnComplete(() =>
        {
            m_nowFading = false;
        });
    }

    /// <summary>
    /// Returns the first entry matching the active scene if its enable switch is on, else -1; the
    /// break stops later entries for the same scene from being checked.
    /// </summary>
    private int _CheckEnableMap()
    {
        string NowSceneName = SceneManager.GetActiveScene().name;
        for (int m = 0; m < m_mapDatas.Length; m++)
        {
            if (NowSceneName == m_mapDatas[m].m_mapSceneName)
            {
                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[m_mapDatas[m].m_enableSwitchId] == true)
                {
                    return m;
                }
                break;
            }
        }
        return -1;
    }

    private void _UpdateMapImage(int mapId, int floorId)
    {
        //画像更新
        m_mapImage.sprite = m_mapDatas[mapId].m_mapImages[floorId];

        //探索マップ上テキストpやマーカー表示を更新
        for (int c = 0; c < m_mapImage.transform.childCount; c++)
        {
            //現在地は常に表示しておく
            if (c == m_mapImage.transform.childCount - 1)
            {
                // The last child is the marker because both show methods instantiate it after the
                // texts.
                if (m_playerFloorId == floorId)
                {
                    m_mapImage.transform.GetChild(c).gameObject.SetActive(true);
                }
                else
                {
                    m_mapImage.transform.GetChild(c).gameObject.SetActive(false);
                }
            }
            //テキストは今のフロアに合わせる
            else
            {
                // Text child c belongs to floor c, so only the current floor's text is shown.
                if (c == floorId)
                {
                    m_mapImage.transform.GetChild(c).gameObject.SetActive(true);
                }
                else
                {
                    m_mapImage.transform.GetChild(c).gameObject.SetActive(false);
                }
            }
        }
    }
}
