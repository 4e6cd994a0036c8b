using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIPause as its prefab holds it: a row per content, which decides and is told when selected.</summary>
        static UIPause BuildPause(Transform parent)
        {
            var pause = Prefab.Add<UIPause>(Prefab.Object("UIPause", parent));
            var buttons = Rows(pause, "m_canvasGroup", new[] { "RESUME", "CHECKPOINT", "LOAD GAME", "OPTIONS", "BONUS CONTENTS", "MAIN MENU", "QUIT GAME", "EVENT SKIP" });
            for (int i = 0; i < buttons.Length; i++)
            {
                var content = buttons[i].gameObject.AddComponent<UIPartsPauseContent>();
                Prefab.Set(content, "m_type", (UIPause.PauseContentType)i);
                Prefab.Set(content, "m_text", buttons[i].GetComponentInChildren<TMPro.TextMeshProUGUI>());
                Call(buttons[i], "onClick", content, nameof(UIPartsPauseContent.Decide));
                Call(buttons[i].GetComponent<NsEventTrigger>(), "m_onSelect", content, nameof(UIPartsPauseContent.Select));
            }
            Prefab.Get<GameObject>(pause, "m_canvas").SetActive(false);   // the rows wake when the menu shows
            return pause;
        }

        // A menu's buttons (m_buttons) with their labels under its canvas group (in its canvas); the screen links the rows.
        static NsButton[] Rows(Component screen, string group, string[] labels)
        {
            var parent = InCanvas(screen, group);
            var buttons = Prefab.Array<NsButton>(screen, "m_buttons", labels.Length);
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].transform.SetParent(parent, false);
                buttons[i].navigation = new Navigation { mode = Navigation.Mode.Explicit };
                Text(buttons[i].transform, "text", labels[i]);
                buttons[i].gameObject.AddComponent<NsEventTrigger>();
            }
            return buttons;
        }
    }
}
