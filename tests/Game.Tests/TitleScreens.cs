using System;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// What the title scene file and the system UI prefab hold beyond what the start builds: the new game, shop,
/// credits and horror-face screens, the bonus contents rows with their enemy.
/// </summary>
public static class TitleScreens
{
    public const string FirstScene = "first";
    public const int ExtraSwitch = 40, ExtraPlayerSwitch = 41;   // new-game extra: unlock (system) and effect (player)
    public const int HairVariable = 50, HairSwitch = 71;         // bonus row: value (system variable), unlock of value 2
    public static GameObject[] HairObjects;                      // the enemy's parts shown per hair value

    /// <summary>Prepares, registers the full title scene, loads it and runs until the menu can be used.</summary>
    public static void Open(Action before = null)
    {
        TestGame.Boot();
        TestGame.Level(FirstScene);
        SceneManager.RegisterScene(GameScenes.TitleScene, () => { GameScenes.AddSystemLoader(); GameScenes.BuildTitle(); BuildTitleScreens(); });
        WireBonus();
        before?.Invoke();
        SceneManager.LoadScene(GameScenes.TitleScene);
        FrameDriver.Run(2);
        TestGame.Wait(2f);
        TestGame.Press("UISubmit");                              // any key
        TestGame.Wait(2f);
    }

    // The bonus contents rows with the enemy they dress (the system UI's objects are kept across scenes).
    static void WireBonus()
    {
        var bonus = UIBonusContents.Instance;
        var enemy = Prefab.Object("Enemy", Prefab.Get<Transform>(bonus, "m_enemyParentTransform"));
        HairObjects = new[] { Prefab.Object("hair0", enemy.transform), Prefab.Object("hair1", enemy.transform), Prefab.Object("hair2", enemy.transform) };
        Prefab.Set(bonus, "m_enemyManager", Enemy(enemy));
        GameScenes.InCanvas(bonus);
        var row = Row<UIPartsBonusContentsItem>(bonus, "Hair", 0, r => r.Select());
        Prefab.Set(row, "m_type", UIBonusContents.BonusContentsItemType.HairColor);
        Prefab.Set(row, "m_systemVariableId", HairVariable);
        Prefab.Set(row, "m_itemDatas", new[] { BonusValue(-1, "HAIR_BLACK"), BonusValue(70, "HAIR_RED"), BonusValue(HairSwitch, "HAIR_WHITE") });
        Prefab.Set(bonus, "m_items", new[] { row });
        Prefab.Set(bonus, "m_fadeTime", 0.2f);
        bonus.Init();
    }

    /// <summary>An enemy model whose hair follows the bonus contents (as the enemies in the levels hold it).</summary>
    public static EnemyBonusContentsManager Enemy(GameObject enemy)
    {
        var manager = enemy.AddComponent<EnemyBonusContentsManager>();
        var values = new EnemyBonusContentsManager.BonusContentsValueData[3];
        for (int i = 0; i < 3; i++)
            values[i] = new EnemyBonusContentsManager.BonusContentsValueData { m_objects = new[] { enemy.transform.GetChild(i).gameObject } };
        Prefab.Set(manager, "m_parts", new[] { new EnemyBonusContentsManager.BonusContentsPartsData { m_type = UIBonusContents.BonusContentsItemType.HairColor, m_systemVariableId = HairVariable, m_values = values } });
        return manager;
    }

    static UIPartsBonusContentsItem.BonusContentsItemData BonusValue(int sw, string key) =>
        new UIPartsBonusContentsItem.BonusContentsItemData { m_systemSwitchId = sw, m_nameTextKey = key, m_disableItemTypes = new UIBonusContents.BonusContentsItemType[0] };

