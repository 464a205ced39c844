// Stand-in for the Unity engine: debug logging, key input and PlayerPrefs, which are kept as
// key=value lines in a file in the working directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            System.Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            System.Console.Error.WriteLine(message);
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only F9 exists here; Unity's KeyCode names every key.
        /// </summary>
        F9
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return FrameLoop.KeyDown == key;
        }
    }

    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        /// <summary>
        /// Here only Save writes the file; Unity also writes PlayerPrefs when the application
        /// quits.
        /// </summary>
        public static void Save()
        {
            File.WriteAllLines(FileName, Values.Select(p => $"{p.Key}={p.Value}"));
        }
    }
}
