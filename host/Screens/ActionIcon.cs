using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIActionIcon as its prefab holds it: a pool of icons, each a sight icon while its event is in reach and
        /// an action icon on the one the button acts on, smaller with distance.</summary>
        static UIActionIcon BuildActionIcon(Transform parent)
        {
            var prefab = Prefab.Object("ActionIcon").MakeAsset();
            var part = prefab.AddComponent<UIPartsActionIcon>();
            Prefab.Set(part, "m_canvasGroup", prefab.AddComponent<CanvasGroup>());
            Prefab.Set(part, "m_fadeTime", 0.1f);
            Prefab.Set(part, "m_offIconAlpha", 0.5f);
            Prefab.Set(part, "m_inactiveConfig", IconConfig(1f, 1f, 0f));
            Prefab.Set(part, "m_activeConfig", IconConfig(1.5f, 0f, 1f));
            Prefab.Set(part, "m_scaleByDistance", new UIPartsActionIcon.ScaleByDistance { minScaleDistance = 1f, maxScaleDistance = 10f, minScaleFix = 1f, maxScaleFix = 0.5f });
            Prefab.Wire(part, prefab.transform, 0);

            var icons = Prefab.Object("UIActionIcon", parent).AddComponent<UIActionIcon>();
            Prefab.Set(icons, "m_canvasGroup", icons.gameObject.AddComponent<CanvasGroup>());
            Prefab.Set(icons, "m_iconPrefab", prefab);
            Prefab.Set(icons, "m_iconPoolNum", 5);
            Prefab.Wire(icons, icons.transform, 0);
            return icons;
        }

        static UIPartsActionIcon.IconConfig IconConfig(float scale, float sight, float action) => new UIPartsActionIcon.IconConfig
        {
            m_scale = scale, m_transitTime = 0.1f, m_frameColor = Color.white, m_baseColor = Color.gray,
            m_sightIconAlpha = sight, m_sightIconFadeTime = 0.1f, m_actionIconAlpha = action, m_actionIconFadeTime = 0.1f,
        };
    }
}
