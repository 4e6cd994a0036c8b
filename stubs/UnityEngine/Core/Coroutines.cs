// Stand-in for Unity's coroutine machinery: Coroutine, YieldInstruction, WaitForSeconds (scaled), WaitForSecondsRealtime,
// WaitUntil, WaitWhile, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation, nested IEnumerators.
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
        internal int m_WaitPass;
        internal double m_WaitUntil;
        internal object m_WaitObject;
        internal List<Coroutine> m_Waiters;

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

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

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

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>Scene loads (SceneManager.LoadSceneAsync) and Resources.UnloadUnusedAssets. Progress rises over a few
    /// frames to 0.9; the load completes (isDone, progress 1) on the next frame once allowSceneActivation is true.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        bool m_AllowSceneActivation = true;
        public float progress => m_Progress;
        public bool allowSceneActivation
        {
            get => m_AllowSceneActivation;
            set => m_AllowSceneActivation = value;
        }

        internal static AsyncOperation Done()
        {
            var op = new AsyncOperation();
            op.m_IsDone = true;
            op.m_Progress = 1f;
            return op;
        }
    }

    internal static class CoroutineScheduler
    {
        internal enum WaitKind { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Coroutine, Async }

        static readonly List<Coroutine> s_All = new List<Coroutine>();
        static int s_Pass;   // counts end-of-frame / fixed-step passes: a yield made during a pass waits for the next one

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

        static void Finish(Coroutine co)
        {
            Stop(co);
            List<Coroutine> waiters = co.m_Waiters;
            co.m_Waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
                if (!w.m_Finished && w.m_Wait == WaitKind.Coroutine && ReferenceEquals(w.m_WaitObject, co)) Advance(w);
        }

        // Runs the coroutine until its next yield (nested IEnumerators run inline; a finished one resumes its parent at once).
        static void Advance(Coroutine co)
        {
            co.m_Wait = WaitKind.None;
            co.m_WaitObject = null;
            int guard = 0;
            while (!co.m_Finished)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    EngineCore.LogException(e, "coroutine " + (co.m_MethodName ?? top.GetType().Name) + " on '" + SafeName(co.m_Owner) + "'");
                    Finish(co);
                    return;
                }
                if (co.m_Finished) return;   // stopped from inside (StopCoroutine, object deactivated or destroyed)
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    if (++guard > 100000) { Console.Error.WriteLine("[Coroutine] nesting loop aborted"); Finish(co); return; }
                    co.m_Stack.Push(nested);
                    continue;
                }
                SetWait(co, y);
                return;
            }
        }

        static string SafeName(Object o) { try { return o.name; } catch { return "?"; } }

        static void SetWait(Coroutine co, object y)
        {
            co.m_WaitFrame = Time.frameCount;
            co.m_WaitPass = s_Pass;
            switch (y)
            {
                case WaitForSeconds w:
                    co.m_Wait = WaitKind.Seconds;
                    co.m_WaitUntil = Time.s_Time + w.m_Seconds;
                    break;
                case WaitForEndOfFrame _:
                    co.m_Wait = WaitKind.EndOfFrame;
                    break;
                case WaitForFixedUpdate _:
                    co.m_Wait = WaitKind.FixedUpdate;
                    break;
                case Coroutine other:
                    if (other.m_Finished) { co.m_Wait = WaitKind.NextFrame; break; }
                    co.m_Wait = WaitKind.Coroutine;
                    co.m_WaitObject = other;
                    if (other.m_Waiters == null) other.m_Waiters = new List<Coroutine>();
                    other.m_Waiters.Add(co);
                    break;
                case AsyncOperation op:
                    co.m_Wait = WaitKind.Async;
                    co.m_WaitObject = op;
                    break;
                default:
                    co.m_Wait = WaitKind.NextFrame;
                    break;
            }
        }

        // After all Updates: yield null, WaitForSeconds, AsyncOperation.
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
                    case WaitKind.Async:
                        if (((AsyncOperation)co.m_WaitObject).m_IsDone) Advance(co);
                        break;
                }
            }
        }

        internal static void RunKind(WaitKind kind)
        {
            s_Pass++;
            if (s_All.Count == 0) return;
            Coroutine[] snapshot = s_All.ToArray();
            foreach (Coroutine co in snapshot)
                if (!co.m_Finished && co.m_Wait == kind && co.m_WaitPass < s_Pass) Advance(co);
        }
    }
}
