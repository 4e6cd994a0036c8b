/*
 * Drives a RetroPhone built in code through input presses and checks how a call ends. BuildPhone
 * fills the phone's serialized fields (ten holes, per-hole angles and timings, four audio clips
 * and one registered number) inside TestGame.Boot. Each test then begins the phone and reads the
 * outcome from PlayerData integer variable 18. The first test begins the phone through an event
 * and dials the registered number hole by hole. The second calls BeginPhone directly and shows
 * that seven digits matching no number give -3 and a cancel gives -2.
 */
using System;
using Host;
using UnityEngine;
using UnityEngine.Rendering;
using Xunit;
using static EventBuilder;

// J32: retro phone dialing — an event begins the phone; the dialled number ends it in variable 18.
public class PhoneTests
{
    /// <summary>
    /// Expression-bodied, so it is evaluated on each access and returns whatever PlayerData
    /// instance exists at that moment.
    /// </summary>
    static PlayerData PD => PlayerData.Instance;

    RetroPhone m_phone;
    /// <summary>
    /// The tests dial hole 0 as 1 and hole 1 as 2.
    /// </summary>
    HighlightObject[] m_holes = new HighlightObject[10];

    // The black phone as the scene holds it: ten highlighted finger holes (hidden after init), dial timings, SEs.
    void BuildPhone(float time, params int[] number)
    {
        m_phone = Prefab.Add<RetroPhone>(Prefab.Object("BlackPhone"));
        var angles = new float[10];
        var times = new float[10];
        for (int i = 0; i < 10; i++)
        {
            var go = Prefab.Object("Hole" + i, m_phone.transform);
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
            Prefab.Set(m_holes[i] = go.AddComponent<HighlightObject>(), "m_disableAfterInit", true);
            // Angles rise by 25 degrees per hole from 60, so hole 0 turns the dial to 60 (the
            // value the first test reads mid-dial) and hole 9 turns it to 60 + 225 = 285.
            angles[i] = 60f + 25f * i;
            times[i] = time;
        }
        Prefab.Set(m_phone, "m_dialHoles", Array.ConvertAll(m_holes, h => h.gameObject));
        Prefab.Set(m_phone, "m_dialAngles", angles);
        // With time 0.2 the dial takes 0.2 s to turn in and 0.2 s to turn out, after a 0.3 s
        // delay. With time 0 each step is immediate, which is why the second test only waits 0.1 s
        // per digit.
        Prefab.Set(m_phone, "m_dialTimeIn", times);
        Prefab.Set(m_phone, "m_dialTimeOut", times);
        Prefab.Set(m_phone, "m_dialOutDelay", time * 1.5f);
        var audios = new DataTable.AudioPlayData[4];
        for (int i = 0; i < 4; i++) audios[i] = new DataTable.AudioPlayData { clip = AudioClip.Create("dial" + i, 1f) };
        Prefab.Set(m_phone, "m_audios", audios);
        // Only one number is registered, so dialling 1-2 matches index 0 and any other sequence
        // matches nothing.
        Prefab.Set(m_phone, "m_activePhoneNumbers", new[] { new RetroPhone.PhoneNumber { m_number = number } });
    }

    [Fact]
    public void PhoneDialsAKnownNumber()
    {
        NS_Event begin = null;
        Volume mary = null;
        TestGame.Boot(() =>
        {
            BuildPhone(0.2f, 1, 2);
            mary = Prefab.Get<Volume>(m_phone, "m_maryVolume");
            mary.gameObject.SetActive(false);
            // The float value of 1 carried by this message is what the test later reads back as
            // the volume's weight.
            var activate = Send(m_phone.gameObject, "MesActivateMaryVolume");
            activate.valueType = EventCommand_SendMessage.SendMessageValueType.VT_Float;
            activate.floatValue = 1f;
            begin = Event("Begin", Send(m_phone.gameObject, "BeginPhone"), activate);
        });
        // 99 is not an outcome value, so while it stays 99 dialling is still in progress.
        PD.m_variables_int[18] = 99;
        begin.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.True(m_holes[0].gameObject.activeSelf);     // 「1」の穴から
        Assert.True(Prefab.Get<bool>(m_holes[0], "m_isHighlighted"));
        Assert.False(m_holes[1].gameObject.activeSelf);

        TestGame.Press("UISubmit");                 // 1 を回す
        var dial = Prefab.Get<Transform>(m_phone, "m_dialParentTransform");
        Assert.True(AudioManager.Instance.IsPlaySe(null, null, "BlackPhoneDialIn"));
        // 0.25 s is past the 0.2 s dial-in, so the dial rests at hole 0's 60 degrees and the out
        // sound has replaced the in sound. The next 0.5 s covers the 0.3 s delay plus the 0.2 s
        // return to 0.
        TestGame.Wait(0.25f);
        Assert.Equal(60f, dial.localEulerAngles.y, 1);
        Assert.True(AudioManager.Instance.IsPlaySe(null, null, "BlackPhoneDialOut"));
        Assert.False(AudioManager.Instance.IsPlaySe(null, null, "BlackPhoneDialIn"));
        TestGame.Wait(0.5f);
        Assert.Equal(0f, dial.localEulerAngles.y, 1);
        Assert.Equal(99, PD.m_variables_int[18]);   // まだ途中

        // A value of -1 on UIHorizontal moves the selection from hole 0 to hole 1, and only the
        // selected hole stays visible.
        TestGame.Press("UIHorizontal", -1);         // 隣の「2」へ
        Assert.True(m_holes[1].gameObject.activeSelf && !m_holes[0].gameObject.activeSelf);
        // Action dials the selected hole just as UISubmit did.
        TestGame.Press("Action");
        TestGame.Wait(0.8f);
        Assert.Equal(0, PD.m_variables_int[18]);    // 登録番号 0 につながる
        Assert.False(m_phone.enabled);
        Assert.False(m_holes[1].gameObject.activeSelf);
        Assert.True(mary.gameObject.activeSelf);    // メリーさんの演出
        Assert.Equal(1f, mary.weight, 2);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void PhoneGivesUpAfterSevenUnknownDigitsOrOnCancel()
    {
        TestGame.Boot(() => BuildPhone(0f, 1, 1, 0));
        m_phone.BeginPhone();
        // Six presses of hole 0 give six digits that match no number, yet the phone stays enabled.
        // The seventh press ends the call.
        for (int i = 0; i < 6; i++) { TestGame.Press("UISubmit"); TestGame.Wait(0.1f); }   // 1111111
        Assert.True(m_phone.enabled);
        TestGame.Press("UISubmit");
        TestGame.Wait(0.1f);
        Assert.Equal(-3, PD.m_variables_int[18]);   // つながらない
        Assert.False(m_phone.enabled);

        m_phone.BeginPhone();
        // Cancel ends a freshly begun call at once, without any wait.
        TestGame.Press("UICancel");
        Assert.Equal(-2, PD.m_variables_int[18]);
        Assert.Empty(TestGame.Errors);
    }
}
