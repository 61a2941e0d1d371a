// Stands in for UnityEngine.AssetBundle and AssetBundleManifest: a bundle is a zip of its asset files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private ZipArchive zip;

        public static AssetBundle LoadFromFile(string path)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            string found = File.Exists(path) ? path : !Directory.Exists(dir) ? null : Directory.EnumerateFiles(dir)
                .FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
            if (found == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(found));
        }

        internal static AssetBundle FromBytes(byte[] bytes) => new AssetBundle { zip = new ZipArchive(new MemoryStream(bytes)) };

        // An entry matches by its path or file name, with or without the extension.
        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (ZipArchiveEntry e in zip.Entries)
            {
                string bare = Path.ChangeExtension(e.FullName, null);
                if (new[] { e.FullName, e.Name, bare, Path.GetFileName(bare) }.Contains(name, StringComparer.OrdinalIgnoreCase)
                    && AssetFiles.Make(e.FullName, typeof(T), () => Read(e)) is T asset)
                {
                    return asset;
                }
            }
            return null;
        }

        /// <summary>
        /// The flag is ignored and both values only close the zip, while Unity's Unload(true) also
        /// destroys the assets already loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => zip.Dispose();

        private static byte[] Read(ZipArchiveEntry e)
        {
            using (Stream s = e.Open())
            {
                MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> deps = new Dictionary<string, string[]>();

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            void Add(string bundle)
            {
                foreach (string d in deps.GetValueOrDefault(bundle, new string[0]))
                {
                    if (d != assetBundleName && !all.Contains(d))
                    {
                        all.Add(d);
                        Add(d);
                    }
                }
            }
            Add(assetBundleName);
            return all.ToArray();
        }

        // The bundle entry "AssetBundleManifest" holds a line per bundle: "name: dep1 dep2".
        internal static AssetBundleManifest Parse(string text)
        {
            AssetBundleManifest manifest = new AssetBundleManifest { name = "AssetBundleManifest" };
            foreach (string[] p in text.Split('\n').Select(line => line.Split(':')).Where(p => p.Length == 2))
            {
                manifest.deps[p[0].Trim()] = p[1].Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return manifest;
        }
    }
}
