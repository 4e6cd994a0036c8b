/*
 * Drives lights through the game loop and checks what the light scripts do to them. The first test
 * builds four lights registered with the LightManager, two culled by box volumes and two with
 * distance-based shadow updates. It then moves the main camera and reads back each light's active
 * state, shadow state and shadow update mode, and ends by toggling the volumetric option. The
 * second test sends messages to flicker, emission, reset and shine components and samples
 * intensity and colour after timed waits. Each test builds its objects in the Boot callback and
 * requires an empty error log at the end.
 */
using System;
using Host;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

// J35: lights — culling and shadow update by distance, Perlin flicker, emission, highlight.
public class LightTests
{
    // A light registered with the LightManager, as a lit scene holds it.
    static HDAdditionalLightData Register(string name, Vector3 position, Action<LightManagerRegister> setup)
    {
        var go = Prefab.Object(name);
        go.transform.position = position;
        go.AddComponent<Light>();
        var hd = go.AddComponent<HDAdditionalLightData>();
        // Starting in OnDemand means a later EveryFrame reading can only have been written by the
        // manager.
        hd.shadowUpdateMode = ShadowUpdateMode.OnDemand;
        // The register component is added after the light data it acts on and is handed to setup,
        // which writes its serialized fields.
        setup(go.AddComponent<LightManagerRegister>());
        return hd;
    }

    /// <summary>
    /// Gives the light one culling box with half extents 5, so the box spans 5 units either side of
    /// center on each axis; with shadowOnly the light stays active and only its shadows follow the
    /// box, as the porch checks show.
    /// </summary>
    static void Cull(LightManagerRegister r, Vector3 center, bool shadowOnly)
    {
        Prefab.Set(r, "m_enableVolumeCulling", true);
        Prefab.Set(r, "m_shadowOnly", shadowOnly);
        Prefab.Set(r, "m_cullingVolumeList", new[] { new LightManagerRegister.LightManagerVolume { m_volumePosition = center, m_volumeHalfExtents = Vector3.one * 5f } });
    }

    /// <summary>
    /// Turns on spread-out shadow updates with an every-frame zone; 25 is a squared distance, so a
    /// light within 5 units of the camera qualifies for every-frame updates.
    /// </summary>
    static void Distribute(LightManagerRegister r)
    {
        Prefab.Set(r, "m_enableDistributeShadowUpdate", true);
        Prefab.Set(r, "m_useNearEveryFrameUpdate", true);
        Prefab.Set(r, "m_everyFrameUpdateSqrDistance", 25f);
    }

