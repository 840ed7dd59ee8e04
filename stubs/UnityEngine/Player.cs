// Stands in for Unity's player loop here (a stand-in-only class): lifecycle messages, frames of
// 1/60 s, coroutines, deferred Destroy, one-frame input, and sending a message to every behaviour.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public const float FrameTime = 1f / 60f;

        /// <summary>
        /// Sends only Start and Update to behaviours; FixedUpdate and LateUpdate, which Unity also
        /// sends, are never called, and physics steps once per frame at the frame time.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.elapsed += FrameTime;
            // deltaTime is always exactly 1/60 s, unlike Unity, where it follows real elapsed
            // time.
            Time.deltaTime = FrameTime;
            Input.BeginFrame();
            RunStarts();
            Physics2D.Step(FrameTime);
            var behaviours = RunStarts();
            foreach (var behaviour in behaviours)
            {
                if (behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed) Send(behaviour, "Update", null);
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.ReadyInUpdate()) coroutine.Step();
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (coroutine.ReadyAtEndOfFrame()) coroutine.Step();
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var obj in pendingDestroy.ToArray()) DestroyNow(obj);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        private static List<MonoBehaviour> RunStarts()
        {
            var behaviours = ActiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour.started && behaviour.isActiveAndEnabled && !behaviour.destroyed)
                {
                    behaviour.started = true;
                    Send(behaviour, "Start", null);
                }
            }
            return behaviours;
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !Application.hasQuit; i++) Frame();
        }

        public static void Press(KeyCode key)
        {
            Input.pending.Add(key);
        }

        public static void Tap()
        {
            Input.pendingTap = true;
        }

        public static void Send(string message, object value)
        {
            foreach (var behaviour in ActiveBehaviours())
            {
                if (behaviour.isActiveAndEnabled) Send(behaviour, message, value);
            }
        }

        public static void Clear()
        {
            foreach (var obj in objects.ToArray())
            {
                if (obj.transform.parentTransform is null) DestroyNow(obj);
            }
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            Physics2D.Clear();
            Input.EndFrame();
            Application.hasQuit = false;
            Time.frameCount = 0;
            Time.elapsed = 0;
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var obj in objects.ToArray())
            {
                if (obj.activeInHierarchy) list.AddRange(obj.components.OfType<MonoBehaviour>());
            }
            return list;
        }

        internal static void Refresh(GameObject obj)
        {
            foreach (var component in obj.components.ToArray())
            {
                if (component is MonoBehaviour behaviour) Lifecycle(behaviour);
            }
            foreach (var child in obj.transform.children.ToArray()) Refresh(child.gameObject);
        }

        internal static void Lifecycle(MonoBehaviour behaviour)
        {
            if (behaviour.destroyed) return;
            if (behaviour.gameObject.activeInHierarchy && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake", null);
            }
            bool on = behaviour.isActiveAndEnabled && !behaviour.destroyed;
            if (on && !behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = true;
                Send(behaviour, "OnEnable", null);
            }
            else if (!on && behaviour.onEnableCalled)
            {
                behaviour.onEnableCalled = false;
                Send(behaviour, "OnDisable", null);
            }
            if (!behaviour.gameObject.activeInHierarchy) StopCoroutines(behaviour);
        }

        private static void StopCoroutines(MonoBehaviour behaviour)
        {
            foreach (var coroutine in coroutines)
            {
                if (ReferenceEquals(coroutine.owner, behaviour)) coroutine.done = true;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject gameObject)
            {
                foreach (var child in gameObject.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var component in gameObject.components.ToArray()) DestroyComponent(component);
                gameObject.transform.Attach(null);
                gameObject.destroyed = true;
                objects.Remove(gameObject);
            }
            else if (obj is Transform transform)
            {
                DestroyNow(transform.gameObject);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>
        /// Sends OnDisable but never OnDestroy, which Unity sends to a destroyed behaviour.
        /// </summary>
        private static void DestroyComponent(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                if (behaviour.onEnableCalled)
                {
                    behaviour.onEnableCalled = false;
                    Send(behaviour, "OnDisable", null);
                }
                StopCoroutines(behaviour);
            }
            component.destroyed = true;
        }

        internal static void Send(MonoBehaviour behaviour, string message, object value)
        {
            var method = FindMessage(behaviour.GetType(), message);
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
            }
            messages[(type, message)] = found;
            return found;
        }
    }
}
