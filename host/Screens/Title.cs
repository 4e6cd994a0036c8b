/*
 * Builds the title scene's extra screens and hands the new-game, shop and credits screens to the
 * title menu's fields. Screen<T> makes each of those three with its canvas group placed inside its
 * canvas and a 0.2 second fade. The new-game rows come from NewGameRow, which builds each through
 * Row<T> under the screen's canvas group and then fills in its type, default value, texts and
 * switch ids. Row<T> stacks rows 60 units apart and wires each row's select event to the row
 * itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>The level NEW GAME starts (the host builds only what every level holds: it shows nothing).</summary>
        public const string FirstScene = "first";
        /// <summary>New-game extra: its unlock (system switch) and its effect (player switch).</summary>
        public const int ExtraSwitch = 40, ExtraPlayerSwitch = 41;

        /// <summary>The screens the title scene holds besides its menu: new game, shop, credits and the horror face;
        /// the menu is given the ones it opens.</summary>
        static void BuildTitleScreens(UITitle title)
        {
            var newGame = Screen<UINewGame>("UI_NewGame");
            Prefab.Set(newGame, "m_newgameSceneName", FirstScene);
            Prefab.Set(newGame, "m_newgameFadeTime", 0.5f);
            // Four description labels, in the same order as the four texts of the difficulty row
            // built below.
            Prefab.Set(newGame, "m_difficultyDescriptionLabels", new[] { "DIFF_EASY", "DIFF_NORMAL", "DIFF_HARD", "DIFF_NIGHTMARE" });
            // Moved under the canvas group, where Row<T> also puts the rows, so the text sits
            // inside the canvas with them.
            Prefab.Get<TMPro.TextMeshProUGUI>(newGame, "m_difficultyDescriptionText").transform.SetParent(Prefab.Get<CanvasGroup>(newGame, "m_canvasGroup").transform, false);
            var items = new UIPartsNewGameItem[3];
            // Through NewGameRow, m_maxNum becomes the text count: 4 for Difficulty, 2 for
            // Butterfly Key, 1 for START. Only the Butterfly Key row gets real switch ids; the
            // other two get -1 for both.
            items[0] = NewGameRow(newGame, 0, UINewGame.NewGameItemType.Difficulty, 1, -1, -1, "EASY", "NORMAL", "HARD", "NIGHTMARE");
            items[1] = NewGameRow(newGame, 1, UINewGame.NewGameItemType.ButterflyKey, 0, ExtraSwitch, ExtraPlayerSwitch, "OFF", "ON");
            items[2] = NewGameRow(newGame, 2, UINewGame.NewGameItemType.GameStart, 0, -1, -1, "START");
            Text(Prefab.Get<GameObject>(items[0], "m_headerObj").transform, "label", "Difficulty");
            Text(Prefab.Get<GameObject>(items[1], "m_headerObj").transform, "label", "Butterfly Key");   // its name shows after a clear
            // The "???" header goes on m_headerUnknownObj, a separate object from the named
            // header.
            Text(Prefab.Get<GameObject>(items[1], "m_headerUnknownObj").transform, "label", "???");
            // START is turned into a Button kind, so its click is wired to PressGameStart below.
            // The other two rows get no onClick here, only the select event from Row<T>.
            Prefab.Set(items[2], "m_kind", UIPartsNewGameItem.NewGameItemKind.Button);
            Prefab.Get<TMPro.TextMeshProUGUI>(items[2], "m_buttonText").text = "START";
            Call(items[2].GetSelectable(), "onClick", newGame, nameof(UINewGame.PressGameStart));
            Prefab.Set(newGame, "m_items", items);
            Prefab.Set(title, "m_newgameUI", newGame);

            var shop = Screen<UIShop>("UI_Shop");
            // A template for the shop's items, made with MakeAsset rather than under a parent. It
            // holds an image, button, event trigger and empty name and cost texts.
            var item = Prefab.Object("ShopItem").MakeAsset();
            item.AddComponent<Image>();
            item.AddComponent<NsButton>();
            item.AddComponent<NsEventTrigger>();
            Text(item.transform, "name", "");
            Text(item.transform, "cost", "");
            Prefab.Set(shop, "m_itemPrefab", item);
            // The item parent and both texts are moved into the shop's canvas group, as the
            // new-game description text was.
            Prefab.Get<Transform>(shop, "m_itemParent").SetParent(Prefab.Get<CanvasGroup>(shop, "m_canvasGroup").transform, false);
            Prefab.Get<TMPro.TextMeshProUGUI>(shop, "m_hasPointText").transform.SetParent(Prefab.Get<CanvasGroup>(shop, "m_canvasGroup").transform, false);
            Prefab.Get<TMPro.TextMeshProUGUI>(shop, "m_itemDescriptionText").transform.SetParent(Prefab.Get<CanvasGroup>(shop, "m_canvasGroup").transform, false);
            Prefab.Set(shop, "m_pointLabel", "PT");
            Prefab.Set(shop, "m_purchasedLabel", "SOLD");
            Prefab.Set(shop, "m_itemTextColorAvailable", Color.white);
            Prefab.Set(shop, "m_itemTextColorAlready", Color.gray);
            Prefab.Set(shop, "m_itemTextColorUnavailable", Color.red);
            // Two entries: one costing 30 points, tied to system switch 70 with m_useSprite set,
            // and one costing 500, tied to HairSwitch with one parts id and one id.
            Prefab.Set(shop, "m_shopItemDatas", new[]
            {
                new UIShop.ShopItemData { m_nameLabel = "SHOP_HAIR_RED", m_descriptionLabel = "SHOP_HAIR_RED_DESC", m_cost = 30, m_systemSwitchId = 70, m_useSprite = true },
                new UIShop.ShopItemData { m_nameLabel = "SHOP_HAIR_WHITE", m_descriptionLabel = "SHOP_HAIR_WHITE_DESC", m_cost = 500, m_systemSwitchId = HairSwitch, m_partsId = new[] { 1 }, m_id = new[] { 2 } },
            });
            Prefab.Set(title, "m_shopUI", shop);

            var credits = Screen<UICredits>("UI_Credits");
            Text(Prefab.Get<CanvasGroup>(credits, "m_canvasGroup").transform, "text", "STAFF");
            Prefab.Set(credits, "m_scrollSpeed", 1f);
            Prefab.Set(title, "m_creditsUI", credits);

            // The horror face and the system text are made with Prefab.Add directly, not with
            // Screen<T>. No fade time is set and no canvas move is done for them here, and neither
            // is stored on the title.
            var face = Prefab.Add<UIHorrorFace>(Prefab.Object("UI_HorrorFace"));
            Prefab.Set(face, "m_noiseSeList", new[] { AudioClip.Create("noise", 0.3f) });
            Prefab.Set(face, "m_activateProbability", 1f);
            Prefab.Set(face, "m_cameraMoveRange", new Vector2(-1f, 1f));

            var systemText = Prefab.Add<UIPartsTitleSystemText>(Prefab.Object("UI_TitleSystemText"));   // hidden while the options show
            Text(Prefab.Get<CanvasGroup>(systemText, "m_canvasGroup").transform, "text", "© NS STUDIO");
        }

        // A screen whose canvas group sits in its canvas, as in its prefab.
        static T Screen<T>(string name, Transform parent = null) where T : Component
        {
            var screen = Prefab.Add<T>(Prefab.Object(name, parent));
            // InCanvas's returned transform is not used here; callers later reach the group
            // through the m_canvasGroup field.
            InCanvas(screen);
            Prefab.Set(screen, "m_fadeTime", 0.2f);
            return screen;
        }

        // A row: its own object is the button (so its texts show as selected) and the canvas group that dims it when locked;
        // the row is told when it is selected.
        static T Row<T>(Component screen, string name, int index) where T : Component
        {
            // Rows are children of the screen's canvas group, so callers must build the screen,
            // for example through Screen<T>, before its rows.
            var go = Prefab.Object(name, Prefab.Get<CanvasGroup>(screen, "m_canvasGroup").transform);
            // Rows stack downward by index: index 0 sits at y = 0 and index 2 at y = -120.
            go.transform.localPosition = new Vector3(0f, -60f * index, 0f);
            var button = go.AddComponent<NsButton>();
            // Navigation is set to Explicit with no neighbours here, so no automatic navigation
            // links are made between rows.
            button.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            var row = go.AddComponent<T>();
            // This CanvasGroup sits on the row's own object and is separate from the screen's
            // m_canvasGroup.
            Prefab.Set(row, "m_canvasGroup", go.AddComponent<CanvasGroup>());
            Prefab.Wire(row, go.transform, 0);
            Prefab.Set(row, "m_button", button);
            // The method is named by string because T is generic; the component T must have a
            // method called Select.
            Call(go.AddComponent<NsEventTrigger>(), "m_onSelect", row, "Select");
            return row;
        }

        static UIPartsNewGameItem NewGameRow(UINewGame screen, int index, UINewGame.NewGameItemType type, int value, int enableSwitch, int activateSwitch, params string[] texts)
        {
            // The row's object is named after its type, for example "Difficulty" or "GameStart".
            var row = Row<UIPartsNewGameItem>(screen, type.ToString(), index);
            Prefab.Set(row, "m_type", type);
            Prefab.Set(row, "m_defaultValue", value);
            Prefab.Set(row, "m_maxNum", texts.Length);
            Prefab.Set(row, "m_enableSystemSwitchId", enableSwitch);
            Prefab.Set(row, "m_activateSwitchId", activateSwitch);
            // Each label becomes one NewGameItemText, in the same order as passed.
            Prefab.Set(row, "m_texts", Array.ConvertAll(texts, t => new UIPartsNewGameItem.NewGameItemText { m_text = t }));
            return row;
        }
    }
}