    [Fact]
    public void LightsAreCulledByVolumeAndShadowsUpdatedByDistance()
    {
        HDAdditionalLightData room = null, porch = null, lamp = null, far = null;
        TestGame.Boot(() =>
        {
            var manager = Prefab.Add<LightManager>(Prefab.Object("LightManager"));
            // One culling step and one shadow request per frame; with two lights in each group,
            // the four-frame runs below leave time for every light to be visited.
            Prefab.Set(manager, "m_volumeCullingNumPerFrame", 1);
            Prefab.Set(manager, "m_distributeShadowUpdateNumPerFrame", 1);
            room = Register("Room", Vector3.zero, r => Cull(r, Vector3.zero, false));
            porch = Register("Porch", new Vector3(20f, 0f, 0f), r => Cull(r, new Vector3(20f, 0f, 0f), true));
            lamp = Register("Lamp", new Vector3(2f, 0f, 0f), Distribute);
            far = Register("Far", new Vector3(28f, 0f, 0f), Distribute);
            // Set before any option is applied, so the option toggle at the end can show that each
            // light returns to its own starting value rather than to true.
            far.affectsVolumetric = false;
        });
        // The assertions after this run expect the camera inside the room box (x from -5 to 5) and
        // outside the porch box (x from 15 to 25).
        FrameDriver.Run(4);
        Assert.True(room.gameObject.activeSelf);            // カメラがボリューム内
        Assert.False(porch.StandInShadowsEnabled);          // 影だけ切り替えるライト
        Assert.True(porch.gameObject.activeSelf);
        Assert.Equal(ShadowUpdateMode.EveryFrame, lamp.shadowUpdateMode);   // 近いライトは毎フレーム
        Assert.Equal(ShadowUpdateMode.OnDemand, far.shadowUpdateMode);
        // Requests are counted from here so the next check measures only the following four
        // frames; with at most one request per frame, far gets between 1 and 4.
        int requests = far.StandInShadowMapRequests;
        FrameDriver.Run(4);
        Assert.InRange(far.StandInShadowMapRequests - requests, 1, 4);     // 遠いライトは分散して要求時更新
        Assert.Equal(0, lamp.StandInShadowMapRequests);

        // x = 24 lies inside the porch box and outside the room box, and puts lamp 22 units away
        // (484 > 25) and far 4 units away (16 < 25), which swaps their update modes.
        Camera.main.transform.position = new Vector3(24f, 0f, 0f);
        FrameDriver.Run(4);
        Assert.False(room.gameObject.activeSelf);
        Assert.True(porch.StandInShadowsEnabled);
        Assert.Equal(ShadowUpdateMode.OnDemand, lamp.shadowUpdateMode);
        Assert.Equal(ShadowUpdateMode.EveryFrame, far.shadowUpdateMode);

        // オプションのボリュームライト: オフで全て切り、オンで各ライトの初期値に戻す
        var option = OptionData.Instance;
        option.m_volumeLight = false;
        option.ApplyOptionVolume();
        Assert.False(lamp.affectsVolumetric);
        option.m_volumeLight = true;
        option.ApplyOptionVolume();
        Assert.True(lamp.affectsVolumetric);
        // far was set to false during setup, so restoring initial values keeps it false.
        Assert.False(far.affectsVolumetric);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void FlickerEmissionAndShineFollowTheirMessages()
    {
        Light flicker = null, reset = null, ufoLight = null;
        Material glow = null, sign = null;
        UfoMarkController ufo = null;
        TestGame.Boot(() =>
        {
            // The flicker light is driven by Perlin noise around a base intensity of 4 with
            // amplitude 2.
            flicker = Prefab.Object("Candle").AddComponent<Light>();
            var control = flicker.gameObject.AddComponent<LightControlByPerlinNoise>();
            Prefab.Set(control, "m_baseIntensity", 4f);
            Prefab.Set(control, "m_intensityAmplitude", 2f);
            Prefab.Set(control, "m_noiseSpeed", new Vector2(3f, 2f));
            var glowRenderer = Prefab.Object("Lantern").AddComponent<MeshRenderer>();
            glowRenderer.material.SetColor("_EmissiveColor", Color.white);
            // m_playOnAwake makes this emission vary without any message, which the glow check
            // further down relies on.
            Prefab.Set(glowRenderer.gameObject.AddComponent<EmissionControlByPerlinNoise>(), "m_playOnAwake", true);
            Prefab.Set(glowRenderer.GetComponent<EmissionControlByPerlinNoise>(), "m_baseIntensity", 2f);
            glow = glowRenderer.material;
            var signRenderer = Prefab.Object("Sign").AddComponent<MeshRenderer>();
            sign = signRenderer.material;
            // Entry 0 is left at its defaults and entry 1 targets red over 1 second;
            // TransitEmission picks the entry by its index.
            Prefab.Set(signRenderer.gameObject.AddComponent<EmissionControlByMessage>(), "m_emissionControlList",
                new[] { new EmissionControlByMessage.EmissionControlData(), new EmissionControlByMessage.EmissionControlData { m_color = Color.red, m_transitTime = 1f } });
            reset = Prefab.Object("Lamp").AddComponent<Light>();
            reset.color = Color.yellow;
            // A range of 1 to 1 fixes the restore time at exactly 1 second, so the 1.1-second
            // waits below are enough.
            Prefab.Set(reset.gameObject.AddComponent<LightIntensityResetOnEnable>(), "m_intensityResetTimeRange", new Vector2(1f, 1f));
            ufo = Prefab.Add<UfoMarkController>(Prefab.Object("UfoMark"));
            // Weak and strong intensities 1 and 8 are the two levels the shine checks expect,
            // within 0.1.
            Prefab.Set(ufo, "m_smoothness", 50f);
            Prefab.Set(ufo, "m_baseLightIntensityWeak", 1f);
            Prefab.Set(ufo, "m_baseLightIntensityStrong", 8f);
            ufoLight = Prefab.Get<Light>(ufo, "m_light");
        });
        flicker.SendMessage("PlayLightAnimation", 1f);     // イベントから: 1秒かけて点く
        TestGame.Wait(0.5f);
        // Sampled halfway through the 1-second fade-in, so it must sit well below full; after
        // another second the fade is done and only noise around base 4 remains, hence the 3 to 5
        // range.
        float half = flicker.intensity;
        TestGame.Wait(1f);
        Assert.InRange(half, 0.5f, 2.6f);
        Assert.InRange(flicker.intensity, 3f, 5f);
        // Fades out over 0.5 seconds; the 1-second wait leaves margin before requiring zero to
        // three decimals and the component reporting itself inactive.
        flicker.SendMessage("StopLightAnimation", 0.5f);
        TestGame.Wait(1f);
        Assert.Equal(0f, flicker.intensity, 3);
        Assert.False(Prefab.Get<bool>(flicker.GetComponent<LightControlByPerlinNoise>(), "m_isActive"));
        Assert.InRange(glow.GetColor("_EmissiveColor").r, 1f, 3f);   // 最初から揺らぐ発光

        // Index 1 selects the red entry; waiting 1.1 seconds passes its 1-second transit.
        GameObject.Find("Sign").SendMessage("TransitEmission", 1);
        TestGame.Wait(1.1f);
        Assert.Equal(Color.red, sign.GetColor("_EmissiveColor"));

        // About 3.6 seconds of waits have passed since boot, so the reset from the first enable
        // has already finished.
        Assert.Equal(Color.yellow, reset.color);            // 有効になるたび黒から戻る
        // Disabling and re-enabling runs OnEnable again: the colour drops to black at once and is
        // back to yellow after the 1-second restore time.
        reset.gameObject.SetActive(false);
        reset.gameObject.SetActive(true);
        Assert.Equal(Color.black, reset.color);
        TestGame.Wait(1.1f);
        Assert.Equal(Color.yellow, reset.color);

        // Before any message the mark sits at its weak intensity of 1.
        Assert.InRange(ufoLight.intensity, 0.9f, 1.1f);
        // With smoothness 50 the intensity reaches 8 within 0.5 seconds and returns to 1 just as
        // quickly after EndShine.
        ufo.gameObject.SendMessage("BeginShine");
        TestGame.Wait(0.5f);
        Assert.InRange(ufoLight.intensity, 7.9f, 8.1f);
        ufo.gameObject.SendMessage("EndShine");
        TestGame.Wait(0.5f);
        Assert.InRange(ufoLight.intensity, 0.9f, 1.1f);
        Assert.Empty(TestGame.Errors);
    }
}
