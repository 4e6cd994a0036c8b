/*
 * Checks picture display through UIPicture. An event's ShowPicture commands show, tween and hide
 * the image in one slot. Direct calls with ids out of range land in the first or last slot, and a
 * scene change hides every picture. Picture(id) fetches a slot's Image by child index under the
 * m_pictureParent field, so the child order under that parent is the id.
 */
using System;
using DG.Tweening;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static EventBuilder;

// J27: pictures shown by events and on damage (PlayerControl shows ids 25-29 and fades them out with MovePicture).
public class PictureTests
{
    static Image Picture(int id) => Prefab.Get<Transform>(UIPicture.Instance, "m_pictureParent").GetChild(id).GetComponent<Image>();

    /// <summary>
    /// Every command built here targets slot 3 with unit scale. The callback runs after those
    /// defaults, so it can override them.
    /// </summary>
    static EventCommand_ShowPicture ShowPicture(EventCommand_ShowPicture.OperationType op, Action<EventCommand_ShowPicture> set)
        => Command<EventCommand_ShowPicture>(c => { c.operation = op; c.id = 3; c.scale = Vector3.one; set(c); });

    [Fact]
    public void EventShowsMovesAndHidesAPicture()
    {
        NS_Event ev = null;
        Sprite sprite = null;
        TestGame.Boot(() =>
        {
            sprite = Prefab.Sprite();
            ev = Event("Picture", Vector3.zero, EventTrigger.Action,
                ShowPicture(EventCommand_ShowPicture.OperationType.Show, c =>
                {
                    c.sprite = sprite; c.anchor = TextAnchor.UpperLeft; c.pos = new Vector3(10f, -20f, 0f);
                    c.size = new Vector2(100f, 50f); c.color = new Color(1f, 1f, 1f, 0.5f);
                }),
                ShowPicture(EventCommand_ShowPicture.OperationType.Move, c =>
                {
                    // waitComplete holds the event until the one-second linear move finishes, so
                    // the switch command after it cannot run before then.
                    c.time = 1f; c.easeType = Ease.Linear; c.waitComplete = true; c.pos = new Vector3(100f, 0f, 0f);
                    c.size = new Vector2(200f, 100f); c.color = Color.red;
                }),
                Switch(100),
                Command<EventCommand_Wait>(c => c.waitTime = 0.5f),
                ShowPicture(EventCommand_ShowPicture.OperationType.Hide, c => { }));
        });

        ev.ExecuteEventFromDirect(0);
        // A single frame runs the Show and starts the Move, so x has already left 10 by the time
        // it is read.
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
        // Halfway through a linear move from 10 to 110, x is near 60. The range 40-80 allows for
        // frame timing.
        Assert.InRange(picture.rectTransform.anchoredPosition.x, 40f, 80f);
        // RunUntil steps up to 60 frames and reports whether switch 100 came on, that is, whether
        // the move finished and the event went on.
        Assert.True(FrameDriver.RunUntil(() => PlayerData.Instance.m_switches[100], 60));
        // The move's pos is added to the start, giving 10 + 100 = 110, while size and colour are
        // reached as absolute targets.
        Assert.Equal(110f, picture.rectTransform.anchoredPosition.x, 1);   // moved by pos, to size and colour
        Assert.Equal(200f, picture.rectTransform.sizeDelta.x, 1);
        Assert.Equal(0f, picture.color.g, 2);
        // 0.6 s is longer than the 0.5 s Wait command, so the Hide has run, and it clears the
        // sprite as well as deactivating the slot.
        TestGame.Wait(0.6f);
        Assert.False(picture.gameObject.activeSelf);
        Assert.Null(picture.sprite);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void IdsOutOfRangeUseTheEndPicturesAndSceneChangeHidesAll()
    {
        TestGame.Boot();
        TestGame.Level("next");
        // Id 99 ends up in slot 29 and id -1 in slot 0, as the asserts below confirm.
        UIPicture.Instance.ShowPicture(99, Prefab.Sprite(), TextAnchor.MiddleCenter, Vector3.zero, Vector2.one, Vector3.zero, Vector3.one, Color.white);
        UIPicture.Instance.ShowPicture(-1, Prefab.Sprite(), TextAnchor.MiddleCenter, Vector3.zero, Vector2.one, Vector3.zero, Vector3.one, Color.white);
        Assert.True(Picture(29).gameObject.activeSelf);
        Assert.True(Picture(0).gameObject.activeSelf);

        // The scene is first loaded as a level and then changed to it. RunUntil gives the fade up
        // to 300 frames, after which both slots are hidden.
        SceneChanger.Instance.ChangeScene("next", Ease.Linear, 0.2f, Color.black, null, 1f, 1f, null, 1f, 1f, false, false, Vector3.zero, 0f, Vector2.zero);
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == "next", 300));
        Assert.False(Picture(29).gameObject.activeSelf);
        Assert.False(Picture(0).gameObject.activeSelf);
    }
}
