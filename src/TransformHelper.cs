/*
 * Each method reads a Vector3 property of the Transform, changes one component, and writes it
 * back. Transform properties return struct copies, so assigning one component of position directly
 * would not compile. World-space and local-space variants are kept apart by name. AddLocalPosition
 * and SetLocalScale set whole vectors in one step.
 */
using UnityEngine;

/// <summary>
/// Transformの成分を個別に変更する
/// </summary>
public static class TransformHelper
{
    public static void SetPositionY(this Transform t, float y)
    {
        // Changes world Y; for a parented object, its local position changes to match.
        Vector3 v = t.position;
        v.y = y;
        t.position = v;
    }

    public static void SetLocalPositionX(this Transform t, float x)
    {
        Vector3 v = t.localPosition;
        v.x = x;
        t.localPosition = v;
    }

    public static void SetLocalPositionY(this Transform t, float y)
    {
        Vector3 v = t.localPosition;
        v.y = y;
        t.localPosition = v;
    }

    public static void SetLocalPositionZ(this Transform t, float z)
    {
        Vector3 v = t.localPosition;
        v.z = z;
        t.localPosition = v;
    }

    public static void AddLocalPosition(this Transform t, float x, float y, float z)
    {
        // The offset is added in the parent's space, not along the object's own axes.
        t.localPosition += new Vector3(x, y, z);
    }

    public static void SetLocalScale(this Transform t, float x, float y, float z)
    {
        t.localScale = new Vector3(x, y, z);
    }

    public static void SetLocalScaleX(this Transform t, float x)
    {
        Vector3 v = t.localScale;
        v.x = x;
        t.localScale = v;
    }

    public static void SetLocalScaleY(this Transform t, float y)
    {
        Vector3 v = t.localScale;
        v.y = y;
        t.localScale = v;
    }

    public static void SetLocalScaleZ(this Transform t, float z)
    {
        Vector3 v = t.localScale;
        v.z = z;
        t.localScale = v;
    }

    public static void SetEulerAnglesY(this Transform t, float y)
    {
        // eulerAngles reads back values in 0–360 decomposed from the rotation, so the other
        // components may differ numerically from what was set, such as −10 reading as 350.
        Vector3 v = t.eulerAngles;
        v.y = y;
        t.eulerAngles = v;
    }

    public static void SetLocalEulerAnglesY(this Transform t, float y)
    {
        Vector3 v = t.localEulerAngles;
        v.y = y;
        t.localEulerAngles = v;
    }

    public static void SetLocalEulerAnglesZ(this Transform t, float z)
    {
        Vector3 v = t.localEulerAngles;
        v.z = z;
        t.localEulerAngles = v;
    }
}
