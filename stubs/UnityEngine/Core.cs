// Stand-in for the Unity engine (UnityEngine): input fed by the host, time, debug output, application paths,
// JsonUtility (handed on to Newtonsoft.Json) and immediate-mode GUI buttons. Not the engine itself.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine.SceneManagement
{
}

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Delete, Tab, Return, Escape, Space, KeypadEnter,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
    }

    /// <summary>Keys and mouse as the host feeds them: a key is "down" in the one frame after its press.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static void Press(KeyCode key) { down.Add(key); held.Add(key); }
        public static void Release(KeyCode key) { held.Remove(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }

        internal static void NextFrame() { down.Clear(); }

        /// <summary>A press of the left button sends OnMouseDown to the object under the mouse.</summary>
        internal static void SendMouseDown()
        {
            Camera cam = Camera.main;
            RaycastHit hit;
            if (GetMouseButtonDown(0) && cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out hit))
                Physics.Send(hit.collider.gameObject, "OnMouseDown", null);
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
    }

    public static class Application
    {
        public static string dataPath = string.Empty;
        public static string streamingAssetsPath = string.Empty;
        public static bool quitRequested;

        /// <summary>Nothing is opened: the URL is printed.</summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
        public static void Quit() { quitRequested = true; }
    }

    /// <summary>Public (and [SerializeField]) fields only, as the engine's JSON; handed on to Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> list = new List<MemberInfo>();
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized) list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
    }

    /// <summary>Immediate-mode buttons: a button returns true in the pass in which the host clicks its label.</summary>
    public static class GUI
    {
        public static readonly List<string> drawn = new List<string>();
        public static string click;

        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            if (click != text) return false;
            click = null;
            return true;
        }
    }
}
