/*
 * Tests AudioManager, the shared sound service reached through AudioManager.Instance. The cases
 * cover voice priority per tag, stopping sound effects by tag, ending them at clip length, mixer
 * volumes computed from options and faded, background music restarted during a fade or replaced
 * during an intro, and sound detection limited by distance. Each test boots the game first so the
 * manager and its mixer exist.
 */
using UnityEngine;
using Xunit;

// J1 (AudioManager, on the system prefab): the rules that the sound calls of every part rest on.
public class AudioManagerTests
{
    [Fact]
    public void VoicesRespectPriorityAndStopByTag()
    {
        TestGame.Boot();
        var audio = AudioManager.Instance;
        var clip = AudioClip.Create("voice", 2f);
        var other = AudioClip.Create("other", 2f);

        audio.PlayVoice(clip, 1f, 1f, null, 4f, 32f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 5);
        // A second voice on the same tag with priority 1, below the playing 5, is expected to be
        // refused.
        audio.PlayVoice(other, 1f, 1f, null, 4f, 32f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 1);
        Assert.True(audio.IsPlayVoice(clip, null, ""));           // 優先度の低いボイスは再生しない
        Assert.False(audio.IsPlayVoice(other, null, ""));
        Assert.Equal(5, audio.GetVoicePriority("Minato"));

        // Priority 7 beats 5, so the new clip replaces the old one on that tag.
        audio.PlayVoice(other, 1f, 1f, null, 4f, 32f, false, "Minato", AudioManager.AudioSourcePriorityType.Medium, false, false, 7);
        Assert.False(audio.IsPlayVoice(clip, null, ""));          // 高い優先度は差し替える
        Assert.True(audio.IsPlayVoice(other, null, "Minato"));

        audio.StopVoice(null, null, "Minato", 0f);
        // Stopping the tag clears its priority back to -1, the value for no voice.
        Assert.Equal(-1, audio.GetVoicePriority("Minato"));

        audio.PlaySe(clip, 1f, 1f, null, 4f, 32f, false, "Door");
        audio.PlaySe(clip, 1f, 1f, null, 4f, 32f, false, "Bell");
        // Only the tag named here is stopped. The other effect keeps playing until its 2 second
        // clip ends.
        audio.StopSe(name: "Door");
        Assert.False(audio.IsPlaySe(null, null, "Door"));
        Assert.True(audio.IsPlaySe(null, null, "Bell"));
        TestGame.Wait(2.1f);                                       // クリップの長さで終わる
        Assert.False(audio.IsPlaySe(null, null, "Bell"));
    }

    [Fact]
    public void MixerVolumeFollowsOptionsAndFades()
    {
        TestGame.Boot();
        var audio = AudioManager.Instance;
        OptionData.Instance.m_masterVolume = 10;
        OptionData.Instance.m_bgmVolume = 5;
        // With option volumes on a 0 to 10 scale, master 10 maps to 1.0, which is 0 dB, and BGM 5
        // maps to 0.5, which is 20·log10(0.5) ≈ -6.02 dB.
        audio.UpdateAudioMixerVolume();
        audio.GetAudioMixer().GetFloat("MasterVolume", out float master);
        audio.GetAudioMixer().GetFloat("BgmVolume", out float bgm);
        Assert.Equal(0f, master, 3);
        Assert.Equal(20f * Mathf.Log10(0.5f), bgm, 3);

        // The third of the six flags is the only true one, and the test reads only BgmVolume after
        // each fade. A full fade out reaches -80 dB.
        audio.FadeOutAudioMixerVolumeRatio(false, false, true, false, false, false, 1f);
        TestGame.Wait(1.1f);
        audio.GetAudioMixer().GetFloat("BgmVolume", out bgm);
        Assert.Equal(-80f, bgm, 3);
        audio.FadeInAudioMixerVolumeRatio(false, false, true, false, false, false, 0.5f);
        TestGame.Wait(0.6f);
        audio.GetAudioMixer().GetFloat("BgmVolume", out bgm);
        Assert.Equal(20f * Mathf.Log10(0.5f), bgm, 3);

        audio.FadeOutAudioMixerVolumeRatio(false, false, true, false, false, false, 2f);
        TestGame.Wait(0.5f);
        // A fade in that starts partway through the 2 second fade out must return to the option
        // level (-6.02 dB) and not be dragged down by the rest of the fade out.
        audio.FadeInAudioMixerVolumeRatio(false, false, true, false, false, false, 0.5f);   // 長いフェードアウトの途中で戻す
        TestGame.Wait(2f);
        audio.GetAudioMixer().GetFloat("BgmVolume", out bgm);
        Assert.Equal(20f * Mathf.Log10(0.5f), bgm, 3);
    }

