// Stands in for Unity's coroutines, Time and Input here.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done in this stub, unlike Unity, where it stays false until the operation
        /// finishes.
        /// </summary>
        public bool isDone
        {
            get { return true; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        internal bool done;
        private object waiting;
        private int waitFrame;
        private double resumeAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal void Step()
        {
            if (done || owner.destroyed) return;
            try
            {
                done = !routine.MoveNext();
            }
            catch (System.Exception e)
            {
                System.Console.Error.WriteLine(e);
                done = true;
            }
            if (done) return;
            waiting = routine.Current;
            waitFrame = Time.frameCount;
            if (waiting is WaitForSeconds wait) resumeAt = Time.elapsed + wait.seconds - 1e-6;
        }

        internal bool ReadyInUpdate()
        {
            if (done) return false;
            if (waiting is WaitForEndOfFrame) return false;
            if (waiting is WaitForSeconds) return Time.elapsed >= resumeAt;
            return Time.frameCount > waitFrame;
        }

        internal bool ReadyAtEndOfFrame()
        {
            return !done && waiting is WaitForEndOfFrame;
        }
    }

    public static class Time
    {
        internal static double elapsed;
        public static float deltaTime = Player.FrameTime;
        public static int frameCount;

        public static float time
        {
            get { return (float)elapsed; }
        }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool pendingTap;
        private static bool tap;

        internal static void BeginFrame()
        {
            down.UnionWith(pending);
            pending.Clear();
            tap = pendingTap;
            pendingTap = false;
        }

        internal static void EndFrame()
        {
            down.Clear();
            tap = false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        /// <summary>
        /// Same as GetKeyDown in this stub, so it is true only in the frame a key is pressed,
        /// unlike Unity, where it stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && tap;
        }

        public static int touchCount
        {
            get { return tap ? 1 : 0; }
        }
    }

    public enum KeyCode
    {
        None,
        W,
        K,
        UpArrow,
        DownArrow,
        Escape
    }
}
