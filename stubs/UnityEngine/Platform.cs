// A plain stand-in of UnityEngine (for running the game without Unity): PlayerPrefs, Application, Screen, Input, Cursor, Debug, Random.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>Kept in memory and, when filePath is set, in that file: one "key TAB type(i/f/s) TAB value" line each.</summary>
    public class PlayerPrefs
    {
        static readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        static string _filePath;

        /// <summary>Stand-in: where Save writes; setting it loads the file if it exists (null: memory only).</summary>
        public static string filePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                _values.Clear();
                if (value == null || !File.Exists(value)) return;
                foreach (string[] f in File.ReadAllLines(value).Select(l => l.Split('\t')).Where(f => f.Length == 3))
                {
                    string text = Regex.Unescape(f[2]);
                    _values[Regex.Unescape(f[0])] = f[1] == "i" ? int.Parse(text, CultureInfo.InvariantCulture)
                        : f[1] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : text;
                }
            }
        }

        public static void SetInt(string key, int value) => _values[key] = value;
        public static void SetFloat(string key, float value) => _values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => _values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => _values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static bool HasKey(string key) => _values.ContainsKey(key);
        public static void DeleteKey(string key) => _values.Remove(key);

        public static void Save()
        {
            if (_filePath == null) return;
            static string Esc(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
            File.WriteAllLines(_filePath, _values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => Esc(p.Key) + "\t" + p.Value switch
            {
                int i => "i\t" + i.ToString(CultureInfo.InvariantCulture),
                float f => "f\t" + f.ToString("R", CultureInfo.InvariantCulture),
                _ => "s\t" + Esc((string)p.Value),
            }));
        }

        internal static void Reset() { _values.Clear(); _filePath = null; }
    }

    public class Application
    {
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        /// <summary>Writes PlayerPrefs, as Unity does on quitting, and ends the host's loop.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineLoop.quitRequested = true;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public override string ToString() => $"{width} x {height}";
    }

    public class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, whereas Unity reports the real window or display
        /// size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    /// <summary>Legacy input: no touches.</summary>
    public class Input
    {
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
    }

    public enum CursorLockMode { None, Locked, Confined }

    public class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>One line on standard output: game time, level, message.</summary>
    public class Debug
    {
        static void Write(string level, object message) =>
            Console.WriteLine(FormattableString.Invariant($"[{Time.time:0.00}] {level}: {message ?? "Null"}"));
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to point at that object in the editor.
        /// </summary>
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Error", exception);
    }

    /// <summary>One seeded generator (seed 0 after EngineLoop.Reset).</summary>
    public class Random
    {
        static System.Random _random = new System.Random(0);
        public static void InitState(int seed) => _random = new System.Random(seed);
        /// <summary>
        /// NextDouble never returns 1, so the maximum itself never comes out, although Unity's
        /// float Range includes it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_random.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : _random.Next(minInclusive, maxExclusive);
    }
}
