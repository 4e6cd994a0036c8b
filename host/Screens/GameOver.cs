/*
 * Builds a UIGameOver with four rows under its contents group and a description group. Each row's
 * index is passed to Decide when clicked and to Select when selected, and each row gets a canvas
 * group and a description label.
 */
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>UIGameOver as its prefab holds it: retry, load, change difficulty and title rows, and their descriptions.</summary>
        static UIGameOver BuildGameOver(Transform parent)
        {
            var gameOver = Prefab.Add<UIGameOver>(Prefab.Object("UIGameOver", parent));
            var buttons = Rows(gameOver, "m_canvasGroupContents", new[] { "RETRY", "LOAD GAME", "CHANGE DIFFICULTY", "TITLE" });
            InCanvas(gameOver, "m_canvasGroupDescription");
            for (int i = 0; i < buttons.Length; i++)
            {
                Call(buttons[i], "onClick", gameOver, nameof(UIGameOver.Decide), InspectorCall.Arg.Int, i);
                Call(buttons[i].GetComponent<NsEventTrigger>(), "m_onSelect", gameOver, nameof(UIGameOver.Select), InspectorCall.Arg.Int, i);
            }
            Prefab.Array<CanvasGroup>(gameOver, "m_canvasGroupButtons", buttons.Length);
            // These labels line up with the rows by index, so their order must follow the order of
            // the row names above.
            Prefab.Set(gameOver, "m_descriptionLabels", new[] { "GAMEOVER_RETRY", "GAMEOVER_LOAD", "GAMEOVER_DIFFICULTY", "GAMEOVER_TITLE" });
            Prefab.Set(gameOver, "m_contentsFadeTime", 0.5f);
            return gameOver;
        }
    }
}
