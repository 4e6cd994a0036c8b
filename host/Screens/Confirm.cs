/*
 * Builds a UIConfirm, moves its header and description texts into the group that InCanvas returns,
 * and adds five labelled buttons there. Each button's click passes an answer to Decide. The two
 * no/yes pairs are linked to each other by left/right navigation.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIConfirm as its prefab holds it: header, description and five buttons in the canvas group
        /// (0/1 = no/yes, 2/3 = hold no/yes, 4 = OK, "yes" left of "no"); a button decides its answer; its help prompts.</summary>
        static UIConfirm BuildConfirm(Transform parent)
        {
            var confirm = Prefab.Add<UIConfirm>(Prefab.Object("UIConfirm", parent));
            var group = InCanvas(confirm);
            foreach (string text in new[] { "m_headerText", "m_descriptionText" }) Prefab.Get<TextMeshProUGUI>(confirm, text).transform.SetParent(group, false);
            string[] labels = { "NO", "YES", "NO", "YES", "OK" };
            var buttons = new NsButton[labels.Length];
            var texts = new TextMeshProUGUI[labels.Length];
            for (int i = 0; i < labels.Length; i++)
            {
                buttons[i] = Prefab.Object("Button" + i, group).AddComponent<NsButton>();
                texts[i] = Text(buttons[i].transform, "text", labels[i]);
                // The answer passed is 0 from buttons 0 and 2, 1 from buttons 1 and 3, and 2 from
                // button 4 (not 4 % 2 = 0).
                Call(buttons[i], "onClick", confirm, nameof(UIConfirm.Decide), InspectorCall.Arg.Int, i == 4 ? 2 : i % 2);
            }
            for (int i = 0; i < 4; i++)
            {
                var n = new Navigation { mode = Navigation.Mode.Explicit };
                // Even buttons go left to the next one and odd buttons go right to the previous
                // one, linking 0 with 1 and 2 with 3. Button 4 keeps its default navigation.
                if (i % 2 == 0) n.selectOnLeft = buttons[i + 1]; else n.selectOnRight = buttons[i - 1];
                buttons[i].navigation = n;
            }
            Prefab.Set(confirm, "m_buttons", buttons);
            Prefab.Set(confirm, "m_buttonTexts", texts);
            Prefab.Set(confirm, "m_fadeTime", 0.1f);
            Help(confirm, "m_selectButton", "UIHorizontal", "SELECT");
            Help(confirm, "m_closeButton", "UICancel", "CLOSE");
            return confirm;
        }
    }
}
