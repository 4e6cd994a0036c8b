/*
 * Builds a UIFile under the given parent. It moves the file text and move text into their own body
 * transforms, creates two images for each page direction and attaches five help prompts. View and
 * read share the UISub action.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIFile as its prefab holds it: each text in its body, two page arrows each way, its help prompts.</summary>
        static UIFile BuildFile(Transform parent)
        {
            var file = Prefab.Add<UIFile>(Prefab.Object("UIFile", parent));
            Prefab.Get<TextMeshProUGUI>(file, "m_fileText").transform.SetParent(Prefab.Get<RectTransform>(file, "m_fileTextBody"), false);
            Prefab.Get<TextMeshProUGUI>(file, "m_moveText").transform.SetParent(Prefab.Get<RectTransform>(file, "m_moveTextBody"), false);
            Prefab.Array<Image>(file, "m_prevPage", 2);
            Prefab.Array<Image>(file, "m_nextPage", 2);
            Help(file, "m_selectButton", "UIVertical", "SELECT");
            Help(file, "m_viewButton", "UISub", "VIEW");
            Help(file, "m_readButton", "UISub", "READ");
            Help(file, "m_nextButton", "UIHorizontal", "NEXT");
            Help(file, "m_closeButton", "UICancel", "CLOSE");
            return file;
        }
    }
}
