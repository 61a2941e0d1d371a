// Stands in for UnityEngine.Resources: Load<T>(path) reads the Resources folder
// (EngineHost.ResourcesPath), where an asset is a file named as its path plus an extension: a view
// `<path>.prefab`, a TextAsset `<path>.txt`/`.json`/`.bytes` (xLua's `name.lua` is `name.lua.txt`).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        private static bool hooked;

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        /// <summary>Forgets the loaded assets, so the next Load reads the files again.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            cache.Clear();
            return new AsyncOperation { done = () => true, prog = () => 1f };
        }

        private static Object Load(string path, Type type)
        {
            if (!hooked)
            {
                hooked = true;
                EngineHost.Resetting += () => cache.Clear();
            }
            string root = EngineHost.ResourcesPath;
            if (string.IsNullOrEmpty(root) || string.IsNullOrEmpty(path))
            {
                return null;
            }
            string full = Path.Combine(root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string assetName = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.EnumerateFiles(dir))
            {
                string fileName = Path.GetFileName(file);
                if (!string.Equals(AssetFiles.AssetName(fileName), assetName, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                Type kind = AssetFiles.Pick(fileName, type);
                if (kind != null)
                {
                    return AssetFiles.Make(file, kind, () => File.ReadAllBytes(file), cache);
                }
            }
            return null;
        }
    }
}
