// Not part of Unity's API: the frame loop of the stand-in engine, which the host (the start, the
// tests) calls in place of Unity's player loop.
//
//   EngineLoop.FrameTime        seconds one frame lasts (default 1/60); Time follows it exactly.
//   EngineLoop.IsRunning        true until Application.Quit has taken effect (Application.isPlaying
//                               gives the same).
//   EngineLoop.RunFrame()       runs one frame, in this order:
//                                 1. a scene asked for by SceneManager.LoadScene is loaded;
//                                 2. Time advances by FrameTime;
//                                 3. Start for the enabled MonoBehaviours that have not had it;
//                                 4. as many fixed steps as the frame's time allows (fixedTime
//                                    advancing by Time.fixedDeltaTime): FixedUpdate, then the
//                                    physics step (PhysicsStep: Rigidbodies move, trigger
//                                    messages go out);
//                                 5. Start for the ones enabled during the fixed steps;
//                                 6. Update; 7. LateUpdate;
//                                 8. the objects given to Object.Destroy whose time has come are
//                                    destroyed (OnDisable, OnDestroy);
//                                 9. if Application.Quit was called: every GameObject is destroyed,
//                                    the newest first,
//                                    and IsRunning turns false.
//                               After the quit, RunFrame does nothing.
//   EngineLoop.RunFrames(n)     runs n frames, or fewer if the game quits.
//   EngineLoop.Reset()          for tests: destroys every object now (OnDisable/OnDestroy), drops
//                               pending destructions, registered resources and loaded assets, resets
//                               Time, FrameTime and the scene, and runs again.
//   EngineLoop.CreatePrefab(n)  a GameObject that stands for a prefab asset: it and what is parented
//                               under it are not part of the scene (no messages, not found by
//                               FindObjectOfType, not destroyed by scene loads); Instantiate makes
//                               live copies of it.
//   EngineLoop.RegisterResource(path, asset)  makes Resources.Load(path) return the asset (for the
//                               prefabs and materials a Unity project keeps under Resources/).
// Awake and OnEnable are not frame steps: they go out as soon as a MonoBehaviour is added to, or its
// GameObject becomes, active; so the host builds its objects, then calls RunFrame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Runs the engine's frames for the host program.
    /// </summary>
    public static class EngineLoop
    {
        private const float DefaultFrameTime = 1f / 60f;

        private struct PendingDestroy
        {
            public Object Target;
            public double Due;
        }

        private static readonly List<PendingDestroy> PendingDestroys = new List<PendingDestroy>();
        private static bool InFrame;
        private static bool QuitRequested;
        private static float FrameSeconds = DefaultFrameTime;

        /// <summary>
        /// Seconds of game time one frame lasts.
        /// </summary>
        public static float FrameTime
        {
            get => FrameSeconds;
            set => FrameSeconds = value > 0f ? value : FrameSeconds;
        }

        /// <summary>
        /// False once Application.Quit has taken effect.
        /// </summary>
        public static bool IsRunning { get; private set; } = true;

        public static void RunFrame()
        {
            if (!IsRunning)
            {
                return;
            }
            InFrame = true;
            SceneManagement.SceneManager.LoadPendingScene();
            Time.BeginFrame(FrameSeconds);
            Lifecycle.RunStarts();
            while (Time.FixedTimeExact + Time.fixedDeltaTime <= Time.TimeExact + 1e-9)
            {
                Time.FixedTimeExact += Time.fixedDeltaTime;
                Time.InFixedStep = true;
                Lifecycle.Broadcast(MonoBehaviour.Message.FixedUpdate);
                PhysicsStep.Run(Time.fixedDeltaTime);
                Time.InFixedStep = false;
            }
            Lifecycle.RunStarts();
            Lifecycle.Broadcast(MonoBehaviour.Message.Update);
            Lifecycle.Broadcast(MonoBehaviour.Message.LateUpdate);
            DestroyDue();
            Lifecycle.Compact();
            InFrame = false;
            if (QuitRequested)
            {
                Shutdown();
            }
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && IsRunning; ++i)
            {
                RunFrame();
            }
        }

        /// <summary>
        /// Brings the engine back to its first state; for tests.
        /// </summary>
        public static void Reset()
        {
            Shutdown();
            Resources.ClearRegistered();
            AssetFiles.Clear();
            SceneManagement.SceneManager.Reset();
            Time.Reset();
            FrameSeconds = DefaultFrameTime;
            InFrame = false;
            QuitRequested = false;
            IsRunning = true;
        }

        public static GameObject CreatePrefab(string name)
        {
            var prefab = new GameObject(name);
            prefab.IsPrefabRoot = true;
            return prefab;
        }

        public static void RegisterResource(string path, Object asset)
        {
            Resources.Register(path, asset);
        }

        /// <summary>
        /// Object.Destroy: at the end of this frame, or delay seconds later.
        /// </summary>
        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroys.Add(new PendingDestroy { Target = target, Due = Time.TimeExact + (delay > 0f ? delay : 0f) });
        }

        /// <summary>
        /// Application.Quit: the game stops at the end of this frame, or now outside a frame.
        /// </summary>
        internal static void RequestQuit()
        {
            if (!IsRunning)
            {
                return;
            }
            QuitRequested = true;
            if (!InFrame)
            {
                Shutdown();
            }
        }

        private static void DestroyDue()
        {
            if (PendingDestroys.Count == 0)
            {
                return;
            }
            var due = new List<Object>();
            PendingDestroys.RemoveAll(pending =>
            {
                if (pending.Due <= Time.TimeExact + 1e-9)
                {
                    due.Add(pending.Target);
                    return true;
                }
                return false;
            });
            foreach (Object target in due)
            {
                Object.DestroyNow(target);
            }
        }

        private static void Shutdown()
        {
            DestroyAll();
            PendingDestroys.Clear();
            Lifecycle.Live.Clear();
            IsRunning = false;
        }

        /// <summary>
        /// Destroys every root, the newest first, so what was made later goes before what it may use.
        /// </summary>
        private static void DestroyAll()
        {
            foreach (GameObject gameObject in GameObject.SceneObjects.ToArray().Reverse())
            {
                if (gameObject != null && gameObject.transform.parent == null)
                {
                    Object.DestroyNow(gameObject);
                }
            }
        }
    }
}
