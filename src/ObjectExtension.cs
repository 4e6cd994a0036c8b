/*
 * Finds every component of type T with FindObjectsOfType, optionally including inactive ones. It
 * keeps only those whose GameObject belongs to the active scene, so objects in other loaded
 * scenes, including the DontDestroyOnLoad scene, are excluded. Results come back as a new list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Objectの拡張
/// </summary>
public static class ObjectExtension
{
    /// <summary>
    /// アクティブなシーンにあるコンポーネントを全て取得(DontDestroyOnLoadのものは除く)
    /// </summary>
    public static IEnumerable<T> GetComponentsInActiveScene<T>(bool includeInactive) where T : Component
    {
        Scene activeScene = SceneManager.GetActiveScene();
        List<T> result = new List<T>();
        foreach (T component in Object.FindObjectsOfType<T>(includeInactive))
        {
            if (component.gameObject.scene == activeScene)
            {
                result.Add(component);
            }
        }
        return result;
    }
}
