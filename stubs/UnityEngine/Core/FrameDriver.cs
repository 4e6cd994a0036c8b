// Stand-in only (no Unity counterpart): the frame driver that plays Unity's player loop with a fixed time step, used by
// the host and the tests. Frame order: input feed -> Time -> scene loads -> Start -> FixedUpdate steps
// -> Start -> EngineUpdate hooks -> Update -> coroutines -> Updating -> LateUpdate -> LateUpdating -> OnGUI
// -> pending Destroys (-> OnApplicationQuit after Application.Quit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class FrameDriver
    {
        static bool s_QuitRequested;
        static bool s_QuitDone;

        /// <summary>Unscaled seconds one frame lasts.</summary>
        public const float StepSeconds = 1f / 60f;

        /// <summary>Raised by Reset after everything was destroyed: plug-ins clear their static state here.</summary>
        public static event Action Resetting;
        /// <summary>Raised once a frame after all scripts' Update and coroutines, before LateUpdate.</summary>
        public static event Action Updating;
        /// <summary>Raised once a frame after LateUpdate.</summary>
        public static event Action LateUpdating;
        /// <summary>Raised for every exception a script threw inside the frame (it is also written to Console.Error).</summary>
        public static event Action<Exception> ExceptionLogged
        {
            add => EngineCore.ExceptionLogged += value;
            remove => EngineCore.ExceptionLogged -= value;
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        /// <summary>Runs frames until at least the given unscaled seconds have passed.</summary>
        public static void RunSeconds(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / StepSeconds - 1e-4);
            Run(Math.Max(0, frames));
        }

        /// <summary>Runs frames until condition is true (checked before the first frame and after each); false if it never was.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            if (condition()) return true;
            for (int i = 0; i < maxFrames; i++)
            {
                Step();
                if (condition()) return true;
            }
            return false;
        }

        public static void Step()
        {
            if (EngineCore.InFrame) throw new InvalidOperationException("FrameDriver.Step called from inside a frame");
            EngineCore.InFrame = true;
            try
            {
                if (!s_RuntimeInitialized) RunRuntimeInitializers();
                InputFeed.NextFrame();
                Time.Advance(StepSeconds);
                SceneManagement.SceneManager.ProcessPending();
                EngineCore.RunStarts();
                RunFixedSteps();
                EngineCore.RunStarts();
                RunEngineUpdates();
                RunMessage("Update");
                CoroutineScheduler.RunMain();
                Raise(Updating, "FrameDriver.Updating");
                RunMessage("LateUpdate");
                Raise(LateUpdating, "FrameDriver.LateUpdating");
                RunMessage("OnGUI");
                EngineCore.ProcessPendingDestroys();
                if (s_QuitRequested && !s_QuitDone) DoQuit();
                EngineCore.Compact();
            }
            finally { EngineCore.InFrame = false; }
        }

        static void RunFixedSteps()
        {
            float fdt = Time.fixedDeltaTime;
            int guard = 0;
            while (Time.s_FixedTime + fdt <= Time.s_Time + 1e-6 && guard++ < 10000)
            {
                Time.s_FixedTime += fdt;
                Time.s_InFixedStep = true;
                try { RunMessage("FixedUpdate"); }
                finally { Time.s_InFixedStep = false; }
            }
        }

        static void RunEngineUpdates()
        {
            Component[] all = EngineCore.Components.ToArray();
            foreach (Component c in all)
            {
                if (!c.m_EnabledCalled || c.m_Destroyed || c.m_Dying) continue;
                try { c.EngineUpdate(); }
                catch (Exception e) { EngineCore.LogException(e, c.GetType().Name + ".EngineUpdate on '" + c.name + "'"); }
            }
        }

        static void RunMessage(string message)
        {
            MonoBehaviour[] all = EngineCore.Behaviours.ToArray();
            foreach (MonoBehaviour mb in all)
            {
                if (!mb.m_Started || !mb.m_EnabledCalled || mb.m_Destroyed || mb.m_Dying) continue;
                if (EngineCore.FindMessage(mb.GetType(), message) == null) continue;
                EngineCore.Call(mb, message);
            }
        }

        static void Raise(Action a, string what)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); }
                catch (Exception e) { EngineCore.LogException(e, what); }
            }
        }

        internal static void RequestQuit()
        {
            s_QuitRequested = true;
            if (!EngineCore.InFrame) DoQuit();
        }

        static void DoQuit()
        {
            s_QuitDone = true;
            foreach (MonoBehaviour mb in EngineCore.Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken) EngineCore.Call(mb, "OnApplicationQuit");
        }

        static bool s_RuntimeInitialized;

        // As the player starts, Unity calls the [RuntimeInitializeOnLoadMethod] methods of the scripts' assemblies.
        static void RunRuntimeInitializers()
        {
            s_RuntimeInitialized = true;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || !Array.Exists(asm.GetReferencedAssemblies(), n => n.Name == "Stubs")) continue;
                foreach (var type in asm.GetTypes())
                    foreach (var method in type.GetMethods(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && method.GetParameters().Length == 0)
                        {
                            try { method.Invoke(null, null); }
                            catch (System.Reflection.TargetInvocationException e) { EngineCore.LogException(e.InnerException, method.Name); }
                        }
            }
        }

        /// <summary>Destroys everything (also DontDestroyOnLoad objects and prefab assets), resets Time, scenes (and their
        /// registered builders), input, Application.HasQuit and logging, then raises Resetting.</summary>
        public static void Reset()
        {
            if (EngineCore.InFrame) throw new InvalidOperationException("FrameDriver.Reset called from inside a frame");
            EngineCore.InFrame = true;
            try { EngineCore.DestroyEverything(); }
            finally { EngineCore.InFrame = false; }
            Time.ResetAll();
            SceneManagement.SceneManager.ResetAll();
            Resources.ResetAll();
            InputFeed.Clear();
            Application.ResetAll();
            Debug.ResetAll();
            s_QuitRequested = false;
            s_QuitDone = false;
            s_RuntimeInitialized = false;
            Raise(Resetting, "FrameDriver.Resetting");
        }
    }
}
