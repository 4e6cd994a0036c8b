/*
 * Instance returns the cached object or, if none is cached or the cached one was destroyed,
 * searches the scene with FindObjectOfType and caches the result. It may return null when no such
 * object exists.
 */
using UnityEngine;

/// <summary>
/// シングルトンのMonoBehaviour
/// Awake前に参照されることがあるため、未取得なら探して保持する
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // 破棄済みもnull扱い(UnityEngine.Objectの比較)
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            return instance;
        }
    }
}
