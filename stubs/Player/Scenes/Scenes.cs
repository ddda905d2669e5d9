// Scene stand-ins: the engine scenes built in code, by build index, from the parts marked [ScenePart].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Player
{
    // Marks a static method without parameters that builds part of scene Scene; parts run by Order.
    [AttributeUsage(AttributeTargets.Method)]
    public class ScenePartAttribute : Attribute
    {
        public int Scene;
        public int Order;

        public ScenePartAttribute(int scene, int order)
        {
            Scene = scene;
            Order = order;
        }
    }

    // Marks a static method without parameters that builds and registers Resources prefabs.
    [AttributeUsage(AttributeTargets.Method)]
    public class PrefabPartAttribute : Attribute
    {
    }

    public static class Scenes
    {
        // 0 start scene, 1 AR scene, 2 "AI" scene (no code of it in the first commit: it stays empty).
        public static readonly string[] Names = { "StartScene", "ARScene", "AIScene" };

        static List<GameObject> s_Roots = new List<GameObject>();

        // What a run starts with: engine state on the data folder, scene builders, prefabs, and the
        // Toolbox with its web helper pointed at serviceUrl. The caller then loads scene 0.
        public static void Init(string dataFolder, string serviceUrl)
        {
            EngineHost.Init(dataFolder);
            EngineHost.SceneBuilder = Build;
            RegisterPrefabs();
            // the Toolbox's Inspector value: a tap off a video object's parts pauses or resumes it
            Singleton<Toolbox>.Instance.m_bEnablePauseVideo = true;
            Singleton<Toolbox>.Instance.m_WebCallHelper.SetBaseUrl(serviceUrl);
        }

        // Builds scene index: its parts make their top-level objects through Root (kept inactive, so
        // every Inspector field is set before Awake, as when Unity loads a scene), then empty page
        // lists are filled and the roots are activated in order.
        public static void Build(int index)
        {
            s_Roots.Clear();
            foreach (MethodInfo m in Parts<ScenePartAttribute>().Where(p => p.GetCustomAttribute<ScenePartAttribute>().Scene == index)
                .OrderBy(p => p.GetCustomAttribute<ScenePartAttribute>().Order))
            {
                m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            foreach (GameObject root in s_Roots)
            {
                foreach (PageStackManager psm in root.GetComponentsInChildren<PageStackManager>(true))
                {
                    if (psm.m_AllPages == null)
                    {
                        psm.m_AllPages = ChildPages(psm.transform);
                    }
                }
            }
            List<GameObject> roots = new List<GameObject>(s_Roots);
            s_Roots.Clear();
            foreach (GameObject root in roots)
            {
                root.SetActive(true);
            }
        }

        // The top-level object name of the scene being built, made on the first call (inactive).
        public static GameObject Root(string name)
        {
            GameObject root = s_Roots.Find(r => r.name == name);
            if (root == null)
            {
                root = new GameObject(name);
                root.SetActive(false);
                s_Roots.Add(root);
            }
            return root;
        }

        public static void RegisterPrefabs()
        {
            foreach (MethodInfo m in Parts<PrefabPartAttribute>())
            {
                m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }

        // A stack's pages are the pages on its object's direct children, in sibling order.
        static PageBaseClass[] ChildPages(Transform t)
        {
            List<PageBaseClass> pages = new List<PageBaseClass>();
            foreach (Transform child in t)
            {
                PageBaseClass page = child.GetComponent<PageBaseClass>();
                if (page != null)
                {
                    pages.Add(page);
                }
            }
            return pages.ToArray();
        }

        static IEnumerable<MethodInfo> Parts<T>() where T : Attribute
        {
            return typeof(Scenes).Assembly.GetTypes()
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<T>() != null)
                .OrderBy(m => m.DeclaringType.Name + "." + m.Name);
        }
    }
}
