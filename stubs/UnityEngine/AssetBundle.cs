// Stands in for UnityEngine.AssetBundle and AssetBundleManifest. A bundle file is a zip of its
// asset files (read with System.IO.Compression); LoadAsset finds an entry by name with or without
// its extension, regardless of case. The manifest is a text entry "AssetBundleManifest" with one
// line per bundle: `name: dep1 dep2`.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private byte[] data;
        private readonly List<string> entries = new List<string>();
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>Null (with Unity's error) for a missing file or one that is not a bundle; the file name matches regardless of case.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string dir = Path.GetDirectoryName(path);
            string found = AssetFiles.FindIgnoreCase(string.IsNullOrEmpty(dir) ? "." : dir, Path.GetFileName(path));
            if (found == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return FromBytes(File.ReadAllBytes(found), Path.GetFileName(found));
        }

        /// <summary>A bundle from downloaded bytes (WWW.assetBundle, DownloadHandlerAssetBundle).</summary>
        internal static AssetBundle FromBytes(byte[] bytes, string bundleName)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = bundleName;
            bundle.data = bytes;
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry e in zip.Entries)
                    {
                        if (e.Name.Length > 0)
                        {
                            bundle.entries.Add(e.FullName);
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + bundleName + "'.");
                return null;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (data == null)
            {
                Debug.LogError("AssetBundle " + this.name + " was unloaded; cannot load " + name);
                return null;
            }
            string wanted = name.Replace('\\', '/');
            foreach (bool byFullName in new[] { true, false })
            {
                foreach (string entry in entries)
                {
                    if (!Matches(entry, wanted, byFullName))
                    {
                        continue;
                    }
                    Type kind = AssetFiles.Pick(entry, typeof(T));
                    if (kind != null)
                    {
                        string entryName = entry;
                        return AssetFiles.Make(entryName, kind, () => Read(entryName), loaded) as T;
                    }
                }
            }
            return null;
        }

        /// <summary>Releases the bundle's data; with true also destroys the assets loaded from it.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            data = null;
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                {
                    if (asset != null)
                    {
                        Destroy(asset);
                    }
                }
            }
            loaded.Clear();
        }

        /// <summary>An entry matches by its path or file name (byFullName), else by either without the extension.</summary>
        private static bool Matches(string entry, string wanted, bool byFullName)
        {
            string file = Path.GetFileName(entry);
            if (byFullName)
            {
                return string.Equals(entry, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(file, wanted, StringComparison.OrdinalIgnoreCase);
            }
            string dir = Path.GetDirectoryName(entry).Replace('\\', '/');
            string bare = Path.GetFileNameWithoutExtension(entry);
            return string.Equals(bare, wanted, StringComparison.OrdinalIgnoreCase)
                || string.Equals(dir.Length > 0 ? dir + "/" + bare : bare, wanted, StringComparison.OrdinalIgnoreCase);
        }

        private byte[] Read(string entryName)
        {
            using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            using (Stream s = zip.GetEntry(entryName).Open())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, string[]> direct = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>All the bundles <paramref name="assetBundleName"/> needs, directly or through others.</summary>
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> all = new List<string>();
            Collect(assetBundleName, all);
            all.RemoveAll(n => string.Equals(n, assetBundleName, StringComparison.OrdinalIgnoreCase));
            return all.ToArray();
        }

        private void Collect(string bundle, List<string> all)
        {
            string[] deps;
            if (!direct.TryGetValue(bundle, out deps))
            {
                return;
            }
            foreach (string d in deps)
            {
                if (!all.Exists(n => string.Equals(n, d, StringComparison.OrdinalIgnoreCase)))
                {
                    all.Add(d);
                    Collect(d, all);
                }
            }
        }

        internal static AssetBundleManifest Parse(string text)
        {
            AssetBundleManifest manifest = new AssetBundleManifest();
            manifest.name = AssetFiles.ManifestName;
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                int colon = line.IndexOf(':');
                if (line.Length == 0 || line.StartsWith("#") || colon <= 0)
                {
                    continue;
                }
                manifest.direct[line.Substring(0, colon).Trim()] =
                    line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return manifest;
        }
    }
}
