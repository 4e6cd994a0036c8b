using UnityEngine;
using Steamworks;

/// <summary>
/// SteamAPIの初期化・更新・終了を行う(Steamworks.NETのSteamManagerを元にしたもの)
/// Steam Deck判定とSteamの言語取得を追加
/// </summary>
[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    protected static bool s_EverInitialized = false;

    protected static SteamManager s_instance;
    protected static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                return new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            else
            {
                return s_instance;
            }
        }
    }

    protected bool m_bInitialized = false;
    public static bool Initialized
    {
        get
        {
            return Instance.m_bInitialized;
        }
    }

    /// <summary>
    /// Steam Deckで起動しているか
    /// </summary>
    public static bool IsSteamRunningOnSteamDeck()
    {
        if (!Initialized)
        {
            return false;
        }
        return SteamUtils.IsSteamRunningOnSteamDeck();
    }

    /// <summary>
    /// Steamで設定されているゲームの言語("japanese"、"english"など)
    /// </summary>
    public static string GetSteamLanguage()
    {
        if (!Initialized)
        {
            return "";
        }
        return SteamApps.GetCurrentGameLanguage();
    }

    protected virtual void Awake()
    {
        // 既に存在する場合は破棄
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;

        if (s_EverInitialized)
        {
            // SteamAPIは1回の起動で1度しか初期化できない
            throw new System.Exception("Tried to Initialize the SteamAPI twice in one session!");
        }

        // シーンをまたいで保持
        DontDestroyOnLoad(gameObject);

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogError("[Steamworks.NET] SteamAPI_Init() failed.");
            return;
        }

        s_EverInitialized = true;
    }

    protected virtual void OnEnable()
    {
        if (s_instance == null)
        {
            s_instance = this;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }

        s_instance = null;

        if (!m_bInitialized)
        {
            return;
        }

        SteamAPI.Shutdown();
        // 終了したので再度の初期化を許可する
        s_EverInitialized = false;
    }

    protected virtual void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }

        // コールバックを処理
        SteamAPI.RunCallbacks();
    }
}
