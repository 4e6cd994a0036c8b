/*
 * Central sound player built as a singleton. BGM and BGS each use a two-source MusicChannel that
 * alternates sources for crossfades and switches from an intro clip to a looping clip. SE, system
 * SE, voice and BGM-SE each keep a list of PlayingSound entries drawn from a shared pool of
 * AudioSources, and Update counts down stop timers, returns finished sources to the pool and
 * starts pending loop clips. Lookups match by clip, parent and tag, with unset criteria acting as
 * wildcards. Registered listeners get MesSoundDetection for loud enough nearby sounds, and mixer
 * volumes combine option settings with tweened fade ratios converted to decibels.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// サウンド管理
/// BGM・BGS（イントロ、フェード、ブレンド）、SE・システムSE・ボイス・BGM-SE（親Transform、タグ、優先度）、
/// 音探知、オーディオミキサーの音量を管理する
/// 初期化前に呼ばれても使えるように、再生元は必要になった時に作る
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    // プリセットSEの種類
    public enum PresetSeType
    {
        /// <summary>
        /// Values index m_presetSeDatas, so the inspector array must follow this order.
        /// </summary>
        Cursor,
        Decide,
        Cancel,
        Buzzer,
        Error,
        Item,
        Purchase,
        Tutorial,
    }

    // AudioSourceの優先度（AudioSource.priorityの値）
    public enum AudioSourcePriorityType
    {
        /// <summary>
        /// In Unity a lower number means higher priority, so Medium outranks Low when voices run
        /// short.
        /// </summary>
        Medium = 128,
        Low = 192,
    }

    // ミキサーの公開パラメータ名（FadeIn/OutAudioMixerVolumeRatioのフラグの順）
    private static readonly string[] MIXER_PARAM_NAMES = { "MasterVolume", "SeVolume", "BgmVolume", "SystemSeVolume", "VoiceVolume", "BgsVolume" };
    // オプションの音量の最大値
    private const float OPTION_VOLUME_MAX = 10.0f;
    // 無音のデシベル
    private const float MIN_DECIBEL = -80.0f;

    // 再生中のサウンド
    private class PlayingSound
    {
        public AudioSource source;
        public Transform parent;
        /// <summary>
        /// Set from the name argument. _Find compares it exactly, so an untagged sound only matches
        /// lookups with an empty name.
        /// </summary>
        public string tag;
        /// <summary>
        /// Compared by PlayVoice; the other lists store 0.
        /// </summary>
        public int priority;
        /// <summary>
        /// Seconds left before Update stops the source; zero or less means no timed stop.
        /// </summary>
        public float stopTimer;
        /// <summary>
        /// Set by PauseAllSeAndVoice so Update keeps the entry even though isPlaying is false.
        /// </summary>
        public bool isPaused;
    }

    // BGM・BGSのチャンネル
    private class MusicChannel
    {
        /// <summary>
        /// Two sources, so a new track can start on the idle one while the other fades out.
        /// </summary>
        public AudioSource[] sources = new AudioSource[2];
        /// <summary>
        /// Index 0 or 1, flipped with 1 - current on each new track.
        /// </summary>
        public int current;
        /// <summary>
        /// Loop clip waiting to start when the intro ends; null when nothing is pending.
        /// </summary>
        public AudioClip loopClip;
        /// <summary>
        /// Pending play or delayed-stop coroutine; null when idle, which _PlayMusic treats as
        /// settled.
        /// </summary>
        public Coroutine coroutine;
        /// <summary>
        /// Set by _StopMusic so that requesting the same clip during a fade-out restarts it instead
        /// of being ignored.
        /// </summary>
        public bool isStopping;
    }

    [Header("オーディオミキサー")]
    [SerializeField] private AudioMixer m_audioMixer;
    [SerializeField] private AudioMixerGroup m_bgmGroup;
    [SerializeField] private AudioMixerGroup m_bgsGroup;
    [SerializeField] private AudioMixerGroup m_seGroup;
    [SerializeField] private AudioMixerGroup m_systemSeGroup;
    [SerializeField] private AudioMixerGroup m_voiceGroup;

    [Header("プリセットSE（PresetSeTypeの順）")]
    [SerializeField] private DataTable.AudioPlayData[] m_presetSeDatas;

    [Header("ローパスフィルターのカットオフ周波数")]
    [SerializeField] private float m_lowPassCutoffFrequency = 1500.0f;

    /// <summary>
    /// Created on first use by _GetMusicChannel, so music calls work before any setup.
    /// </summary>
    private MusicChannel m_bgm;
    private MusicChannel m_bgs;
    private List<PlayingSound> m_seList = new List<PlayingSound>();
    private List<PlayingSound> m_systemSeList = new List<PlayingSound>();
    private List<PlayingSound> m_voiceList = new List<PlayingSound>();
    private List<PlayingSound> m_bgmSeList = new List<PlayingSound>();
    /// <summary>
    /// Inactive sources returned by _ReleaseSource and reused by _Play.
    /// </summary>
    private Stack<AudioSource> m_sourcePool = new Stack<AudioSource>();
    /// <summary>
    /// Fade multipliers per mixer parameter, in MIXER_PARAM_NAMES order, tweened between 0 and 1.
    /// </summary>
    private float[] m_volumeRatios = { 1f, 1f, 1f, 1f, 1f, 1f };

    // 音探知オブジェクト
    private class SoundDetectionObj
    {
        public GameObject obj;
        public float rangeRate;
        public float minVolume;
    }
    private List<SoundDetectionObj> m_soundDetectionObjs = new List<SoundDetectionObj>();

    // 更新処理
    private void Update()
    {
        // Each list is walked backwards so RemoveAt does not skip entries.
        foreach (List<PlayingSound> list in new[] { m_seList, m_systemSeList, m_voiceList, m_bgmSeList })
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                PlayingSound sound = list[i];
                // Paused sounds keep their timer frozen.
                if (sound.source && sound.stopTimer > 0.0f && !sound.isPaused)
                {
                    sound.stopTimer -= Time.deltaTime;
                    if (sound.stopTimer <= 0.0f)
                    {
                        sound.source.Stop();
                    }
                }
                // Drops entries whose source was destroyed with its parent, or that finished
                // without being paused; _ReleaseSource skips destroyed sources.
                if (!sound.source || (!sound.source.isPlaying && !sound.isPaused))
                {
                    _ReleaseSource(sound.source);
                    list.RemoveAt(i);
                }
            }
        }

        // イントロが終わったらループ部分を再生
        foreach (MusicChannel channel in new[] { m_bgm, m_bgs })
        {
            if (channel != null && channel.loopClip)
            {
                AudioSource source = channel.sources[channel.current];
                // When the non-looping intro ends, the queued loop clip takes over on the same
                // source and is cleared so it starts only once.
                if (!source.isPlaying)
                {
                    source.clip = channel.loopClip;
                    source.loop = true;
                    source.Play();
                    channel.loopClip = null;
                }
            }
        }
    }

    #region BGM・BGS

    // BGMを再生
    public void PlayBgm(AudioClip clip, float volume, float pitch, float fadeInTime, float fadeOutTime, float delayTime, bool fadeBlend, AudioClip introClip)
    {
        _PlayMusic(_GetMusicChannel(ref m_bgm, "BGM", m_bgmGroup), clip, volume, pitch, fadeInTime, fadeOutTime, delayTime, fadeBlend, introClip);
    }

    // BGSを再生
    public void PlayBgs(AudioClip clip, float volume, float pitch, float fadeInTime, float fadeOutTime, float delayTime, bool fadeBlend, AudioClip introClip)
    {
        _PlayMusic(_GetMusicChannel(ref m_bgs, "BGS", m_bgsGroup), clip, volume, pitch, fadeInTime, fadeOutTime, delayTime, fadeBlend, introClip);
    }

    // BGMを停止
    public void StopBgm(float fadeOutTime, float delayTime)
    {
        _StopMusic(_GetMusicChannel(ref m_bgm, "BGM", m_bgmGroup), fadeOutTime, delayTime);
    }

    // BGSを停止
    public void StopBgs(float fadeOutTime, float delayTime)
    {
        _StopMusic(_GetMusicChannel(ref m_bgs, "BGS", m_bgsGroup), fadeOutTime, delayTime);
    }

    // BGMを止めてアウトロを再生
    public void StopBgmOutro(AudioClip outroClip, float volume, float pitch)
    {
        MusicChannel channel = _GetMusicChannel(ref m_bgm, "BGM", m_bgmGroup);
        // Stops at once with no fade, then reuses the current source for the one-shot outro.
        // isStopping stays set, so a later PlayBgm of the same clip is not ignored.
        _StopMusic(channel, 0.0f, 0.0f);
        AudioSource source = channel.sources[channel.current];
        source.clip = outroClip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = false;
        source.Play();
    }

    // BGMのローパスフィルターを切り替える
    public void SetEnableBgmLowPassFilter(bool enable, float time = 0.0f, float cutoffFrequency = 22000.0f)
    {
        foreach (AudioSource source in _GetMusicChannel(ref m_bgm, "BGM", m_bgmGroup).sources)
        {
            AudioLowPassFilter filter = source.GetComponent<AudioLowPassFilter>();
            // The filter stays on while the cutoff tweens and is turned off on completion only
            // when enable is false, so a sweep back up is heard before the filter switches off.
            filter.enabled = true;
            // Killing by the filter id cancels an earlier sweep on this source.
            DOTween.Kill(filter);
            // SetUpdate(true) runs on unscaled time, so sweeps continue while Time.timeScale is 0.
            DOTween.To(() => filter.cutoffFrequency, x => filter.cutoffFrequency = x, cutoffFrequency, time)
                .SetId(filter).SetUpdate(true).OnComplete(() => filter.enabled = enable);
        }
    }

    /// <summary>
    /// On first use, assigns through ref a channel with two child objects named name plus index,
    /// each with an AudioSource routed to group and a disabled low-pass filter.
    /// </summary>
    private MusicChannel _GetMusicChannel(ref MusicChannel channel, string name, AudioMixerGroup group)
    {
        if (channel == null)
        {
            channel = new MusicChannel();
            for (int i = 0; i < channel.sources.Length; i++)
            {
                GameObject obj = new GameObject(name + i);
                obj.transform.SetParent(transform, false);
                channel.sources[i] = obj.AddComponent<AudioSource>();
                channel.sources[i].playOnAwake = false;
                channel.sources[i].outputAudioMixerGroup = group;
                obj.AddComponent<AudioLowPassFilter>().enabled = false;
            }
        }
        return channel;
    }

    private void _PlayMusic(MusicChannel channel, AudioClip clip, float volume, float pitch, float fadeInTime, float fadeOutTime, float delayTime, bool fadeBlend, AudioClip introClip)
    {
        AudioSource current = channel.sources[channel.current];
        // The same clip, or its intro, already playing with no pending change or stop is left
        // alone, so repeated calls do not restart the track.
        if (current.isPlaying && (current.clip == clip || current.clip == introClip) && channel.coroutine == null && !channel.isStopping)
        {
            return;     // 同じ曲は再生し直さない
        }
        if (channel.coroutine != null)
        {
            StopCoroutine(channel.coroutine);
        }
        channel.coroutine = StartCoroutine(_PlayMusicCoroutine(channel, clip, volume, pitch, fadeInTime, fadeOutTime, delayTime, fadeBlend, introClip));
    }

    private IEnumerator _PlayMusicCoroutine(MusicChannel channel, AudioClip clip, float volume, float pitch, float fadeInTime, float fadeOutTime, float delayTime, bool fadeBlend, AudioClip introClip)
    {
        // 再生中の曲をフェードアウト（ブレンドしない場合は終わるのを待つ）
        AudioSource old = channel.sources[channel.current];
        channel.loopClip = null;
        channel.isStopping = false;
        if (old.isPlaying)
        {
            _FadeOutAndStop(old, fadeOutTime);
            // Without blending, the new track waits for the fade-out to finish; with blending it
            // starts while the old one fades.
            if (!fadeBlend && fadeOutTime > 0.0f)
            {
                yield return new WaitForSecondsRealtime(fadeOutTime);
            }
        }
        if (delayTime > 0.0f)
        {
            yield return new WaitForSecondsRealtime(delayTime);
        }

        // Switches to the other source, e.g. current 0 becomes 1, so the fading track is not cut
        // off.
        channel.current = 1 - channel.current;
        AudioSource source = channel.sources[channel.current];
        // Clears any fade still running on this source from an earlier stop.
        source.DOKill();
        source.clip = introClip ? introClip : clip;
        // An intro plays once; the loop clip is stored in loopClip and started by Update when the
        // intro ends.
        source.loop = !introClip;
        source.pitch = pitch;
        // With a fade-in, the track starts silent and tweens up to volume on unscaled time.
        source.volume = fadeInTime > 0.0f ? 0.0f : volume;
        source.Play();
        if (fadeInTime > 0.0f)
        {
            source.DOFade(volume, fadeInTime).SetUpdate(true);
        }
        channel.loopClip = introClip ? clip : null;
        channel.coroutine = null;
    }

    /// <summary>
    /// Cancels any pending play, drops the queued loop clip and fades the current source,
    /// optionally after a realtime delay kept in channel.coroutine so a later play can cancel it.
    /// </summary>
    private void _StopMusic(MusicChannel channel, float fadeOutTime, float delayTime)
    {
        if (channel.coroutine != null)
        {
            StopCoroutine(channel.coroutine);
            channel.coroutine = null;
        }
        channel.loopClip = null;
        channel.isStopping = true;
        AudioSource source = channel.sources[channel.current];
        if (delayTime > 0.0f)
        {
            // The source is captured now, so the delayed fade targets the track that was current
            // when the stop was requested.
            channel.coroutine = StartCoroutine(_DelayedCall(delayTime, () => _FadeOutAndStop(source, fadeOutTime)));
        }
        else
        {
            _FadeOutAndStop(source, fadeOutTime);
        }
    }

    #endregion

    #region SE・システムSE・ボイス・BGM-SE

    // SEを再生
    public void PlaySe(AudioClip clip, float volume, float pitch, Transform parent = null, float minDistance = 4.0f, float maxDistance = 32.0f,
        bool loop = false, string name = "", AudioSourcePriorityType priorityType = AudioSourcePriorityType.Medium,
        bool enableDetection = false, bool enableLowPassFilter = false, float time = 0.0f, bool fadeIn = false)
    {
        PlayingSound sound = _Play(m_seList, m_seGroup, clip, volume, pitch, parent, minDistance, maxDistance, loop, name, priorityType, enableLowPassFilter, 0);
        // With fadeIn, time is the fade-in length and the volume restarts at 0; otherwise time
        // becomes the stop timer, where 0 plays until the clip ends.
        if (fadeIn)
        {
            // timeをかけてフェードイン
            sound.source.volume = 0.0f;
            sound.source.DOFade(volume, time).SetUpdate(true);
        }
        else
        {
            sound.stopTimer = time;
        }
        if (enableDetection)
        {
            // Detection uses the source's world position after parenting and the requested volume,
            // even during a fade-in.
            _NotifySoundDetection(sound.source.transform.position, volume, maxDistance);
        }
    }

    // システムSEを再生
    public void PlaySystemSe(AudioClip clip, float volume, float pitch, Transform parent = null, float minDistance = 4.0f, float maxDistance = 32.0f,
        bool loop = false, string name = "", AudioSourcePriorityType priorityType = AudioSourcePriorityType.Medium)
    {
        _Play(m_systemSeList, m_systemSeGroup, clip, volume, pitch, parent, minDistance, maxDistance, loop, name, priorityType, false, 0);
    }

    // プリセットSEを再生
    public void PlayPresetSe(PresetSeType type)
    {
        // Plays as a 2D system SE with no parent.
        DataTable.AudioPlayData data = m_presetSeDatas[(int)type];
        PlaySystemSe(data.clip, data.volume, data.pitch);
    }

    // ボイスを再生（同じタグのボイスが再生中なら、優先度が同じか高い場合だけ差し替える）
    public void PlayVoice(AudioClip clip, float volume, float pitch, Transform parent, float minDistance, float maxDistance,
        bool loop, string name, AudioSourcePriorityType priorityType, bool enableDetection, bool enableLowPassFilter, int priority, float stopTime = 0.0f)
    {
        // Untagged voices skip the priority check and never replace other voices.
        if (name != "")
        {
            // A voice with lower priority than a playing one with this tag is dropped, while equal
            // or higher stops those voices at once. With priority 2 playing, a new 2 replaces it
            // and a new 1 is ignored.
            if (GetVoicePriority(name) > priority)
            {
                return;
            }
            StopVoice(null, null, name, 0.0f);
        }
        PlayingSound sound = _Play(m_voiceList, m_voiceGroup, clip, volume, pitch, parent, minDistance, maxDistance, loop, name, priorityType, enableLowPassFilter, priority);
        sound.stopTimer = stopTime;
        if (enableDetection)
        {
            _NotifySoundDetection(sound.source.transform.position, volume, maxDistance);
        }
    }

    // BGM-SEを再生
    public void PlayBgmSe(AudioClip clip, float volume, float pitch, Transform parent, float minDistance, float maxDistance,
        bool loop, string name, AudioSourcePriorityType priorityType, float stopTime)
    {
        // Routed through the BGM mixer group but tracked apart from the music channels, with its
        // own stop timer.
        _Play(m_bgmSeList, m_bgmGroup, clip, volume, pitch, parent, minDistance, maxDistance, loop, name, priorityType, false, 0).stopTimer = stopTime;
    }

    // 再生中判定
    public bool IsPlaySe(AudioClip clip, Transform parent, string name)
    {
        return _Find(m_seList, clip, parent, name).Count > 0;
    }

    public bool IsPlaySystemSe(AudioClip clip, Transform parent, string name)
    {
        return _Find(m_systemSeList, clip, parent, name).Count > 0;
    }

    public bool IsPlayVoice(AudioClip clip, Transform parent, string name)
    {
        return _Find(m_voiceList, clip, parent, name).Count > 0;
    }

    // 再生中のボイスの優先度（再生していなければ-1）
    public int GetVoicePriority(string name)
    {
        // -1 means nothing with that tag plays, so PlayVoice accepts any priority of -1 or higher.
        int priority = -1;
        foreach (PlayingSound sound in _Find(m_voiceList, null, null, name))
        {
            priority = Mathf.Max(priority, sound.priority);
        }
        return priority;
    }

    // 停止
    public void StopSe(AudioClip clip = null, Transform parent = null, string name = "", float fadeTime = 0.0f)
    {
        _Stop(m_seList, clip, parent, name, fadeTime);
    }

    public void StopSystemSe(AudioClip clip = null, Transform parent = null, string name = "", float fadeTime = 0.0f)
    {
        _Stop(m_systemSeList, clip, parent, name, fadeTime);
    }

    public void StopVoice(AudioClip clip = null, Transform parent = null, string name = "", float fadeTime = 0.0f)
    {
        _Stop(m_voiceList, clip, parent, name, fadeTime);
    }

    public void StopBgmSe(AudioClip clip = null, Transform parent = null, string name = "", float fadeTime = 0.0f)
    {
        _Stop(m_bgmSeList, clip, parent, name, fadeTime);
    }

    public void StopAllBgmSe(float fadeTime)
    {
        _Stop(m_bgmSeList, null, null, "", fadeTime);
    }

    public void StopAllSeAndVoice()
    {
        _Stop(m_seList, null, null, "", 0.0f);
        _Stop(m_voiceList, null, null, "", 0.0f);
    }

    // 一時停止・再開
    public void PauseAllSeAndVoice()
    {
        // Only sounds playing now are paused and flagged, so Update keeps them and Resume unpauses
        // exactly these.
        foreach (PlayingSound sound in _Find(m_seList, null, null, "", m_voiceList))
        {
            if (sound.source.isPlaying)
            {
                sound.source.Pause();
                sound.isPaused = true;
            }
        }
    }

    public void ResumeAllSeAndVoice()
    {
        foreach (PlayingSound sound in _Find(m_seList, null, null, "", m_voiceList))
        {
            if (sound.isPaused)
            {
                sound.source.UnPause();
                sound.isPaused = false;
            }
        }
    }

    // SEの音量・ピッチ・再生位置
    public void ChangeSeVolume(AudioClip clip, Transform parent, string name, float volume, float time)
    {
        foreach (PlayingSound sound in _Find(m_seList, clip, parent, name))
        {
            // DOKill also cancels a stop fade, whose Stop then never runs, so the sound keeps
            // playing at the new volume.
            sound.source.DOKill();
            sound.source.DOFade(volume, time).SetUpdate(true);
        }
    }

    public void ChangeSePitch(AudioClip clip, Transform parent, string name, float pitch, float time)
    {
        foreach (PlayingSound sound in _Find(m_seList, clip, parent, name))
        {
            AudioSource source = sound.source;
            // Pitch tweens use the transform as id so they do not clash with volume tweens keyed
            // on the source.
            DOTween.Kill(source.transform);
            DOTween.To(() => source.pitch, x => source.pitch = x, pitch, time).SetId(source.transform).SetUpdate(true);
        }
    }

    public float GetPlayTimeSe(AudioClip clip, Transform parent, string name)
    {
        List<PlayingSound> sounds = _Find(m_seList, clip, parent, name);
        // Returns the first match's position, or 0 when nothing matches.
        return sounds.Count > 0 ? sounds[0].source.time : 0.0f;
    }

    public void SetPlayTimeSe(AudioClip clip, Transform parent, string name, float time)
    {
        foreach (PlayingSound sound in _Find(m_seList, clip, parent, name))
        {
            sound.source.time = time;
        }
    }

    private PlayingSound _Play(List<PlayingSound> list, AudioMixerGroup group, AudioClip clip, float volume, float pitch, Transform parent,
        float minDistance, float maxDistance, bool loop, string name, AudioSourcePriorityType priorityType, bool enableLowPassFilter, int priority)
    {
        // Reuses a pooled source when one is available, otherwise creates one.
        AudioSource source = m_sourcePool.Count > 0 ? m_sourcePool.Pop() : _CreateSource();
        // Without a parent the source stays under the manager and plays 2D; with one it follows
        // the parent in full 3D.
        source.transform.SetParent(parent ? parent : transform, false);
        source.transform.localPosition = Vector3.zero;
        source.gameObject.SetActive(true);
        // Every property is set on each play because pooled sources keep values from earlier use.
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = loop;
        source.spatialBlend = parent ? 1.0f : 0.0f;
        source.minDistance = minDistance;
        source.maxDistance = maxDistance;
        source.priority = (int)priorityType;
        source.outputAudioMixerGroup = group;
        AudioLowPassFilter filter = source.GetComponent<AudioLowPassFilter>();
        filter.enabled = enableLowPassFilter;
        filter.cutoffFrequency = m_lowPassCutoffFrequency;
        source.Play();

        PlayingSound sound = new PlayingSound { source = source, parent = parent, tag = name, priority = priority };
        list.Add(sound);
        return sound;
    }

    private AudioSource _CreateSource()
    {
        // New sources start at the scene root; _Play reparents them immediately.
        GameObject obj = new GameObject("AudioSource");
        AudioSource source = obj.AddComponent<AudioSource>();
        source.playOnAwake = false;
        obj.AddComponent<AudioLowPassFilter>();
        return source;
    }

    // 再生元をプールに戻す（親と一緒に破棄されたものは戻さない）
    private void _ReleaseSource(AudioSource source)
    {
        // A source destroyed with its parent compares false and is not pooled.
        if (source)
        {
            // Kills volume and pitch tweens so none act on the source after reuse.
            source.DOKill();
            DOTween.Kill(source.transform);
            source.Stop();
            // Moved back under the manager before deactivation so it survives its former parent
            // being destroyed.
            source.transform.SetParent(transform, false);
            source.gameObject.SetActive(false);
            m_sourcePool.Push(source);
        }
    }

    // 条件（クリップ・親・タグ）に合う再生中のサウンド。指定のないものは全てに合う
    private List<PlayingSound> _Find(List<PlayingSound> list, AudioClip clip, Transform parent, string name, List<PlayingSound> other = null)
    {
        List<PlayingSound> result = new List<PlayingSound>();
        // The optional second list lets pause and resume search SE and voice together.
        foreach (List<PlayingSound> l in other == null ? new[] { list } : new[] { list, other })
        {
            foreach (PlayingSound sound in l)
            {
                // Stopped, unpaused sources are excluded even before Update removes them; a null
                // clip or parent or an empty name matches anything.
                if (sound.source && (sound.source.isPlaying || sound.isPaused)
                    && (!clip || sound.source.clip == clip)
                    && (!parent || sound.parent == parent)
                    && (string.IsNullOrEmpty(name) || sound.tag == name))
                {
                    result.Add(sound);
                }
            }
        }
        return result;
    }

    private void _Stop(List<PlayingSound> list, AudioClip clip, Transform parent, string name, float fadeTime)
    {
        foreach (PlayingSound sound in _Find(list, clip, parent, name))
        {
            // Clearing isPaused lets Update release the sound once it has stopped.
            sound.isPaused = false;
            _FadeOutAndStop(sound.source, fadeTime);
        }
    }

    private void _FadeOutAndStop(AudioSource source, float fadeTime)
    {
        source.DOKill();
        if (fadeTime > 0.0f)
        {
            // Runs on unscaled time; Stop is called only if the tween completes, so killing it
            // leaves the source playing.
            source.DOFade(0.0f, fadeTime).SetUpdate(true).OnComplete(source.Stop);
        }
        else
        {
            source.Stop();
        }
    }

    /// <summary>
    /// Waits in real time, so delays ignore Time.timeScale.
    /// </summary>
    private IEnumerator _DelayedCall(float delay, System.Action callback)
    {
        yield return new WaitForSecondsRealtime(delay);
        callback();
    }

    #endregion

    #region 音探知

    // 音探知オブジェクトを登録（音の届く距離にrangeRateを掛けた範囲で、minVolumeより大きい音を検知する）
    public void AddSoundDetectionObj(GameObject obj, float rangeRate, float minVolume)
    {
        // Registering an object again replaces its entry, and destroyed objects are purged.
        m_soundDetectionObjs.RemoveAll(d => d.obj == obj || !d.obj);
        m_soundDetectionObjs.Add(new SoundDetectionObj { obj = obj, rangeRate = rangeRate, minVolume = minVolume });
    }

    private void _NotifySoundDetection(Vector3 position, float volume, float maxDistance)
    {
        m_soundDetectionObjs.RemoveAll(d => !d.obj);
        // Iterates a copy, so a receiver that calls AddSoundDetectionObj does not break the loop.
        foreach (SoundDetectionObj d in m_soundDetectionObjs.ToArray())
        {
            // With maxDistance 32 and rangeRate 0.5 the reach is 16 units. The volume must be
            // strictly greater than minVolume and the object active.
            if (d.obj.activeInHierarchy && volume > d.minVolume
                && Vector3.Distance(d.obj.transform.position, position) <= maxDistance * d.rangeRate)
            {
                d.obj.SendMessage("MesSoundDetection", position, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    #endregion

    #region オーディオミキサー

    public AudioMixer GetAudioMixer()
    {
        return m_audioMixer;
    }

    // オプションの音量とフェードの割合をミキサーに反映
    public void UpdateAudioMixerVolume()
    {
        OptionData option = SingletonMonoBehaviour<OptionData>.Instance;
        // Order matches MIXER_PARAM_NAMES; the last slot, BGS, takes the sound-effects option
        // volume.
        int[] volumes = { option.m_masterVolume, option.m_soundEffectsVolume, option.m_bgmVolume, option.m_systemSoundEffectsVolume, option.m_voiceVolume, option.m_soundEffectsVolume };
        for (int i = 0; i < MIXER_PARAM_NAMES.Length; i++)
        {
            // Option 5 with ratio 1 gives linear 0.5, about -6 dB; linear at or below 0.0001
            // becomes -80 dB, and results are kept at -80 or above.
            float linear = volumes[i] / OPTION_VOLUME_MAX * m_volumeRatios[i];
            m_audioMixer.SetFloat(MIXER_PARAM_NAMES[i], linear > 0.0001f ? Mathf.Max(MIN_DECIBEL, 20.0f * Mathf.Log10(linear)) : MIN_DECIBEL);
        }
    }

    // 指定グループの音量を0へフェード
    public void FadeOutAudioMixerVolumeRatio(bool master, bool se, bool bgm, bool systemSe, bool voice, bool bgs, float time)
    {
        _FadeAudioMixerVolumeRatio(new[] { master, se, bgm, systemSe, voice, bgs }, 0.0f, time);
    }

    // 指定グループの音量を元へフェード
    public void FadeInAudioMixerVolumeRatio(bool master, bool se, bool bgm, bool systemSe, bool voice, bool bgs, float time)
    {
        _FadeAudioMixerVolumeRatio(new[] { master, se, bgm, systemSe, voice, bgs }, 1.0f, time);
    }

    private void _FadeAudioMixerVolumeRatio(bool[] flags, float ratio, float time)
    {
        for (int i = 0; i < flags.Length; i++)
        {
            if (flags[i])
            {
                // Copying i gives each closure its own group, since a for-loop variable is shared
                // across iterations.
                int group = i;
                // Killing by parameter name restarts one group's fade without touching the others.
                DOTween.Kill(MIXER_PARAM_NAMES[group]);
                // Each step rewrites all mixer parameters so the changing ratio takes effect;
                // unscaled time keeps fades running while Time.timeScale is 0.
                DOTween.To(() => m_volumeRatios[group], x => m_volumeRatios[group] = x, ratio, time)
                    .SetId(MIXER_PARAM_NAMES[group]).SetTarget(m_audioMixer).SetUpdate(true).OnUpdate(UpdateAudioMixerVolume).OnComplete(UpdateAudioMixerVolume);
            }
        }
    }

    #endregion
}
