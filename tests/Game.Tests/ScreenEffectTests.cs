/*
 * Drives the VolumeController singleton's blur, colour blend, tired, hide, grey-scale and overlay
 * effects. Values are read from the Volume profile's components and from the controller's private
 * Image and Volume fields. Timed effects are checked by waiting past their transitions, using
 * ranges where a tween may still be moving.
 */
using DG.Tweening;
using Host;
using IE.RichFX;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using Xunit;

// J37: screen effects — blur, overlay, grey scale, tired/hide effects (VolumeController on the system object).
public class ScreenEffectTests
{
    /// <summary>
    /// Looks up a component of type T in the controller's Volume profile; TryGet leaves c null when
    /// the profile has none.
    /// </summary>
    static T Effect<T>() where T : VolumeComponent
    {
        VolumeController.Instance.GetComponent<Volume>().profile.TryGet(out T c);
        return c;
    }

    [Fact]
    public void DamageTiredHideAndMenuEffectsComeAndGo()
    {
        TestGame.Boot();
        var screen = VolumeController.Instance;     // GameManager の初期化で Volume のプロファイルを取得済み
        var dof = Effect<DepthOfField>();
        var radial = Effect<RadialBlur>();
        var blend = Prefab.Get<Image>(screen, "m_colorBlendImage");
        var tired = Prefab.Get<Volume>(screen, "m_tiredVolume");
        var hide = Prefab.Get<Volume>(screen, "m_hideVolume");

        // 被ダメージ（PlayerControl と同じ呼び方）: 一瞬ぼけて赤くなり、元に戻る
        screen.OneShotBlur(4f, 0.05f, 1f, 0f, Ease.Linear, Ease.Linear, false);
        screen.OneShotRadialBlur(0.2f, 0.05f, 1f, 0f, Ease.Linear, Ease.Linear, false);
        screen.OneShotColorBlend(new Color(1f, 0f, 0f, 0.1f), 0.05f, 1f, 0f, Ease.Linear, Ease.Linear, false);
        // At 0.1 s the blur and red blend are still on near their peak. By 1.2 s in all they are
        // expected off, with blur and blend back to zero.
        TestGame.Wait(0.1f);
        Assert.True(dof.active && radial.active);
        Assert.InRange(dof.nearMaxBlur, 3f, 4f);
        Assert.InRange(blend.color.a, 0.08f, 0.1f);
        TestGame.Wait(1.1f);
        Assert.False(dof.active || radial.active);
        Assert.Equal(0f, dof.nearMaxBlur);
        Assert.Equal(0f, blend.color.a, 3);

        // 疲労: スタミナ 80 以上で無し、30 以下で最大
        screen.UpdateTired(90f);
        Assert.False(tired.gameObject.activeSelf);
        screen.UpdateTired(55f);
        Assert.True(tired.gameObject.activeSelf);
        Assert.Equal(0.5f, tired.weight, 3);
        screen.UpdateTired(10f);
        Assert.Equal(1f, tired.weight, 3);

        // 隠れる
        screen.BeginHide(0.5f);
        // Waits a little past the 0.5 s transition so the weight has settled.
        TestGame.Wait(0.6f);
        Assert.True(hide.gameObject.activeSelf);
        Assert.Equal(1f, hide.weight, 3);
        screen.EndHide(0.5f);
        TestGame.Wait(0.6f);
        Assert.False(hide.gameObject.activeSelf);

        // メニュー: 時間が止まっていても実時間でぼける
        Time.timeScale = 0f;
        screen.SetBlur(4f, 0.5f);
        TestGame.Wait(0.6f);
        Assert.Equal(4f, dof.nearMaxBlur, 3);
        screen.ResetBlur(0.5f);
        TestGame.Wait(0.6f);
        Assert.False(dof.active);
        Time.timeScale = 1f;

        // 瀕死: 白黒と傷のオーバーレイ。シーン切替で全て消える
        screen.SetGrayScaleImm(0.7f);
        screen.SetOverlay(new Texture2D(1, 1), Overlay.BlendMode.Normal, 0f, Color.white, new Texture2D(1, 1), 0.5f, 0.05f);
        screen.UpdateOverlay(0.8f, 0.2f, 0.5f);
        TestGame.Wait(0.6f);
        var overlay = Effect<Overlay>();
        Assert.True(Effect<GrayScale>().active && screen.IsEnabledOverlay());
        Assert.Equal(0.8f, overlay.opacity.value, 3);
        Assert.Equal(0.2f, overlay.maskValue.value, 3);
        // One call clears grey scale, overlay and the tired volume together; 0.1 s is enough for
        // all three to switch off.
        screen.ResetAll();
        TestGame.Wait(0.1f);
        Assert.False(Effect<GrayScale>().active || screen.IsEnabledOverlay() || tired.gameObject.activeSelf);
        Assert.Empty(TestGame.Errors);
    }
}
