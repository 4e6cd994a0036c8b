/*
 * Serializable data classes for inspector settings and save data, plus audio play data that picks
 * clips and randomizes volume and pitch. Sounds resolve in layers: AttackData.hitSound is a group
 * whose GetPlayDatas asks each AudioRandomPlayDataRange for one entry. That entry's GetPlayData
 * rolls its own volume and pitch into a fresh AudioPlayData. Empty or null arrays give an
 * AudioPlayData with no clip and volume and pitch of 1, so callers always get an object back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// インスペクターやセーブデータで使うデータ定義
/// </summary>
namespace DataTable
{
    /// <summary>
    /// キーと値の組(アイテムID→所持数、階層→スイッチIDなど)
    /// </summary>
    [Serializable]
    public class KeyAndValue
    {
        public int Key;
        public int Value;
    }

    /// <summary>
    /// セーブ日時
    /// </summary>
    [Serializable]
    public class SaveDate
    {
        public int year;
        public int month;
        public int day;
        public int hour;
        public int minute;
        public int second;
    }

    /// <summary>
    /// 揺れのパラメータ
    /// </summary>
    [Serializable]
    public class ShakeParam
    {
        public float duration;
        public float strength;
        public int vibrato;
    }

    /// <summary>
    /// 振動のパラメータ
    /// </summary>
    [Serializable]
    public class VibrationParam
    {
        public float power;
        public float duration;
    }

    /// <summary>
    /// 時間の種類
    /// </summary>
    public enum TimeType
    {
        GameTime,   // ゲーム内時間(タイムスケールの影響を受ける)
        RealTime,   // 実時間
    }

    /// <summary>
    /// 足音の種類(FootstepPlayerの足音リストの番号)
    /// </summary>
    public enum FootstepType
    {
        Grass = 1,  // 草
    }

    /// <summary>
    /// 音の再生データ
    /// </summary>
    [Serializable]
    public class AudioPlayData
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public float pitch = 1.0f;
    }

    /// <summary>
    /// 音量・ピッチに幅のある再生データ
    /// </summary>
    [Serializable]
    public class AudioPlayDataRange
    {
        public AudioClip clip;
        /// <summary>
        /// x is the lower bound and y the upper; the Vector2.one default gives a fixed volume or
        /// pitch of 1.
        /// </summary>
        public Vector2 volumeRange = Vector2.one;
        public Vector2 pitchRange = Vector2.one;

        public AudioPlayData GetPlayData()
        {
            // A new object is built on each call, so rolled values are never shared between plays.
            AudioPlayData data = new AudioPlayData();
            data.clip = clip;
            // For example, volumeRange (0.8, 1.0) with pitchRange (1, 1) yields something like
            // volume 0.93 and pitch exactly 1.
            data.volume = UnityEngine.Random.Range(volumeRange.x, volumeRange.y);
            data.pitch = UnityEngine.Random.Range(pitchRange.x, pitchRange.y);
            return data;
        }
    }

    /// <summary>
    /// 複数の中からランダムに選ぶ再生データ
    /// </summary>
    [Serializable]
    public class AudioRandomPlayData
    {
        public AudioPlayData[] playDatas;

        public AudioPlayData GetPlayData()
        {
            if (playDatas == null || playDatas.Length == 0)
            {
                // データ無し(クリップ無し)
                return new AudioPlayData();
            }
            // Integer Random.Range excludes the max, so with 3 entries the index is 0, 1 or 2. The
            // stored instance itself is returned, so a caller that edits it changes the table
            // entry.
            return playDatas[UnityEngine.Random.Range(0, playDatas.Length)];
        }
    }

    /// <summary>
    /// 複数の中からランダムに選ぶ、幅のある再生データ
    /// </summary>
    [Serializable]
    public class AudioRandomPlayDataRange
    {
        public AudioPlayDataRange[] playDatas;

        public AudioPlayData GetPlayData()
        {
            if (playDatas == null || playDatas.Length == 0)
            {
                // データ無し(クリップ無し)
                return new AudioPlayData();
            }
            // Picks one range entry, then rolls its volume and pitch, so both the clip and its
            // levels vary per play.
            return playDatas[UnityEngine.Random.Range(0, playDatas.Length)].GetPlayData();
        }
    }

    /// <summary>
    /// 同時に鳴らす音のグループ(それぞれランダムに選ぶ)
    /// </summary>
    [Serializable]
    public class AudioRandomPlayGroupRange
    {
        public AudioRandomPlayDataRange[] group;

        public IEnumerable<AudioPlayData> GetPlayDatas()
        {
            List<AudioPlayData> result = new List<AudioPlayData>();
            // A null group yields an empty list rather than null.
            if (group != null)
            {
                foreach (AudioRandomPlayDataRange data in group)
                {
                    // Each entry rolls on its own, so a group of two returns two play datas in
                    // group order, meant to sound together.
                    result.Add(data.GetPlayData());
                }
            }
            return result;
        }
    }

    /// <summary>
    /// 攻撃データ
    /// </summary>
    [Serializable]
    public class AttackData
    {
        public AudioRandomPlayGroupRange hitSound;
    }

    /// <summary>
    /// エフェクトの再生データ
    /// </summary>
    [Serializable]
    public class EffectPlayData
    {
        public int effectId;
        public Vector3 position;
        public Vector3 rotation;
        public TimeType timeType;
        public Transform parent;
        public bool worldSpace;
    }
}
