/*
 * Provides an in-game debug overlay: Update reads hotkeys and runs the feedback-form and
 * GIF-recorder hand-off, and OnGUI draws everything with Unity's immediate-mode GUI. Update
 * toggles the menu, the information panel and noclip, and shows a background object while the menu
 * and at least one list window are open. When the feedback form opens, recording pauses, the
 * buffered clip is saved over later frames and attached as a file, and recording resumes when the
 * form closes. OnGUI draws a toggle bar, a command panel, an information panel and one draggable
 * window per enabled toggle. Those windows edit PlayerData, SystemData, items and files in place
 * through singleton instances.
 */
using DG.Tweening;
using AeLa.EasyFeedback;
using System.IO;
using TRS.CaptureTool;
using UnityEngine;

/// <summary>
/// Start expects the parent transform to hold a child at _SYSTEM_CANVAS_/SYS_Debug. The GUI code
/// reaches game state only through SingletonMonoBehaviour instances and keeps no copies of it, so
/// every value drawn is read live on each OnGUI call.
/// </summary>
public class DebugMenu : MonoBehaviour {

    //フラグ定数
    private const int CHASE_SWITCH_ID = 1;              //追跡中
    /// <summary>
    /// These IDs index PlayerData.m_switches and m_variables_float directly in OnGUI, so each must
    /// stay below the length of the array it indexes.
    /// </summary>
    private const int APPEAR_PERMIT_SWITCH_ID = 9;      //出現許可
    private const int EXIST_SWITCH_ID = 15;             //存在中
    private const int APPEAR_TIMER_VARIABLE_ID = 1;     //出現タイマー（変数ID）
    private const int LAST_BOSS_SWITCH_ID = 473;        //ラスボス

    /// <summary>
    /// Each key is polled with Input.GetKeyDown in Update, so holding a key down toggles its
    /// feature once, not on every frame.
    /// </summary>
    [Header("デバッグ画面を開くキー")]
    public KeyCode openKey = KeyCode.F12;

    [Header("インフォメーション画面を開くキー")]
    public KeyCode infomationKey = KeyCode.F11;

    [Header("Noclipキー")]
    public KeyCode noclipKey = KeyCode.F10;

    /// <summary>
    /// If this is left unassigned, Update skips the whole feedback and GIF attach block.
    /// </summary>
    [Header("フィードバックフォーム")]
    public FeedbackForm feedbackForm;

    [Header("フィードバックキー")]
    public KeyCode feedbackKey = KeyCode.F9;

    /// <summary>
    /// Start begins recording only when this is assigned. The feedback block in Update calls
    /// Record, Pause and Save on it whenever feedbackForm is set.
    /// </summary>
    [Header("Gifレコーダー")]
    public GifScript m_gifRecorder;

    /// <summary>
    /// Index into TIME_SCALE_ARRAY; the starting value 3 selects 1f, the normal speed.
    /// </summary>
    private int timeScaleId = 3;
    /// <summary>
    /// Kept in ascending order so the &lt; and &gt; buttons step slower and faster. Both buttons
    /// clamp the index to 0..7; for example, pressing &gt; five times from index 3 leaves it at 7
    /// (5x).
    /// </summary>
    private readonly float[] TIME_SCALE_ARRAY = new float[] { 0.1f, 0.25f, 0.5f, 1f, 2f, 3f, 4f, 5f };

    //制御フラグ
    private bool showDebug = false;
    /// <summary>
    /// Each window flag is flipped by its toggle in the bar. The windows are drawn only while
    /// showDebug is true, but the flags keep their values while the menu is closed.
    /// </summary>
    private bool showSwitchWindow = false;
    private bool showVariableIntWindow = false;
    private bool showVariableFloatWindow = false;
    private bool showItemWindow = false;
    private bool showFileWindow = false;
    private bool showSaveLoadWindow = false;
    private bool showSystemSwitchWindow = false;
    private bool showSystemVariableWindow = false;
    /// <summary>
    /// Flipped by infomationKey and drawn whether or not showDebug is set.
    /// </summary>
    private bool showInformationWindow = false;
    /// <summary>
    /// Set when this script shows the feedback form and cleared when the form is closed. Update
    /// compares it with feedbackForm.GetStatus() to detect a form that returned to status 0 by
    /// itself.
    /// </summary>
    private bool showFeedbackWindow = false;

    //GUI構知用
    private Rect switchWindowRect = new Rect(0f, 32f, 320f, 480f);
    /// <summary>
    /// The scroll positions and rects are stored because GUILayout.BeginScrollView and GUI.Window
    /// return the updated value each call, and it must be passed back in next time.
    /// </summary>
    private Vector2 switchScrollPos = Vector2.zero;
    /// <summary>
    /// Stays null while its window is closed; OnGUI loads it from Resources when the window is
    /// open. Its names array is indexed in parallel with PlayerData.m_switches, so it must be at
    /// least as long.
    /// </summary>
    private Database_name dataSwitch = null;

