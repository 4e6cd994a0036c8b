// Stand-in for Unity's UnityEngine.LayerMask: bit mask of layers, with a stand-in layer table
// (Unity's built-in layers; an unknown name gets the next free index 8..31 the first time it is asked for).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        static readonly string[] names = CreateTable();
        internal static void ResetAll()
        {
            string[] t = CreateTable();
            lock (names) Array.Copy(t, names, 32);
        }
        static string[] CreateTable()
        {
            string[] t = new string[32];
            t[0] = "Default"; t[1] = "TransparentFX"; t[2] = "Ignore Raycast"; t[4] = "Water"; t[5] = "UI";
            return t;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
    }
}
