/*
 * Checks the TV object: turning on through an event, fading in picture, light and sound, captions
 * shown when the player is near, switching channels to a special program, turning off, and the
 * face that appears after long viewing once the game is cleared. BuildTv sets up the
 * TvController's private fields by reflection in the same way the room scene supplies them: two
 * programs, the first with only a normal clip and the second with a special clip controlled by
 * switch 300. Each test builds its own TV, either directly during boot or when a registered scene
 * is loaded.
 */
using Host;
using SensorToolkit;
using UnityEngine;
using UnityEngine.Video;
using Xunit;
using static EventBuilder;

// J33: TV — programs, channels, captions, the horror face.
public class TvTests
{
    static PlayerData PD => PlayerData.Instance;

    /// <summary>
    /// m_tv and m_player are rebuilt every time BuildTv runs and are read by the Enter, Video and
    /// AudioPos helpers.
    /// </summary>
    TvController m_tv;
    GameObject m_player;
    /// <summary>
    /// The clips are kept so tests can check with Assert.Same which clip the display's VideoPlayer
    /// actually holds.
    /// </summary>
    VideoClip[] m_clips = { new VideoClip("news", 300), new VideoClip("drama", 300), new VideoClip("special", 300) };

    // The TV as the room's scene holds it: screens with video players, lights, colliders and a program table.
    void BuildTv()
    {
        m_player = Prefab.Object("Player", null, "Player");
        m_player.AddComponent<BoxCollider>();
        m_tv = Prefab.Add<TvController>(Prefab.Object("TV"));
        foreach (string screen in new[] { "m_displayBaseObj", "m_displayObj", "m_displayNoiseObj", "m_displayFaceObj" })
        {
            var go = Prefab.Get<GameObject>(m_tv, screen);
            go.AddComponent<MeshRenderer>();
            // Only the main display and the noise screen play video, and both loop; the base and
            // face screens just get renderers.
            if (screen == "m_displayObj" || screen == "m_displayNoiseObj") go.AddComponent<VideoPlayer>().isLooping = true;
        }
        Prefab.Get<GameObject>(m_tv, "m_displayNoiseObj").GetComponent<VideoPlayer>().clip = new VideoClip("noise", 10);
        Prefab.Get<GameObject>(m_tv, "m_displayFaceObj").SetActive(false);
        // There are two separate trigger ranges: one for audio and the event, and a caption range
        // that Enter fires to show captions.
        Prefab.Set(m_tv, "m_eventCollider", Prefab.Object("AudioRange", m_tv.transform).AddComponent<EventCollider>());
        Prefab.Set(m_tv, "m_captionCollider", Prefab.Object("CaptionRange", m_tv.transform).AddComponent<EventCollider>());
        Prefab.Array<Light>(m_tv, "m_lights", 1);
        Prefab.Set(m_tv, "m_lightInitIntensitys", new[] { 2f });
        Prefab.Set(m_tv, "m_lightIntensityAmplitude", 0.2f);
        Prefab.Set(m_tv, "m_lightIntensityPeriod", 1f);
        Prefab.Set(m_tv, "m_noiseSe", new[] { AudioClip.Create("noise", 0.5f) });
        Prefab.Set(m_tv, "m_delayOn", 0.5f);
        Prefab.Set(m_tv, "m_fadeTimeOn", 0.5f);
        Prefab.Set(m_tv, "m_fadeTimeOff", 0.5f);
        var captions = new[] { new TvController.TvCaptionData { m_captionLabel = "TV_NEWS", m_captionTime = new Vector2(0f, 60f) } };
        // Builds a program entry; the normal audio uses volume 0.8 and the special audio 0.5, so
        // the source's volume shows which track is playing.
        TvController.TvProgramData Program(VideoClip normal, VideoClip special, int switchId) => new TvController.TvProgramData
        {
            m_normalVideoClip = normal, m_specialVideoClip = special, m_specialSwitchId = switchId,
            m_normalAudioClip = new DataTable.AudioPlayData { clip = AudioClip.Create(normal.name, 300f), volume = 0.8f, pitch = 0.1f },
            m_specialAudioClip = new DataTable.AudioPlayData { clip = AudioClip.Create("special", 300f), volume = 0.5f, pitch = 0.1f },
            m_normalCaptionData = captions, m_specialCaptionData = new TvController.TvCaptionData[0],
        };
        // The second program's special clip is used only while switch 300 is on; the first program
        // has no special clip at all.
        Prefab.Set(m_tv, "m_tvProgramDatas", new[] { Program(m_clips[0], null, 0), Program(m_clips[1], m_clips[2], 300) });
    }

    /// <summary>
    /// Simulates the player walking into the named range by sending the trigger message with the
    /// player's collider directly.
    /// </summary>
    void Enter(string range) => Prefab.Get<EventCollider>(m_tv, range).SendMessage("OnTriggerEnter", m_player.GetComponent<Collider>());
    VideoPlayer Video => Prefab.Get<GameObject>(m_tv, "m_displayObj").GetComponent<VideoPlayer>();
    Transform AudioPos => Prefab.Get<Transform>(m_tv, "m_audioPos");

