// Stands in for Unity's Time, Input, Application, PlayerPrefs, Debug, GUI, WWW, Screen, the yield
// instructions and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1f;
        static float s_time;
        static float s_levelLoadTime;
        static float s_realTime;
        static float s_deltaTime;
        static float s_fixedAccumulator;
        static bool s_inFixed;

        public static float fixedDeltaTime = 0.02f;
        public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }
        public static float time { get { return s_time; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static float realtimeSinceStartup { get { return s_realTime; } }
        public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_deltaTime; } }
        public static float unscaledDeltaTime { get { return Engine.FRAME_TIME; } }

        internal static void Reset()
        {
            s_timeScale = 1f;
            s_time = s_levelLoadTime = s_realTime = s_deltaTime = s_fixedAccumulator = 0f;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = s_time;
        }

        internal static void Advance(float realDelta)
        {
            s_realTime += realDelta;
            s_deltaTime = realDelta * s_timeScale;
            s_time += s_deltaTime;
            s_fixedAccumulator += s_deltaTime;
        }

        internal static bool StepFixed()
        {
            if (s_fixedAccumulator < fixedDeltaTime)
            {
                return false;
            }
            s_fixedAccumulator -= fixedDeltaTime;
            s_inFixed = true;
            return true;
        }

        internal static void EndFixed()
        {
            s_inFixed = false;
        }
    }

    public enum KeyCode
    {
        Space,
        Escape,
        Menu,
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4
    }

    public enum TouchPhase
    {
        Moved
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        static HashSet<KeyCode> s_down = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_up = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_releaseNext = new HashSet<KeyCode>();
        static Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        /// <summary>
        /// An axis that was never set gives 0 here, unlike Unity, which throws for an axis name
        /// missing from its input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        // Host side: the key goes down this frame and up the next.
        public static void PressKey(KeyCode key)
        {
            s_down.Add(key);
            s_releaseNext.Add(key);
        }

        // Host side: the axis holds the value for one frame.
        public static void SetAxis(string axisName, float value)
        {
            s_axes[axisName] = value;
        }

        internal static void EndFrame()
        {
            s_down.Clear();
            s_up.Clear();
            s_up.UnionWith(s_releaseNext);
            s_releaseNext.Clear();
            s_axes.Clear();
        }

        internal static void Clear()
        {
            s_down.Clear();
            s_up.Clear();
            s_releaseNext.Clear();
            s_axes.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, assignable sizes in this stub, unlike Unity, where width and height are read-only
        /// and follow the window.
        /// </summary>
        public static int width = 1024;
        public static int height = 768;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Always 0 in this stub, unlike Unity, which gives the index of the last loaded level.
        /// </summary>
        public static int loadedLevel { get { return 0; } }

        /// <summary>
        /// The index is ignored here, unlike Unity, which loads the level with that build index.
        /// </summary>
        public static void LoadLevel(int index)
        {
            Engine.RequestLoad();
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            if (levelName != Engine.SceneName)
            {
                Debug.LogError("Level '" + levelName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Engine.RequestLoad();
        }

        /// <summary>
        /// Records the URL instead of opening it, unlike Unity, which opens it with the system's
        /// handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    // Kept in a file so that progress survives a restart: PlayerPrefs.txt, or the file PLAYERPREFS_FILE names.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;
        static string s_path;

        public static string path
        {
            get { return s_path ?? Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "PlayerPrefs.txt"; }
            set { s_path = value; s_values = null; }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                {
                    s_values = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0)
                            {
                                s_values[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                            }
                        }
                    }
                }
                return s_values;
            }
        }

        /// <summary>
        /// Rewrites the whole file on each set or delete, unlike Unity, which keeps changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        static void Write()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values)
            {
                lines.Add(pair.Key + "\t" + pair.Value.Replace("\n", "\\n"));
            }
            File.WriteAllLines(path, lines);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string value;
            int result;
            return Values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Write();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log.Add(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Log("Error: " + message);
        }
    }

    public static class GUI
    {
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws a box.
        /// </summary>
        public static void Box(Rect position, string text)
        {
        }

        public static bool Button(Rect position, string text)
        {
            // True only when the host's pending click names this exact text, unlike Unity, where
            // it follows the mouse over the rectangle.
            return Engine.s_guiClick == text;
        }
    }

    public class WWW
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public enum SendMessageOptions
    {
        DontRequireReceiver
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public sealed class NotRenamedAttribute : Attribute
    {
    }

    public sealed class NotConvertedAttribute : Attribute
    {
    }
}