    [Fact]
    public void MusicAskedForAgainWhileFadingOutPlaysOnAndAReplacedIntroLeavesNoLoop()
    {
        TestGame.Boot();
        var audio = AudioManager.Instance;
        var theme = AudioClip.Create("theme", 30f);
        // Scans every AudioSource under the manager, because the test does not know which child
        // source carries the music.
        bool Playing(AudioClip clip) => System.Array.Exists(audio.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip == clip);

        audio.PlayBgm(theme, 1f, 1f, 0f, 0f, 0f, false, null);
        FrameDriver.Run(1);
        // A 1 second fade out. Halfway through it, the same theme is asked for again and must
        // still be playing after the fade would have ended.
        audio.StopBgm(1f, 0f);
        TestGame.Wait(0.5f);
        audio.PlayBgm(theme, 1f, 1f, 0f, 0f, 0f, false, null);   // フェードアウト中に同じ曲
        TestGame.Wait(1f);
        Assert.True(Playing(theme));

        var intro = AudioClip.Create("intro", 5f);
        var loop = AudioClip.Create("loop", 30f);
        audio.PlayBgm(loop, 1f, 1f, 0f, 0f, 0f, false, intro);
        FrameDriver.Run(1);
        // The new theme is requested while the intro still plays, with a non-zero value in the
        // sixth argument. Two seconds later only the theme may sound, so the queued loop must not
        // start after the intro.
        audio.PlayBgm(theme, 1f, 1f, 0f, 0f, 1f, false, null);   // イントロ中に遅れて別の曲へ
        TestGame.Wait(2f);
        Assert.True(Playing(theme));
        Assert.False(Playing(loop));
    }

    [Fact]
    public void SoundDetectionReachesListenersInRangeOnly()
    {
        SoundDetectionTest near = null, far = null;
        TestGame.Boot(() =>
        {
            near = new GameObject("near").AddComponent<SoundDetectionTest>();
            far = new GameObject("far").AddComponent<SoundDetectionTest>();
            // The far listener sits 50 units out, so the source at x = 5 is about 45 units from
            // it, past the 10 unit maximum distance. The near listener is 5 units away.
            far.transform.position = new Vector3(50f, 0f, 0f);
        });
        var log = new System.IO.StringWriter();                   // SoundDetectionTest は検知位置をログに出す
        var console = System.Console.Out;
        // Console output is redirected and logging is turned on so the detection line can be
        // captured. The finally block restores the console even if PlaySe throws.
        System.Console.SetOut(log);
        Debug.unityLogger.logEnabled = true;
        try
        {
            var source = new GameObject("source").transform;
            source.position = new Vector3(5f, 0f, 0f);
            AudioManager.Instance.PlaySe(AudioClip.Create("step", 0.2f), 1f, 1f, source, 1f, 10f, false, "", AudioManager.AudioSourcePriorityType.Medium, true);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        // Empty entries are dropped, so a trailing newline does not count as a second line.
        string[] lines = log.ToString().Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
        Assert.Single(lines);                                      // 範囲内の near だけが検知する
        Assert.Contains("(5.00, 0.00, 0.00)", lines[0]);
    }
}
