/*
 * ScriptableObject asset holding an array of entries, each wrapping one effect prefab.
 */
using System;
using UnityEngine;

/// <summary>
/// エフェクトデータベース
/// </summary>
public class Database_effect : ScriptableObject
{
    [Serializable]
    public class EffectData
    {
        public GameObject effectPrefab;
    }

    public EffectData[] effects;
}
