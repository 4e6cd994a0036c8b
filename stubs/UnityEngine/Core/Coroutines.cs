// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction and the yields the game makes: null,
// WaitForSeconds (scaled), WaitForSecondsRealtime (a CustomYieldInstruction) and nested IEnumerators; AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Finished;
        internal CoroutineScheduler.WaitKind m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_Owner = owner;
            m_Root = root;
            m_MethodName = methodName;
            m_Stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_WaitUntilTime = -1;
        public float waitTime { get; set; }

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0) m_WaitUntilTime = Time.s_Realtime + waitTime;
                bool wait = Time.s_Realtime < m_WaitUntilTime - 1e-6;
                if (!wait) m_WaitUntilTime = -1;
                return wait;
            }
        }

        public override void Reset() { m_WaitUntilTime = -1; }
    }

    /// <summary>Scene loads (SceneManager.LoadSceneAsync) and Resources.UnloadUnusedAssets. Progress rises over a few
    /// frames to 0.9; the load completes (progress 1) on the next frame once allowSceneActivation is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        public float progress => m_Progress;
        public bool allowSceneActivation { get; set; } = true;

        internal static AsyncOperation Done() => new AsyncOperation { m_Progress = 1f };
    }

    internal static class CoroutineScheduler
    {
        internal enum WaitKind { NextFrame, Seconds }

        static readonly List<Coroutine> s_All = new List<Coroutine>();

        internal static void Clear() { s_All.Clear(); }

        internal static void Start(Coroutine co)
        {
            s_All.Add(co);
            Advance(co);
        }

        internal static void Stop(Coroutine co)
        {
            if (co.m_Finished) return;
            co.m_Finished = true;
            co.m_Owner.m_Coroutines.Remove(co);
            s_All.Remove(co);
        }

        // Runs the coroutine until its next yield (nested IEnumerators run inline; a finished one resumes its parent at once).
        static void Advance(Coroutine co)
        {
            int guard = 0;
            while (!co.m_Finished)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineCore.LogException(e, "coroutine " + (co.m_MethodName ?? top.GetType().Name) + " on '" + SafeName(co.m_Owner) + "'");
                    Stop(co);
                    return;
                }
                if (co.m_Finished) return;   // stopped from inside (StopCoroutine, object deactivated or destroyed)
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Stop(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    if (++guard > 100000) { Console.Error.WriteLine("[Coroutine] nesting loop aborted"); Stop(co); return; }
                    co.m_Stack.Push(nested);
                    continue;
                }
                SetWait(co, y);
                return;
            }
        }

        static string SafeName(Object o) { try { return o.name; } catch { return "?"; } }

        // WaitForSeconds waits in scaled time; anything else (null) waits for the next frame.
        static void SetWait(Coroutine co, object y)
        {
            co.m_WaitFrame = Time.frameCount;
            // Only WaitForSeconds gets a timed wait; a yielded Coroutine, AsyncOperation or other
            // YieldInstruction resumes on the next frame here, while Unity waits for that
            // coroutine to end or that operation to complete.
            if (y is WaitForSeconds w) { co.m_Wait = WaitKind.Seconds; co.m_WaitUntil = Time.s_Time + w.m_Seconds; }
            else co.m_Wait = WaitKind.NextFrame;
        }

        // After all Updates: yield null, WaitForSeconds.
        internal static void RunMain()
        {
            if (s_All.Count == 0) return;
            Coroutine[] snapshot = s_All.ToArray();
            int frame = Time.frameCount;
            foreach (Coroutine co in snapshot)
            {
                if (co.m_Finished || co.m_WaitFrame >= frame) continue;
                switch (co.m_Wait)
                {
                    case WaitKind.NextFrame:
                        Advance(co);
                        break;
                    case WaitKind.Seconds:
                        if (Time.s_Time >= co.m_WaitUntil - 1e-6) Advance(co);
                        break;
                }
            }
        }
    }
}
