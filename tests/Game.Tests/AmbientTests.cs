/*
 * Tests that ambient props move, glow and sound as their serialized settings and sent messages
 * direct. Each prop is built inside the TestGame.Boot callback with the Prop helpers, which set
 * private fields by name. The test body then drives time with TestGame.Wait or FrameDriver.Run and
 * reads transforms, mesh vertices, audio volume, the wind power held by TVEManager and material
 * floats. The second test feeds synthetic collisions to the collision sound components and checks
 * which clips AudioManager reports as playing. Both tests end by requiring that nothing was logged
 * to TestGame.Errors.
 */
using Host;
using TheVegetationEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J36: ambient movers and props (A3Redux, 00_pelvaren, WavyMesh, TVEController, SpriteMaterialController).
public class AmbientTests
{
    /// <summary>
    /// Makes a fresh named object and hands it to the overload below, so a prop and its settings
    /// fit on one line.
    /// </summary>
    static T Prop<T>(string name, params (string field, object value)[] settings) where T : Component
        => Prop<T>(Prefab.Object(name), settings);

    /// <summary>
    /// Adds T to an existing object, which lets a component share the object that holds its
    /// AudioSource, then applies each (field, value) pair in the order given.
    /// </summary>
    static T Prop<T>(GameObject go, params (string field, object value)[] settings) where T : Component
    {
        var c = Prefab.Add<T>(go);
        foreach (var (field, value) in settings) Prefab.Set(c, field, value);
        return c;
    }

