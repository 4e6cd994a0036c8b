/*
 * Checks utility helpers: Bit256 bit operations across its full range, looking up a component by
 * the name of its object, and NatureRenderer drawing driven by the render pipeline's frame start.
 */
using App.Utility;
using UnityEngine;
using VisualDesignCafe.Rendering.Nature;
using Xunit;

// J42: utilities offered to callers.
public class UtilityTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the frame driver is reset before every test.
    /// </summary>
    public UtilityTests() { FrameDriver.Reset(); }

    [Fact]
    public void Bit256SetsTestsFlipsAndFindsBitsAcrossWords()
    {
        var bits = new Bit256();
        // On and Set both turn a bit on; 40 and 255 fall in different words of the 256-bit set.
        bits.On(40);
        bits.Set(255);
        Assert.True(bits.Test(40));
        Assert.True(bits.Test(255));
        Assert.False(bits.Test(41));
        Assert.False(bits.Test(256));          // 範囲外
        Assert.Equal(40, bits.GetFirstOnBitIndex());
        bits.Flip(40);
        // With 40 flipped off, the lowest set bit is 255.
        Assert.Equal(255, bits.GetFirstOnBitIndex());

        var other = new Bit256();
        other.On(3);
        // Add merges in the other set's bits, so bit 3 becomes the lowest one set.
        bits.Add(other);
        Assert.Equal(3, bits.GetFirstOnBitIndex());
        // Reverse inverts every bit: 3, which was on, turns off, and 4, which was off, turns on.
        bits.Reverse();
        Assert.False(bits.Test(3));
        Assert.True(bits.Test(4));
    }

    [Fact]
    public void MiscFindsComponentByObjectName()
    {
        var go = new GameObject("Target");
        var light = go.AddComponent<Light>();
        Assert.Same(light, Misc.GetComponentFromObj<Light>("Target"));
        // A name that matches no object gives null instead of throwing.
        Assert.Null(Misc.GetComponentFromObj<Light>("Missing"));
    }

    [Fact]
    public void NatureRenderersDrawForEveryCameraOnceThePipelineBeginsAFrame()
    {
        new GameObject("Camera").AddComponent<Camera>();
        var nature = new GameObject("Grass").AddComponent<NatureRenderer>();
        var hidden = new GameObject("Hidden").AddComponent<NatureRenderer>();
        hidden.enabled = false;
        FrameDriver.Run(2);                    // 起動時に NatureRendererSrp が描画開始に登録される
        // One camera and two frames give two draws for the enabled renderer and none for the
        // disabled one.
        Assert.Equal(2, nature.StandInRenderCount);
        Assert.Equal(0, hidden.StandInRenderCount);
    }
}
