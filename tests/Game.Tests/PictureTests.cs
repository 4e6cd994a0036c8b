using System;
using System.Collections.Generic;
using DG.Tweening;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J27: pictures shown by events and on damage (PlayerControl shows ids 25-29 and fades them out with MovePicture).
public class PictureTests
{
    // The picture pool as the UI prefab holds it.
    static void Rig()
    {
        HudEvents.PresetSounds();
        var prefab = Prefab.Object("Picture").MakeAsset();
        prefab.AddComponent<Image>();
        var pictures = GameScenes.UiPrefab.transform.Find("UIPicture").GetComponent<UIPicture>();
        Prefab.Set(pictures, "m_picturePrefab", prefab);
        Prefab.Set(pictures, "m_pictureNum", 30);
    }

    static Image Picture(int id) => Prefab.Get<Transform>(UIPicture.Instance, "m_pictureParent").GetChild(id).GetComponent<Image>();

    static EventCommand_ShowPicture Command(EventCommand_ShowPicture.OperationType op, Action<EventCommand_ShowPicture> set)
        => HudEvents.Command<EventCommand_ShowPicture>(c => { c.operation = op; c.id = 3; c.scale = Vector3.one; set(c); });

    [Fact]
    public void EventShowsMovesAndHidesAPicture()
    {
        NS_Event ev = null;
        Sprite sprite = null;
        TestGame.Boot(() =>
        {
            Rig();
            sprite = HudEvents.Sprite();
            ev = HudEvents.Make("Picture", Vector3.zero, EventTrigger.Action,
                Command(EventCommand_ShowPicture.OperationType.Show, c =>
                {
                    c.sprite = sprite; c.anchor = TextAnchor.UpperLeft; c.pos = new Vector3(10f, -20f, 0f);
                    c.size = new Vector2(100f, 50f); c.color = new Color(1f, 1f, 1f, 0.5f);
                }),
                Command(EventCommand_ShowPicture.OperationType.Move, c =>
                {
                    c.time = 1f; c.easeType = Ease.Linear; c.waitComplete = true; c.pos = new Vector3(100f, 0f, 0f);
                    c.size = new Vector2(200f, 100f); c.color = Color.red;
                }),
                HudEvents.Command<EventCommand_ControlSwitches>(c => { c.switchId = 100; c.switchState = true; }),
                HudEvents.Command<EventCommand_Wait>(c => c.waitTime = 0.5f),
                Command(EventCommand_ShowPicture.OperationType.Hide, c => { }));
        });
        var errors = new List<Exception>();
        FrameDriver.ExceptionLogged += errors.Add;

        ev.ExecuteEventFromDirect(0);
        FrameDriver.Step();
        Image picture = Picture(3);
        Assert.True(picture.gameObject.activeSelf);
        Assert.Same(sprite, picture.sprite);
        Assert.Equal(new Vector2(0f, 1f), picture.rectTransform.pivot);   // upper left
        Assert.Equal(-20f, picture.rectTransform.anchoredPosition.y);     // from the corner (the move has begun on x)
        Assert.InRange(picture.rectTransform.anchoredPosition.x, 10f, 12f);
        Assert.Equal(0.5f, picture.color.a, 1);

        TestGame.Wait(0.5f);
        Assert.False(PlayerData.Instance.m_switches[100]);      // the event waits for the move
        Assert.InRange(picture.rectTransform.anchoredPosition.x, 40f, 80f);
        Assert.True(FrameDriver.RunUntil(() => PlayerData.Instance.m_switches[100], 60));
        Assert.Equal(110f, picture.rectTransform.anchoredPosition.x, 1);   // moved by pos, to size and colour
        Assert.Equal(200f, picture.rectTransform.sizeDelta.x, 1);
        Assert.Equal(0f, picture.color.g, 2);
        TestGame.Wait(0.6f);
        Assert.False(picture.gameObject.activeSelf);
        Assert.Null(picture.sprite);
        FrameDriver.ExceptionLogged -= errors.Add;
        Assert.Empty(errors);
    }

    [Fact]
    public void IdsOutOfRangeUseTheEndPicturesAndSceneChangeHidesAll()
    {
        TestGame.Boot(Rig);
        SceneManager.RegisterScene("next", () => GameScenes.AddSystemLoader());
        UIPicture.Instance.ShowPicture(99, HudEvents.Sprite(), TextAnchor.MiddleCenter, Vector3.zero, Vector2.one, Vector3.zero, Vector3.one, Color.white);
        UIPicture.Instance.ShowPicture(-1, HudEvents.Sprite(), TextAnchor.MiddleCenter, Vector3.zero, Vector2.one, Vector3.zero, Vector3.one, Color.white);
        Assert.True(Picture(29).gameObject.activeSelf);
        Assert.True(Picture(0).gameObject.activeSelf);

        SceneChanger.Instance.ChangeScene("next", Ease.Linear, 0.2f, Color.black, null, 1f, 1f, null, 1f, 1f, false, false, Vector3.zero, 0f, Vector2.zero);
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == "next", 300));
        Assert.False(Picture(29).gameObject.activeSelf);
        Assert.False(Picture(0).gameObject.activeSelf);
    }
}
