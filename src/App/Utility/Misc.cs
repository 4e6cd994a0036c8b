using UnityEngine;

namespace App.Utility
{
  /// <summary>
  /// その他の共通関数群
  /// </summary>
  public class Misc
  {
    /// <summary>
    /// オブジェクト名からコンポーネントを取得する
    /// </summary>
    /// <typeparam name="Type"></typeparam>
    /// <param name="in_objName"></param>
    /// <returns></returns>
    public static Type GetComponentFromObj<Type>( string in_objName )
    {
      // GameObject.Find only finds active objects. When none matches, the result is default, which
      // is null for reference types.
      GameObject obj = GameObject.Find(in_objName);
      if (obj)
      {
        return obj.GetComponent<Type>();
      }
      else
      {
        return default(Type);
      }
    }
  }
}