    [Fact]
    public void PropsMoveGlowAndSoundAsTheirSettingsAndMessagesSay()
    {
        SinMoveAndRotate bob = null;
        RotationObject fan = null;
        SmoothFollower follower = null;
        WavyMesh water = null;
        AudioSource radio = null, cicada = null;
        Image poster = null;
        // Every prop is built inside the boot callback, so it exists before the first frame the
        // test drives.
        TestGame.Boot(() =>
        {
            // Only the Y axis has a non-zero amplitude (0.5) and all periods are π, so the lantern
            // should bob only vertically around the height 2 set on the next line.
            bob = Prop<SinMoveAndRotate>("Lantern", ("m_enableMove", true), ("m_moveAmplitudes", new Vector3(0f, 0.5f, 0f)), ("m_movePeriods", Vector3.one * Mathf.PI));
            bob.transform.localPosition = new Vector3(0f, 2f, 0f);
            fan = Prop<RotationObject>("Fan", ("m_enableAxisY", true), ("m_rotateSpeedY", 90f));
            follower = Prop<SmoothFollower>("Crow", ("m_enablePos", true));
            // The wave offsets the Y of the mesh's vertices, so the three-vertex mesh below gives
            // the test vertex 1 at (1, 0, 0) to watch rise and settle.
            water = Prop<WavyMesh>("Water", ("m_waveAmplitude", 1f), ("m_waveSpeedX", 1f), ("m_perlinNoiseScale", 0.3f));
            var mesh = new Mesh { vertices = new[] { Vector3.zero, new Vector3(1f, 0f, 0f), new Vector3(0f, 0f, 1f) } };
            water.gameObject.AddComponent<MeshFilter>().mesh = mesh;
            radio = Prefab.Object("Radio").AddComponent<AudioSource>();
            // Switch 400 is off at boot, so the volume should sit at the low end of the range
            // (0.2) until the switch turns on, then reach 0.9 over the 1 second transit.
            Prop<ChangeAudioParamBySwitch>(radio.gameObject, ("m_switchId", 400), ("m_transitTime", 1f), ("m_changeVolume", true), ("m_volumeRange", new Vector2(0.2f, 0.9f)));
            cicada = Prefab.Object("Cicada").AddComponent<AudioSource>();
            var calls = new DataTable.AudioRandomPlayDataRange { playDatas = new[] { new DataTable.AudioPlayDataRange { clip = AudioClip.Create("cicada", 2f) } } };
            // A 0.5 to 0.5 interval removes the randomness, so the single clip has started by the
            // time the asserts run.
            Prop<RandomIntervalPlayAudio>(cicada.gameObject, ("m_playDatas", calls), ("m_interval", new Vector2(0.5f, 0.5f)));
            // The wind controller needs a TVEManager instance in the scene, because its result is
            // read from TVEManager.Instance.
            Prefab.Object("TVE").AddComponent<TVEManager>();
            Prop<TVEController>("Wind", ("m_windPower", 2f), ("m_windPowerTransitTime", 1f));
            poster = Prefab.Object("Poster").AddComponent<Image>();
            // The poster gets its own material so that GetFloat("_Dissolve") later reads the value
            // the controller wrote.
            poster.material = new Material(Shader.Find("UI/Dissolve"));
            Prop<SpriteMaterialController>("Dissolve", ("m_image", poster), ("m_propertyName", "_Dissolve"), ("m_value", 1f), ("m_transitTime", 0.5f));
        });
        TestGame.Wait(0.5f);
        // Both values are rounded to one decimal before comparing, so the check only needs the
        // lantern near the top of its swing, 2 + 0.5.
        Assert.Equal(2.5f, bob.transform.localPosition.y, 1);     // 正弦波で上下
        bob.SendMessage("SetEnable", false);
        // SetEnable stops the motion and ResetTransform puts the lantern back at y = 2. The 0.2
        // second wait then proves it stays there.
        bob.SendMessage("ResetTransform");
        TestGame.Wait(0.2f);
        Assert.Equal(2f, bob.transform.localPosition.y, 3);

        // At 90 degrees a second for 1 second the fan should turn about 90 degrees. The 85 to 95
        // range allows for frame timing. The wait after EndRotate checks that the angle no longer
        // changes.
        fan.SendMessage("BeginRotate");
        TestGame.Wait(1f);
        fan.SendMessage("EndRotate");
        float angle = fan.transform.localEulerAngles.y;
        TestGame.Wait(0.5f);
        Assert.InRange(angle, 85f, 95f);
        Assert.Equal(angle, fan.transform.localEulerAngles.y);

        var branch = new GameObject("Branch").transform;
        branch.position = new Vector3(3f, 4f, 0f);
        follower.SetTarget(branch);
        // With only position following enabled, a single frame is expected to snap the crow
        // exactly onto the target.
        FrameDriver.Run(1);
        Assert.Equal(branch.position, follower.transform.position);

        // The mesh is fetched once, so both wave asserts read the same instance that the component
        // deforms.
        var mesh0 = water.GetComponent<MeshFilter>().mesh;
        water.SendMessage("PlayWaveAnimation", 0.5f);
        TestGame.Wait(1f);
        Assert.NotEqual(0f, mesh0.vertices[1].y);
        // After StopWaveAnimation with a 0.5 second fade, the 1 second wait must flatten vertex 1
        // back to y = 0 within four decimals.
        water.SendMessage("StopWaveAnimation", 0.5f);
        TestGame.Wait(1f);
        Assert.Equal(0f, mesh0.vertices[1].y, 4);

        Assert.Equal(0.2f, radio.volume, 3);                // スイッチで音量が変わる
        PlayerData.Instance.m_switches[400] = true;
        // 1.1 seconds covers the 1 second volume transit with a margin for the last frame.
        TestGame.Wait(1.1f);
        Assert.Equal(0.9f, radio.volume, 3);
        Assert.True(cicada.isPlaying);                      // 間隔をおいて鳴く
        Assert.Equal("cicada", cicada.clip.name);

        GameObject.Find("Wind").SendMessage("ChangeWindPower");
        GameObject.Find("Dissolve").SendMessage("Transit");
        // One wait covers both transits: 1 second for the wind and 0.5 seconds for the dissolve.
        TestGame.Wait(1.1f);
        Assert.Equal(2f, TVEManager.Instance.globalMotion.windPower, 3);
        Assert.Equal(1f, poster.material.GetFloat("_Dissolve"), 3);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void CollisionSoundsHeedLayerOnceOnlyGroupsAndImpactSpeed()
    {
        CollisionDetectPlayAudio left = null, right = null;
        CollisionDetectPlayAudioVelocity can = null;
        AudioClip thud = AudioClip.Create("thud", 1f), soft = AudioClip.Create("soft", 1f), hard = AudioClip.Create("hard", 1f);
        TestGame.Boot(() =>
        {
            var sound = new DataTable.AudioPlayDataRange { clip = thud };
            // Both doors share one sound and the once flag, and the next two lines put each door
            // in the other's group, so the first hit on either door uses up the sound for both.
            left = Prop<CollisionDetectPlayAudio>("DoorL", ("m_layer", 8), ("m_audioData", sound), ("m_onceFlag", true));
            right = Prop<CollisionDetectPlayAudio>("DoorR", ("m_layer", 8), ("m_audioData", sound), ("m_onceFlag", true));
            Prefab.Set(left, "m_group", new[] { right });
            Prefab.Set(right, "m_group", new[] { left });
            DataTable.AudioRandomPlayDataRange Sound(AudioClip c) => new DataTable.AudioRandomPlayDataRange { playDatas = new[] { new DataTable.AudioPlayDataRange { clip = c } } };
            // The entries are listed from the highest threshold (25) down to the lowest (1), each
            // with a 1 second ignore time, and a 0.5 squared-magnitude floor sits below all of
            // them.
            can = Prop<CollisionDetectPlayAudioVelocity>("Can", ("m_layer", 8), ("m_ignoreSqrMagnitude", 0.5f), ("m_playDataVelocitys", new[]
            {
                new CollisionDetectPlayAudioVelocity.PlayDataVelocity { velocity = 25f, playData = Sound(hard), ignoreTime = 1f },
                new CollisionDetectPlayAudioVelocity.PlayDataVelocity { velocity = 1f, playData = Sound(soft), ignoreTime = 1f },
            }));
        });
        var floor = Prefab.Object("Floor").AddComponent<BoxCollider>();
        // The floor is moved onto layer 8, the layer all three components listen to. The wall
        // keeps the default layer.
        floor.gameObject.layer = 8;
        var wall = Prefab.Object("Wall").AddComponent<BoxCollider>();
        bool Playing(AudioClip c) => AudioManager.Instance.IsPlaySe(c, null, "");
        // The collision is built with a relative velocity of speed along up, so the speed argument
        // alone decides the strength of the impact.
        void Hit(Component c, Collider other, float speed) => c.SendMessage("OnCollisionEnter", new Collision(other, Vector3.up * speed));

        Hit(left, wall, 3f);                        // 別レイヤーには反応しない
        Assert.False(Playing(thud));
        Hit(left, floor, 3f);
        Assert.True(Playing(thud));
        // The wait lets the thud finish, so the next false result comes from the group rule and
        // not from a clip that is still sounding.
        TestGame.Wait(1.1f);
        Hit(right, floor, 3f);                      // 同じグループは一度きり
        Hit(left, floor, 3f);
        Assert.False(Playing(thud));

        // A speed of 0.5 squares to 0.25, which is below the 0.5 floor.
        Hit(can, floor, 0.5f);                      // 弱すぎる衝突は無音
        Assert.False(Playing(soft) || Playing(hard));
        // The speeds 2 and 6 square to 4 and 36. These fall below and above the hard entry's 25,
        // and both are above the soft entry's 1.
        Hit(can, floor, 2f);
        Assert.True(Playing(soft) && !Playing(hard));
        Hit(can, floor, 6f);                        // 速ければ強い音
        Assert.True(Playing(hard));
        TestGame.Wait(0.5f);
        AudioManager.Instance.StopSe();
        // StopSe silences the clips, but only 0.5 of the 1 second ignore time has passed, so a new
        // hit must stay silent.
        Hit(can, floor, 6f);                        // どちらも間隔待ちの間は鳴らない
        Assert.False(Playing(soft) || Playing(hard));
        Assert.Empty(TestGame.Errors);
    }
}
