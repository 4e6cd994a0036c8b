/*
 * Tracks which GameObjects are inside this object's trigger collider, plus any added by hand, so
 * event conditions can ask whether an active object, optionally with a given tag, is inside.
 * Unity's trigger callbacks and the public add, remove and reset methods all edit one list that
 * never holds duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントトリガー判定用スクリプト
/// </summary>
public class EventCollider : MonoBehaviour
{
    /// <summary>
    /// Created in Start and released in OnDestroy, so it only exists between those two calls.
    /// </summary>
    private List<GameObject> m_insideObjects;        // トリガー内にあるオブジェクトリスト

    // 起動時に呼ばれる処理
    private void Start()
    {
        m_insideObjects = new List<GameObject>();
    }

    // 破棄時に呼ばれる処理
    private void OnDestroy()
    {
        if(m_insideObjects != null)
        {
            m_insideObjects.Clear();
            m_insideObjects = null;
        }
    }

    // トリガー内に入った時に呼ばれる処理
    private void OnTriggerEnter(Collider other)
    {
        if(m_insideObjects.Contains(other.gameObject) == false)
        {
            m_insideObjects.Add(other.gameObject);      // トリガー内に入ったオブジェクトを登録
        }
    }

    // トリガー内から出た時に呼ばれる処理
    private void OnTriggerExit(Collider other)
    {
        if(m_insideObjects.Contains(other.gameObject))
        {
            m_insideObjects.Remove(other.gameObject);   // トリガー内から出たオブジェクトを削除
        }
    }

    // タグ名を指定し、トリガー内にあるか判定
    public bool IsInsideObject(string tag)
    {
        // Entries whose objects were destroyed compare equal to null, so they are removed here
        // before any check.
        m_insideObjects.RemoveAll(go => go == null);
        // An empty tag means any active object counts. For example, with one inactive tagged
        // object and one active untagged object inside, "" returns true while that tag returns
        // false.
        if(tag == "")
        {
            if(m_insideObjects.Exists(go => go.activeInHierarchy))
            {
                return true;
            }
        }
        else
        {
            foreach(GameObject go in m_insideObjects)
            {
                if(go.activeInHierarchy && go.CompareTag(tag) == true)
                {
                    return true;
                }
            }
        }

        return false;
    }

    // 指定したオブジェクトを動的に追加
    public void AddObject(GameObject obj)
    {
        // Uses the same no-duplicate rule as entering the trigger, so an object added by hand that
        // later enters is still listed only once.
        if(m_insideObjects.Contains(obj) == false)
        {
            m_insideObjects.Add(obj);
        }
    }

    // 指定したオブジェクトを動的に削除
    public void RemoveObject(GameObject obj)
    {
        if(m_insideObjects.Contains(obj))
        {
            m_insideObjects.Remove(obj);
        }
    }

    // 判定に入っているオブジェクトを全削除する
    public void ResetEventCollider()
    {
        // Clears the list without any exit callbacks, so objects that are still inside are listed
        // again only when they next enter.
        m_insideObjects.Clear();
    }
}
