// Stand-in for the Unity engine: its frame loop, the one class here that no real engine shows a mod.
// The host and the tests run frames of game time through it, and press keys and click buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class FrameLoop
    {
        /// <summary>
        /// Each frame here advances a fixed 0.02 s of game time; in Unity the length of a frame
        /// varies with the frame rate.
        /// </summary>
        public const double Step = 0.02;

        private static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<(MonoBehaviour target, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static long frames;
        private static KeyCode? pressed;
        private static string click;
        private static string drawn = "";

        private static double Time => frames * Step;

        internal static KeyCode? KeyDown { get; private set; }

        public static void Press(KeyCode key)
        {
            pressed = key;
        }

        public static void Click(string text)
        {
            click = text;
        }

        public static void Run(double seconds)
        {
            for (var n = (long)Math.Round(seconds / Step); n > 0; n--)
                Frame();
        }

        private static void Frame()
        {
            frames++;
            KeyDown = pressed;
            pressed = null;
            GUI.Begin(click);
            click = null;

            foreach (var component in live.Where(c => started.Add(c)).ToList())
                Send(component, "Start");
            foreach (var component in live.ToList())
                Send(component, "Update");
            foreach (var call in invokes.Where(i => i.due <= Time + 1e-6).ToList())
            {
                invokes.Remove(call);
                Send(call.target, call.method);
            }
            // OnGUI runs once a frame here, while Unity calls it once for each GUI event, at least
            // for layout and repaint.
            foreach (var component in live.ToList())
                Send(component, "OnGUI");

            var text = GUI.End(out var untaken);
            if (text != drawn)
                Console.WriteLine(text.Length > 0 ? text : "(window closed)");
            drawn = text;
            if (untaken != null)
                Console.WriteLine($"(no button to click: {untaken})");
        }

        internal static void Enable(MonoBehaviour component)
        {
            live.Add(component);
            Send(component, "Awake");
            Send(component, "OnEnable");
        }

        /// <summary>
        /// Only OnDisable is sent on destruction here; Unity also sends OnDestroy.
        /// </summary>
        internal static void Disable(MonoBehaviour component)
        {
            Send(component, "OnDisable");
            live.Remove(component);
            started.Remove(component);
        }

        internal static void Schedule(MonoBehaviour target, string method, float time)
        {
            invokes.Add((target, method, Time + time));
        }

        // The engine calls a message whatever its access, and a class inherits its bases' private ones.
        private static void Send(MonoBehaviour target, string message)
        {
            if (!live.Contains(target))
                return;
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
                return;
            }
        }
    }
}
