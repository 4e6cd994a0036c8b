/*
 * Assembles the game's boot sequence for running outside the editor. Prepare resets the frame
 * driver, sets the save path, builds three persistent prefabs (Steam, UI and game systems) and
 * registers a builder for each scene by name. Every registered builder starts with
 * AddSystemLoader, which adds a camera and a SystemLoader whose preload list points at those three
 * prefabs. The static prefab fields are shared state read whenever a scene is built, so Prepare
 * must run before any scene loads. Start does all of that, then loads the logo scene and advances
 * one frame.
 */
using System;
using DataTable;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Unity's part of the start: the system prefabs that SystemLoader instantiates, and the logo and
    /// title scenes, built as their scene files and prefabs would hold them.
    /// </summary>
    public static partial class GameScenes
    {
        /// <summary>
        /// Scene names serve as keys both when registering builders with SceneManager and when
        /// loading; Start loads LogoScene.
        /// </summary>
        public const string LogoScene = "00_logo";
        public const string TitleScene = "00_test00_title";
        public const string LoadingScene = "sys_loading";

        /// <summary>
        /// Filled by Prepare and read by AddSystemLoader, so a scene built before Prepare would
        /// hand SystemLoader null loadObject entries.
        /// </summary>
        public static GameObject SteamPrefab, UiPrefab, SystemPrefab;

        /// <summary>Resets the engine, registers the scenes and loads the logo scene, as the player starts.</summary>
        public static void Start(string savePath)
        {
            Prepare(savePath);
            SceneManager.LoadScene(LogoScene);
            // Advances one frame after the load request, before Start returns to the caller's
            // script loop.
            FrameDriver.Step();
        }

        /// <summary>Resets the engine and registers the prefabs and scenes, without loading one.</summary>
        public static void Prepare(string savePath)
        {
            // Reset comes first so the prefabs and registrations below are made against fresh
            // engine state.
            FrameDriver.Reset();
            // Set before any scene loads, so every read of the persistent data path gets savePath.
            Application.SetPersistentDataPath(savePath);
            // Each prefab is built once here, and every scene's SystemLoader refers to these same
            // three objects.
            SteamPrefab = BuildSteamPrefab();
            UiPrefab = BuildUiPrefab();
            SystemPrefab = BuildSystemPrefab();
            // A builder runs when its scene loads; the loading and first scenes get only the
            // loader and camera.
            SceneManager.RegisterScene(LogoScene, () => { AddSystemLoader(); BuildLogo(); });
            SceneManager.RegisterScene(TitleScene, () => { AddSystemLoader(); BuildTitle(); });
            SceneManager.RegisterScene(LoadingScene, () => AddSystemLoader());
            SceneManager.RegisterScene(FirstScene, () => AddSystemLoader());   // the level's own objects are not built
        }

        /// <summary>The SystemLoader every scene holds.</summary>
        public static SystemLoader AddSystemLoader()
        {
            // Each registered scene gets its main camera and audio listener from here, since every
            // builder calls this first.
            AddCamera();
            var loader = Prefab.Object("SystemLoader").AddComponent<SystemLoader>();
            // Entries run in the order Steam, UI, game systems, and each objectTag matches the tag
            // its prefab root was created with; dontDestroyOnLoad lets the instances outlive scene
            // changes.
            loader.systemObject = new[]
            {
                new SystemLoader.PreloadSystemObject { loadObject = SteamPrefab, objectTag = "SteamWorks", dontDestroyOnLoad = true },
                new SystemLoader.PreloadSystemObject { loadObject = UiPrefab, objectTag = "UIManager", dontDestroyOnLoad = true },
                new SystemLoader.PreloadSystemObject { loadObject = SystemPrefab, objectTag = "GameManager", dontDestroyOnLoad = true },
            };
            return loader;
        }

        static GameObject BuildSteamPrefab()
        {
            // Tagged SteamWorks to match the preload entry's objectTag.
            var root = Prefab.Object("SteamWorks", null, "SteamWorks").MakeAsset();
            root.AddComponent<SteamManager>();
            root.AddComponent<SteamAchievement>();
            return root;
        }

        // The game's data singletons, the fade, the debug tools and the input module.
        static GameObject BuildSystemPrefab()
        {
            // Tagged GameManager to match the preload entry's objectTag.
            var root = Prefab.Object("GameManager", null, "GameManager").MakeAsset();
            BuildInput(root);
            // Five overrides go into a fresh profile before VolumeController is attached to the
            // same object.
            var volume = Prefab.Object("Volume", root.transform).AddComponent<UnityEngine.Rendering.Volume>();
            volume.sharedProfile = ScriptableObject.CreateInstance<UnityEngine.Rendering.VolumeProfile>();
            volume.sharedProfile.Add<IE.RichFX.Overlay>();
            volume.sharedProfile.Add<IE.RichFX.GrayScale>();
            volume.sharedProfile.Add<UnityEngine.Rendering.HighDefinition.DepthOfField>();
            volume.sharedProfile.Add<UnityEngine.Rendering.HighDefinition.MotionBlur>();
            volume.sharedProfile.Add<IE.RichFX.RadialBlur>();
            Prefab.Add<VolumeController>(volume.gameObject);
            var option = Prefab.Add<OptionData>(root);
            // The three resolutions, 1280x720, 1600x900 and 1920x1080, are all 16:9.
            option.m_supportScreenResolutions = new[]
            {
                new OptionData.ScreenResolutionData { width = 1280, height = 720 },
                new OptionData.ScreenResolutionData { width = 1600, height = 900 },
                new OptionData.ScreenResolutionData { width = 1920, height = 1080 },
            };
            Prefab.Add<SystemData>(root);
            Prefab.Add<PlayerData>(root);
            Prefab.Add<TemporaryData>(root);
            Prefab.Add<TextManager>(root);
            Prefab.Add<TimeController>(root);
            var audio = Prefab.Add<AudioManager>(root);
            // There is one preset sound per PresetSeType member: the array length is the enum's
            // member count, and index i is cast back to the enum, which relies on the members
            // running 0, 1, 2 … without gaps.
            var presetSe = new AudioPlayData[Enum.GetValues(typeof(AudioManager.PresetSeType)).Length];
            for (int i = 0; i < presetSe.Length; i++)
            {
                // Each clip is named after its enum member and plays at volume 1 and pitch 1.
                presetSe[i] = new AudioPlayData { clip = AudioClip.Create(((AudioManager.PresetSeType)i).ToString(), 0.2f), volume = 1f, pitch = 1f };
            }
            // The field is private, so it is set by reflection after Add has wired the component.
            Prefab.Set(audio, "m_presetSeDatas", presetSe);
            FillGameData(Prefab.Add<GameData>(root));
            // FillEffects reads GameData back from root, so GameData must be added on the line
            // before.
            FillEffects(root.GetComponent<GameData>(), Prefab.Add<EffectManager>(root));

            var canvas = Prefab.Object("_SYSTEM_CANVAS_", root.transform);
            canvas.AddComponent<Canvas>();
            var fade = Prefab.Object("SYS_Fade", canvas.transform);
            // The fade image starts fully transparent, so nothing is covered until FadeController
            // changes it.
            fade.AddComponent<Image>().color = Color.clear;
            Prefab.Add<FadeController>(fade);
            Prefab.Object("SYS_Debug", canvas.transform);
            Prefab.Add<DebugMenu>(Prefab.Object("_DEBUG_TOOLS_", root.transform));

            // The event system lives on the persistent prefab, so UI selection carries across
            // scene changes; Program.Screen reads its current selection.
            var eventSystem = Prefab.Object("EventSystem", root.transform);
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            // GameManager.Awake initialises the others, so it comes last.
            root.AddComponent<GameManager>();
            return root;
        }

        /// <summary>
        /// Gives GameData fixed tuning values and four difficulty rows. It also builds 150 items
        /// and FileCount files, with blank 1x1 sprites and text keys built from each index.
        /// </summary>
        static void FillGameData(GameData data)
        {
            data.m_maxHealth = 100f;
            data.m_maxStamina = 100f;
            data.m_healthRecoveryInterval = 0.5f;
            data.m_healthRecoverySpeed = 50f;
            data.m_staminaThreshold = 30f;
            data.m_staminaDecreaseSpeed = 40f;
            data.m_staminaRecoverySpeed = 20f;
            // The three thresholds ascend and the last equals m_maxHealth (100).
            data.m_healthThreshold = new[] { 30f, 60f, 100f };
            data.m_actionIconDatas = new[] { new GameData.ActionIconData { m_sprite = Prefab.Sprite(), m_color = Color.white } };
            // EASY, NORMAL, HARD, NIGHTMARE: gentler for EASY, harsher for HARD and NIGHTMARE
            // (the finishing throw's ratio stays at or under m_healthThreshold[0] / m_maxHealth where the last endure holds, EASY to HARD)
            data.m_difficultyData = new[]
            {
                new GameData.DifficultyData
                {
                    // Rows are indexed in the difficulty order named above. The second row is
                    // neutral, with every Fix and rate at 1 and the probability add at 0, so the
                    // other rows read as multipliers against it.
                    m_healthRecoveryIntervalFix = 0.7f, m_healthRecoverySpeedFix = 1.5f, m_staminaDecreaseSpeedFix = 0.7f, m_staminaRecoverySpeedFix = 1.3f,
                    m_damageFix = 0.5f, m_soundDetectFix = 0.7f, m_enemyRunSpeedFix = 0.85f, m_enemySightLength = 8f, m_enemySightFov = 70f,
                    m_enemySightAccurate = 0.7f, m_enemyChaseAccuracyLossFix = 0.7f, m_enemyOutSightTime = 1.5f, m_enemyInstantDeathAttackRatio = 0.1f,
                    m_enemyEnterIntervalRate = 1.5f, m_enemyActionProbabilityAdd = -0.05f, m_enemyNearSightSqrDistance = 25f, m_enemyFarSightDetectTime = 1.5f,
                },
                new GameData.DifficultyData
                {
                    m_healthRecoveryIntervalFix = 1f, m_healthRecoverySpeedFix = 1f, m_staminaDecreaseSpeedFix = 1f, m_staminaRecoverySpeedFix = 1f,
                    m_damageFix = 1f, m_soundDetectFix = 1f, m_enemyRunSpeedFix = 1f, m_enemySightLength = 10f, m_enemySightFov = 90f,
                    m_enemySightAccurate = 0.5f, m_enemyChaseAccuracyLossFix = 1f, m_enemyOutSightTime = 2f, m_enemyInstantDeathAttackRatio = 0.3f,
                    m_enemyEnterIntervalRate = 1f, m_enemyActionProbabilityAdd = 0f, m_enemyNearSightSqrDistance = 36f, m_enemyFarSightDetectTime = 1f,
                },
                new GameData.DifficultyData
                {
                    m_healthRecoveryIntervalFix = 1.3f, m_healthRecoverySpeedFix = 0.8f, m_staminaDecreaseSpeedFix = 1.2f, m_staminaRecoverySpeedFix = 0.9f,
                    m_damageFix = 1.5f, m_soundDetectFix = 1.3f, m_enemyRunSpeedFix = 1.1f, m_enemySightLength = 12f, m_enemySightFov = 110f,
                    m_enemySightAccurate = 0.4f, m_enemyChaseAccuracyLossFix = 1.3f, m_enemyOutSightTime = 3f, m_enemyInstantDeathAttackRatio = 0.3f,
                    m_enemyEnterIntervalRate = 0.8f, m_enemyActionProbabilityAdd = 0.1f, m_enemyNearSightSqrDistance = 49f, m_enemyFarSightDetectTime = 0.7f,
                },
                new GameData.DifficultyData
                {
                    m_healthRecoveryIntervalFix = 1.6f, m_healthRecoverySpeedFix = 0.6f, m_staminaDecreaseSpeedFix = 1.4f, m_staminaRecoverySpeedFix = 0.8f,
                    m_damageFix = 2f, m_soundDetectFix = 1.6f, m_enemyRunSpeedFix = 1.2f, m_enemySightLength = 14f, m_enemySightFov = 120f,
                    m_enemySightAccurate = 0.3f, m_enemyChaseAccuracyLossFix = 1.6f, m_enemyOutSightTime = 4f, m_enemyInstantDeathAttackRatio = 1f,
                    m_enemyEnterIntervalRate = 0.6f, m_enemyActionProbabilityAdd = 0.2f, m_enemyNearSightSqrDistance = 64f, m_enemyFarSightDetectTime = 0.5f,
                },
            };
            // This one model object is shared by all 150 items.
            var model = Prefab.Object("ItemModel").MakeAsset();   // the model the menu shows (UIMenu removes them by position)
            // Item i gets the keys ITEM_NAME_i and ITEM_DESC_i and its own blank sprite, e.g. item
            // 7 gets ITEM_NAME_7 and ITEM_DESC_7.
            data.m_itemDB.items = new Database_item.ItemData[150];
            for (int i = 0; i < data.m_itemDB.items.Length; i++)
            {
                data.m_itemDB.items[i] = new Database_item.ItemData
                {
                    nameKey = "ITEM_NAME_" + i, descriptionKey = "ITEM_DESC_" + i,
                    icon = Prefab.Sprite(), model = model, showUseScreen = true,
                };
            }
            // File i starts with one text page keyed FILE_TEXT_i.
            data.m_fileDB.files = new Database_file.FileData[FileCount];
            for (int i = 0; i < data.m_fileDB.files.Length; i++)
            {
                data.m_fileDB.files[i] = new Database_file.FileData
                {
                    nameKey = "FILE_NAME_" + i, openAudio = new AudioPlayData(), pageAudio = new AudioPlayData(),
                    pages = new System.Collections.Generic.List<Database_file.PageData> { new Database_file.PageData { textKey = "FILE_TEXT_" + i } },
                };
                if (i % 5 != 0) continue;   // every fifth file opens on an image, with a second page
                var first = data.m_fileDB.files[i].pages[0];
                first.sprite = Prefab.Sprite(); first.spriteSize = new Vector2(300f, 200f); first.enableChangeMode = true; first.beginImage = true;
                // For i = 0, 5, 10 …, a second page is appended, e.g. file 5 holds FILE_TEXT_5
                // then FILE_TEXT_5_2.
                data.m_fileDB.files[i].pages.Add(new Database_file.PageData { textKey = "FILE_TEXT_" + i + "_2" });
            }
        }

        // The system UI: every screen singleton, wired as the prefab holds it.
        static GameObject BuildUiPrefab()
        {
            // Tagged UIManager to match the preload entry; every screen is built under this root,
            // so one instantiation brings them all.
            var root = Prefab.Object("UIManager", null, "UIManager").MakeAsset();
            root.AddComponent<Canvas>();
            BuildSceneChanger(root.transform);
            BuildConfirm(root.transform);
            BuildCaptionAndChoices(root.transform);
            BuildPause(root.transform);
            BuildLoadSave(root.transform);
            BuildGameOver(root.transform);
            BuildActionIcon(root.transform);
            BuildPicture(root.transform);
            BuildItemSimple(root.transform);
            // UIItem is only added and auto-wired; no fields are set by hand.
            Prefab.Add<UIItem>(Prefab.Object("UIItem", root.transform));
            BuildTutorials(root.transform);
            BuildMenu(root.transform);
            BuildMap(root.transform);
            BuildFile(root.transform);
            BuildUseItem(root.transform);
            BuildOption(root.transform);
            // The same SavingIcon setup is applied to the logo scene's autosave warning icon.
            SavingIcon(Prefab.Add<UISaveIcon>(Prefab.Object("UISaveIcon", root.transform)));
            BuildBonusContents(root.transform);
            return root;
        }

        // The first scene: the splash logos.
        static void BuildLogo()
        {
            // Builds one logo entry per text, each a CanvasGroup holding a single text, stored on
            // m_logoDatas in text order.
            var logo = Prefab.Add<UILogo>(Prefab.Object("UI_Logo"));
            string[] texts = { "NS STUDIO", "HOLLOW COCOON", "THIS GAME SAVES AUTOMATICALLY. DO NOT QUIT WHILE THE ICON IS SHOWN." };
            var datas = new UILogo.LogoData[texts.Length];
            for (int i = 0; i < datas.Length; i++)
            {
                var canvasGroup = Prefab.Object("Logo" + i, logo.transform).AddComponent<CanvasGroup>();
                Text(canvasGroup.transform, "text", texts[i]);
                // Each logo spans 0.5 + 1.5 + 0.5 = 2.5 from fade-in to fade-out.
                datas[i] = new UILogo.LogoData { m_canvasGroup = canvasGroup, m_fadeInTime = 0.5f, m_showTime = 1.5f, m_fadeOutTime = 0.5f };
            }
            Prefab.Set(logo, "m_logoDatas", datas);
            // Index 2 is the third text, the autosave notice, so the icon sits inside that logo's
            // canvas group and follows its alpha.
            SavingIcon(Prefab.Add<UIAutoSaveWarningIcon>(Prefab.Object("AutoSaveWarningIcon", datas[2].m_canvasGroup.transform)));   // plays as its logo shows
            Prefab.Set(logo, "m_delay", 0.5f);
        }

        /// <summary>The title scene: "press any key", then the title menu.</summary>
        public static void BuildTitle()
        {
            // Builds eight buttons, one per label. Each button's index is cast to
            // TitleContentType, so the labels must follow that enum's order.
            var titleObj = Prefab.Object("UI_Title");
            var title = Prefab.Add<UITitle>(titleObj);
            var labels = new[] { "CONTINUE", "NEW GAME", "LOAD GAME", "OPTIONS", "SHOP", "BONUS CONTENTS", "CREDITS", "QUIT GAME" };
            var buttons = new NsButton[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                // The parent is UITitle's canvas group, which relies on Prefab.Add having wired
                // that field.
                var item = Prefab.Object("Button" + i, Prefab.Get<CanvasGroup>(title, "m_canvasGroup").transform);
                // Rows are stacked 60 apart, e.g. button 3 (OPTIONS) sits at y = -180.
                item.transform.localPosition = new Vector3(0f, -60f * i, 0f);
                buttons[i] = item.AddComponent<NsButton>();
                Text(item.transform, "text", labels[i]);
                var content = Prefab.Add<UIPartsTitleContent>(item);
                Prefab.Set(content, "m_uiTitle", title);
                Prefab.Set(content, "m_type", (UITitle.TitleContentType)i);
                Prefab.Set(content, "m_selectAlpha", 1f);
                Prefab.Set(content, "m_deselectAlpha", 0.5f);
                buttons[i].navigation = new Navigation { mode = Navigation.Mode.Explicit };   // UITitle links the rows
                // A click calls Decide, and selection through NsEventTrigger calls Select, both on
                // the row's own UIPartsTitleContent.
                buttons[i].onClick.AddListener(content.Decide);
                item.AddComponent<NsEventTrigger>().m_onSelect.AddListener(content.Select);
            }
            Prefab.Set(title, "m_buttons", buttons);
            Prefab.Set(title, "m_fadeTime", 0.5f);

            // UITitleLogo holds two logo texts and two prompts (key and button) and points back to
            // UITitle.
            var logo = Prefab.Add<UITitleLogo>(Prefab.Object("UI_TitleLogo"));
            Prefab.Set(logo, "m_titleUi", title);
            // Both groups come from Prefab.Add's wiring, and the logo and prompt texts are created
            // inside them.
            var logoGroup = Prefab.Get<CanvasGroup>(logo, "m_canvasGroup").transform;
            var textGroup = Prefab.Get<CanvasGroup>(logo, "m_textCanvasGroup").transform;
            Prefab.Set(logo, "m_logoObjs", new[] { Text(logoGroup, "logoJapanese", "虚ろな繭").gameObject, Text(logoGroup, "logo", "HOLLOW COCOON").gameObject });
            Prefab.Set(logo, "m_textObjs", new[] { Text(textGroup, "pressAnyKey", "PRESS ANY KEY").gameObject, Text(textGroup, "pressAnyButton", "PRESS ANY BUTTON").gameObject });
            Prefab.Set(logo, "m_fadeTime", 0.5f);
            Prefab.Set(logo, "m_textFadeTime", 0.5f);
            Prefab.Set(logo, "m_hideFadeTime", 0.5f);
            BuildTitleScreens(title);
        }

        /// <summary>The scene's main camera, which carries the audio listener.</summary>
        public static Camera AddCamera()
        {
            // Tagged MainCamera, the tag Unity's Camera.main looks up.
            var camera = Prefab.Object("Main Camera", null, "MainCamera");
            camera.AddComponent<AudioListener>();
            return camera.AddComponent<Camera>();
        }

        /// <summary>Puts a screen's canvas group into its canvas, as the screen prefabs hold it; returns the group.</summary>
        public static Transform InCanvas(Component screen, string group = "m_canvasGroup")
        {
            // Reparenting with false keeps the group's local layout inside m_canvas; both fields
            // must already be set.
            var t = Prefab.Get<CanvasGroup>(screen, group).transform;
            t.SetParent(Prefab.Get<GameObject>(screen, "m_canvas").transform, false);
            return t;
        }

        /// <summary>A text object with the given content.</summary>
        public static TextMeshProUGUI Text(Transform parent, string name, string content)
        {
            // Each text gets its own child object, which Program.Screen later finds and prints by
            // its path.
            var text = Prefab.Object(name, parent).AddComponent<TextMeshProUGUI>();
            text.text = content;
            return text;
        }
    }
}
