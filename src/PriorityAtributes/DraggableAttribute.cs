/*
 * Property attribute that takes an operation name for drag editing in the scene.
 */
using UnityEngine;

namespace PriorityAtributes
{
    /// <summary>
    /// 指定した操作の時にシーン上でドラッグ編集できる項目
    /// </summary>
    public class DraggableAttribute : PropertyAttribute
    {
        public DraggableAttribute(string operation)
        {
        }
    }
}
