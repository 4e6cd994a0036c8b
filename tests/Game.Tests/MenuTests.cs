using System.Collections.Generic;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J18: in-game menu (inventory with item use, file list, map). J19: items (obtained screen, toast, use-item
// carousel, item count). J20: file viewer (pages, image/text, read-all achievement).
public class MenuTests
{
    const int Egg = 2, Letter = 3, Key = 4, Stone = 11;
    const int MapSwitch = 160, Floor2Switch = 161;

    static GameObject Asset(string name, params System.Type[] components)
    {
        var go = Prefab.Object(name).MakeAsset();
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static NsButton Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction click)
    {
        var button = Prefab.Object(name, parent).AddComponent<NsButton>();
        GameScenes.Text(button.transform, "text", label);
        button.onClick.AddListener(click);
        return button;
    }

    // メニューのプレハブが持つもの: タブ、アイテムアイコン、使う/やめるメニュー、ファイル項目、ヘルス表示、マップ
    static void WireMenu()
    {
        var menu = UIMenu.Instance;
        var group = GameScenes.InCanvas(menu);
        var tabs = new UIMenu.CategoryParam[3];
        for (int i = 0; i < 3; i++)
        {
            var tab = Prefab.Object("Tab" + i, group);
            tabs[i] = new UIMenu.CategoryParam { m_categoryButton = tab.AddComponent<NsButton>() };
            Prefab.Wire(tabs[i], tab.transform, 0);
        }
        Prefab.Set(menu, "m_categoryParams", tabs);
        Prefab.Get<Transform>(menu, "m_itemIconParent").SetParent(tabs[0].m_categoryObj.transform, false);
        Prefab.Get<TextMeshProUGUI>(menu, "m_itemNameText").transform.SetParent(tabs[0].m_categoryObj.transform, false);
        Prefab.Get<Transform>(menu, "m_fileParent").SetParent(tabs[1].m_categoryObj.transform, false);

        var icon = Asset("ItemIcon", typeof(Image), typeof(NsButton), typeof(NsEventTrigger));
        Prefab.Object("icon", icon.transform).AddComponent<Image>();
        Prefab.Object("select_frame", icon.transform);
        GameScenes.Text(Prefab.Object("num", icon.transform).transform, "text", "");
        Prefab.Set(menu, "m_itemIconPrefab", icon);
        Prefab.Set(menu, "m_emptyItemIconPrefab", Asset("EmptyIcon"));
        var model = Asset("Model");                             // 3D表示のモデル(どのアイテムにもある)
        foreach (var item in GameData.Instance.m_itemDB.items) item.model = model;

        var context = Prefab.Get<GameObject>(menu, "m_itemContextMenuObj").transform;
        context.SetParent(Prefab.Get<CanvasGroup>(menu, "m_itemContextMenuCanvasGroup").transform, false);
        var use = Button("Use", context, "USE", () => menu.DecideItemContextMenu("use"));
        var cancel = Prefab.Get<GameObject>(menu, "m_itemContextCancelButtonObj");
        cancel.transform.SetParent(context, false);
        var cancelButton = cancel.AddComponent<NsButton>();
        cancelButton.onClick.AddListener(() => menu.DecideItemContextMenu("cancel"));
        use.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = cancelButton };
        cancelButton.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = use };

        var file = Asset("File", typeof(Image), typeof(NsButton), typeof(NsEventTrigger));
        ((RectTransform)file.transform).sizeDelta = new Vector2(400f, 40f);
        GameScenes.Text(file.transform, "text", "");
        Prefab.Set(menu, "m_filePrefab", file);
        Prefab.Set(menu, "m_fileIdList", new List<int> { 3, 5 });
        Prefab.Set(menu, "m_healthParams", new[] { new UIMenu.HealthParam { m_healthLabel = "HEALTH_DANGER" }, new UIMenu.HealthParam { m_healthLabel = "HEALTH_CAUTION" } });

        var map = UIMap.Instance;
        Prefab.Set(map, "m_scaleRange", new Vector2(1f, 2f));
        Prefab.Set(map, "m_mapDatas", new[] { new UIMap.MapData
        {
            m_mapImages = new[] { Prefab.Sprite(), Prefab.Sprite() },
            m_mapTexts = new[] { Asset("Floor1"), Asset("Floor2") },
            m_mapSceneName = "test", m_enableSwitchId = MapSwitch,
            m_changeFloorSwitches = new List<DataTable.KeyAndValue> { new DataTable.KeyAndValue { Key = 1, Value = Floor2Switch } },
            m_leftBottomMapPos = new Vector2(-100f, -100f), m_rightUpperMapPos = new Vector2(100f, 100f),
            m_leftBottomScenePos = new Vector2(0f, 0f), m_rightUpperScenePos = new Vector2(100f, 100f),
        } });
    }

    // シーンのプレイヤー(マップは位置だけを読む)
    static void AddPlayer()
    {
        var player = new GameObject("Player");
        player.SetActive(false);
        player.transform.position = new Vector3(75f, 0f, 25f);
        TemporaryData.Instance.m_playerControl = player.AddComponent<PlayerControl>();
    }

    static string Screen() => Program.Screen();

    [Fact]
    public void MenuUsesAnItemListsFilesAndShowsTheMapThenCloses()
    {
        TestGame.Boot();
        WireMenu();
        AddPlayer();
        var player = PlayerData.Instance;
        SystemData.Instance.m_switches[20] = true;              // 持ち物チュートリアルは見た
        player.GetItem(Egg, 2);
        player.GetItem(Stone, 1);
        player.GetFile(5, true);
        player.m_health = 20f;
        player.m_switches[MapSwitch] = true;
        player.m_switches[Floor2Switch] = true;

        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);   // PlayerControl が Menu ボタンで開く
        TestGame.Wait(1f);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("m_itemNameText: Pills", Screen());
        Assert.Contains("m_healthText: Danger", Screen());
        Assert.Contains("> UIManager(Clone)/UIMenu/m_canvas/m_canvasGroup/Tab0/m_categoryObj/m_itemIconParent/ItemIcon(Clone)/num/text: 2", Screen());
        TestGame.Press("UISubmit");                             // 使う/やめる
        TestGame.Wait(0.5f);
        TestGame.Press("UIVertical", 1f);
        TestGame.Press("UISubmit");                             // 使う: 全回復して1個減る
        TestGame.Wait(0.5f);
        Assert.Equal(100f, player.m_health);
        Assert.Equal(1, player.GetItemNum(Egg));
        Assert.Contains("m_healthText: ", Screen());
        Assert.DoesNotContain("USE", Screen());

        TestGame.Press("UINextTab");                            // ファイル
        TestGame.Wait(0.5f);
        string screen = Screen();
        Assert.Contains("File(Clone)/text:  1. ---------------", screen);
        Assert.Contains("File(Clone)/text:  2. File/FILE_NAME_5", screen);
        Assert.True(Prefab.Get<GameObject>(UIFile.Instance, "m_noFileObj").activeSelf);
        TestGame.Press("UIVertical", -1f);
        Assert.Contains("m_fileText: File/FILE_TEXT_5", Screen());
        Assert.Equal(5, player.m_latestFileId);

        TestGame.Press("UINextTab");                            // マップ: プレイヤーのいる2階
        TestGame.Wait(0.5f);
        var map = UIMap.Instance;
        var mapImage = Prefab.Get<Image>(map, "m_mapImage");
        var maps = Prefab.Get<UIMap.MapData[]>(map, "m_mapDatas");
        Assert.True(map.IsShowing);
        Assert.Same(maps[0].m_mapImages[1], mapImage.sprite);
        var marker = (RectTransform)mapImage.transform.GetChild(mapImage.transform.childCount - 1);
        Assert.Equal(new Vector2(50f, -50f), marker.anchoredPosition);
        Assert.True(marker.gameObject.activeSelf);
        TestGame.Press("UIApply");                              // 階を切り替えるとマーカーは消える
        Assert.Same(maps[0].m_mapImages[0], mapImage.sprite);
        Assert.False(marker.gameObject.activeSelf);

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
        WireMenu();
        var player = PlayerData.Instance;
        SystemData.Instance.m_switches[20] = true;
        foreach (int id in new[] { Egg, Letter, Key, Stone }) player.GetItem(id, 1);
        UIMenu.Instance.Show((int)UIMenu.MenuCategory.Inventory);
        TestGame.Wait(1f);

        UseSelected();                                          // 体力もスタミナも満タンならタマゴは使えない
        Assert.Equal(1, player.GetItemNum(Egg));
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        TestGame.Press("UIHorizontal", 1f);
        UseSelected();                                          // ヒヨコがいなければテガミは使えない
        Assert.Equal(1, player.GetItemNum(Letter));
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        var chick = Prefab.Object("Chick", null, "Chick");
        bool appeared = false;
        chick.AddComponent<MessageProbe>().Received = m => appeared |= m == "Appear";
        UseSelected();
        Assert.True(appeared);
        Assert.False(player.HaveItem(Letter));
        Steamworks.SteamUserStats.GetAchievement("ACH_E", out bool achieved);
        Assert.True(achieved);

        Assert.Contains("m_itemNameText: Egg", Screen());
        UseSelected();                                          // ソウコチカズ
        Assert.True(player.m_switches[24]);
        Assert.False(player.HaveItem(Key));

        TestGame.Press("UISubmit");                             // 使えないアイテムはメニューが開かない
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("USE", Screen());
        Assert.Equal(1, player.GetItemNum(Stone));
        Assert.Empty(TestGame.Errors);
    }

    public class MessageProbe : MonoBehaviour
    {
        public System.Action<string> Received;
        void Appear() => Received?.Invoke("Appear");
    }
}
