/*
 * Holds the game's single run-time save state (switch, integer and float variable arrays,
 * inventory, collected files, health and stamina, difficulty, player and camera pose, enemy patrol
 * state and play time) and moves it to and from Easy Save 3 files. Init sizes the three arrays
 * from name databases loaded through Resources and then calls ResetPlayerData, which must run
 * before any indexed access because it writes a month*100+day stamp into integer variable 10.
 * Every frame, play time grows by unscaled delta time and float variable 2 is overwritten with
 * Time.timeScale. SavePlayerData samples the live scene, player, camera and enemy, writes
 * everything into a cached file and then flushes it; LoadPlayerData checks marker keys first, then
 * restores each key or writes the current value back when that key is absent. The item, file,
 * health and stamina helpers edit these same fields in place.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// プレイヤーデータクラス
/// </summary>
public class PlayerData : SingletonMonoBehaviour<PlayerData> {
    /// <summary>
    /// Written under the "version" key on every save; LoadPlayerData only checks that the key
    /// exists and never compares its value.
    /// </summary>
    private const int SAVE_DATA_VERSION = 1;     //セーブデータバージョン
    /// <summary>
    /// GetSaveDataName replaces [X] with the slot number, so slot 3 becomes save3.sav.
    /// </summary>
    private const string SAVE_DATA_NAME = "save[X].sav";    //セーブデータ名
    /// <summary>
    /// Used for every negative slot, so all negative slot numbers share this one file.
    /// </summary>
    private const string AUTO_SAVE_DATA_NAME = "auto.sav";    //自動セーブデータ名
    /// <summary>
    /// Index into m_variables_int that is refreshed on reset, save and load with month*100+day; for
    /// example, March 7 gives 307 and December 25 gives 1225.
    /// </summary>
    private const int TODAY_DATE_VARIABLE_ID = 10;    //今日の日付の数値変数ID
    /// <summary>
    /// Index into m_switches. UpdateEnemyInformation copies the live enemy's state only while this
    /// switch is true.
    /// </summary>
    private const int ENEMY_EXIST_SWITCH_ID = 15;    //敵出現スイッチのID
    /// <summary>
    /// Index into m_variables_float that the per-frame update overwrites with Time.timeScale, so
    /// any other value written there lasts at most one frame.
    /// </summary>
    private const int TIME_SCALE_VARIABLE_ID = 2;    //ゲーム速度の数値変数ID

    //難易度
    public enum Difficulty {
        EASY,       //イージー
        /// <summary>
        /// ResetPlayerData gives every new game this difficulty.
        /// </summary>
        NORMAL,     //ノーマル
        HARD,       //ハード
        NIGHTMARE,  //悪夢
    }


    //セーブデータ
    [Header("スイッチ")]
    public bool[] m_switches;   //スイッチ
    [Header("変数（整数）")]
    public int[] m_variables_int;    //変数（整数）
    [Header("変数（小数）")]
    public float[] m_variables_float;   //変数（小数）
    /// <summary>
    /// GetItem keeps at most one entry per item id, with a count from 1 to 99, and keeps the list
    /// sorted by Key; a list restored by LoadPlayerData is taken as stored.
    /// </summary>
    [Header("アイテム")]
    public List<DataTable.KeyAndValue> m_items; //アイテム（KeyがDefineDataのItemで、Valueが所持数）
    /// <summary>
    /// GetFile never adds a duplicate and re-sorts the list in ascending order after every call.
    /// </summary>
    [Header("ファイル")]
    public List<int> m_files;    //ファイル（DefineDataのFile）
    /// <summary>
    /// In this class the list is only cleared on reset and read through IsAlreadyGetItem; nothing
    /// here adds to it.
    /// </summary>
    [Header("入手済みのアイテム")]
    public List<int> m_alreadyGetItems; //入手済みのアイテム
    /// <summary>
    /// A value of -1 means nothing has been viewed, and ResetPlayerData restores -1 for both this
    /// field and the latest file id.
    /// </summary>
    [Header("最後に見たアイテムID")]
    public int m_latestItemId = -1; //最後に見たアイテムID
    [Header("最後に見たファイルID")]
    public int m_latestFileId = -1; //最後に見たファイルID
    /// <summary>
    /// AddHealth keeps this between 0 and GameData's max health, and IsDead treats a value
    /// approximately equal to 0 as dead.
    /// </summary>
    [Header("体力")]
    public float m_health;  //体力
    /// <summary>
    /// AddStamina clamps this to the range from 0 to GameData's max stamina, and IsTired compares
    /// it against GameData's threshold.
    /// </summary>
    [Header("スタミナ")]
    public float m_stamina; //スタミナ
    [Header("難易度")]
    public Difficulty m_difficulty; //難易度
    /// <summary>
    /// Overwritten from the active scene on every save. After a load it holds the saved scene name,
    /// but this class does not load that scene.
    /// </summary>
    [Header("シーン名")]
    public string m_sceneName;  //シーン名
    [Header("プレイヤーの位置")]
    public Vector3 m_playerPos; //プレイヤーの位置
    [Header("プレイヤーの回転")]
    public float m_playerRot;   //プレイヤーの回転
    /// <summary>
    /// Taken from MainCameraControl.GetCameraRot at save time, only when TemporaryData holds a
    /// camera control.
    /// </summary>
    [Header("カメラの回転")]
    public Vector2 m_cameraRot; //カメラの回転
    [Header("懐中電灯点灯中")]
    public bool m_flashlightFlag;   //懐中電灯フラグ
    [Header("足音ID")]
    public int m_footstepId;    //足音ID
    /// <summary>
    /// Seconds of real time, counted with unscaled delta time so the value keeps growing while
    /// Time.timeScale is 0.
    /// </summary>
    [Header("プレイ時間")]
    public float m_playTime;    //プレイ時間
    /// <summary>
    /// Set to the current clock on reset, save and load, so after a load it shows the load moment
    /// and not the stored save time.
    /// </summary>
    [Header("セーブ日時")]
    public DataTable.SaveDate m_saveDate;   //セーブ日時
    /// <summary>
    /// The five enemy fields are refreshed only by UpdateEnemyInformation during a save; when it
    /// skips, the previous values are saved again.
    /// </summary>
    [Header("敵の位置")]
    public Vector3 m_enemyPos;  //敵の位置
    [Header("敵の回転")]
    public float m_enemyRot;    //敵の回転
    [Header("敵の徘徊グループID")]
    public int m_enemyPatrolGroupId;    //敵の徘徊グループID
    [Header("敵の徘徊ポイントID")]
    public int m_enemyPatrolPointId;    //敵の徘徊ポイントID
    [Header("敵の足音ID")]
    public int m_enemyFootstepId;   //敵の足音ID


    /// <summary>
    /// Each array gets one slot per database name, so the fixed indexes used elsewhere (10 and 2
    /// for variables, 15 for switches) must be below the matching name counts. A database with zero
    /// names leaves the existing array as it is. The three databases load in order, and a failed
    /// load returns before the lists are created and before ResetPlayerData runs.
    /// </summary>
    public void Init(){
        // The `as` cast yields null both when the asset is missing and when it is not a
        // Database_name, and the check below catches both cases.
        Database_name _switchDB = Resources.Load("Database(Switch)") as Database_name;
        if(_switchDB == null){
            Debug.Log("エラー：Database(Switch)の読み込みに失敗しました！");
            return;
        }
        if(_switchDB.names.Length > 0){
            m_switches = new bool[_switchDB.names.Length];
        }

        Database_name _intVariableDB = Resources.Load("Database(VariableInt)") as Database_name;
        if(_intVariableDB == null){
            Debug.Log("エラー：Database(VariableInt)の読み込みに失敗しました！");
            return;
        }
        if(_intVariableDB.names.Length > 0){
            m_variables_int = new int[_intVariableDB.names.Length];
        }

        Database_name _floatVariableDB = Resources.Load("Database(VariableFloat)") as Database_name;
        if(_floatVariableDB == null){
            Debug.Log("エラー：Database(VariableFloat)の読み込みに失敗しました！");
            return;
        }
        if(_floatVariableDB.names.Length > 0){
            m_variables_float = new float[_floatVariableDB.names.Length];
        }

        // The lists must exist before ResetPlayerData runs because it calls Clear on all three;
        // creating them here also drops any contents serialized from the inspector.
        m_items = new List<DataTable.KeyAndValue>();
        m_files = new List<int>();
        m_alreadyGetItems = new List<int>();
        ResetPlayerData();
    }


    /// <summary>
    /// プレイヤーデータを初期化
    /// </summary>
    public void ResetPlayerData(){
        //スイッチを初期化
        for(int i=0; i<m_switches.Length; i++){
            // Each loop uses the array's current length, so it works for whatever sizes Init or an
            // earlier load produced.
            m_switches[i] = false;
        }
        //数値変数を初期化
        for(int i=0; i<m_variables_int.Length; i++){
            m_variables_int[i] = 0;
        }
        //小数変数を初期化
        for(int i=0; i<m_variables_float.Length; i++){
            m_variables_float[i] = 0.0f;
        }
        //アイテムを初期化
        m_items.Clear();
        //所持ファイルを初期化
        m_files.Clear();
        //入手済みのアイテムを初期化
        m_alreadyGetItems.Clear();
        //体力を初期化
        m_health = SingletonMonoBehaviour<GameData>.Instance.m_maxHealth;
        //スタミナを初期化
        m_stamina = SingletonMonoBehaviour<GameData>.Instance.m_maxStamina;
        //難易度を初期化
        m_difficulty = Difficulty.NORMAL;
        //シーン名を初期化
        m_sceneName = "";
        //プレイヤーの位置を初期化
        m_playerPos = Vector3.zero;
        //プレイヤーの回転を初期化
        m_playerRot = 0.0f;
        //カメラの回転を初期化
        m_cameraRot = Vector2.zero;
        //懐中電灯フラグを初期化
        m_flashlightFlag = false;
        //足音IDを初期化
        m_footstepId = 0;
        //プレイ時間を初期化
        m_playTime = 0.0f;
        //セーブ日時を初期化
        m_saveDate = new DataTable.SaveDate();
        // Year, month and day come from the Date part and hour, minute and second from the full
        // timestamp; a fresh game's save date starts as this reset moment.
        m_saveDate.year = System.DateTime.Now.Date.Year;
        m_saveDate.month = System.DateTime.Now.Date.Month;
        m_saveDate.day = System.DateTime.Now.Date.Day;
        m_saveDate.hour = System.DateTime.Now.Hour;
        m_saveDate.minute = System.DateTime.Now.Minute;
        m_saveDate.second = System.DateTime.Now.Second;
        // Encodes today as month*100+day, so November 11 gives 1111. m_variables_int needs at
        // least 11 entries or this index throws.
        m_variables_int[TODAY_DATE_VARIABLE_ID] = m_saveDate.month * 100 + m_saveDate.day;
        //最後に見たアイテムを初期化
        m_latestItemId = -1;
        //最後に見たファイルを初期化
        m_latestFileId = -1;
        //敵の位置を初期化
        m_enemyPos = Vector3.zero;
        //敵の回転を初期化
        m_enemyRot = 0.0f;
        //敵の徘徊グループIDを初期化
        m_enemyPatrolGroupId = 0;
        //敵の徘徊ポイントIDを初期化
        m_enemyPatrolPointId = 0;
        //敵の足音IDを初期化
        m_enemyFootstepId = 0;

        //未使用アセットを解放
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// 更新処理
    /// </summary>
    private void Update(){
        //プレイ時間を更新
        m_playTime += Time.unscaledDeltaTime;

        //ゲーム速度を更新
        m_variables_float[TIME_SCALE_VARIABLE_ID] = Time.timeScale;
    }


    /// <summary>
    /// プレイヤーデータを保存
    /// </summary>
    /// <param name="slot">保存するスロット</param>
    public void SavePlayerData(int slot){
        // A negative slot means an auto-save, and only an auto-save shows the saving icon.
        if(slot < 0){
            SingletonMonoBehaviour<UISaveIcon>.Instance.ShowSavingIcon();
        }

        // With Location.Cache, every ES3.Save below writes to an in-memory copy of the file, and
        // nothing reaches storage until ES3.StoreCachedFile near the end.
        ES3Settings _es3Settings = new ES3Settings(ES3.Location.Cache);
        // Slot 2 gives save2.sav; any negative slot gives auto.sav.
        string _fileName = GetSaveDataName(slot);

        //マスタプレイヤー保存
        ES3.Save<string>("master_player_nasus", "dummy", _fileName, _es3Settings);
        //バージョンを保存
        ES3.Save<int>("version", SAVE_DATA_VERSION, _fileName, _es3Settings);
        //セーブフラグ
        if(slot >= 0){
            //通常セーブ
            ES3.Save<string>("normalSave", "dummy", _fileName, _es3Settings);
        }
        else{
            //自動セーブ
            ES3.Save<string>("autoSave", "dummy", _fileName, _es3Settings);
        }

        //スイッチを保存
        ES3.Save<bool[]>("switches", m_switches, _fileName, _es3Settings);
        //数値変数を保存
        ES3.Save<int[]>("variables_int", m_variables_int, _fileName, _es3Settings);
        //小数変数を保存
        ES3.Save<float[]>("variables_float", m_variables_float, _fileName, _es3Settings);
        //アイテムを保存
        ES3.Save<List<DataTable.KeyAndValue>>("items", m_items, _fileName, _es3Settings);
        //ファイルを保存
        ES3.Save<List<int>>("files", m_files, _fileName, _es3Settings);
        //入手済みのアイテムを保存
        ES3.Save<List<int>>("alreadyGetItems", m_alreadyGetItems, _fileName, _es3Settings);
        //体力を保存
        ES3.Save<float>("health", m_health, _fileName, _es3Settings);
        //スタミナを保存
        ES3.Save<float>("stamina", m_stamina, _fileName, _es3Settings);
        //難易度を保存
        ES3.Save<Difficulty>("difficulty", m_difficulty, _fileName, _es3Settings);
        //シーン名を取得
        m_sceneName = SceneManager.GetActiveScene().name;
        //プレイヤー情報を取得
        GameObject _player = GameObject.FindGameObjectWithTag("Player");
        // The position, rotation and footstep id saved further down are sampled here from the live
        // scene. Without a Player-tagged object the previous values are kept and saved again. The
        // footstep call expects the player to carry a FootstepPlayer component.
        if(_player){
            //プレイヤーの位置を取得
            m_playerPos = _player.transform.position;
            //プレイヤーの回転を取得
            m_playerRot = _player.transform.eulerAngles.y;
            //足音IDを取得
            m_footstepId = _player.GetComponent<FootstepPlayer>().GetFootstepId();
        }
        //カメラの角度を取得
        MainCameraControl _mainCameraControl = SingletonMonoBehaviour<TemporaryData>.Instance.m_mainCameraControl;
        // Unity's object truth test also treats a destroyed camera control as absent, which keeps
        // the previous camera rotation.
        if(_mainCameraControl){
            m_cameraRot = _mainCameraControl.GetCameraRot();
        }
        //セーブ日時を更新（今回保存した日時で更新）
        m_saveDate.year = System.DateTime.Now.Date.Year;
        // The save timestamp replaces the reset or load stamp, and integer variable 10 is
        // recomputed from the same moment.
        m_saveDate.month = System.DateTime.Now.Date.Month;
        m_saveDate.day = System.DateTime.Now.Date.Day;
        m_saveDate.hour = System.DateTime.Now.Hour;
        m_saveDate.minute = System.DateTime.Now.Minute;
        m_saveDate.second = System.DateTime.Now.Second;
        m_variables_int[TODAY_DATE_VARIABLE_ID] = m_saveDate.month * 100 + m_saveDate.day;
        //敵の情報を更新
        UpdateEnemyInformation();

        //シーン名を保存
        ES3.Save<string>("sceneName", m_sceneName, _fileName, _es3Settings);
        //プレイヤーの位置を保存
        ES3.Save<Vector3>("playerPos", m_playerPos, _fileName, _es3Settings);
        //プレイヤーの回転を保存
        ES3.Save<float>("playerRot", m_playerRot, _fileName, _es3Settings);
        //カメラの角度を保存
        ES3.Save<Vector2>("cameraRot", m_cameraRot, _fileName, _es3Settings);
        //懐中電灯フラグを保存
        ES3.Save<bool>("flashlightFlag", m_flashlightFlag, _fileName, _es3Settings);
        //足音IDを保存
        ES3.Save<int>("footstepId", m_footstepId, _fileName, _es3Settings);
        //プレイ時間を保存
        ES3.Save<float>("playTime", m_playTime, _fileName, _es3Settings);
        //セーブ日時を保存
        ES3.Save<DataTable.SaveDate>("saveDate", m_saveDate, _fileName, _es3Settings);
        //最後に見たアイテムIDを保存
        ES3.Save<int>("latestItemId", m_latestItemId, _fileName, _es3Settings);
        //最後に見たファイルIDを保存
        ES3.Save<int>("latestFileId", m_latestFileId, _fileName, _es3Settings);
        //敵の情報を保存
        ES3.Save<Vector3>("enemyPos", m_enemyPos, _fileName, _es3Settings);
        // UpdateEnemyInformation, called above, has just refreshed these enemy values when the
        // enemy switch is on.
        ES3.Save<float>("enemyRot", m_enemyRot, _fileName, _es3Settings);
        ES3.Save<int>("enemyPatrolGroupId", m_enemyPatrolGroupId, _fileName, _es3Settings);
        ES3.Save<int>("enemyPatrolPointId", m_enemyPatrolPointId, _fileName, _es3Settings);
        ES3.Save<int>("enemyFootstepId", m_enemyFootstepId, _fileName, _es3Settings);

        //キャッシュファイルをストレージに保存
        ES3.StoreCachedFile(_fileName);

        //システムデータを更新する必要があれば更新する
        if(SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData){
            // Runs only when TemporaryData flags it, and only after the player file has been
            // flushed to storage.
            SingletonMonoBehaviour<SystemData>.Instance.SaveSystemData(false);
        }

        //難易度変更を予約していたら解除する
        if(SingletonMonoBehaviour<TemporaryData>.Instance.m_reserveChangeDifficulty){
            // The pending difficulty-change flag is cleared once a save reaches this point. The
            // slot just written then becomes the retry slot, so an auto-save records its negative
            // number there.
            SingletonMonoBehaviour<TemporaryData>.Instance.m_reserveChangeDifficulty = false;
        }

        //リトライ用スロットIDを更新
        SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId = slot;

        //ログを表示
        Debug.Log("セーブデータを保存しました. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
    }


    /// <summary>
    /// プレイヤーデータを読み込み
    /// </summary>
    /// <param name="slot">読み込むスロット</param>
    /// <returns>読み込み成功かどうか</returns>
    public bool LoadPlayerData(int slot){
        // The checks run in order: the file exists, the marker key written first by every save is
        // present, the version key is present, and the normalSave or autoSave flag matches the
        // slot's sign. Any failure logs a message and returns false before any field changes.
        string _fileName = GetSaveDataName(slot);

        //セーブデータの存在チェック
        if(!ES3.FileExists(_fileName)){
            Debug.Log("セーブデータが見つかりません. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
            return false;
        }
        //セーブデータの中身に改ざんがないかチェック
        if(!ES3.KeyExists("master_player_nasus", _fileName)){
            // Every save writes this key first, so a file without it is rejected as damaged.
            Debug.Log("セーブデータが破損しています. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
            return false;
        }
        //バージョンチェック
        if(!ES3.KeyExists("version", _fileName)){
            Debug.Log("セーブデータが破損しています. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
            return false;
        }
        // A non-negative slot needs the normalSave flag and a negative one needs the autoSave
        // flag, matching the flag SavePlayerData wrote for that sign.
        if(slot >= 0){
            //通常セーブかどうか
            if(!ES3.KeyExists("normalSave", _fileName)){
                Debug.Log("セーブデータが破損しています. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
                return false;
            }
        }
        else{
            //自動セーブかどうか
            if(!ES3.KeyExists("autoSave", _fileName)){
                Debug.Log("セーブデータが破損しています. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));
                return false;
            }
        }

        //スイッチを復元
        if(ES3.KeyExists("switches", _fileName)){
            // Every key follows the same pattern: load it when present, otherwise write the
            // current in-memory value into the file under that key. These writes use ES3's default
            // settings rather than the cache settings used by SavePlayerData, so a file missing a
            // key gains that key on its first load.
            m_switches = ES3.Load<bool[]>("switches", _fileName);
        }
        else{
            ES3.Save<bool[]>("switches", m_switches, _fileName);
        }
        //数値変数を復元
        if(ES3.KeyExists("variables_int", _fileName)){
            // The loaded array replaces the array Init sized, so its length comes from the file,
            // and index 10 is written again further down.
            m_variables_int = ES3.Load<int[]>("variables_int", _fileName);
        }
        else{
            ES3.Save<int[]>("variables_int", m_variables_int, _fileName);
        }
        //小数変数を復元
        if(ES3.KeyExists("variables_float", _fileName)){
            m_variables_float = ES3.Load<float[]>("variables_float", _fileName);
        }
        else{
            ES3.Save<float[]>("variables_float", m_variables_float, _fileName);
        }
        //アイテムを復元
        if(ES3.KeyExists("items", _fileName)){
            // The restored list replaces the old one as stored, without a call to SortItem.
            m_items = ES3.Load<List<DataTable.KeyAndValue>>("items", _fileName);
        }
        else{
            ES3.Save<List<DataTable.KeyAndValue>>("items", m_items, _fileName);
        }
        //ファイルを復元
        if(ES3.KeyExists("files", _fileName)){
            m_files = ES3.Load<List<int>>("files", _fileName);
        }
        else{
            ES3.Save<List<int>>("files", m_files, _fileName);
        }
        //入手済みのアイテムを復元
        if(ES3.KeyExists("alreadyGetItems", _fileName)){
            m_alreadyGetItems = ES3.Load<List<int>>("alreadyGetItems", _fileName);
        }
        else{
            ES3.Save<List<int>>("alreadyGetItems", m_alreadyGetItems, _fileName);
        }
        //体力を復元
        if(ES3.KeyExists("health", _fileName)){
            m_health = ES3.Load<float>("health", _fileName);
        }
        else{
            ES3.Save<float>("health", m_health, _fileName);
        }
        //スタミナを復元
        if(ES3.KeyExists("stamina", _fileName)){
            m_stamina = ES3.Load<float>("stamina", _fileName);
        }
        else{
            ES3.Save<float>("stamina", m_stamina, _fileName);
        }
        //難易度を復元
        if(ES3.KeyExists("difficulty", _fileName)){
            m_difficulty = ES3.Load<Difficulty>("difficulty", _fileName);
        }
        else{
            ES3.Save<Difficulty>("difficulty", m_difficulty, _fileName);
        }
        //シーン名を復元
        if(ES3.KeyExists("sceneName", _fileName)){
            m_sceneName = ES3.Load<string>("sceneName", _fileName);
        }
        else{
            ES3.Save<string>("sceneName", m_sceneName, _fileName);
        }
        //プレイヤーの位置を復元
        if(ES3.KeyExists("playerPos", _fileName)){
            m_playerPos = ES3.Load<Vector3>("playerPos", _fileName);
        }
        else{
            ES3.Save<Vector3>("playerPos", m_playerPos, _fileName);
        }
        //プレイヤーの回転を取得
        if(ES3.KeyExists("playerRot", _fileName)){
            m_playerRot = ES3.Load<float>("playerRot", _fileName);
        }
        else{
            ES3.Save<float>("playerRot", m_playerRot, _fileName);
        }
        //カメラの角度を復元
        if(ES3.KeyExists("cameraRot", _fileName)){
            m_cameraRot = ES3.Load<Vector2>("cameraRot", _fileName);
        }
        else{
            ES3.Save<Vector2>("cameraRot", m_cameraRot, _fileName);
        }
        //懐中電灯フラグを復元
        if(ES3.KeyExists("flashlightFlag", _fileName)){
            m_flashlightFlag = ES3.Load<bool>("flashlightFlag", _fileName);
        }
        else{
            ES3.Save<bool>("flashlightFlag", m_flashlightFlag, _fileName);
        }
        //足音IDを復元
        if(ES3.KeyExists("footstepId", _fileName)){
            m_footstepId = ES3.Load<int>("footstepId", _fileName);
        }
        else{
            ES3.Save<int>("footstepId", m_footstepId, _fileName);
        }
        //プレイ時間を復元
        if(ES3.KeyExists("playTime", _fileName)){
            m_playTime = ES3.Load<float>("playTime", _fileName);
        }
        else{
            ES3.Save<float>("playTime", m_playTime, _fileName);
        }
        //セーブ日時を復元
        if(ES3.KeyExists("saveDate", _fileName)){
            // The loaded date is overwritten right after the remaining keys are processed.
            m_saveDate = ES3.Load<DataTable.SaveDate>("saveDate", _fileName);
        }
        else{
            ES3.Save<DataTable.SaveDate>("saveDate", m_saveDate, _fileName);
        }
        //最後に見たアイテムIDを取得
        if(ES3.KeyExists("latestItemId", _fileName)){
            m_latestItemId = ES3.Load<int>("latestItemId", _fileName);
        }
        else{
            ES3.Save<int>("latestItemId", m_latestItemId, _fileName);
        }
        //最後に見たファイルIDを取得
        if(ES3.KeyExists("latestFileId", _fileName)){
            m_latestFileId = ES3.Load<int>("latestFileId", _fileName);
        }
        else{
            ES3.Save<int>("latestFileId", m_latestFileId, _fileName);
        }
        //敵の情報を取得
        if(ES3.KeyExists("enemyPos", _fileName)){
            m_enemyPos = ES3.Load<Vector3>("enemyPos", _fileName);
        }
        else{
            ES3.Save<Vector3>("enemyPos", m_enemyPos, _fileName);
        }
        if(ES3.KeyExists("enemyRot", _fileName)){
            m_enemyRot = ES3.Load<float>("enemyRot", _fileName);
        }
        else{
            ES3.Save<float>("enemyRot", m_enemyRot, _fileName);
        }
        if(ES3.KeyExists("enemyPatrolGroupId", _fileName)){
            m_enemyPatrolGroupId = ES3.Load<int>("enemyPatrolGroupId", _fileName);
        }
        else{
            ES3.Save<int>("enemyPatrolGroupId", m_enemyPatrolGroupId, _fileName);
        }
        if(ES3.KeyExists("enemyPatrolPointId", _fileName)){
            m_enemyPatrolPointId = ES3.Load<int>("enemyPatrolPointId", _fileName);
        }
        else{
            ES3.Save<int>("enemyPatrolPointId", m_enemyPatrolPointId, _fileName);
        }
        if(ES3.KeyExists("enemyFootstepId", _fileName)){
            m_enemyFootstepId = ES3.Load<int>("enemyFootstepId", _fileName);
        }
        else{
            ES3.Save<int>("enemyFootstepId", m_enemyFootstepId, _fileName);
        }

        //セーブ日時を今回読み込んだ日時で更新
        m_saveDate.year = System.DateTime.Now.Date.Year;
        // Once every key is processed, the save date becomes the current time and variable 10 is
        // recomputed from today's date, not from the stored date.
        m_saveDate.month = System.DateTime.Now.Date.Month;
        m_saveDate.day = System.DateTime.Now.Date.Day;
        m_saveDate.hour = System.DateTime.Now.Hour;
        m_saveDate.minute = System.DateTime.Now.Minute;
        m_saveDate.second = System.DateTime.Now.Second;
        m_variables_int[TODAY_DATE_VARIABLE_ID] = m_saveDate.month * 100 + m_saveDate.day;

        //リトライ用スロットIDを更新
        SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId = slot;

        //ログを表示
        Debug.Log("セーブデータを読み込みました. " + ((slot >= 0) ? "(スロット:" + slot.ToString() + ")" : "(オートセーブ)"));

        // Reached only after every key has been loaded or written back; the retry slot now points
        // at the loaded slot.
        return true;
    }


    /// <summary>
    /// プレイヤーデータを削除
    /// </summary>
    /// <param name="slot">削除するスロット</param>
    public void DeletePlayerData(int slot){
        // Uses the same slot-to-name mapping as save and load, so deleting any negative slot
        // removes auto.sav.
        string _fileName = GetSaveDataName(slot);
        // A missing file is skipped, so the delete step does nothing in that case.
        if(ES3.FileExists(_fileName)){
            ES3.DeleteFile(_fileName);
        }

        //リトライ用スロットIDを更新
        if(SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId == slot){
            // The retry slot is changed only when it points at the deleted slot, and -100 replaces
            // it so it no longer names that slot.
            SingletonMonoBehaviour<TemporaryData>.Instance.m_retrySaveId = -100;
        }
    }


    /// <summary>
    /// セーブデータ名を取得
    /// </summary>
    /// <param name="slot">スロット</param>
    /// <returns>セーブデータ名</returns>
    public string GetSaveDataName(int slot){
        // Slot 0 gives save0.sav and slot 12 gives save12.sav; -1 or any other negative slot gives
        // auto.sav.
        string _saveDataName = "";
        if(slot >= 0){
            _saveDataName = SAVE_DATA_NAME;
            _saveDataName = _saveDataName.Replace("[X]", slot.ToString());
        }
        else{
            _saveDataName = AUTO_SAVE_DATA_NAME;
        }
        return _saveDataName;
    }


    /// <summary>
    /// アイテム入手
    /// </summary>
    /// <param name="itemId">アイテムID</param>
    /// <param name="amount">量</param>
    public void GetItem(int itemId, int amount){
        // The existing entry is removed and a new one appended, so the count is rebuilt rather
        // than edited in place. For example, holding 95 and adding 10 gives 105, which is capped
        // at 99. Holding 2 and adding -3 gives -1, so the item is dropped entirely.
        int _num = 0;
        //渡されたアイテムIDと合致したら、そのアイテムの個数を取得してリストから外す
        foreach(DataTable.KeyAndValue item in m_items){
            if(item.Key == itemId){
                _num = item.Value;
                m_items.Remove(item);
                // The break is needed because removing from m_items and then continuing the
                // foreach would make the enumerator throw on its next step.
                break;
            }
        }
        //量をプラス
        _num += amount;
        //99を超えないようにする
        if(_num > 99){
            // The cap applies after the addition, so any total above 99 is stored as 99.
            _num = 99;
        }
        //所持数が1以上の場合のみ追加する
        if(_num > 0){
            //アイテム追加
            DataTable.KeyAndValue _newItem = new DataTable.KeyAndValue();
            // Reached only when the total is at least 1, so a zero or negative total leaves no
            // entry. An amount of 0 on an absent item adds nothing.
            _newItem.Key = itemId;
            _newItem.Value = _num;
            // The entry was appended at the end, so SortItem restores key order. Its comparison
            // a.Key - b.Key places key 2 before key 5 because 2 - 5 is negative.
            m_items.Add(_newItem);
            //アイテムを並び変える
            SortItem();
        }
    }


    /// <summary>
    /// アイテムを所持しているか
    /// </summary>
    /// <param name="itemId">アイテムID</param>
    /// <returns>所持していればtrue</returns>
    public bool HaveItem(int itemId){
        // Presence alone counts as owning the item, because GetItem never stores an entry with a
        // count below 1.
        foreach(DataTable.KeyAndValue item in m_items){
            if(item.Key == itemId){
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// アイテム所持数を取得
    /// </summary>
    /// <param name="itemId">アイテムID</param>
    /// <returns>アイテム数</returns>
    public int GetItemNum(int itemId){
        // Returns the first matching entry's count, or 0 when the id is absent.
        foreach(DataTable.KeyAndValue item in m_items){
            if(item.Key == itemId){
                return item.Value;
            }
        }
        return 0;
    }


    /// <summary>
    /// アイテムを並び替える
    /// </summary>
    public void SortItem(){
        //アイテムをID順で並び替える
        m_items.Sort((a, b) => a.Key - b.Key);
    }


    /// <summary>
    /// 既にアイテムを入手しているか
    /// </summary>
    /// <param name="itemId">アイテムID</param>
    /// <returns>既に入手済みのアイテムかどうか</returns>
    public bool IsAlreadyGetItem(int itemId){
        // A linear search over the ids already collected.
        if(m_alreadyGetItems.Contains(itemId))return true;
        return false;
    }


    /// <summary>
    /// ファイル入手・破棄
    /// </summary>
    /// <param name="fileId">ファイルID</param>
    /// <param name="get">入手するならtrue、破棄するならfalse</param>
    public void GetFile(int fileId, bool get){
        //入手
        if(get){
            // Adding an id already held, or removing one not held, changes nothing, but SortFile
            // still runs afterwards.
            if(!m_files.Contains(fileId)){
                m_files.Add(fileId);
            }
        }
        else{
            if(m_files.Contains(fileId)){
                // Remove deletes the first occurrence, and because additions skip duplicates, that
                // is the only one.
                m_files.Remove(fileId);
            }
        }
        
        //ファイルを並べ替え
        SortFile();
    }


    /// <summary>
    /// ファイルを所持しているか
    /// </summary>
    /// <param name="fileId">ファイルID</param>
    /// <returns>所持していればtrue</returns>
    public bool HaveFile(int fileId){
        if(m_files.Contains(fileId)){
            return true;
        }
        return false;
    }


    /// <summary>
    /// ファイルを並び変える
    /// </summary>
    public void SortFile(){
        //ファイルをID順で並び替える
        m_files.Sort();
    }


    /// <summary>
    /// 体力を増減する
    /// </summary>
    /// <param name="addValue">増減する値</param>
    public void AddHealth(float addValue){
        //体力を変更
        m_health += addValue;
        //値をクランプ
        m_health = Mathf.Clamp(m_health, 0.0f, SingletonMonoBehaviour<GameData>.Instance.m_maxHealth);
    }


    /// <summary>
    /// スタミナを増減する
    /// </summary>
    /// <param name="addValue">増減する値</param>
    public void AddStamina(float addValue){
        //スタミナを変更
        m_stamina += addValue;
        //値をクランプ
        m_stamina = Mathf.Clamp(m_stamina, 0.0f, SingletonMonoBehaviour<GameData>.Instance.m_maxStamina);
    }


    /// <summary>
    /// 体力が全快かどうか
    /// </summary>
    /// <returns>体力が全快だったらtrue</returns>
    public bool IsFullHealth(){
        // Approximately tolerates float rounding after repeated small AddHealth steps, and the
        // clamp in AddHealth means health cannot go above the max.
        return Mathf.Approximately(m_health, SingletonMonoBehaviour<GameData>.Instance.m_maxHealth);
    }


    /// <summary>
    /// スタミナが全快かどうか
    /// </summary>
    /// <returns>スタミナが全快だったらtrue</returns>
    public bool IsFullStamina(){
        // Compares stamina with the same max that AddStamina clamps to.
        return Mathf.Approximately(m_stamina, SingletonMonoBehaviour<GameData>.Instance.m_maxStamina);
    }


    /// <summary>
    /// 体力の割合を取得
    /// </summary>
    /// <returns>体力の割合</returns>
    public float GetHealthRatio(){
        // The ratio uses the same range, from 0 to max health, that AddHealth clamps to.
        return MathExtension.Percentile(m_health, 0.0f, SingletonMonoBehaviour<GameData>.Instance.m_maxHealth);
    }


    /// <summary>
    /// スタミナの割合を取得
    /// </summary>
    /// <returns>スタミナの割合</returns>
    public float GetStaminaRatio(){
        // The ratio uses the same range, from 0 to max stamina, that AddStamina clamps to.
        return MathExtension.Percentile(m_stamina, 0.0f, SingletonMonoBehaviour<GameData>.Instance.m_maxStamina);
    }


    /// <summary>
    /// 死んでいるかどうか
    /// </summary>
    /// <returns>死んでいればtrue</returns>
    public bool IsDead(){
        // Because AddHealth clamps at 0, any damage equal to or larger than the remaining health
        // lands exactly on 0 and counts as dead.
        return Mathf.Approximately(m_health, 0.0f);
    }


    /// <summary>
    /// 疲れているかどうか
    /// </summary>
    /// <returns>閾値未満の場合、疲れている判定</returns>
    public bool IsTired(){
        // The comparison is strict, so stamina exactly equal to the threshold does not count as
        // tired.
        return m_stamina < SingletonMonoBehaviour<GameData>.Instance.m_staminaThreshold;
    }


    /// <summary>
    /// 敵情報更新
    /// </summary>
    public void UpdateEnemyInformation(){
        //敵が存在しているなら位置回転などの諸々情報を取得する
        if(m_switches[ENEMY_EXIST_SWITCH_ID]){
            // The copy is skipped when TemporaryData holds no enemy, and the last stored values
            // are kept. Reading switch 15 above needs m_switches to have at least 16 entries, and
            // the footstep lookup expects the enemy to carry a FootstepPlayer component.
            if(SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy){
                //敵の位置を保存
                m_enemyPos = SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.transform.position;
                //敵の回転を保存
                m_enemyRot = SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.transform.eulerAngles.y;
                //敵の徘徊グループIDを保存
                m_enemyPatrolGroupId = SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolGroupId();
                //敵の徘徊ポイントIDを保存
                m_enemyPatrolPointId = SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.GetPatrolPointId();
                //敵の足音IDを保存
                m_enemyFootstepId = SingletonMonoBehaviour<TemporaryData>.Instance.m_aiEnemy.gameObject.GetComponent<FootstepPlayer>().GetFootstepId();
            }
        }
    }
}
