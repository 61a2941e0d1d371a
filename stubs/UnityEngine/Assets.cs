// Stands in for Unity's asset types (TextAsset, Texture2D, Sprite, AudioClip, AudioSource) and makes them from asset files.
using System;
using System.IO;
using System.Text;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's text, texture, sprite and audio asset types as plain objects, and builds
    /// each from a file's bytes when the asked type matches the file's extension.
    /// </summary>
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Texture2D : Object
    {
        private readonly Color[] pixels;
        // There is no GPU copy to upload to: Apply only marks that SetPixel's changes were taken.
        internal bool applied;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        /// <summary>
        /// Coordinates outside the texture throw an index error in this stub, whereas Unity clamps
        /// or repeats them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
            applied = false;
        }

        public void Apply() => applied = true;

        // stb gives rows top-down; Unity counts row 0 at the bottom.
        internal static Texture2D Decode(byte[] data, string name)
        {
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            Texture2D tex = new Texture2D(image.Width, image.Height) { name = name };
            for (int i = 0; i < tex.pixels.Length; i++)
            {
                int src = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                tex.pixels[i] = new Color(image.Data[src] / 255f, image.Data[src + 1] / 255f, image.Data[src + 2] / 255f, image.Data[src + 3] / 255f);
            }
            return tex;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored in this stub, whereas Unity stores it on the sprite and
        /// uses it as the sprite's origin.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        // A WAV's length: the data chunk's size over the byte rate of the "fmt " chunk at offset 12.
        internal static AudioClip FromWav(byte[] d, string name)
        {
            int pos = 12;
            while (Encoding.ASCII.GetString(d, pos, 4) != "data")
            {
                pos += 8 + BitConverter.ToInt32(d, pos + 4);
            }
            return new AudioClip { name = name, length = BitConverter.ToInt32(d, pos + 4) / (float)BitConverter.ToInt32(d, 28) };
        }
    }

    // Plays nothing audible: a clip plays for its length in game time, for ever when looping.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        private bool playing;
        private float end;

        public bool isPlaying => playing && isActiveAndEnabled && (loop || Time.time < end - 1e-4f);

        public void Play()
        {
            playing = clip;
            end = playing ? Time.time + clip.length : 0;
        }

        public void Stop() => playing = false;
    }

    internal static class AssetFiles
    {
        internal static string Text(byte[] data) => data == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF');

        // The asset of type want that the file gives, or null.
        internal static Object Make(string file, Type want, Func<byte[]> read)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            bool image = ext == ".png" || ext == ".jpg";
            if (want == typeof(GameObject) && ext == ".prefab")
            {
                return PrefabLoader.Build(Text(read()), name);
            }
            if (want == typeof(TextAsset) && (ext == ".txt" || ext == ".json" || ext == ".bytes"))
            {
                return new TextAsset { name = name, text = Text(read()) };
            }
            if (want == typeof(Texture2D) && image)
            {
                return Texture2D.Decode(read(), name);
            }
            if (want == typeof(Sprite) && image)
            {
                Texture2D tex = Texture2D.Decode(read(), name);
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
                sprite.name = name;
                return sprite;
            }
            if (want == typeof(AudioClip) && ext == ".wav")
            {
                return AudioClip.FromWav(read(), name);
            }
            if (want == typeof(AssetBundleManifest) && name == "AssetBundleManifest")
            {
                return AssetBundleManifest.Parse(Text(read()));
            }
            return null;
        }
    }
}
