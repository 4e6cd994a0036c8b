/*
 * Builds a UIItemSimple whose toast template is a separate unparented object. It holds a
 * CanvasGroup and a Base row with an icon image and empty Name and Num texts. The component then
 * gets fade-in and fade-out times of 0.2 s, a display time of 2 s, and references wired from its
 * own transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIItemSimple as its prefab holds it: the toast row (Base with Icon, Name, Num) and its timing.</summary>
        static UIItemSimple BuildItemSimple(Transform parent)
        {
            var simple = Prefab.Object("UIItemSimple", parent).AddComponent<UIItemSimple>();
            var toast = Prefab.Object("ItemToast").MakeAsset();
            toast.AddComponent<CanvasGroup>();
            var row = Prefab.Object("Base", toast.transform);
            Prefab.Object("Icon", row.transform).AddComponent<Image>();
            Text(row.transform, "Name", "");
            Text(row.transform, "Num", "");
            Prefab.Set(simple, "m_itemPrefab", toast);
            Prefab.Set(simple, "m_fadeTimeBegin", 0.2f);
            Prefab.Set(simple, "m_fadeTimeEnd", 0.2f);
            Prefab.Set(simple, "m_showDuration", 2f);
            Prefab.Wire(simple, simple.transform, 0);
            return simple;
        }
    }
}
