// Stand-in for the Unity engine: immediate-mode GUI, drawn as text. Each frame's drawing is a list of
// lines that the frame loop prints when it changes; a button takes the click given for its frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed here; Unity reports the actual resolution of the display or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        private static readonly List<string> lines = new List<string>();
        internal static List<string> row;
        private static string click;

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
        {
            Draw($"== {text} ==");
            func(id);
            return clientRect;
        }

        // There is no mouse here to drag the window with.
        public static void DragWindow(Rect position)
        {
        }

        internal static void Begin(string clicked)
        {
            lines.Clear();
            click = clicked;
        }

        internal static string End(out string untaken)
        {
            untaken = click;
            return string.Join(Environment.NewLine, lines);
        }

        internal static void Draw(string text)
        {
            (row ?? lines).Add(text);
        }

        internal static bool Clicked(string text)
        {
            if (click == null || !text.StartsWith(click, StringComparison.Ordinal))
                return false;
            click = null;
            return true;
        }
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
            GUI.Draw(text);
        }

        public static bool Button(string text)
        {
            GUI.Draw($"[{text}]");
            return GUI.Clicked(text);
        }

        /// <summary>
        /// No gap is added here; Unity's Space inserts the given pixels into the layout.
        /// </summary>
        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal()
        {
            GUI.row = new List<string>();
        }

        public static void EndHorizontal()
        {
            var row = GUI.row;
            GUI.row = null;
            GUI.Draw(string.Join("  ", row));
        }
    }
}
