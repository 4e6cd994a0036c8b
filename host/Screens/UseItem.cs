using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIUseItem as its prefab holds it: the carousel's seven icons, two arrows each way (the second an image), the use prompt.</summary>
        static UIUseItem BuildUseItem(Transform parent)
        {
            var useItem = Prefab.Add<UIUseItem>(Prefab.Object("UIUseItem", parent));
            Prefab.Array<Image>(useItem, "m_itemIcons", 7);
            foreach (string arrows in new[] { "m_prevArrow", "m_nextArrow" })
            {
                var pair = new[] { Prefab.Object(arrows + "0", useItem.transform), Prefab.Object(arrows + "1", useItem.transform) };
                pair[1].AddComponent<Image>();
                Prefab.Set(useItem, arrows, pair);
            }
            Help(useItem, "m_useButton", "UISubmit", "USE");
            return useItem;
        }
    }
}
