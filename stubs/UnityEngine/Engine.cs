// Stand-in for the Unity engine (UnityEngine.dll): the frame clock, coroutines, time, logging,
// random numbers and the host's part of the player loop. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's part: what Unity's player loop does and no script calls. A host (the example
    /// program or a test) steps frames, sets the pointer and the network state.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Routine> routines = new List<Routine>();
        internal static int frameCount;

        /// <summary>One frame: advances Time, runs Start on the behaviours not started yet, then Update
        /// on every active behaviour, the coroutines whose wait is over, then those waiting for the frame's end.</summary>
        public static void Step(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.unscaledDeltaTime = deltaTime;
            Time.time += deltaTime;
            Time.realtime += deltaTime;
            SceneManagement.SceneManager.RaisePending();
            behaviours.RemoveAll(b => b.destroyed);
            // As in Unity, the frame's Start calls all come before its Update calls.
            MonoBehaviour[] frame = behaviours.ToArray();
            foreach (MonoBehaviour b in frame)
            {
                if (!b.started && !b.destroyed && b.awoken && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in frame)
            {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                {
                    Call(b, "Update");
                }
            }
            RunRoutines(false);
            RunRoutines(true);
        }

        /// <summary>Pointer (mouse or first touch) position in screen coordinates, and whether it is down.</summary>
        public static void SetPointer(Vector3 position, bool down)
        {
            Input.mousePosition = position;
            Input.buttonDown = down;
        }

        public static NetworkReachability internetReachability
        {
            set { Application.reachability = value; }
        }

        /// <summary>The folder where the game keeps its files on the device.</summary>
        public static string persistentDataPath
        {
            set { Application.dataPath = value; }
        }

        internal static void Call(object target, string method)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    try
                    {
                        m.Invoke(target, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                    return;
                }
            }
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle;
            public object wait;
            public int yieldFrame;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator enumerator)
        {
            Routine routine = new Routine { owner = owner, handle = new Coroutine() };
            routine.stack.Push(enumerator);
            Advance(routine);
            if (!routine.handle.done)
            {
                routines.Add(routine);
            }
            return routine.handle;
        }

        /// <summary>Runs the routine up to its next wait; a nested IEnumerator runs inside it.</summary>
        private static void Advance(Routine routine)
        {
            while (routine.stack.Count > 0)
            {
                IEnumerator top = routine.stack.Peek();
                if (!top.MoveNext())
                {
                    routine.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator)
                {
                    routine.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds)
                {
                    current = new WaitForSeconds(Time.time + ((WaitForSeconds)current).seconds);
                }
                else if (current is WaitForSecondsRealtime)
                {
                    current = new WaitForSecondsRealtime(Time.realtime + ((WaitForSecondsRealtime)current).seconds);
                }
                routine.wait = current;
                routine.yieldFrame = frameCount;
                return;
            }
            routine.handle.done = true;
        }

        private static bool IsOver(Routine routine, bool endOfFrame)
        {
            object wait = routine.wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || routine.yieldFrame >= frameCount)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= ((WaitForSeconds)wait).seconds;
            }
            if (wait is WaitForSecondsRealtime)
            {
                return Time.realtime >= ((WaitForSecondsRealtime)wait).seconds;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            return true;
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine routine in routines.ToArray())
            {
                // A routine stops with its behaviour: destroyed or made inactive.
                if (routine.owner == null || !routine.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(routine);
                    continue;
                }
                if (IsOver(routine, endOfFrame))
                {
                    Advance(routine);
                    if (routine.handle.done)
                    {
                        routines.Remove(routine);
                    }
                }
            }
        }
    }

    public sealed class Coroutine
    {
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public class Time
    {
        internal static float time;
        internal static float realtime;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }
    }

    public class Input
    {
        internal static bool buttonDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && buttonDown;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public class Application
    {
        internal static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        internal static string dataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MergeKingdom");

        public static NetworkReachability internetReachability
        {
            get { return reachability; }
        }

        public static string persistentDataPath
        {
            get { return dataPath; }
        }
    }

    public class SystemInfo
    {
        /// <summary>An id of this machine, the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get { return Environment.MachineName + "-" + Environment.UserName; }
        }
    }

    public class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>The max is left out; a range with max not above min gives min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f)
                    {
                        return v;
                    }
                }
            }
        }
    }

    public struct Mathf
    {
        public static readonly float Epsilon = float.Epsilon;

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }
    }
}
