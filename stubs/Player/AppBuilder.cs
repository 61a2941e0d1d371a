// Stand-in for Unity's build of the app and for the resource server's folder: each bundle is a zip of
// its folder under assets/, gzipped into the app's streaming assets; version.txt lists "name,md5".
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public static class AppBuilder
{
    public static readonly string[] Bundles = { "icons", "prefabs", "maps", "audios", "data", "effects", "numbers" };

    /// <summary>The app package (a folder with assets/ inside) built from the assets folder.</summary>
    public static void BuildApp(string assetsDir, string appDir)
    {
        WriteBundles(assetsDir, Path.Combine(appDir, "assets"));
    }

    /// <summary>Each bundle as name.unity3d and name.unity3d.gzip, with version.txt and version.txt.gzip, in one folder.</summary>
    private static void WriteBundles(string assetsDir, string streaming)
    {
        Directory.CreateDirectory(streaming);
        var version = new StringBuilder();
        foreach (string bundle in Bundles)
        {
            string name = bundle + ".unity3d";
            byte[] data = Zip(Path.Combine(assetsDir, bundle));
            File.WriteAllBytes(Path.Combine(streaming, name), data);
            File.WriteAllBytes(Path.Combine(streaming, name + ".gzip"), GZip(data));
            version.Append(name).Append(',').Append(Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant()).Append('\n');
        }
        File.WriteAllBytes(Path.Combine(streaming, "version.txt.gzip"), GZip(Encoding.UTF8.GetBytes(version.ToString())));
        File.WriteAllText(Path.Combine(streaming, "version.txt"), version.ToString());
    }

    /// <summary>The folder the resource server serves: PinTu/Android (version.txt and the .gzip bundles)
    /// beside the static files of assets/server.</summary>
    public static void BuildServer(string assetsDir, string serverDir)
    {
        WriteBundles(assetsDir, Path.Combine(serverDir, "PinTu", "Android"));
        Copy(Path.Combine(assetsDir, "server"), serverDir);
        BuildAssetBundles(assetsDir, Path.Combine(serverDir, "AssetBundles"));
    }

    /// <summary>Unity's AssetBundles output: each folder of assets/AssetBundles zipped to name.unity3d, the manifest
    /// bundle (folder AssetBundles) named after the output folder without an extension, as Unity names it.</summary>
    public static void BuildAssetBundles(string assetsDir, string outDir)
    {
        string from = Path.Combine(assetsDir, "AssetBundles");
        Directory.CreateDirectory(outDir);
        foreach (string folder in Directory.Exists(from) ? Directory.GetDirectories(from) : new string[0])
        {
            string name = Path.GetFileName(folder);
            File.WriteAllBytes(Path.Combine(outDir, name == "AssetBundles" ? name : name + ".unity3d"), Zip(folder));
        }
    }

    /// <summary>A zip of the folder's files, the same bytes for the same files.</summary>
    public static byte[] Zip(string folder)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
        {
            foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                ZipArchiveEntry entry = zip.CreateEntry(Path.GetRelativePath(folder, file).Replace('\\', '/'));
                entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                using (Stream to = entry.Open())
                {
                    to.Write(File.ReadAllBytes(file));
                }
            }
        }
        return stream.ToArray();
    }

    public static byte[] GZip(byte[] data)
    {
        var stream = new MemoryStream();
        using (var gzip = new GZipStream(stream, CompressionLevel.Optimal, true))
        {
            gzip.Write(data);
        }
        return stream.ToArray();
    }

    public static void Copy(string from, string to)
    {
        if (!Directory.Exists(from))
        {
            return;
        }
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target, true);
        }
    }
}