    /// <summary>
    /// The default rects tile a grid: 320-wide columns at x 0, 320 and 640 on rows y 32 and 512,
    /// with the item and file windows at x 960. Dragging a window moves it, and its rect keeps the
    /// new position.
    /// </summary>
    private Rect variableIntWindowRect = new Rect(320f, 32f, 320f, 480f);
    private Vector2 variableIntScrollPos = Vector2.zero;
    private Database_name dataVariableInt = null;

    private Rect variableFloatWindowRect = new Rect(640f, 32f, 320f, 480f);
    private Vector2 variableFloatScrollPos = Vector2.zero;
    private Database_name dataVariableFloat = null;

    private Rect itemWindowRect = new Rect(960f, 32f, 480f, 480f);
    private Vector2 itemScrollPos = Vector2.zero;
    /// <summary>
    /// The 50-entry block shown in the item window: page n covers item indices n*50 through
    /// n*50+49.
    /// </summary>
    private int itemFocusPage = 0;

    private Rect fileWindowRect = new Rect(960f, 512f, 480f, 480f);
    private Vector2 fileScrollPos = Vector2.zero;
    /// <summary>
    /// Works like itemFocusPage, but over the file database.
    /// </summary>
    private int fileFocusPage = 0;

    private Rect saveLoadWindowRect = new Rect(640f, 512f, 320f, 480f);
    private Vector2 saveLoadScrollPos = Vector2.zero;

    private Rect systemSwitchWindowRect = new Rect(0f, 512f, 320f, 480f);
    private Vector2 systemSwitchScrollPos = Vector2.zero;
    private Database_name dataSystemSwitch = null;

    private Rect systemVariableWindowRect = new Rect(320f, 512f, 320f, 480f);
    private Vector2 systemVariableScrollPos = Vector2.zero;
    private Database_name dataSystemVariable = null;

    /// <summary>
    /// Found in Start; Update switches it on and off to match the open windows.
    /// </summary>
    private GameObject m_debugBackGround;

    /// <summary>
    /// True after Save has been called on the recorder and before the saved file is attached. The
    /// attach step clears it, and so does closing the form.
    /// </summary>
    private bool m_savingGif;

    // Start is called before the first frame update
    void Start() {
        // Transform.Find returns null when the path is missing, and the .gameObject access would
        // then throw, so this child must exist before Start runs.
        m_debugBackGround = transform.parent.Find("_SYSTEM_CANVAS_/SYS_Debug").gameObject;

        // Recording starts at the first frame, so the buffer already holds frames when the
        // feedback form is first opened.
        if (m_gifRecorder) {
            m_gifRecorder.Record();
        }
    }

