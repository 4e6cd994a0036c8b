using UnityEngine.UI;

/// <summary>
/// ゲーム内で使うボタン
/// </summary>
public class NsButton : Button
{
}