    static void BuildTitleScreens()
    {
        var title = GameObject.Find("UI_Title").GetComponent<UITitle>();
        var newGame = Screen<UINewGame>("UI_NewGame");
        Prefab.Set(newGame, "m_newgameSceneName", FirstScene);
        Prefab.Set(newGame, "m_newgameFadeTime", 0.5f);
        Prefab.Set(newGame, "m_difficultyDescriptionLabels", new[] { "DIFF_EASY", "DIFF_NORMAL", "DIFF_HARD", "DIFF_NIGHTMARE" });
        var items = new UIPartsNewGameItem[3];
        items[0] = NewGameRow(newGame, 0, UINewGame.NewGameItemType.Difficulty, 1, -1, -1, "EASY", "NORMAL", "HARD", "NIGHTMARE");
        items[1] = NewGameRow(newGame, 1, UINewGame.NewGameItemType.ButterflyKey, 0, ExtraSwitch, ExtraPlayerSwitch, "OFF", "ON");
        items[2] = NewGameRow(newGame, 2, UINewGame.NewGameItemType.GameStart, 0, -1, -1, "START");
        Prefab.Set(items[2], "m_kind", UIPartsNewGameItem.NewGameItemKind.Button);
        Prefab.Get<TMPro.TextMeshProUGUI>(items[2], "m_buttonText").text = "START";
        items[2].GetSelectable().GetComponent<NsButton>().onClick.AddListener(newGame.PressGameStart);
        Prefab.Set(newGame, "m_items", items);
        Prefab.Set(title, "m_newgameUI", newGame);

        var shop = Screen<UIShop>("UI_Shop");
        var item = Prefab.Object("ShopItem").MakeAsset();
        item.AddComponent<Image>();
        item.AddComponent<NsButton>();
        item.AddComponent<NsEventTrigger>();
        GameScenes.Text(item.transform, "name", "");
        GameScenes.Text(item.transform, "cost", "");
        Prefab.Set(shop, "m_itemPrefab", item);
        Prefab.Get<Transform>(shop, "m_itemParent").SetParent(Prefab.Get<CanvasGroup>(shop, "m_canvasGroup").transform, false);
        Prefab.Get<TMPro.TextMeshProUGUI>(shop, "m_hasPointText").transform.SetParent(Prefab.Get<CanvasGroup>(shop, "m_canvasGroup").transform, false);
        Prefab.Set(shop, "m_pointLabel", "PT");
        Prefab.Set(shop, "m_purchasedLabel", "SOLD");
        Prefab.Set(shop, "m_itemTextColorAvailable", Color.white);
        Prefab.Set(shop, "m_itemTextColorAlready", Color.gray);
        Prefab.Set(shop, "m_itemTextColorUnavailable", Color.red);
        Prefab.Set(shop, "m_shopItemDatas", new[]
        {
            new UIShop.ShopItemData { m_nameLabel = "SHOP_HAIR_RED", m_cost = 30, m_systemSwitchId = 70, m_useSprite = true },
            new UIShop.ShopItemData { m_nameLabel = "SHOP_HAIR_WHITE", m_cost = 500, m_systemSwitchId = HairSwitch, m_partsId = new[] { 1 }, m_id = new[] { 2 } },
        });
        Prefab.Set(title, "m_shopUI", shop);

        var credits = Screen<UICredits>("UI_Credits");
        GameScenes.Text(Prefab.Get<CanvasGroup>(credits, "m_canvasGroup").transform, "text", "STAFF");
        Prefab.Set(credits, "m_scrollSpeed", 1f);
        Prefab.Set(title, "m_creditsUI", credits);

        var face = Prefab.Add<UIHorrorFace>(Prefab.Object("UI_HorrorFace"));
        Prefab.Set(face, "m_noiseSeList", new[] { AudioClip.Create("noise", 0.3f) });
        Prefab.Set(face, "m_activateProbability", 1f);
        Prefab.Set(face, "m_cameraMoveRange", new Vector2(-1f, 1f));
    }

    // A screen whose canvas group sits in its canvas, as in its prefab.
    static T Screen<T>(string name) where T : Component
    {
        var screen = Prefab.Add<T>(Prefab.Object(name));
        GameScenes.InCanvas(screen);
        Prefab.Set(screen, "m_fadeTime", 0.2f);
        return screen;
    }

    // A row: its own object is the button (so its texts show as selected) and tells its screen when selected.
    static T Row<T>(Component screen, string name, int index, Action<T> select) where T : Component
    {
        var go = Prefab.Object(name, Prefab.Get<CanvasGroup>(screen, "m_canvasGroup").transform);
        go.transform.localPosition = new Vector3(0f, -60f * index, 0f);
        var button = go.AddComponent<NsButton>();
        button.navigation = new Navigation { mode = Navigation.Mode.Explicit };
        var row = Prefab.Add<T>(go);
        Prefab.Set(row, "m_button", button);
        go.AddComponent<NsEventTrigger>().m_onSelect.AddListener(() => select(row));
        return row;
    }

    static UIPartsNewGameItem NewGameRow(UINewGame screen, int index, UINewGame.NewGameItemType type, int value, int enableSwitch, int activateSwitch, params string[] texts)
    {
        var row = Row<UIPartsNewGameItem>(screen, type.ToString(), index, r => r.Select());
        Prefab.Set(row, "m_type", type);
        Prefab.Set(row, "m_defaultValue", value);
        Prefab.Set(row, "m_maxNum", texts.Length);
        Prefab.Set(row, "m_enableSystemSwitchId", enableSwitch);
        Prefab.Set(row, "m_activateSwitchId", activateSwitch);
        Prefab.Set(row, "m_texts", Array.ConvertAll(texts, t => new UIPartsNewGameItem.NewGameItemText { m_text = t }));
        return row;
    }
}
