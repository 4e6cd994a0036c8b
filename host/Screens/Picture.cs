using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIPicture as its prefab holds it: thirty picture slots (PlayerControl uses 25-29 for damage).</summary>
        static UIPicture BuildPicture(Transform parent)
        {
            var picture = Prefab.Object("UIPicture", parent).AddComponent<UIPicture>();
            var slot = Prefab.Object("Picture").MakeAsset();
            slot.AddComponent<Image>();
            Prefab.Set(picture, "m_picturePrefab", slot);
            Prefab.Set(picture, "m_pictureNum", 30);
            Prefab.Wire(picture, picture.transform, 0);
            return picture;
        }
    }
}
