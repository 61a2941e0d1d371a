// Stands in for Unity's prefab assets: builds an asset (template) hierarchy from the plain prefab
// text format that the views in assets/ are written in. One object per line, 2 spaces of indent per
// depth, the first line the root; after the name: component type names and settings
// (pos=, size=, scale=, active=0, sprite=, alpha=, value=, content=, text=... last).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private static readonly Dictionary<string, Type> componentTypes = new Dictionary<string, Type>();

        /// <summary>Builds the asset hierarchy; the root takes the asset's name, as a prefab's root does in Unity.</summary>
        internal static GameObject Build(string source, string assetName)
        {
            List<GameObject> path = new List<GameObject>();
            List<Action> afterBuild = new List<Action>();
            GameObject root = null;
            string[] lines = source.Replace("\r\n", "\n").Split('\n');
            for (int n = 0; n < lines.Length; n++)
            {
                string line = lines[n].TrimEnd('\r');
                string body = line.TrimStart(' ');
                if (body.Length == 0 || body.StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - body.Length) / 2;
                string where = assetName + ".prefab:" + (n + 1);
                if (root != null && depth == 0)
                {
                    Debug.LogError(where + ": a second root; it is put under the first");
                    depth = 1;
                }
                if (depth > path.Count)
                {
                    Debug.LogError(where + ": indented deeper than its parent");
                    depth = path.Count;
                }
                string text = null;
                int textAt = body.IndexOf(" text=", StringComparison.Ordinal);
                if (textAt >= 0)
                {
                    text = body.Substring(textAt + 6).Replace("\\n", "\n");
                    body = body.Substring(0, textAt);
                }
                string[] tokens = body.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                GameObject go = GameObject.CreateAsset(tokens[0]);
                go.AddComponent<RectTransform>();
                if (depth > 0)
                {
                    go.transform.SetParent(path[depth - 1].transform, false);
                }
                else
                {
                    root = go;
                }
                path.RemoveRange(depth, path.Count - depth);
                path.Add(go);

                List<string[]> settings = new List<string[]>();
                for (int i = 1; i < tokens.Length; i++)
                {
                    int eq = tokens[i].IndexOf('=');
                    if (eq >= 0)
                    {
                        settings.Add(new[] { tokens[i].Substring(0, eq), tokens[i].Substring(eq + 1) });
                        continue;
                    }
                    Type type = FindComponentType(tokens[i]);
                    if (type == null)
                    {
                        Debug.LogError(where + ": no component type " + tokens[i]);
                    }
                    else if (go.GetComponent(type) == null)
                    {
                        go.AddComponent(type);
                    }
                }
                if (text != null)
                {
                    settings.Add(new[] { "text", text });
                }
                foreach (string[] s in settings)
                {
                    try
                    {
                        Apply(go, s[0], s[1], afterBuild);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(where + ": " + s[0] + "=" + s[1] + ": " + e.Message);
                    }
                }
            }
            if (root == null)
            {
                Debug.LogError(assetName + ".prefab: no objects");
                return null;
            }
            root.name = assetName;
            foreach (Action a in afterBuild)
            {
                a();
            }
            return root;
        }

        private static void Apply(GameObject go, string key, string value, List<Action> afterBuild)
        {
            switch (key)
            {
                case "pos":
                    go.transform.localPosition = ParseVector(value, 0f);
                    break;
                case "size":
                    go.GetComponent<RectTransform>().sizeDelta = ParseVector(value, 0f);
                    break;
                case "scale":
                    go.transform.localScale = ParseVector(value, 1f);
                    break;
                case "active":
                    bool active = value != "0" && !value.Equals("false", StringComparison.OrdinalIgnoreCase);
                    afterBuild.Add(() => go.SetActive(active));
                    break;
                case "sprite":
                    Need<Image>(go, key).sprite = Sprite.Blank(value);
                    break;
                case "alpha":
                    Image image = Need<Image>(go, key);
                    Color c = image.color;
                    c.a = ParseFloat(value);
                    image.color = c;
                    break;
                case "value":
                    Need<Slider>(go, key).value = ParseFloat(value);
                    break;
                case "content":
                    ScrollRect scroll = Need<ScrollRect>(go, key);
                    afterBuild.Add(() =>
                    {
                        scroll.content = go.transform.Find(value) as RectTransform;
                        if (scroll.content == null)
                        {
                            Debug.LogError(go.name + ": content=" + value + " is not a child");
                        }
                    });
                    break;
                case "text":
                    Need<Text>(go, key).text = value;
                    break;
                default:
                    throw new FormatException("unknown setting");
            }
        }

        private static T Need<T>(GameObject go, string key) where T : Component
        {
            T c = go.GetComponent<T>();
            if (c == null)
            {
                throw new InvalidOperationException("needs a " + typeof(T).Name + " on " + go.name);
            }
            return c;
        }

        private static float ParseFloat(string s)
        {
            return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>x,y[,z]; a missing z is <paramref name="z"/>.</summary>
        private static Vector3 ParseVector(string s, float z)
        {
            string[] p = s.Split(',');
            if (p.Length < 2 || p.Length > 3)
            {
                throw new FormatException("expected x,y or x,y,z");
            }
            return new Vector3(ParseFloat(p[0]), ParseFloat(p[1]), p.Length > 2 ? ParseFloat(p[2]) : z);
        }

        /// <summary>A Component type by name: UnityEngine, then UnityEngine.UI, then any loaded assembly.</summary>
        private static Type FindComponentType(string typeName)
        {
            Type found;
            if (componentTypes.TryGetValue(typeName, out found))
            {
                return found;
            }
            Assembly own = typeof(PrefabLoader).Assembly;
            found = Usable(own.GetType("UnityEngine." + typeName)) ?? Usable(own.GetType("UnityEngine.UI." + typeName));
            if (found == null)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    found = Usable(asm.GetType(typeName));
                    if (found != null)
                    {
                        break;
                    }
                    try
                    {
                        foreach (Type t in asm.GetTypes())
                        {
                            if ((t.Name == typeName || t.FullName == typeName) && Usable(t) != null)
                            {
                                found = t;
                                break;
                            }
                        }
                    }
                    catch (ReflectionTypeLoadException)
                    {
                    }
                    if (found != null)
                    {
                        break;
                    }
                }
            }
            if (found != null)
            {
                componentTypes[typeName] = found;
            }
            return found;
        }

        private static Type Usable(Type t)
        {
            return t != null && !t.IsAbstract && typeof(Component).IsAssignableFrom(t) ? t : null;
        }
    }
}
