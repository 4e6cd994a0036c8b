/*
 * Plays the in-game menu through simulated button presses and reads the result from the screen
 * text, the selected element and the game's data singletons. The first test sets up health, items,
 * a file and map switches, then walks the inventory, file and map tabs in that order and closes
 * the menu. The second checks, item by item, which items can be used and what using them changes.
 * UseSelected and the item id constants serve both tests, and each ends by requiring an empty
 * error log.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// J18: in-game menu (inventory with item use, file list, map). J19: items (obtained screen, toast, use-item
// carousel, item count). J20: file viewer (pages, image/text, read-all achievement).
public class MenuTests
{
    /// <summary>
    /// Item ids passed to GetItem, GetItemNum and HaveItem.
    /// </summary>
    const int Egg = 2, Letter = 3, Key = 4, Stone = 11;

    // シーンのプレイヤー(マップは位置だけを読む)
    static void AddPlayer()
    {
        // Kept inactive so Unity calls none of PlayerControl's Awake, Start or Update, leaving the
        // menu checks free of player logic.
        var player = new GameObject("Player");
        player.SetActive(false);
        player.transform.position = new Vector3(75f, 0f, 25f);
        // The map marker checked later is placed from this object's position.
        TemporaryData.Instance.m_playerControl = player.AddComponent<PlayerControl>();
    }

    static string Screen() => Program.Screen();

    [Fact]
    public void MenuUsesAnItemListsFilesAndShowsTheMapThenCloses()
    {
        TestGame.Boot();
        SceneManager.LoadScene(GameScenes.FirstScene);          // マップは最初の面のもの
        // Two frames let the scene load complete before the player is added to it.
        FrameDriver.Run(2);
        AddPlayer();
        var player = PlayerData.Instance;
        SystemData.Instance.m_switches[20] = true;              // 持ち物チュートリアルは見た
        player.GetItem(Egg, 2);
        player.GetItem(Stone, 1);
        player.GetFile(1, true);
        // 20 shows as Danger and the full heal to 100 as Fine, so the test covers both health
        // bands.
        player.m_health = 20f;
        player.m_switches[GameScenes.MapSwitch] = true;
        player.m_switches[GameScenes.MapFloor2Switch] = true;

        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);   // PlayerControl が Menu ボタンで開く
        TestGame.Wait(1f);
        // The open menu stops time by setting timeScale to 0 until it closes.
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("m_itemNameText: Pills", Screen());
        Assert.Contains("m_healthText: Danger", Screen());
        // The first slot holds the item with two copies, so a use should leave one.
        Assert.Contains("ItemIcon(Clone)/num/text: 2", TestGame.Selected());
        TestGame.Press("UISubmit");                             // 使う/やめる
        TestGame.Wait(0.5f);
        TestGame.Press("UIVertical", 1f);
        TestGame.Press("UISubmit");                             // 使う: 全回復して1個減る
        TestGame.Wait(0.5f);
        Assert.Equal(100f, player.m_health);
        Assert.Equal(1, player.GetItemNum(Egg));
        Assert.Contains("m_healthText: Fine", Screen());   // しきい値の上の帯
        // The use prompt has closed after the item was used.
        Assert.DoesNotContain("USE", Screen());

        TestGame.Press("UINextTab");                            // ファイル
        TestGame.Wait(0.5f);
        string screen = Screen();
        // Row 1 shows a placeholder, while file 1, obtained above, is listed as row 2.
        Assert.Contains("File(Clone)/text:  1. ---------------", screen);
        Assert.Contains("File(Clone)/text:  2. File 1", screen);
        Assert.True(Prefab.Get<GameObject>(UIFile.Instance, "m_noFileObj").activeSelf);
        // Moving the selection onto file 1 shows its text and records it as the latest file read.
        TestGame.Press("UIVertical", -1f);
        Assert.Contains("m_fileText: Text of file 1.", Screen());
        Assert.Equal(1, player.m_latestFileId);

        TestGame.Press("UINextTab");                            // マップ: プレイヤーのいる2階
        TestGame.Wait(0.5f);
        var map = UIMap.Instance;
        var mapImage = Prefab.Get<Image>(map, "m_mapImage");
        var maps = Prefab.Get<UIMap.MapData[]>(map, "m_mapDatas");
        Assert.True(map.IsShowing);
        // With both map switches on, the sprite for the player's floor is image 1 of the first
        // map.
        Assert.Same(maps[0].m_mapImages[1], mapImage.sprite);
        // The marker is taken to be the last child of the map image.
        var marker = (RectTransform)mapImage.transform.GetChild(mapImage.transform.childCount - 1);
        Assert.Equal(new Vector2(50f, -50f), marker.anchoredPosition);
        Assert.True(marker.gameObject.activeSelf);
        TestGame.Press("UIApply");                              // 階を切り替えるとマーカーは消える
        Assert.Same(maps[0].m_mapImages[0], mapImage.sprite);
        Assert.False(marker.gameObject.activeSelf);

        // Menu closes the menu from any tab; after the wait, time runs again and both player
        // control and the pause menu are available.
        TestGame.Press("Menu");
        TestGame.Wait(1f);
        Assert.False(UIMenu.Instance.IsShowing);
        Assert.False(map.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(TemporaryData.Instance.IsPlayerControllable());
        Assert.True(TemporaryData.Instance.IsCanPauseMenu());
        Assert.Empty(TestGame.Errors);
    }

    // 選択中のアイテムを「使う」
    static void UseSelected()
    {
        // Submit opens the use/cancel choice, one UIVertical step moves to use, and the second
        // Submit confirms; each is followed by a wait for the UI to settle.
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        TestGame.Press("UIVertical", 1f);
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
    }

    [Fact]
    public void OnlyEggLetterAndKeyCanBeUsedAndEachNeedsItsCondition()
    {
        TestGame.Boot();
        var player = PlayerData.Instance;
        SystemData.Instance.m_switches[20] = true;
        // One of each, so a successful use shows as the item disappearing or its count dropping.
        foreach (int id in new[] { Egg, Letter, Key, Stone }) player.GetItem(id, 1);
        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);
        TestGame.Wait(1f);

        UseSelected();                                          // 体力もスタミナも満タンならタマゴは使えない
        Assert.Equal(1, player.GetItemNum(Egg));
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        // Moves the selection to the next item, Letter.
        TestGame.Press("UIHorizontal", 1f);
        UseSelected();                                          // ヒヨコがいなければテガミは使えない
        Assert.Equal(1, player.GetItemNum(Letter));
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        // This object receives the Appear message when Letter is used, and MessageProbe reports
        // it.
        var chick = Prefab.Object("Chick", null, "Chick");
        bool appeared = false;
        // The |= keeps appeared true once Appear has arrived, whatever comes after it.
        chick.AddComponent<MessageProbe>().Received = m => appeared |= m == "Appear";
        UseSelected();
        Assert.True(appeared);
        Assert.False(player.HaveItem(Letter));
        // Using Letter also unlocks the ACH_E achievement, read back through the Steamworks user
        // stats.
        Steamworks.SteamUserStats.GetAchievement("ACH_E", out bool achieved);
        Assert.True(achieved);

        // The selection now sits on the item after Letter; its on-screen name is checked before it
        // is used.
        Assert.Contains("m_itemNameText: Egg", Screen());
        UseSelected();                                          // ソウコチカズ
        // Using this item sets switch 24 and consumes it.
        Assert.True(player.m_switches[24]);
        Assert.False(player.HaveItem(Key));

        TestGame.Press("UISubmit");                             // 使えないアイテムはメニューが開かない
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("USE", Screen());
        Assert.Equal(1, player.GetItemNum(Stone));
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Unity's SendMessage looks up Appear by name, so the method can stay private and still be
    /// called.
    /// </summary>
    public class MessageProbe : MonoBehaviour
    {
        public System.Action<string> Received;
        void Appear() => Received?.Invoke("Appear");
    }
}
