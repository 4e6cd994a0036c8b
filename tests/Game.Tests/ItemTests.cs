/*
 * Exercises items through event commands: the screen on first obtaining an item, the toast for
 * later gains, a live count text, and the use-item carousel whose choice selects a child branch.
 * Counter sets the fields of UIPartsItemCountText while its object is inactive, then activates it,
 * so Unity's Awake and OnEnable see the set values. The asserts show how UseItem's two children
 * are chosen: the first runs when the listed item is used, and the last runs on cancel.
 */
using System.Collections.Generic;
using Host;
using TMPro;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J19: items (obtained screen, toast, use-item carousel, item count).
public class ItemTests
{
    const int Egg = 2, Stone = 11, InfiniteCoin = 149;

    static TextMeshProUGUI Counter(int itemId, bool arcade = false)
    {
        var go = Prefab.Object("Count" + itemId);
        go.SetActive(false);
        var text = go.AddComponent<TextMeshProUGUI>();
        var counter = go.AddComponent<UIPartsItemCountText>();
        Prefab.Set(counter, "m_itemId", itemId);
        Prefab.Set(counter, "m_isArcadeGame", arcade);
        go.SetActive(true);
        return text;
    }

    /// <summary>
    /// With showGetScreen set, the first gain opens UIItem and pauses; later gains only show a
    /// toast.
    /// </summary>
    static EventCommand Obtain(int itemId, int amount) =>
        Command<EventCommand_ChangeItems>(c => { c.itemId = itemId; c.constantValue = amount; c.showGetScreen = true; });

    static EventCommand UseItem(params int[] useItems) =>
        Command<EventCommand_UseItem>(c =>
        {
            c.captionKey = "CAP_USE";
            c.useItems = new List<int>(useItems);
            // One child per listed item, plus a final child for when nothing is used.
            c.childCommands = new EventCommand[] { Switch(200), Switch(201) };
        });

    [Fact]
    public void ItemIsShownWhenFirstObtainedThenToastedCountedAndUsedFromTheCarousel()
    {
        TestGame.Boot();
        var player = PlayerData.Instance;
        var count = Counter(Stone);
        Run(Obtain(Stone, 1));
        Assert.True(UIItem.Instance.IsShowing);
        Assert.Contains("m_nameText: Item 11", Program.Screen());
        Assert.Contains("m_descriptionText: Description of item 11.", Program.Screen());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("0", count.text);                          // 閉じてから手に入る
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.False(UIItem.Instance.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("1", count.text);
        Assert.Contains(Stone, player.m_alreadyGetItems);

        Run(Obtain(Stone, 2));                        // 2回目からはトースト
        Assert.False(UIItem.Instance.IsShowing);
        Assert.Contains("Base/Name: Item 11", Program.Screen());
        Assert.Contains("Base/Num: x2", Program.Screen());
        // The count goes from 1 to 3 (1 + 2), and the toast is gone after three seconds.
        Assert.Equal("3", count.text);
        TestGame.Wait(3f);
        Assert.DoesNotContain("Base/Name", Program.Screen());

        // Egg is held but not listed in useItems, so submitting it leaves the carousel open.
        player.GetItem(Egg, 1);
        Run(UseItem(Stone));
        Assert.Contains("m_captionText: Game/CAP_USE", Program.Screen());
        Assert.Contains("m_nameText: Pills", Program.Screen());
        TestGame.Press("UISubmit");                             // タマゴはここでは使えない
        TestGame.Wait(0.5f);
        Assert.True(UIUseItem.Instance.IsShowing);
        TestGame.Press("UIHorizontal", 1f);
        TestGame.Wait(0.5f);
        Assert.Contains("m_nameText: Item 11", Program.Screen());
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        Assert.False(UIUseItem.Instance.IsShowing);
        // m_useItemIndex holds the id of the item used, and the first child (switch 200) ran.
        Assert.Equal(Stone, TemporaryData.Instance.m_useItemIndex);
        Assert.True(player.m_switches[200]);                    // 使ったアイテムの分岐
        Assert.False(player.m_switches[201]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void CancellingTheCarouselRunsTheLastBranchAndArcadeCoinsCountAsInfinite()
    {
        TestGame.Boot();
        Run(UseItem(Stone));
        Assert.Contains("m_nameText: No items", Program.Screen());
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        // Cancelling stores -2 and runs the last child, the one after the useItems entries.
        Assert.Equal(-2, TemporaryData.Instance.m_useItemIndex);
        Assert.True(PlayerData.Instance.m_switches[201]);       // 使わなかったときの分岐(useItems の次)

        PlayerData.Instance.GetItem(InfiniteCoin, 1);
        // Holding the infinite coin makes an arcade counter show ∞, even one set to Stone.
        Assert.Equal("∞", Counter(Stone, arcade: true).text);
        Assert.Empty(TestGame.Errors);
    }
}
