// Stand-in of the Unity engine: scene loading by build index, AsyncOperation, Resources and AssetBundle (prefabs registered by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;

        public virtual bool isDone { get { return m_Done; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object asset;
            return EngineHost.s_Assets.TryGetValue(path, out asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // Done at once, with the asset already set; Unity's request finishes on a later frame.
            return new ResourceRequest { asset = Load(path), m_Done = true };
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and is done at once, unlike Unity, which unloads the assets no longer
            // referenced.
            return new AsyncOperation { m_Done = true };
        }
    }

    // A bundle file here is a text file naming the prefabs it holds, one a line; the prefabs are the registered ones.
    public class AssetBundle : Object
    {
        List<string> m_Names;

        internal static AssetBundle FromText(string name, string text)
        {
            var names = new List<string>();
            foreach (string line in text.Split('\n'))
            {
                if (line.Trim().Length > 0)
                {
                    names.Add(line.Trim());
                }
            }
            return new AssetBundle { m_Names = names, name = name };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromText(Path.GetFileName(path), File.ReadAllText(path));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            return new AssetBundleCreateRequest { assetBundle = LoadFromFile(path), m_Done = true };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public Object LoadAsset(string name)
        {
            string found = m_Names.Find(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase));
            return found == null ? null : Resources.Load(found);
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return new AssetBundleRequest { asset = LoadAsset(name), m_Done = true };
        }

        /// <summary>
        /// The argument is ignored and only the bundle is marked destroyed, while Unity with true
        /// also destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Destroyed = true;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        internal static int s_Active = -1;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = s_Active };
        }

        // Unloads every root that is not DontDestroyOnLoad (OnDisable, OnDestroy), then builds the scene with
        // EngineHost.SceneBuilder; its objects get Awake and OnEnable once the whole scene is built, as in Unity.
        public static void LoadScene(int sceneBuildIndex)
        {
            // The whole load runs inside this call, where Unity's LoadScene completes it in the
            // next frame.
            foreach (GameObject root in EngineHost.s_Roots.ToArray())
            {
                if (!root.m_DontDestroy)
                {
                    EngineHost.DestroyNow(root);
                }
            }
            s_Active = sceneBuildIndex;
            EngineHost.s_Loading = true;
            try
            {
                EngineHost.SceneBuilder?.Invoke(sceneBuildIndex);
            }
            finally
            {
                EngineHost.s_Loading = false;
            }
            foreach (GameObject root in EngineHost.s_Roots.ToArray())
            {
                EngineHost.RefreshTree(root);
            }
        }

        // The load happens at the start of the next frame; the operation is done after it.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.s_SceneOp = op;
            EngineHost.s_SceneOpIndex = sceneBuildIndex;
            return op;
        }
    }
}
