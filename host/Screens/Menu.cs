/*
 * Builds the UIMenu and UIMap screens. BuildMenu makes a canvas with a fading group and three
 * tabs, each with its own page and help object. It fills page 0 with item texts, an item icon
 * template, three health bands and a two-button use/cancel menu, and page 1 with a scroll view of
 * file rows and the list of file ids. BuildMap sets the map's pan and zoom values and one map
 * entry for FirstScene with two floors. MapSwitch enables that map and MapFloor2Switch selects its
 * second floor.
 */
using System.Collections.Generic;
using System.Linq;
using DataTable;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>Files in the file table, all listed in the menu.</summary>
        public const int FileCount = 60;

        /// <summary>The first level's map: the switch that makes it available and the one that puts the player on its second floor.</summary>
        public const int MapSwitch = 160, MapFloor2Switch = 161;

        /// <summary>UIMenu as its prefab holds it: the inventory, files and map tabs with their pages, the item icon and
        /// file row templates, the use/cancel menu, the health labels (a band above the last threshold) and the listed files.</summary>
        static UIMenu BuildMenu(Transform parent)
        {
            var menu = Prefab.Object("UIMenu", parent).AddComponent<UIMenu>();
            var canvas = Prefab.Object("m_canvas", menu.transform);
            var group = Prefab.Object("m_canvasGroup", canvas.transform).transform;
            Prefab.Set(menu, "m_canvas", canvas);
            Prefab.Set(menu, "m_canvasGroup", group.gameObject.AddComponent<CanvasGroup>());
            Prefab.Set(menu, "m_fadeTime", 0.2f);

            string[] labels = { "INVENTORY", "FILES", "MAP" };
            var tabs = new UIMenu.CategoryParam[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                var tab = Prefab.Object("Tab" + i, group);
                // Tabs run left to right 160 units apart, at x 0, 160 and 320.
                tab.transform.localPosition = new Vector3(160f * i, 0f, 0f);
                var text = Text(tab.transform, "text", labels[i]);
                tabs[i] = new UIMenu.CategoryParam
                {
                    m_categoryImage = tab.AddComponent<Image>(), m_categoryText = text, m_categoryButton = tab.AddComponent<NsButton>(),
                    m_categoryBar = (RectTransform)Prefab.Object("bar", tab.transform).transform,
                    m_categoryButtonCanvasGroup = tab.AddComponent<CanvasGroup>(), m_categoryTextCanvasGroup = text.gameObject.AddComponent<CanvasGroup>(),
                    m_categoryObj = Prefab.Object("Page" + i, group), m_helpObj = Prefab.Object("Help" + i, group),
                };
                // DecideCategory receives the tab index: 0 for inventory, 1 for files and 2 for
                // map, matching the labels above.
                Call(tabs[i].m_categoryButton, "onClick", menu, nameof(UIMenu.DecideCategory), InspectorCall.Arg.Int, i);
            }
            Prefab.Set(menu, "m_categoryParams", tabs);

            // The inventory widgets all go under tab 0's page object.
            var inventory = tabs[0].m_categoryObj.transform;
            // Each text object is named after the field it fills.
            foreach (string text in new[] { "m_itemNameText", "m_itemDescriptionText", "m_healthText" }) Prefab.Set(menu, text, Text(inventory, text, ""));
            Prefab.Set(menu, "m_itemIconParent", Prefab.Object("m_itemIconParent", inventory).transform);
            // The icon template is created without a parent. It holds a background image, button
            // and trigger, plus children for the icon image, a select_frame object and a num
            // object with its count text.
            var icon = Prefab.Object("ItemIcon").MakeAsset();
            icon.AddComponent<Image>(); icon.AddComponent<NsButton>(); icon.AddComponent<NsEventTrigger>();
            Prefab.Object("icon", icon.transform).AddComponent<Image>();
            Prefab.Object("select_frame", icon.transform);
            Text(Prefab.Object("num", icon.transform).transform, "text", "");
            Prefab.Set(menu, "m_itemIconPrefab", icon);
            Prefab.Set(menu, "m_emptyItemIconPrefab", Prefab.Object("EmptyItemIcon").MakeAsset());
            // The bands are listed from danger through caution to fine. The fine band sets no
            // amplitude or period, so those keep their type's defaults.
            Prefab.Set(menu, "m_healthParams", new[]
            {
                new UIMenu.HealthParam { m_healthColor = Color.red, m_healthLabel = "SYS_HEALTH_DANGER", m_baseAlpha = 0.6f, m_alphaAmplitude = 0.3f, m_alphaPeriod = 6f },
                new UIMenu.HealthParam { m_healthColor = Color.yellow, m_healthLabel = "SYS_HEALTH_CAUTION", m_baseAlpha = 0.5f, m_alphaAmplitude = 0.2f, m_alphaPeriod = 3f },
                new UIMenu.HealthParam { m_healthColor = Color.green, m_healthLabel = "SYS_HEALTH_FINE", m_baseAlpha = 0.4f },
            });

            // the use/cancel menu of the selected item (it opens on cancel)
            var contextGroup = Prefab.Object("m_itemContextMenuCanvasGroup", inventory).AddComponent<CanvasGroup>();
            var context = Prefab.Object("m_itemContextMenuObj", contextGroup.transform);
            var buttons = new NsButton[2];
            for (int i = 0; i < buttons.Length; i++)
            {
                // Button 0 is Use and passes the string "use" to DecideItemContextMenu. Button 1
                // is Cancel and passes "cancel".
                buttons[i] = Prefab.Object(i == 0 ? "Use" : "Cancel", context.transform).AddComponent<NsButton>();
                Text(buttons[i].transform, "text", i == 0 ? "USE" : "CANCEL");
                Call(buttons[i], "onClick", menu, nameof(UIMenu.DecideItemContextMenu), InspectorCall.Arg.String, s: i == 0 ? "use" : "cancel");
                Call(buttons[i].gameObject.AddComponent<NsEventTrigger>(), "m_onSelect", menu, nameof(UIMenu.SelectItemContextMenu));
            }
            // Down from Use reaches Cancel and up from Cancel returns to Use. There is no
            // wrap-around and no sideways move.
            buttons[0].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnDown = buttons[1] };
            buttons[1].navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = buttons[0] };
            Prefab.Set(menu, "m_itemContextMenuCanvasGroup", contextGroup);
            Prefab.Set(menu, "m_itemContextMenuObj", context);
            // The Cancel button's object is also handed over on its own, in addition to being part
            // of the context menu.
            Prefab.Set(menu, "m_itemContextCancelButtonObj", buttons[1].gameObject);

            // Scroll turns tab 1's page into the ScrollRect and returns its Content transform as
            // files, the parent for file rows.
            Prefab.Set(menu, "m_fileScrollRect", Scroll(tabs[1].m_categoryObj, out Transform files));
            Prefab.Set(menu, "m_fileParent", files);
            var file = Prefab.Object("File").MakeAsset();
            file.AddComponent<Image>(); file.AddComponent<NsButton>(); file.AddComponent<NsEventTrigger>();
            ((RectTransform)file.transform).sizeDelta = new Vector2(400f, 40f);
            Text(file.transform, "text", "");
            Prefab.Set(menu, "m_filePrefab", file);
            Prefab.Set(menu, "m_fileColorNormal", Color.gray);
            Prefab.Set(menu, "m_fileColorSelect", Color.white);
            // Ids 0 to 59 are listed in order, one per file in FileCount.
            Prefab.Set(menu, "m_fileIdList", Enumerable.Range(0, FileCount).ToList());
            Prefab.Wire(menu, group, 0);   // the sprites, the item views, the menu camera
            return menu;
        }

        /// <summary>UIMap as its prefab holds it: the first level's two-floor map with its floor labels, the marker and the floor prompt.</summary>
        static UIMap BuildMap(Transform parent)
        {
            var map = Prefab.Object("UIMap", parent).AddComponent<UIMap>();
            var marker = Prefab.Object("CurrentMarker").MakeAsset();
            marker.AddComponent<Image>();
            Prefab.Set(map, "m_currentMarkerPrefab", marker);
            Prefab.Set(map, "m_openAudioPlayData", new AudioPlayData { volume = 1f, pitch = 1f });
            Prefab.Set(map, "m_fadeTime", 0.2f);
            // Zoom runs from scale 1 to scale 2.
            Prefab.Set(map, "m_scaleRange", new Vector2(1f, 2f));
            Prefab.Set(map, "m_pivotMaxDistX", 0.25f);
            Prefab.Set(map, "m_pivotMaxDistY", 0.25f);
            Prefab.Set(map, "m_moveSpeed", new Vector2(0.5f, 0.5f));
            Prefab.Set(map, "m_zoomSpeedMouse", 0.25f);
            Prefab.Set(map, "m_zoomSpeedJoystick", 0.05f);
            Prefab.Set(map, "m_zoomSmoothness", 10f);
            // Text returns the text component, and its parent is the FloorX template. The array
            // therefore holds the 1F and 2F objects in that order.
            var floors = new[] { "1F", "2F" }.Select(f => Text(Prefab.Object("Floor" + f).MakeAsset().transform, "text", f).transform.parent.gameObject).ToArray();
            Prefab.Set(map, "m_mapDatas", new[] { new UIMap.MapData
            {
                // There is one blank sprite per floor, matched by index to the floor labels. The
                // switch list maps floor index 1 to MapFloor2Switch; floor 0 has no entry. The map
                // corners (-100,-100) to (100,100) pair with the scene corners (0,0) to (100,100).
                m_mapImages = new[] { Prefab.Sprite(), Prefab.Sprite() }, m_mapTexts = floors,
                m_mapSceneName = FirstScene, m_enableSwitchId = MapSwitch,
                m_changeFloorSwitches = new List<KeyAndValue> { new KeyAndValue { Key = 1, Value = MapFloor2Switch } },
                m_leftBottomMapPos = new Vector2(-100f, -100f), m_rightUpperMapPos = new Vector2(100f, 100f),
                m_leftBottomScenePos = Vector2.zero, m_rightUpperScenePos = new Vector2(100f, 100f),
            } });
            Prefab.Wire(map, map.transform, 0);
            // The map image is reparented into the canvas group after Wire has run on the map's
            // transform.
            Prefab.Get<Image>(map, "m_mapImage").transform.SetParent(InCanvas(map), false);
            Help(map, "m_floorButton", "UIApply", "FLOOR");
            return map;
        }
    }
}
