/*
 * Builds a staff roll on a scene object, filling its private skip and mute fields through
 * Prefab.Set. Both its skip and mute objects start hidden, so the tests can see them appear. The
 * tests check licensed-music muting, the skip gauge filling while held and draining on release,
 * and the return to title that a full hold starts.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J28: staff roll with skip and licensed-music mute.
public class StaffRollTests
{
    // The ending scene's staff roll: track 0 is licensed music, track 1 is not; skip needs a 1.5 s hold.
    static UIStaffRoll StaffRoll()
    {
        var roll = Prefab.Add<UIStaffRoll>(Prefab.Object("UI_StaffRoll"));
        Prefab.Set(roll, "m_skipHoldTime", 1.5f);
        Prefab.Set(roll, "m_isLicensedMusic", new[] { true, false });
        Prefab.Set(roll, "m_muteIconAmplitude", 0.2f);
        Prefab.Set(roll, "m_muteIconPeriod", 4f);
        var skip = Prefab.Get<GameObject>(roll, "m_skipObj");
        GameScenes.Text(skip.transform, "text", "HOLD TO SKIP");
        skip.SetActive(false);
        var mute = Prefab.Get<GameObject>(roll, "m_muteObj");
        mute.AddComponent<CanvasGroup>();
        GameScenes.Text(mute.transform, "text", "MUSIC MUTED");
        mute.SetActive(false);
        return roll;
    }

    [Fact]
    public void LicensedTrackMutedThenAnyKeyShowsSkipAndOnlyAFullHoldReturnsToTitle()
    {
        UIStaffRoll roll = null;
        TestGame.Boot(() => roll = StaffRoll());
        OptionData.Instance.m_muteLisencedMusic = true;
        SystemData.Instance.m_switches[30] = SystemData.Instance.m_switches[31] = true;   // cleared before: no unlock dialogs

        // Track 0 is marked licensed, so with the mute option on its audio source stays disabled
        // and the mute notice shows.
        roll.BeginStaffRoll(0);                                  // the ending timeline's signal
        TestGame.Wait(1f);
        Assert.False(Prefab.Get<AudioSource>(roll, "m_licenseMusicAudioSource").enabled);
        Assert.Contains("MUSIC MUTED", Program.Screen());
        Assert.DoesNotContain("HOLD TO SKIP", Program.Screen());

        // UISkip alone does not bring up the gauge; UISubmit does, and after that UISkip holds
        // fill it.
        TestGame.Press("UISkip");                                // not a key that brings up the skip gauge
        Assert.DoesNotContain("HOLD TO SKIP", Program.Screen());
        TestGame.Press("UISubmit");
        Assert.Contains("HOLD TO SKIP", Program.Screen());
        // A 1 s hold against the 1.5 s hold time gives about 1 / 1.5 ≈ 0.67. The range allows for
        // frame steps.
        InputFeed.HoldAction("UISkip", 1f, 1f);
        TestGame.Wait(1f);
        Image gauge = Prefab.Get<Image>(roll, "m_skipImage");
        Assert.InRange(gauge.fillAmount, 0.5f, 0.8f);
        TestGame.Wait(0.5f);
        Assert.Equal(0f, gauge.fillAmount);                      // let go: the gauge runs back
        Assert.False(TemporaryData.Instance.m_isChangeScene);

        // A 2 s hold passes the 1.5 s limit, filling the gauge and starting the scene change.
        InputFeed.HoldAction("UISkip", 1f, 2f);
        TestGame.Wait(2f);
        Assert.True(TemporaryData.Instance.m_isChangeScene);
        Assert.Equal(1f, gauge.fillAmount);
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.TitleScene, 600));
        // The track index given to BeginStaffRoll becomes the clear ending id, as the other test
        // asserts. Here that is 0, and the return to title grants ACH_A.
        Assert.True(Steamworks.SteamUserStats.GetAchievement("ACH_A", out bool ending) && ending);   // cleared with ending A
        Assert.False(TemporaryData.Instance.m_isClearReturnToTitle);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void MusicMutedOnlyForALicensedTrackWithTheOptionOn()
    {
        UIStaffRoll roll = null;
        TestGame.Boot(() => roll = StaffRoll());
        var music = Prefab.Get<AudioSource>(roll, "m_licenseMusicAudioSource");
        var mute = Prefab.Get<GameObject>(roll, "m_muteObj");

        // With the option off, even licensed track 0 plays.
        OptionData.Instance.m_muteLisencedMusic = false;
        roll.BeginStaffRoll(0);
        Assert.True(music.enabled);
        Assert.False(mute.activeSelf);

        OptionData.Instance.m_muteLisencedMusic = true;
        // Track 1 is not licensed, so the music stays enabled with the option on.
        roll.BeginStaffRoll(1);
        Assert.True(music.enabled);
        Assert.False(mute.activeSelf);
        Assert.Equal(1, TemporaryData.Instance.m_isClearEndingId);
    }
}
