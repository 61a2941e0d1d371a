// Stands in for UnityEngine.Resources: an asset is a file of EngineHost.ResourcesPath named as its path plus an extension.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(EngineHost.ResourcesPath, path);
            string dir = Path.GetDirectoryName(full);
            return !Directory.Exists(dir) ? null : Directory.EnumerateFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), Path.GetFileName(full), StringComparison.OrdinalIgnoreCase))
                .Select(f => AssetFiles.Make(f, typeof(T), () => File.ReadAllBytes(f))).OfType<T>().FirstOrDefault();
        }

        // Nothing is held between loads, so there is nothing to unload.
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
