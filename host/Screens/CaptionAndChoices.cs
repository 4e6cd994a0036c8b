using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UICaptionAndChoices as its prefab holds it, with the choice row prefab (a button with UIPartsChoice) and the cancel prompt.</summary>
        static UICaptionAndChoices BuildCaptionAndChoices(Transform parent)
        {
            var captions = Prefab.Add<UICaptionAndChoices>(Prefab.Object("UICaptionAndChoices", parent));
            var choice = Prefab.Object("Choice").MakeAsset();
            choice.AddComponent<NsButton>().navigation = new Navigation { mode = Navigation.Mode.Explicit };
            Prefab.Add<UIPartsChoice>(choice);
            Prefab.Set(captions, "m_choicePrefab", choice);
            Help(captions, "m_cancelButton", "UICancel", "CANCEL", "m_choiceCanvasGroup");
            return captions;
        }
    }
}
