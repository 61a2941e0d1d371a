// Stands in for Unity's prefab assets: builds an asset hierarchy from the plain prefab text format (README, Assets).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Build(string source, string assetName)
        {
            List<GameObject> path = new List<GameObject>();
            List<Action> after = new List<Action>();
            foreach (string line in source.Split('\n').Select(l => l.TrimEnd('\r')))
            {
                string body = line.TrimStart(' ');
                if (body.Length == 0 || body[0] == '#')
                {
                    continue;
                }
                int depth = (line.Length - body.Length) / 2;
                int textAt = body.IndexOf(" text=", StringComparison.Ordinal);
                string[] tokens = (textAt < 0 ? body : body.Substring(0, textAt)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                GameObject go = GameObject.CreateAsset(tokens[0]);
                // Every object gets a RectTransform, even one with no UI components. In Unity,
                // only UI objects carry a RectTransform and the rest have a plain Transform.
                go.AddComponent<RectTransform>();
                if (depth > 0)
                {
                    go.transform.SetParent(path[depth - 1].transform, false);
                }
                path.RemoveRange(depth, path.Count - depth);
                path.Add(go);
                foreach (string type in tokens.Skip(1).Where(t => !t.Contains('=')))
                {
                    go.AddComponent(FindType(type));
                }
                foreach (string[] kv in tokens.Skip(1).Select(t => t.Split('=', 2)).Where(kv => kv.Length == 2))
                {
                    Apply(go, kv[0], kv[1], after);
                }
                if (textAt >= 0)
                {
                    go.GetComponent<Text>().text = body.Substring(textAt + 6).Replace("\\n", "\n");
                }
            }
            path[0].name = assetName;
            after.ForEach(a => a());
            return path[0];
        }

        private static void Apply(GameObject go, string key, string value, List<Action> after)
        {
            switch (key)
            {
                case "pos":
                    go.transform.localPosition = Vector(value, 0);
                    break;
                case "size":
                    ((RectTransform)go.transform).sizeDelta = Vector(value, 0);
                    break;
                case "scale":
                    go.transform.localScale = Vector(value, 1);
                    break;
                case "active":
                    after.Add(() => go.SetActive(value != "0"));
                    break;
                case "sprite":
                    // The sprite is a new Sprite that carries only the given name, with no texture
                    // or rect behind it. In Unity, a prefab's sprite refers to a loaded texture
                    // asset.
                    go.GetComponent<Image>().sprite = new Sprite { name = value };
                    break;
                case "alpha":
                    Image image = go.GetComponent<Image>();
                    image.color = new Color(image.color.r, image.color.g, image.color.b, Float(value));
                    break;
                case "value":
                    go.GetComponent<Slider>().value = Float(value);
                    break;
                case "content":
                    ScrollRect scroll = go.GetComponent<ScrollRect>();
                    after.Add(() => scroll.content = (RectTransform)go.transform.Find(value));
                    break;
            }
        }

        private static float Float(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        private static Vector3 Vector(string s, float z)
        {
            string[] p = s.Split(',');
            return new Vector3(Float(p[0]), Float(p[1]), p.Length > 2 ? Float(p[2]) : z);
        }

        // A Component type by name, from the stand-ins or an assembly built on them.
        private static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out Type type))
            {
                string own = typeof(Component).Assembly.GetName().Name;
                types[name] = type = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => a.GetName().Name == own || a.GetReferencedAssemblies().Any(r => r.Name == own))
                    .SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            }
            return type;
        }
    }
}