    [Fact]
    public void TvTurnsOnShowsCaptionsChangesChannelAndTurnsOff()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            BuildTv();
            ev = Event("TvEvent", Send(m_tv.gameObject, "TurnOn"));
        });
        var display = Prefab.Get<GameObject>(m_tv, "m_displayObj").GetComponent<Renderer>().material;
        var light = Prefab.Get<Light[]>(m_tv, "m_lights")[0];
        Assert.False(light.gameObject.activeSelf);

        ev.ExecuteEventFromDirect(0);               // イベントがテレビをつける
        // 1.2 s covers the 0.5 s on-delay plus the 0.5 s fade-in set in BuildTv, with some margin.
        TestGame.Wait(1.2f);
        Assert.Same(m_clips[0], Video.clip);
        Assert.True(Video.isPlaying);
        Assert.Equal(0.78125f, display.GetColor("_BaseColor").a, 3);
        Assert.True(light.gameObject.activeSelf);
        // The allowed range is wider than the initial intensity 2 plus or minus the 0.2 amplitude,
        // so the flicker cannot make the check fail.
        Assert.InRange(light.intensity, 1.7f, 2.3f);
        Assert.True(AudioManager.Instance.IsPlaySe(null, AudioPos, ""));

        var caption = UICaptionAndChoices.Instance;
        Assert.False(caption.IsShowingObjectCaptionStable);
        Enter("m_captionCollider");                 // 近づくと字幕
        FrameDriver.Run(2);
        Assert.True(caption.IsShowingObjectCaptionStable);
        Assert.Equal("TV_NEWS", Prefab.Get<string>(caption, "m_currentObjectCaptionKey"));

        PD.m_switches[300] = true;                  // 特別番組の日
        // Switch 300 is already on, so changing to the second program plays its special clip, and
        // the empty caption list hides the caption.
        m_tv.ChangeChannel();
        FrameDriver.Run(2);
        Assert.Same(m_clips[2], Video.clip);
        Assert.False(caption.IsShowingObjectCaptionStable);     // この番組には字幕がない
        TestGame.Wait(0.5f);
        // After the wait the source volume is 0.5, the special audio's volume, where the normal
        // track would give 0.8.
        Assert.Equal(0.5f, AudioSourceAt(AudioPos).volume, 2);

        m_tv.TurnOff();
        // One second is longer than the 0.5 s fade-out, so afterwards the clip is cleared, the
        // sound and light are off and the display alpha is zero.
        TestGame.Wait(1f);
        Assert.Null(Video.clip);
        Assert.False(AudioManager.Instance.IsPlaySe(null, AudioPos, ""));
        Assert.False(light.gameObject.activeSelf);
        Assert.Equal(0f, display.GetColor("_BaseColor").a, 3);
        Assert.Empty(TestGame.Errors);
    }

    static AudioSource AudioSourceAt(Transform t) => t.GetComponentInChildren<AudioSource>();

    [Fact]
    public void HorrorFaceAppearsAfterTwoMinutesOfWatchingOnceCleared()
    {
        TestGame.Boot();
        // 別のセーブから: テレビはついたまま（チャンネル1）、ゲームはクリア済み
        SystemData.Instance.m_switches[30] = true;
        // These values are set before the scene loads, so the TV reads them when the room is
        // built.
        PD.m_variables_int[17] = 1;
        // The scene's build step also creates a camera whose insight sensor already sees
        // m_faceInsightObj, which is what counts as watching the screen.
        UnityEngine.SceneManagement.SceneManager.RegisterScene("room", () =>
        {
            GameScenes.AddCamera();
            BuildTv();
            var face = Prefab.Get<GameObject>(m_tv, "m_faceInsightObj");
            face.AddComponent<BoxCollider>();
            var camera = Prefab.Add<MainCameraStatus>(Prefab.Object("CameraStatus"));
            var sensor = Prefab.Object("Insight", camera.transform).AddComponent<TriggerSensor>();
            Prefab.Set(camera, "m_insightSensor", sensor);
            sensor.SendMessage("OnTriggerEnter", face.GetComponent<Collider>());     // 怖い顔の画面が視界内
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("room");
        // No TurnOn call is made; the video plays right after the load.
        FrameDriver.Run(2);
        Assert.True(Video.isPlaying);

        // At 119 s switch 550 is still off; 1.5 s later it is on, so the trigger lies between 119
        // and 120.5 s of watching.
        TestGame.Wait(119f);
        Assert.False(PD.m_switches[550]);
        TestGame.Wait(1.5f);
        Assert.True(PD.m_switches[550]);
        Assert.True(SystemData.Instance.m_switches[37]);
        Assert.True(TemporaryData.Instance.m_isUpdateSystemData);

        var displayObj = Prefab.Get<GameObject>(m_tv, "m_displayObj");
        var faceObj = Prefab.Get<GameObject>(m_tv, "m_displayFaceObj");
        // The face screen takes the main display's place for a while, and by the 11-second mark
        // the program is back with its sound.
        TestGame.Wait(5f);
        Assert.True(faceObj.activeSelf && !displayObj.activeSelf);     // 怖い顔
        TestGame.Wait(6f);
        Assert.True(displayObj.activeSelf && !faceObj.activeSelf);     // 番組に戻る
        Assert.True(AudioManager.Instance.IsPlaySe(null, AudioPos, ""));
        Assert.Empty(TestGame.Errors);
    }
}
