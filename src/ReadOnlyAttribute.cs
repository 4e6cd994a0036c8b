using UnityEngine;

/// <summary>
/// インスペクター上で編集不可にする属性
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
