using System;
using UnityEngine;

/// <summary>
/// アイテムデータベース
/// </summary>
public class Database_item : ScriptableObject
{
    [Serializable]
    public class ItemData
    {
        public string nameKey;          // 名前のテキストキー
        public string descriptionKey;   // 説明のテキストキー
        public Sprite icon;             // アイコン
        public GameObject model;        // メニューに表示するモデル
        public bool showUseScreen;      // アイテム使用画面に表示するか
    }

    public ItemData[] items;
}
