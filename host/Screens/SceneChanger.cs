/*
 * Builds the loading indicator under the given parent: a SceneChanger on an object that also
 * carries a CanvasGroup, with its move, wait and dot timings set, and three dot objects made under
 * each of its white and black icons and stored back on the changer.
 */
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>SceneChanger as the UIManager prefab holds it: the loading indicator (white and black) with three dots each.</summary>
        static void BuildSceneChanger(Transform parent)
        {
            var go = Prefab.Object("SceneChanger", parent);
            go.AddComponent<CanvasGroup>();
            var changer = Prefab.Add<SceneChanger>(go);
            Prefab.Set(changer, "m_indicatorMoveTime", 0.5f);
            Prefab.Set(changer, "m_indicatorWaitTime", 0.5f);
            Prefab.Set(changer, "m_dotIconInterval", 0.3f);
            foreach (string color in new[] { "White", "Black" })
            {
                // The field names are built from the loop's colour, so "White" reads m_iconWhite
                // and fills m_dotIconsWhite; each dot is parented to that icon object, named dot0
                // to dot2.
                var icon = Prefab.Get<GameObject>(changer, "m_icon" + color).transform;
                var dots = new GameObject[3];
                for (int i = 0; i < dots.Length; i++) dots[i] = Prefab.Object("dot" + i, icon);
                Prefab.Set(changer, "m_dotIcons" + color, dots);
            }
        }
    }
}