    // Update is called once per frame
    void Update() {
        //デバッグメニュー表示ON/OFF
        if (Input.GetKeyDown(openKey)) {
            // Opening the menu shows the cursor and locks the camera so the mouse can be used on
            // the GUI. Closing the menu hides the cursor and releases that lock.
            showDebug = !showDebug;
            SingletonMonoBehaviour<TemporaryData>.Instance.ShowMouseCursor(showDebug);
            if (showDebug) {
                SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);
            }else {
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);
            }
        }

        // This only flips the flag; OnGUI draws the panel on its own, without needing the debug
        // menu open.
        if (Input.GetKeyDown(infomationKey)) {
            showInformationWindow = !showInformationWindow;
        }

        // Noclip機能
        if (Input.GetKeyDown(noclipKey)) {
            // Noclip is toggled only while the player is controllable and a player control is
            // registered. Otherwise the key press does nothing.
            if (SingletonMonoBehaviour<TemporaryData>.Instance.IsPlayerControllable()) {
                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl) {
                    SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.SetNoclip(!SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsNoclip());
                }
            }
        }

        if (feedbackForm) {
            // Only statuses 0 and 1 are acted on. On the key, 0 opens the form and 1 closes it.
            // While showFeedbackWindow is set, a status of 0 means the form closed without this
            // script, and the branch below undoes the locks. Any other status is ignored.
            int status = feedbackForm.GetStatus();
            // This check runs before the key check. A form that went back to status 0 on its own
            // is therefore torn down in the same frame, and the key press is not also treated as a
            // request to open it.
            if (showFeedbackWindow && status == 0) {
                showFeedbackWindow = false;
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);

                //ここで録画再開
                m_savingGif = false;
                // Restarting the recorder and clearing the movie flag also disarm the GIF save
                // block below for the next session.
                m_gifRecorder.Record();
                feedbackForm.SetSavingMovie(false);
            }else if (Input.GetKeyDown(feedbackKey)) {
                // Opening locks both player and camera, pauses the recorder, and flags the form as
                // saving a movie. The flag arms the two-phase save block below, which runs over
                // the following frames.
                switch (status) {
                    case 0:
                        showFeedbackWindow = true;
                        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.PLAYER);
                        SingletonMonoBehaviour<TemporaryData>.Instance.SetControlLock(TemporaryData.ControlLockType.CAMERA);

                        //ここで録画停止
                        m_gifRecorder.Pause();
                        // Must be set after Pause: the save block below runs only while
                        // IsSavingMovie() is true.
                        feedbackForm.SetSavingMovie(true);
                        feedbackForm.Show();
                        break;
                    // Closing by key undoes everything case 0 did and then hides the form. It is
                    // the same teardown as the status-0 branch above, plus Hide.
                    case 1:
                        showFeedbackWindow = false;
                        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.PLAYER);
                        SingletonMonoBehaviour<TemporaryData>.Instance.ResetControlLock(TemporaryData.ControlLockType.CAMERA);

                        //ここで録画再開
                        m_savingGif = false;
                        m_gifRecorder.Record();
                        feedbackForm.SetSavingMovie(false);
                        feedbackForm.Hide();
                        break;
                }
            }

            //ここでGif保存用の処理をする
            if (showFeedbackWindow && feedbackForm.IsSavingMovie()) {
                if (m_savingGif) {
                    // All of these must hold in the same frame before the file is treated as
                    // written and attached.
                    if(m_gifRecorder.recorderState != GifScript.RecorderState.NONE &&
                        !m_gifRecorder.processing && !m_gifRecorder.creatingColorModel && !m_gifRecorder.saving &&
                        m_gifRecorder.lastSaveFilePath != "") {
                        m_savingGif = false;
                        feedbackForm.SetSavingMovie(false);
                        // SetSavingMovie(false) has already run, so the outer condition fails on
                        // the next frame and the file is attached only once per opening of the
                        // form.
                        feedbackForm.AttachFile("movie.gif", m_gifRecorder.lastSaveFilePath);
                    }
                }else {
                    // Save is started only once the raw frame data is ready. Until then this
                    // branch re-checks every frame.
                    if (m_gifRecorder.asyncRawFrameDataReady) {
                        m_savingGif = true;
                        m_gifRecorder.Save();
                    }
                }
            }
        }

        // Only the eight list windows count here; the information panel and the command panel
        // alone leave the background hidden. Checking activeInHierarchy first avoids calling
        // SetActive on every frame.
        if (showDebug && (showSwitchWindow || showVariableIntWindow || showVariableFloatWindow || showItemWindow || showFileWindow || showSaveLoadWindow || showSystemSwitchWindow || showSystemVariableWindow)) {
            if (!m_debugBackGround.activeInHierarchy) {
                m_debugBackGround.SetActive(true);
            }
        }else {
            if (m_debugBackGround.activeInHierarchy) {
                m_debugBackGround.SetActive(false);
            }
        }
    }

    /// <summary>
    /// OnGUI can run several times per frame, once for layout and once for repaint. Game state
    /// changes here only when a Button returns true or a Toggle or TextField returns a new value.
    /// </summary>
    void OnGUI() {
        if (showDebug) {
            // Inside the full-screen area, the toggle bar sits at the top left. A horizontal
            // FlexibleSpace and then a vertical FlexibleSpace push the command panel to the bottom
            // right.
            GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
            GUILayout.BeginHorizontal();
            {
                GUILayout.BeginHorizontal(GUI.skin.box);
                {
                    showSwitchWindow = GUILayout.Toggle(showSwitchWindow, "スイッチ");
                    showVariableIntWindow = GUILayout.Toggle(showVariableIntWindow, "変数（整数）");
                    showVariableFloatWindow = GUILayout.Toggle(showVariableFloatWindow, "変数（小数）");
                    showItemWindow = GUILayout.Toggle(showItemWindow, "アイテム");
                    showFileWindow = GUILayout.Toggle(showFileWindow, "ファイル");
                    showSaveLoadWindow = GUILayout.Toggle(showSaveLoadWindow, "セーブ&ロード");
                    showSystemSwitchWindow = GUILayout.Toggle(showSystemSwitchWindow, "システムスイッチ");
                    showSystemVariableWindow = GUILayout.Toggle(showSystemVariableWindow, "システム変数");
                }
                GUILayout.EndHorizontal();
                GUILayout.FlexibleSpace();
                GUILayout.BeginVertical();
                {
                    GUILayout.FlexibleSpace();
                    GUILayout.BeginVertical(GUI.skin.box, GUILayout.Width(192f));
                    {
                        GUILayout.Label("-デバッグコマンド-");
                        // The enemy and boss buttons appear only when the matching component is
                        // registered in TemporaryData.
                        if (SingletonMonoBehaviour<TemporaryData>.Instance) {
                            if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy) {
                                // The EXIST switch chooses whether the first button offers a
                                // forced exit or a forced entry, so only the action that fits the
                                // current state is shown.
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID]) {
                                    if (GUILayout.Button("敵強制退場")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.ForceExit();
                                    }
                                } else {
                                    if (GUILayout.Button("敵強制入場")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.ForceEnter();
                                    }
                                }
                                // GUI.enabled greys out the contact, freeze and pause buttons
                                // while the EXIST switch is off. It is set back to true afterwards
                                // so later controls stay clickable.
                                GUI.enabled = SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID];
                                if (GUILayout.Button("敵強制発見")) {
                                    SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.ForceContact();
                                }
                                // The freeze and pause buttons read the current state each call,
                                // so each one toggles between its set and clear labels.
                                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.IsFreeze()) {
                                    if (GUILayout.Button("敵の停止解除")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.SetFreeze(false);
                                    }
                                } else {
                                    if (GUILayout.Button("敵の停止")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.SetFreeze(true);
                                    }
                                }
                                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.IsPause()) {
                                    if (GUILayout.Button("敵の待機解除")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.SetPause(false);
                                    }
                                } else {
                                    if (GUILayout.Button("敵の待機")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.SetPause(true);
                                    }
                                }
                                GUI.enabled = true;
                            }

                            // The boss branch follows the same pattern as the enemy branch, but
                            // the buttons and greying depend on LAST_BOSS_SWITCH_ID instead of the
                            // EXIST switch.
                            if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss) {
                                if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches[LAST_BOSS_SWITCH_ID]) {
                                    if (GUILayout.Button("敵強制消滅")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.ForceDisappear();
                                    }
                                }else {
                                    if (GUILayout.Button("敵強制出現")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.ForceAppear();
                                    }
                                }
                                // Set to true again after the pause button so the player commands
                                // below are not greyed out.
                                GUI.enabled = SingletonMonoBehaviour<PlayerData>.Instance.m_switches[LAST_BOSS_SWITCH_ID];
                                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.IsFreeze()) {
                                    if (GUILayout.Button("敵の停止解除")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.SetFreeze(false);
                                    }
                                }
                                else {
                                    if (GUILayout.Button("敵の停止")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.SetFreeze(true);
                                    }
                                }
                                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.IsPause()) {
                                    if (GUILayout.Button("敵の待機解除")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.SetPause(false);
                                    }
                                }
                                else {
                                    if (GUILayout.Button("敵の待機")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.SetPause(true);
                                    }
                                }
                                GUI.enabled = true;
                            }
                        }
                        if (SingletonMonoBehaviour<TemporaryData>.Instance) {
                            if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl) {
                                // The invincibility button reads IsInvincible each call and passes
                                // the opposite value to ChangePlayerStatus.
                                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.IsInvincible()) {
                                    if (GUILayout.Button("プレイヤー無敵解除")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, false);
                                    }
                                }
                                else {
                                    if (GUILayout.Button("プレイヤー無敵化")) {
                                        SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.ChangePlayerStatus(EventCommand_ChangePlayerStatus.StatusType.Invincible, true);
                                    }
                                }
                                // Calls PlayDetectSound on the player control on demand, without
                                // any game condition.
                                if (GUILayout.Button("音を鳴らす")) {
                                    SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.PlayDetectSound();
                                }
                            }
                        }
                        GUILayout.Space(8f);
                        // Flips the system canvas, plus every Canvas under the UIManager object,
                        // including inactive ones because of the true argument. Each canvas is
                        // flipped on its own, so any canvas already out of step with the others
                        // stays out of step. Both tagged objects must exist when the button is
                        // clicked.
                        if (GUILayout.Button("UI表示切り替え")) {
                            Canvas systemCanvas = GameObject.FindWithTag("GameManager").transform.Find("_SYSTEM_CANVAS_").GetComponent<Canvas>();
                            systemCanvas.enabled = !systemCanvas.enabled;
                            foreach (Canvas canvas in GameObject.FindWithTag("UIManager").GetComponentsInChildren<Canvas>(true)) {
                                canvas.enabled = !canvas.enabled;
                            }
                        }
                        GUILayout.Space(8f);
                        GUILayout.BeginHorizontal();
                        {
                            // Each button moves timeScaleId one step and writes the selected value
                            // straight to Time.timeScale.
                            if (GUILayout.Button("<", GUILayout.Width(24f))) {
                                timeScaleId = Mathf.Max(timeScaleId - 1, 0);
                                Time.timeScale = TIME_SCALE_ARRAY[timeScaleId];
                            }
                            GUILayout.FlexibleSpace();
                            // Shows the live Time.timeScale with two decimals, so it reflects any
                            // value in effect, not only values set by these buttons.
                            GUILayout.Label("タイムスケール:" + Time.timeScale.ToString("F2"));
                            GUILayout.FlexibleSpace();
                            if (GUILayout.Button(">", GUILayout.Width(24f))) {
                                timeScaleId = Mathf.Min(timeScaleId + 1, TIME_SCALE_ARRAY.Length - 1);
                                Time.timeScale = TIME_SCALE_ARRAY[timeScaleId];
                            }
                        }
                        GUILayout.EndHorizontal();
                    }
                    GUILayout.EndVertical();
                }
                GUILayout.EndVertical();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndArea();

            // The database is loaded the first time the window is drawn. If the load fails, a
            // message is logged and the window is still drawn. Its draw method then shows nothing
            // because the database is null, and the load is tried again on every OnGUI call.
            if (showSwitchWindow) {
                if (dataSwitch == null) {
                    dataSwitch = Resources.Load("Database(Switch)") as Database_name;
                    if(dataSwitch == null) {
                        Debug.Log("エラー：Database(Switch)の読み込みに失敗しました！");
                    }
                }
                // The window IDs 0, 1, 2, 3, 4, 6, 7 and 8 are all distinct, because GUI.Window
                // tells windows apart by ID.
                switchWindowRect = GUI.Window(0, switchWindowRect, ShowSwitchWindow, "スイッチ一覧");
            }else {
                // Clearing the reference while the window is closed makes reopening it load the
                // database again from Resources.
                dataSwitch = null;
            }
            if (showVariableIntWindow) {
                if (dataVariableInt == null) {
                    dataVariableInt = Resources.Load("Database(VariableInt)") as Database_name;
                    if (dataVariableInt == null) {
                        Debug.Log("エラー：Database(VariableInt)の読み込みに失敗しました！");
                    }
                }
                variableIntWindowRect = GUI.Window(1, variableIntWindowRect, ShowVariableIntWindow, "変数（整数）一覧");
            } else {
                dataVariableInt = null;
            }
            if (showVariableFloatWindow) {
                if (dataVariableFloat == null) {
                    dataVariableFloat = Resources.Load("Database(VariableFloat)") as Database_name;
                    if (dataVariableFloat == null) {
                        Debug.Log("エラー：Database(VariableFloat)の読み込みに失敗しました！");
                    }
                }
                variableFloatWindowRect = GUI.Window(2, variableFloatWindowRect, ShowVariableFloatWindow, "変数（小数）一覧");
            } else {
                dataVariableFloat = null;
            }
            if (showSystemSwitchWindow) {
                if (dataSystemSwitch == null) {
                    dataSystemSwitch = Resources.Load("Database(SystemSwitch)") as Database_name;
                    if (dataSystemSwitch == null) {
                        Debug.Log("エラー：Database(SystemSwitch)の読み込みに失敗しました！");
                    }
                }
                systemSwitchWindowRect = GUI.Window(7, systemSwitchWindowRect, ShowSystemSwitchWindow, "システムスイッチ一覧");
            } else {
                dataSystemSwitch = null;
            }
            if (showSystemVariableWindow) {
                if (dataSystemVariable == null) {
                    dataSystemVariable = Resources.Load("Database(SystemVariable)") as Database_name;
                    if (dataSystemVariable == null) {
                        Debug.Log("エラー：Database(SystemVariable)の読み込みに失敗しました！");
                    }
                }
                systemVariableWindowRect = GUI.Window(8, systemVariableWindowRect, ShowSystemVariableWindow, "システム変数一覧");
            } else {
                dataSystemVariable = null;
            }
            // The item, file and save/load windows need no name database from Resources; they read
            // GameData and PlayerData directly.
            if (showItemWindow) {
                itemWindowRect = GUI.Window(3, itemWindowRect, ShowItemWindow, "アイテム一覧");
            }
            if (showFileWindow) {
                fileWindowRect = GUI.Window(4, fileWindowRect, ShowFileWindow, "ファイル一覧");
            }
            if (showSaveLoadWindow) {
                saveLoadWindowRect = GUI.Window(6, saveLoadWindowRect, ShowSaveLoadWindow, "セーブ＆ロード");
            }
        }
        // The information panel is a fixed 256x288 box. The FlexibleSpace above it pushes it to
        // the bottom left of the screen.
        if (showInformationWindow) {
            GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
            GUILayout.FlexibleSpace();
            using (new GUILayout.VerticalScope(GUI.skin.box, GUILayout.Width(256f), GUILayout.Height(288f))) {
                GUILayout.Label("▼プレイヤー情報");
                // Each state row shows the method name behind the current FSM state's delegate.
                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl) {
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("ステート");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_playerControl.m_fsmBehavior.GetCurrentState().GetDelegate().Method.Name);
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("体力");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_health.ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("スタミナ");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_stamina.ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                } else {
                    GUILayout.Label("プレイヤーが見つかりません...");
                }
                GUILayout.Space(8f);
                GUILayout.FlexibleSpace();
                GUILayout.Label("▼エネミー情報");
                // The regular enemy takes precedence: when both are registered, only m_aiEnemy is
                // shown, and the boss is shown only when m_aiEnemy is absent.
                if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy) {
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("ステート");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.m_fsmBehavior.GetCurrentState().GetDelegate().Method.Name);
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("視界内");
                        GUILayout.FlexibleSpace();
                        // Results 0, 1 and 2 get labels. Any other value leaves the value column
                        // empty for that row.
                        switch (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.CheckInsight()) {
                            case 0:
                                GUILayout.Label("なし");
                                break;
                            case 1:
                                GUILayout.Label("懐中電灯の光");
                                break;
                            case 2:
                                GUILayout.Label("プレイヤーの体");
                                break;

                        }
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("出現タイマー");
                        GUILayout.FlexibleSpace();
                        // This value is read from PlayerData's float variables at
                        // APPEAR_TIMER_VARIABLE_ID, not from the enemy component.
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[APPEAR_TIMER_VARIABLE_ID].ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("視界外タイマー");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetOutSightTimer().ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("追跡時間");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetChaseDuration().ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("追跡精度ロス");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetChaseAccuracyLoss().ToString("F4"));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("出現許可スイッチ");
                        GUILayout.FlexibleSpace();
                        // The three switch rows read PlayerData.m_switches at the constant IDs and
                        // show the enabled or disabled label.
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_switches[APPEAR_PERMIT_SWITCH_ID] ? "有効" : "無効");
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("存在中スイッチ");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_switches[EXIST_SWITCH_ID] ? "有効" : "無効");
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("追跡中スイッチ");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.m_switches[CHASE_SWITCH_ID] ? "有効" : "無効");
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.Space(8f);
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("徘徊反転フラグ");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolReverseFlag() ? "有効" : "無効");
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("徘徊場所 グループID");
                        GUILayout.FlexibleSpace();
                        // Each patrol row joins two GetPatrolId results with an arrow; the two
                        // calls differ only in the second argument. The row labels treat a false
                        // first argument as the group ID and a true one as the point ID.
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolId(false, false) + " <- " + SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolId(false, true));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("徘徊場所 ポイントID");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolId(true, false) + " <- " + SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolId(true, true));
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                } else if (SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss) {
                    GUILayout.BeginHorizontal();
                    {
                        GUILayout.Label("ステート");
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemyBoss.m_fsmBehavior.GetCurrentState().GetDelegate().Method.Name);
                        GUILayout.Space(16f);
                    }
                    GUILayout.EndHorizontal();
                } else {
                    GUILayout.Label("エネミーが見つかりません...");
                }
            }
            GUILayout.EndArea();
        }
    }

    /// <summary>
    /// Only the top 20-pixel strip, 320 wide, drags the window. Rows with an empty name are
    /// skipped. Indices are zero-padded by D4, so 7 is shown as 0007.
    /// </summary>
    void ShowSwitchWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 320f, 20f));
        if (dataSwitch != null) {
            // An empty switch array shows a message instead of the list.
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_switches.Length > 0) {
                switchScrollPos = GUILayout.BeginScrollView(switchScrollPos);
                for (int i = 0; i < SingletonMonoBehaviour<PlayerData>.Instance.m_switches.Length; i++) {
                    if (dataSwitch.names[i] != "") {
                        // The toggle's return value is written straight back into PlayerData, so a
                        // click changes the switch immediately.
                        SingletonMonoBehaviour<PlayerData>.Instance.m_switches[i] = GUILayout.Toggle(SingletonMonoBehaviour<PlayerData>.Instance.m_switches[i], " " + i.ToString("D4") + ":" + dataSwitch.names[i]);
                    }
                }
                GUILayout.EndScrollView();
            }else {
                GUILayout.Label("スイッチが登録されていません...");
            }
        }
    }

    void ShowVariableIntWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 320f, 20f));
        if (dataVariableInt != null) {
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int.Length > 0) {
                variableIntScrollPos = GUILayout.BeginScrollView(variableIntScrollPos);
                for (int i = 0; i < SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int.Length; i++) {
                    if (dataVariableInt.names[i] != "") {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(" " + i.ToString("D4") + ":" + dataVariableInt.names[i]);
                        // The field is rebuilt from the stored value on every call, and the typed
                        // text is parsed back into the same array slot. When parsing fails,
                        // int.TryParse writes 0 to that slot, so clearing the field or typing just
                        // "-" sets the variable to 0.
                        int.TryParse(GUILayout.TextField(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[i].ToString(), GUILayout.Width(60f)), out SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[i]);
                        GUILayout.EndHorizontal();
                    }
                }
                GUILayout.EndScrollView();
            }else {
                GUILayout.Label("変数（整数）が登録されていません...");
            }
        }
    }

    void ShowVariableFloatWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 320f, 20f));
        if (dataVariableFloat != null) {
            if (SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float.Length > 0) {
                variableFloatScrollPos = GUILayout.BeginScrollView(variableFloatScrollPos);
                for (int i = 0; i < SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float.Length; i++) {
                    if (dataVariableFloat.names[i] != "") {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(" " + i.ToString("D4") + ":" + dataVariableFloat.names[i]);
                        // The value is shown with six decimals, so 1.5 appears as 1.500000 in the
                        // 60-pixel field. As with integers, text that cannot be parsed stores 0.
                        float.TryParse(GUILayout.TextField(SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[i].ToString("0.000000"), GUILayout.Width(60f)), out SingletonMonoBehaviour<PlayerData>.Instance.m_variables_float[i]);
                        GUILayout.EndHorizontal();
                    }
                }
                GUILayout.EndScrollView();
            }else {
                GUILayout.Label("変数（小数）が登録されていません...");
            }
        }
    }

    /// <summary>
    /// This window draws nothing unless GameData has an item database loaded.
    /// </summary>
    void ShowItemWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 480f, 20f));
        if (SingletonMonoBehaviour<GameData>.Instance.m_itemDB != null) {
            // Grants one of each item whose nameKey is non-empty and which the player does not
            // already hold. Items already held keep their current count.
            if (GUILayout.Button("アイテム全入手")) {
                for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items.Length; i++) {
                    if (SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[i].nameKey != "") {
                        if (!SingletonMonoBehaviour<PlayerData>.Instance.HaveItem(i)) {
                            SingletonMonoBehaviour<PlayerData>.Instance.GetItem(i, 1);
                        }
                    }
                }
            }
            // One page button is drawn per whole block of 50 items, labelled with the block's
            // first index. For example, 120 items give two buttons, 0000 and 0050.
            for (int n = 0; n < SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items.Length / 50; n++) {
                // Rows hold ten buttons each. A row opens at n%10==0 and closes at n%10==9 or at
                // the last button; for example, 23 buttons make rows 0-9, 10-19 and 20-22.
                if (n % 10 == 0) {
                    GUILayout.BeginHorizontal();
                }
                if (GUILayout.Button((n * 50).ToString("D4"))) {
                    itemFocusPage = n;
                }
                if (n % 10 == 9 || n == SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items.Length / 50 - 1) {
                    GUILayout.EndHorizontal();
                }
            }
            itemScrollPos = GUILayout.BeginScrollView(itemScrollPos);
            // The index check keeps the shown page from reading past the end of the item array.
            for (int i = itemFocusPage * 50; i < itemFocusPage * 50 + 50; i++) {
                if (i < SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items.Length) {
                    if (SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[i].nameKey != "") {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(" " + i.ToString("D4") + ":" + SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.Item, SingletonMonoBehaviour<GameData>.Instance.m_itemDB.items[i].nameKey));
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.GetItemNum(i).ToString(), GUILayout.Width(32f));
                        // Negative amounts are passed straight to GetItem, so any lower limit on
                        // the count depends on PlayerData.
                        if (GUILayout.Button("-10", GUILayout.Width(32f))) {
                            SingletonMonoBehaviour<PlayerData>.Instance.GetItem(i, -10);
                        }
                        if (GUILayout.Button("-1", GUILayout.Width(32f))) {
                            SingletonMonoBehaviour<PlayerData>.Instance.GetItem(i, -1);
                        }
                        if (GUILayout.Button("+1", GUILayout.Width(32f))) {
                            SingletonMonoBehaviour<PlayerData>.Instance.GetItem(i, 1);
                        }
                        if (GUILayout.Button("+10", GUILayout.Width(32f))) {
                            SingletonMonoBehaviour<PlayerData>.Instance.GetItem(i, 10);
                        }
                        GUILayout.EndHorizontal();
                    }
                }
            }
            GUILayout.EndScrollView();
        }
    }

    /// <summary>
    /// Files are owned or not owned, so this window offers a toggle and a viewer instead of count
    /// buttons. The paging works the same way as in the item window.
    /// </summary>
    void ShowFileWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 480f, 20f));
        if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB != null) {
            // Marks every file whose nameKey is non-empty as owned.
            if (GUILayout.Button("ファイル全入手")) {
                for (int i = 0; i < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files.Length; i++) {
                    if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[i].nameKey != "") {
                        SingletonMonoBehaviour<PlayerData>.Instance.GetFile(i, true);
                    }
                }
            }
            for (int n = 0; n < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files.Length / 50; n++) {
                if (n % 10 == 0) {
                    GUILayout.BeginHorizontal();
                }
                if (GUILayout.Button((n * 50).ToString("D4"))) {
                    fileFocusPage = n;
                }
                if (n % 10 == 9 || n == SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files.Length / 50 - 1) {
                    GUILayout.EndHorizontal();
                }
            }
            fileScrollPos = GUILayout.BeginScrollView(fileScrollPos);
            for (int i = fileFocusPage * 50; i < fileFocusPage * 50 + 50; i++) {
                if (i < SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files.Length) {
                    if (SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[i].nameKey != "") {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(" " + i.ToString("D4") + ":" + SingletonMonoBehaviour<TextManager>.Instance.GetText(TextManager.TextCategory.File, SingletonMonoBehaviour<GameData>.Instance.m_fileDB.files[i].nameKey));
                        GUILayout.FlexibleSpace();
                        GUILayout.Label(SingletonMonoBehaviour<PlayerData>.Instance.HaveFile(i) ? "所持" : "未所持", GUILayout.Width(48f));
                        if (GUILayout.Button("所持状態切替", GUILayout.Width(96f))) {
                            // Toggles ownership by passing the opposite of HaveFile to GetFile.
                            SingletonMonoBehaviour<PlayerData>.Instance.GetFile(i, !SingletonMonoBehaviour<PlayerData>.Instance.HaveFile(i));
                        }
                        if (GUILayout.Button("閲覧", GUILayout.Width(48f))) {
                            // Opens the file in UIFile with arguments true and false, whether or
                            // not the player owns it.
                            SingletonMonoBehaviour<UIFile>.Instance.ShowFile(i, true, false);
                        }
                        GUILayout.EndHorizontal();
                    }
                }
            }
            GUILayout.EndScrollView();
        }
    }

    void ShowSaveLoadWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 560f, 20f));
        saveLoadScrollPos = GUILayout.BeginScrollView(saveLoadScrollPos);
        // Lists the auto slot (-1) and slots 0 through 3. The same index is passed to
        // GetSaveDataName, SavePlayerData and LoadGame.
        for (int i = -1; i < 4; i++) {
            GUILayout.BeginHorizontal();
            if (i < 0) {
                GUILayout.Label("Auto : ", GUILayout.Width(48f));
            } else {
                GUILayout.Label("Slot" + i.ToString() + ": ", GUILayout.Width(48f));
            }
            // The saved or empty label depends only on whether ES3 finds a file under the name
            // PlayerData builds for the slot.
            if (ES3.FileExists(SingletonMonoBehaviour<PlayerData>.Instance.GetSaveDataName(i))) {
                GUILayout.Label("セーブ済み");
            }else {
                GUILayout.Label("空きスロット");
            }
            GUILayout.FlexibleSpace();
            // The save and load buttons are hidden during events, during a scene change and while
            // the player is not controllable. The slot status is still listed.
            if (!SingletonMonoBehaviour<TemporaryData>.Instance.m_isEvent && !SingletonMonoBehaviour<TemporaryData>.Instance.m_isChangeScene && SingletonMonoBehaviour<TemporaryData>.Instance.IsPlayerControllable()) {
                if (GUILayout.Button("セーブ")) {
                    SingletonMonoBehaviour<PlayerData>.Instance.SavePlayerData(i);
                }
                if (GUILayout.Button("ロード")) {
                    // Loads through SceneChanger with Ease.Linear, 0.5f, Color.black and three
                    // boolean flags, for the auto slot as well as the numbered slots.
                    SingletonMonoBehaviour<SceneChanger>.Instance.LoadGame(i, Ease.Linear, 0.5f, Color.black, true, false, false);
                }
            }
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Works like the switch window, but edits SystemData.m_switches against the system switch name
    /// database.
    /// </summary>
    void ShowSystemSwitchWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 320f, 20f));
        if (dataSystemSwitch != null) {
            if (SingletonMonoBehaviour<SystemData>.Instance.m_switches.Length > 0) {
                systemSwitchScrollPos = GUILayout.BeginScrollView(systemSwitchScrollPos);
                for (int i = 0; i < SingletonMonoBehaviour<SystemData>.Instance.m_switches.Length; i++) {
                    if (dataSystemSwitch.names[i] != "") {
                        SingletonMonoBehaviour<SystemData>.Instance.m_switches[i] = GUILayout.Toggle(SingletonMonoBehaviour<SystemData>.Instance.m_switches[i], " " + i.ToString("D4") + ":" + dataSystemSwitch.names[i]);
                    }
                }
                GUILayout.EndScrollView();
            } else {
                GUILayout.Label("システムスイッチが登録されていません...");
            }
        }
    }

    void ShowSystemVariableWindow(int windowID) {
        GUI.DragWindow(new Rect(0f, 0f, 320f, 20f));
        if (dataSystemVariable != null) {
            if (SingletonMonoBehaviour<SystemData>.Instance.m_variables.Length > 0) {
                systemVariableScrollPos = GUILayout.BeginScrollView(systemVariableScrollPos);
                for (int i = 0; i < SingletonMonoBehaviour<SystemData>.Instance.m_variables.Length; i++) {
                    if (dataSystemVariable.names[i] != "") {
                        GUILayout.BeginHorizontal();
                        GUILayout.Label(" " + i.ToString("D4") + ":" + dataSystemVariable.names[i]);
                        // Works like the integer variable window but writes into
                        // SystemData.m_variables. A failed parse stores 0 here too.
                        int.TryParse(GUILayout.TextField(SingletonMonoBehaviour<SystemData>.Instance.m_variables[i].ToString(), GUILayout.Width(60f)), out SingletonMonoBehaviour<SystemData>.Instance.m_variables[i]);
                        GUILayout.EndHorizontal();
                    }
                }
                GUILayout.EndScrollView();
            } else {
                GUILayout.Label("システム変数が登録されていません...");
            }
        }
    }
}
