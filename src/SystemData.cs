/*
 * Keeps data that lasts across all saves: a bool switch array and an int variable array, each
 * sized from a name database in Resources, plus a list of obtained file IDs, all stored through
 * ES3 in one file. Init must run first: it sizes the arrays and then either loads the existing
 * file or writes a new one. LoadSystemData checks for a marker key and a version key and rebuilds
 * the file when either is missing. SaveSystemData writes every key into a cache and flushes it in
 * one go, then clears TemporaryData's pending-save flag; nowSaving is true while it runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class SystemData : SingletonMonoBehaviour<SystemData>
{
    //! システムデータバージョン.
    const int SYSTEM_DATA_VERSION = 1;

    //! システムデータネーム.
    const string SYSTEM_DATA_NAME = "system.sav";

    //! 体験版システムデータネーム.
    const string SYSTEM_DATA_NAME_DEMO = "../Hollow Cocoon Demo/system.sav";

    //! データベース上でのアーケード画面クリア回数.
    const int ARCADE_GAME_CLEAR_COUNT_SYSTEM_VARIABLE_ID = 16;


    /// <summary>
    /// One flag per name in the SystemSwitch database; LoadSystemData replaces it with the saved
    /// array, so the saved length wins over the database length.
    /// </summary>
    [Header("スイッチ")]
    public bool[] m_switches;              //! スイッチ.

    /// <summary>
    /// One value per name in the SystemVariable database; index
    /// ARCADE_GAME_CLEAR_COUNT_SYSTEM_VARIABLE_ID holds a count derived from indices 7 to 9 when
    /// demo data is carried over.
    /// </summary>
    [Header("変数")]
    public int[] m_variables;              //! 変数.

    /// <summary>
    /// IDs of obtained files; nothing here stops the same ID from being added twice.
    /// </summary>
    [Header("入手済みのファイル")]
    public List<int> m_alreadyGetFiles;         //! 入手済みのファイル.


    /*
     * セーブ処理中かどうかを取得する.
     */
    public bool nowSaving { get; private set; }


    /*
     * 初期化.
     */
    public void Init()
    {
        nowSaving = false;

        // スイッチデータベース.
        {
            Database_name database = Resources.Load("Database(SystemSwitch)") as Database_name;
            // If a database fails to load, Init returns at once, so the arrays stay unsized and
            // the file is neither loaded nor created.
            if (database == null)
            {
                Debug.Log("エラー：Database(SystemSwitch)の読み込みに失敗しました！");
                return;
            }
            // When the database has no names the array is not allocated and keeps whatever it held
            // before.
            if (database.names.Length > 0)
            {
                m_switches = new bool[database.names.Length];
            }
            database = null;
        }

        // 変数データベース.
        {
            Database_name database = Resources.Load("Database(SystemVariable)") as Database_name;
            if (database == null)
            {
                Debug.Log("エラー：Database(SystemVariable)の読み込みに失敗しました！");
                return;
            }
            if (database.names.Length > 0)
            {
                m_variables = new int[database.names.Length];
            }
            database = null;
        }

        m_alreadyGetFiles = new List<int>();
        m_alreadyGetFiles.Clear();

        // システムデータ読み込み.
        if (ES3.FileExists(SYSTEM_DATA_NAME))
        {
            // Loading replaces the arrays sized above with the saved ones.
            LoadSystemData();
        }
        else
        {
            // Passing true lets a first-time save pull progress from demo data if any exists.
            SaveSystemData(true);
        }

        // Frees the two databases loaded above, now that nothing refers to them.
        Resources.UnloadUnusedAssets();
    }

    /*
     * システムデータを保存する.
     */
    public void SaveSystemData(bool newCreate = false)
    {
        nowSaving = true;

        // With the Cache location, the Save calls below write to memory, and StoreCachedFile
        // writes the whole file to disk once.
        ES3Settings settings = new ES3Settings(ES3.Location.Cache);
        string path = SYSTEM_DATA_NAME;

        // 新規作成の場合に体験版をチェックし、引き継ぐ.
        if (newCreate)
        {
            string pathDemo = SYSTEM_DATA_NAME_DEMO;
            // Carry-over needs the demo file, its marker key and its variables key. Without all
            // three the new file holds only the default values.
            if (ES3.FileExists(pathDemo) && ES3.KeyExists("master_system_dorrilix_demo", pathDemo) && ES3.KeyExists("variables", pathDemo))
            {
                int[] loadVariables = ES3.Load<int[]>("variables", pathDemo);
                // Copies indices 7, 8 and 9 and stores their sum at index 16; for example, 2, 1
                // and 0 give 3. The demo array needs at least ten entries and m_variables at least
                // seventeen, or indexing throws.
                m_variables[7] = loadVariables[7];
                m_variables[8] = loadVariables[8];
                m_variables[9] = loadVariables[9];
                m_variables[ARCADE_GAME_CLEAR_COUNT_SYSTEM_VARIABLE_ID] = m_variables[7] + m_variables[8] + m_variables[9];
                Debug.Log("体験版からシステムデータを引き継ぎました.");
            }
        }

        // Marker key whose presence LoadSystemData uses to accept the file; its value is never
        // read.
        ES3.Save<string>("master_system_dorrilix", "dummy", path, settings);
        ES3.Save<int>("version", SYSTEM_DATA_VERSION, path, settings);
        ES3.Save<bool[]>("switches", m_switches, path, settings);
        ES3.Save<int[]>("variables", m_variables, path, settings);
        ES3.Save<List<int>>("alreadyGetFiles", m_alreadyGetFiles, path, settings);
        ES3.StoreCachedFile(path);

        // 再保存を不要にする.
        SingletonMonoBehaviour<TemporaryData>.Instance.m_isUpdateSystemData = false;

        Debug.Log("システムデータを保存しました.");
        nowSaving = false;
    }

    /*
     * システムデータを読み込む.
     */
    public bool LoadSystemData()
    {
        // Returns true only when the file passed its checks and was read. Every false return has
        // already rebuilt the file from the current in-memory values.
        string path = SYSTEM_DATA_NAME;

        // システムデータが存在しない.
        if (!ES3.FileExists(path))
        {
            // No file: a plain rewrite is enough, so nothing is deleted first.
            Debug.Log("システムデータが見つかりません.");
            // 再生成.
            _RecreateSystemData(false);
            return false;
        }

        // 認証用キーが無い.
        if (!ES3.KeyExists("master_system_dorrilix", path))
        {
            // A file without the marker is treated as corrupt and is deleted before the current
            // values are written.
            Debug.Log("システムデータが破損しています.");
            // 再生成.
            _RecreateSystemData(true);
            return false;
        }

        // バージョンキーが無い.
        if (!ES3.KeyExists("version", path))
        {
            Debug.Log("システムデータが破損しています.");
            // 再生成.
            _RecreateSystemData(true);
            return false;
        }

        // Each data key is loaded if present. Otherwise the in-memory value is written straight to
        // the file without the cache, which fills in keys that older files lack.
        if (ES3.KeyExists("switches", path))
        {
            m_switches = ES3.Load<bool[]>("switches", path);
        }
        else
        {
            ES3.Save<bool[]>("switches", m_switches, path);
        }

        if (ES3.KeyExists("variables", path))
        {
            m_variables = ES3.Load<int[]>("variables", path);
        }
        else
        {
            ES3.Save<int[]>("variables", m_variables, path);
        }

        if (ES3.KeyExists("alreadyGetFiles", path))
        {
            m_alreadyGetFiles = ES3.Load<List<int>>("alreadyGetFiles", path);
        }
        else
        {
            ES3.Save<List<int>>("alreadyGetFiles", m_alreadyGetFiles, path);
        }

        Debug.Log("システムデータを読み込みました.");
        return true;
    }

    //! システムデータを再生成する.
    void _RecreateSystemData(bool deleteFlag)
    {
        // Deletion is needed only when a broken file exists; when the file is missing, deleting it
        // would do nothing.
        if (deleteFlag)
        {
            ES3.DeleteFile(SYSTEM_DATA_NAME);
            Debug.Log("システムデータを削除しました.");
        }

        // Called with newCreate false, so demo data is never carried over on a rebuild.
        SaveSystemData();
        Debug.Log("システムデータを再生成しました.");
    }

    /*
     * 指定したIDのファイルが取得済みかどうかを確認する.
     */
    public bool IsAlreadyGetFile(int fileId)
    {
        // Linear search over the list.
        if (m_alreadyGetFiles.Contains(fileId))
        {
            return true;
        }
        return false;
    }
}
