/*
 * ScriptableObject asset listing readable files. Each file has a name text key, sounds for opening
 * it and turning pages, and an ordered list of pages. Each page has a body text key, its
 * alignment, an optional sprite with its display size, and flags for image/text switching.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ファイルデータベース
/// </summary>
public class Database_file : ScriptableObject
{
    [Serializable]
    public class PageData
    {
        public string textKey;              // 本文のテキストキー
        public TextAlignment alignment;     // 本文の揃え
        public Sprite sprite;               // 画像
        public Vector2 spriteSize;          // 画像の大きさ
        public bool enableChangeMode;       // 画像と本文を切り替えられるか
        public bool beginImage;             // 画像から表示するか
    }

    [Serializable]
    public class FileData
    {
        public string nameKey;                          // 名前のテキストキー
        public DataTable.AudioPlayData openAudio;       // 開く音
        public DataTable.AudioPlayData pageAudio;       // ページをめくる音
        public List<PageData> pages;                    // ページ
    }

    /// <summary>
    /// Each array element describes one complete file.
    /// </summary>
    public FileData[] files;
}
