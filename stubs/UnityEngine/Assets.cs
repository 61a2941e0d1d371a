// Stands in for Unity's asset types: TextAsset, Texture2D (pixels decoded from PNG by the NuGet
// package StbImageSharp; row 0 is the bottom, as in Unity), Sprite, AudioClip (length read from a WAV
// header) and AudioSource (plays in game time, no audio device). AssetFiles turns a file of an asset
// folder, a bundle or Resources into the asset a loader asks for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] data;

        internal TextAsset(byte[] bytes, string assetName)
        {
            data = bytes;
            name = assetName;
        }

        public string text
        {
            get { return AssetFiles.DecodeText(data); }
        }

        public byte[] bytes
        {
            get { return data; }
        }
    }

    public class Texture2D : Object
    {
        private readonly int w;
        private readonly int h;
        private readonly Color[] pixels;
        /// <summary>True while SetPixel changes wait for Apply (there is no GPU copy to upload them to).</summary>
        internal bool pendingChanges;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = Color.white;
            }
        }

        public int width
        {
            get { return w; }
        }

        public int height
        {
            get { return h; }
        }

        /// <summary>Coordinates outside the texture repeat it, as Unity's default wrap mode does.</summary>
        public Color GetPixel(int x, int y)
        {
            if (w == 0 || h == 0)
            {
                return Color.clear;
            }
            return pixels[Repeat(y, h) * w + Repeat(x, w)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h)
            {
                return;
            }
            pixels[y * w + x] = color;
            pendingChanges = true;
        }

        public void Apply()
        {
            pendingChanges = false;
        }

        private static int Repeat(int v, int n)
        {
            return ((v % n) + n) % n;
        }

        /// <summary>Decodes a PNG (or JPEG); stb gives rows top-down, Unity counts row 0 at the bottom.</summary>
        internal static Texture2D Decode(byte[] data, string assetName)
        {
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            Texture2D tex = new Texture2D(image.Width, image.Height);
            tex.name = assetName;
            byte[] d = image.Data;
            for (int y = 0; y < image.Height; y++)
            {
                int src = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++, src += 4)
                {
                    tex.pixels[y * image.Width + x] = new Color(d[src] / 255f, d[src + 1] / 255f, d[src + 2] / 255f, d[src + 3] / 255f);
                }
            }
            return tex;
        }
    }

    public class Sprite : Object
    {
        private Texture2D tex;
        private Rect area;

        public Texture2D texture
        {
            get { return tex; }
        }

        public Rect rect
        {
            get { return area; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite.tex = texture;
            sprite.area = rect;
            return sprite;
        }

        /// <summary>A named sprite without a texture, for a prefab's `sprite=Name` (placeholder art).</summary>
        internal static Sprite Blank(string spriteName)
        {
            Sprite sprite = new Sprite();
            sprite.name = spriteName;
            return sprite;
        }

        internal static Sprite FromTexture(Texture2D texture)
        {
            Sprite sprite = Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = texture.name;
            return sprite;
        }
    }

    public class AudioClip : Object
    {
        private float seconds;

        /// <summary>The clip's length in seconds.</summary>
        public float length
        {
            get { return seconds; }
        }

        /// <summary>Reads the length from a RIFF/WAVE header: the data chunk's size over the format's byte rate.</summary>
        internal static AudioClip FromWav(byte[] data, string assetName)
        {
            AudioClip clip = new AudioClip();
            clip.name = assetName;
            if (data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
            {
                Debug.LogWarning("AudioClip " + assetName + ": not a WAV file");
                return clip;
            }
            int byteRate = 0;
            long dataSize = -1;
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                long size = BitConverter.ToUInt32(data, pos + 4);
                if (id == "fmt " && pos + 20 <= data.Length)
                {
                    byteRate = BitConverter.ToInt32(data, pos + 16);
                }
                else if (id == "data")
                {
                    dataSize = Math.Min(size, data.Length - pos - 8);
                    break;
                }
                pos += 8 + (int)size + (int)(size & 1);
            }
            if (byteRate > 0 && dataSize >= 0)
            {
                clip.seconds = (float)((double)dataSize / byteRate);
            }
            else
            {
                Debug.LogWarning("AudioClip " + assetName + ": WAV header without format or data");
            }
            return clip;
        }
    }

    /// <summary>Plays nothing audible: a playing clip counts as playing until its length has passed in game time (for ever when looping).</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float volume = 1f;
        private bool playing;
        private AudioClip playingClip;
        private float startTime;

        public bool isPlaying
        {
            get
            {
                if (playing && (playingClip == null || !isActiveAndEnabled || (!loop && Time.time - startTime >= playingClip.length - 1e-4f)))
                {
                    playing = false;
                }
                return playing;
            }
        }

        public void Play()
        {
            if (clip == null)
            {
                playing = false;
                return;
            }
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            playingClip = clip;
            startTime = Time.time;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }

    /// <summary>Makes assets from asset files (bundle entries, Resources files), picking by extension and asked type.</summary>
    internal static class AssetFiles
    {
        internal const string ManifestName = "AssetBundleManifest";

        /// <summary>Asset name of a file: its name without the folder and the last extension.</summary>
        internal static string AssetName(string fileName)
        {
            return Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>The asset types a file gives, the main one first.</summary>
        internal static Type[] TypesFor(string fileName)
        {
            if (string.Equals(AssetName(fileName), ManifestName, StringComparison.OrdinalIgnoreCase))
            {
                return new[] { typeof(AssetBundleManifest), typeof(TextAsset) };
            }
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".prefab":
                    return new[] { typeof(GameObject) };
                case ".png":
                case ".jpg":
                case ".jpeg":
                    return new[] { typeof(Texture2D), typeof(Sprite) };
                case ".txt":
                case ".json":
                case ".bytes":
                case ".xml":
                case ".csv":
                    return new[] { typeof(TextAsset) };
                case ".wav":
                    return new[] { typeof(AudioClip) };
                default:
                    return new Type[0];
            }
        }

        /// <summary>The type of asset to make from the file for a request of <paramref name="wanted"/>, or null if the file gives none.</summary>
        internal static Type Pick(string fileName, Type wanted)
        {
            foreach (Type t in TypesFor(fileName))
            {
                if (wanted.IsAssignableFrom(t))
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Makes the asset of type <paramref name="kind"/> (from Pick) out of a file. <paramref name="cache"/> keeps
        /// what a bundle or Resources made, so asking twice gives the same object and a Sprite shares its Texture2D.
        /// </summary>
        internal static Object Make(string fileName, Type kind, Func<byte[]> read, Dictionary<string, Object> cache)
        {
            string key = fileName.ToLowerInvariant() + "|" + kind.Name;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null)
            {
                return asset;
            }
            string assetName = AssetName(fileName);
            if (kind == typeof(Sprite))
            {
                asset = Sprite.FromTexture((Texture2D)Make(fileName, typeof(Texture2D), read, cache));
            }
            else if (kind == typeof(Texture2D))
            {
                asset = Texture2D.Decode(read(), assetName);
            }
            else if (kind == typeof(GameObject))
            {
                asset = PrefabLoader.Build(DecodeText(read()), assetName);
            }
            else if (kind == typeof(TextAsset))
            {
                asset = new TextAsset(read(), assetName);
            }
            else if (kind == typeof(AudioClip))
            {
                asset = AudioClip.FromWav(read(), assetName);
            }
            else if (kind == typeof(AssetBundleManifest))
            {
                asset = AssetBundleManifest.Parse(DecodeText(read()));
            }
            cache[key] = asset;
            return asset;
        }

        /// <summary>UTF-8 text without a byte-order mark.</summary>
        internal static string DecodeText(byte[] data)
        {
            if (data == null)
            {
                return "";
            }
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        /// <summary>The path of the file named <paramref name="fileName"/> in <paramref name="dir"/> regardless of case (an exact match first), or null.</summary>
        internal static string FindIgnoreCase(string dir, string fileName)
        {
            string exact = Path.Combine(dir, fileName);
            if (File.Exists(exact))
            {
                return exact;
            }
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.EnumerateFiles(dir))
            {
                if (string.Equals(Path.GetFileName(file), fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }
    }
}
