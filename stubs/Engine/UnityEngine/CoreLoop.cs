// Stand-in of the Unity engine: the host API for the Player and tests, the frame loop, messages and Time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // One frame of virtual time.
        public const float FrameTime = 1f / 30f;
        // Builds the scene of a build index (SceneManager.LoadScene calls it after unloading the old scene).
        public static Action<int> SceneBuilder;
        // Application.Quit was called.
        public static bool QuitRequested { get; internal set; }

        internal static string s_DataFolder;
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        internal static readonly List<Task> s_Requests = new List<Task>();
        internal static int s_Frame;
        internal static float s_Time;
        internal static bool s_Loading;             // a scene is being built: Awake waits until it is complete
        internal static AsyncOperation s_SceneOp;   // LoadSceneAsync waiting for the next frame
        internal static int s_SceneOpIndex;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        // Resets all engine state; the data folder holds PlayerPrefs, the device id and Application.persistentDataPath.
        public static void Init(string dataFolder)
        {
            foreach (GameObject root in s_Roots.ToArray())
            {
                DestroyNow(root);
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Assets.Clear();
            s_Requests.Clear();
            s_Frame = 0;
            s_Time = 0f;
            s_Loading = false;
            s_SceneOp = null;
            QuitRequested = false;
            Input.Reset();
            SceneManager.s_Active = -1;
            s_DataFolder = Path.GetFullPath(dataFolder);
            Directory.CreateDirectory(s_DataFolder);
            PlayerPrefs.Load();
            SystemInfo.s_DeviceId = null;
        }

        // A GameObject outside every scene (an asset): no messages until it is instantiated; its children are assets too.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name, typeof(Transform), false);
            go.m_Asset = true;
            return go;
        }

        // Resources.Load(name) and AssetBundle.LoadAsset(name) find the asset under this name.
        public static void RegisterPrefab(string name, Object asset)
        {
            s_Assets[name] = asset;
        }

        // Roots of the loaded scene, DontDestroyOnLoad ones included, in order.
        public static List<GameObject> GetRootObjects()
        {
            return new List<GameObject>(s_Roots);
        }

        // Input.GetKeyDown(key) and GetKey(key) are true during the next frame.
        public static void PressKey(KeyCode key)
        {
            Input.s_NextKeys.Add(key);
        }

        // Input.touches for the next frame only (none after it).
        public static void SetTouches(params Touch[] touches)
        {
            Input.s_NextTouches = touches ?? new Touch[0];
        }

        // Input.mousePosition and button 0 from the next frame on; GetMouseButtonDown/Up follow from the change.
        public static void SetMouse(Vector3 position, bool button0)
        {
            Input.s_NextMouse = position;
            Input.s_NextButton = button0;
        }

        // Sends OnApplicationPause(paused) to every enabled script, as the phone does when the app goes to the background.
        public static void SetPaused(bool paused)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Live && b is MonoBehaviour mb)
                {
                    Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        // Runs frames for that much virtual time, then on (up to 60 s more) while web requests are under way.
        // The service is on this machine: an answer comes in before the next frame (up to 10 s real time).
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                for (int w = 0; w < 200 && RequestsPending(); w++)
                {
                    Task.WaitAny(s_Requests.ToArray(), 50);
                }
                Step();
            }
            for (int i = 0; i < 60 * 30 && !QuitRequested && RequestsPending(); i++)
            {
                Task.WaitAny(s_Requests.ToArray(), 50);
                Step();
            }
        }

        static bool RequestsPending()
        {
            s_Requests.RemoveAll(t => t.IsCompleted);
            return s_Requests.Count > 0;
        }

        // One frame: input, a pending scene load, Start, Update, animation, coroutines, LateUpdate, end of frame, destroys.
        public static void Step()
        {
            s_Frame++;
            s_Time += FrameTime;
            Input.BeginFrame();
            if (s_SceneOp != null)
            {
                AsyncOperation op = s_SceneOp;
                s_SceneOp = null;
                SceneManager.LoadScene(s_SceneOpIndex);
                op.m_Done = true;
            }
            if (Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                SendMouseDown(Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition);
            }
            Behaviour[] all = s_Behaviours.ToArray();
            foreach (Behaviour b in all)
            {
                if (b.m_Live && b is MonoBehaviour mb && !mb.m_Started)
                {
                    mb.m_Started = true;
                    Send(mb, "Start");
                }
            }
            ForLive(all, "Update");
            foreach (Behaviour b in all)
            {
                if (b.m_Live)
                {
                    b.Tick();
                }
            }
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.Ready())
                {
                    c.Advance();
                }
            }
            ForLive(all, "LateUpdate");
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.WaitsForEndOfFrame)
                {
                    c.Advance();
                }
            }
            for (int round = 0; round < 10 && s_PendingDestroy.Count > 0; round++)
            {
                Object[] pending = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in pending)
                {
                    DestroyNow(o);
                }
            }
        }

        static void ForLive(Behaviour[] all, string message)
        {
            foreach (Behaviour b in all)
            {
                if (b.m_Live && b is MonoBehaviour mb && mb.m_Started)
                {
                    Send(mb, message);
                }
            }
        }

        // OnMouseDown goes to the scripts on the first collider under the pointer, seen from the cameras by depth.
        static void SendMouseDown(Vector3 screen)
        {
            var cams = new List<Camera>();
            foreach (GameObject root in s_Roots.ToArray())
            {
                cams.AddRange(root.GetComponentsInChildren<Camera>());
            }
            cams.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (Camera cam in cams)
            {
                if (!cam.m_Live || cam.targetTexture != null)
                {
                    continue;
                }
                Collider hit = Collider.RaycastAll(cam.ScreenPointToRay(screen));
                if (hit != null)
                {
                    SendToObject(hit.gameObject, "OnMouseDown", null, false);
                    return;
                }
            }
        }

        // Awake on first activation, then OnEnable/OnDisable as the behaviour goes live or not; coroutines stop on deactivation.
        internal static void UpdateLive(Behaviour b)
        {
            if (b.m_Destroyed || s_Loading)
            {
                return;
            }
            bool active = b.gameObject.activeInHierarchy;
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb != null && active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
                active = b.gameObject.activeInHierarchy && !b.m_Destroyed;
            }
            bool live = active && b.m_Enabled;
            if (live != b.m_Live)
            {
                b.m_Live = live;
                if (mb != null)
                {
                    Send(mb, live ? "OnEnable" : "OnDisable");
                }
                else
                {
                    b.OnLiveChanged(live);
                }
            }
            if (mb != null && !active)
            {
                mb.StopAllCoroutines();
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b)
                {
                    UpdateLive(b);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                RefreshTree(child.gameObject);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is Transform)
            {
                obj = ((Transform)obj).gameObject;
            }
            if (obj is GameObject go)
            {
                Transform parent = go.transform.m_Parent;
                if (parent != null)
                {
                    parent.m_Children.Remove(go.transform);
                }
                s_Roots.Remove(go);
                var behaviours = go.GetComponentsInChildren<Behaviour>(true);
                foreach (Behaviour b in behaviours)
                {
                    Disable(b);
                }
                foreach (Behaviour b in behaviours)
                {
                    Finish(b);
                }
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    t.m_Destroyed = true;
                    t.gameObject.m_Destroyed = true;
                }
            }
            else if (obj is Component c)
            {
                c.gameObject.m_Components.Remove(c);
                if (c is Behaviour b)
                {
                    Disable(b);
                    Finish(b);
                }
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.m_Live)
            {
                b.m_Live = false;
                if (b is MonoBehaviour mb)
                {
                    Send(mb, "OnDisable");
                }
                else
                {
                    b.OnLiveChanged(false);
                }
            }
        }

        static void Finish(Behaviour b)
        {
            if (b is MonoBehaviour mb)
            {
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
                mb.StopAllCoroutines();
            }
            s_Behaviours.Remove(b);
            b.m_Destroyed = true;
        }

        // Finds a message method by name on the class chain, private ones included (most derived first).
        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo found;
            if (!s_Methods.TryGetValue(key, out found))
            {
                for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == args && !m.ContainsGenericParameters)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_Methods[key] = found;
            }
            return found;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            Invoke(mb, FindMethod(mb.GetType(), message, 0), null);
        }

        internal static void Send(MonoBehaviour mb, string message, object arg)
        {
            Invoke(mb, FindMethod(mb.GetType(), message, 1), new[] { arg });
        }

        // SendMessage to every script on the object; true when one had the method.
        internal static bool SendToObject(GameObject go, string message, object arg, bool hasArg)
        {
            bool received = false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo m = FindMethod(mb.GetType(), message, hasArg ? 1 : 0) ?? (hasArg ? FindMethod(mb.GetType(), message, 0) : null);
                if (m != null)
                {
                    received = true;
                    Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { EventArgument(m.GetParameters()[0].ParameterType, arg) });
                }
            }
            return received;
        }

        // An animation event hands the receiver the parameter of the type it takes.
        static object EventArgument(Type type, object arg)
        {
            AnimationEvent e = arg as AnimationEvent;
            if (e == null || type == typeof(AnimationEvent))
            {
                return arg;
            }
            return type == typeof(int) ? e.intParameter : type == typeof(float) ? e.floatParameter : type == typeof(string) ? (object)e.stringParameter : null;
        }

        static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + " " + e.StackTrace);
        }

        internal static void WriteLog(string line)
        {
            line = line.Replace("\r", "").Replace("\n", " | ");
            Console.Out.WriteLine(line);
        }
    }

    public static class Time
    {
        public static float time { get { return EngineHost.s_Time; } }
        public static float deltaTime { get { return EngineHost.FrameTime; } }
        public static int frameCount { get { return EngineHost.s_Frame; } }
    }
}
