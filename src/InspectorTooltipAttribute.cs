/*
 * Field-only attribute, one per field, that takes a tooltip string.
 */
using System;

/// <summary>
/// インスペクター上で列挙子などに表示する説明
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class InspectorTooltipAttribute : Attribute
{
    public InspectorTooltipAttribute(string tooltip)
    {
    }
}
