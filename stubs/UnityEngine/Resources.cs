// Stand-in for Unity's Resources folder and its scene and prefab files, read from plain layout files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Any file that is neither .xml nor .layout gives an empty instance of the requested type,
        /// not the file's contents, unlike Unity, which loads the asset. A GameObject or abstract
        /// request gets a bare Object there, so Load&lt;GameObject&gt; returns null.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.Name;
            Object asset;
            if (assets.TryGetValue(key, out asset)) return asset;
            string dir = Path.Combine(folder, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path), file = null;
            if (Directory.Exists(dir))
                foreach (string f in Directory.GetFiles(dir))
                    if (Path.GetFileNameWithoutExtension(f) == name) { file = f; break; }
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            // An .xml file becomes a TextAsset whatever type is asked for; the non-generic
            // overload returns it even for another type, while Unity's typed Load gives null.
            if (ext == ".xml") asset = new TextAsset { text = File.ReadAllText(file) };
            else if (ext == ".layout") asset = Layout.Load(File.ReadAllLines(file), false)[0];
            else asset = (Object)Activator.CreateInstance(type.IsAbstract || type == typeof(GameObject) ? typeof(Object) : type, true);
            asset.name = name;
            assets[key] = asset;
            return asset;
        }
    }

    /// <summary>
    /// Reads the plain layout format of scenes and prefabs: one object a line, two spaces of indent a level,
    /// `Name: Component Component(field=value ...) | tag=T layer=N inactive pos=x,y,z rot=x,y,z scale=x,y,z`.
    /// </summary>
    public static class Layout
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static List<GameObject> Load(string[] lines, bool inScene)
        {
            var roots = new List<GameObject>();
            var stack = new List<GameObject>();
            var fields = new List<KeyValuePair<Component, string>>();
            foreach (string raw in lines)
            {
                if (raw.Trim().Length == 0 || raw.TrimStart().StartsWith("#")) continue;
                int depth = (raw.Length - raw.TrimStart(' ').Length) / 2;
                string line = raw.Trim(), attrs = "";
                int bar = line.IndexOf(" | ", StringComparison.Ordinal);
                if (bar >= 0) { attrs = line.Substring(bar + 3); line = line.Substring(0, bar); }
                int colon = line.IndexOf(':');
                var go = new GameObject(colon < 0 ? line : line.Substring(0, colon).Trim(), inScene);
                if (colon >= 0) AddComponents(go, line.Substring(colon + 1), fields);
                ApplyAttributes(go, attrs);
                if (depth > stack.Count) throw new FormatException("Layout indent jumps at: " + raw);
                stack.RemoveRange(depth, stack.Count - depth);
                if (depth == 0) roots.Add(go);
                else go.transform.SetParentRaw(stack[depth - 1].transform);
                stack.Add(go);
            }
            foreach (var f in fields) SetField(f.Key, f.Value, roots);
            return roots;
        }

        static void AddComponents(GameObject go, string text, List<KeyValuePair<Component, string>> fields)
        {
            int i = 0;
            while (i < text.Length)
            {
                while (i < text.Length && text[i] == ' ') i++;
                int start = i;
                while (i < text.Length && text[i] != ' ' && text[i] != '(') i++;
                if (i == start) break;
                string typeName = text.Substring(start, i - start), args = null;
                if (i < text.Length && text[i] == '(')
                {
                    int close = i + 1;
                    bool quoted = false;
                    while (close < text.Length && (quoted || text[close] != ')')) { if (text[close] == '"') quoted = !quoted; close++; }
                    args = text.Substring(i + 1, close - i - 1);
                    i = close + 1;
                }
                Type type = FindType(typeName);
                var c = (Component)Activator.CreateInstance(type, true);
                go.Attach(c);
                if (args != null) foreach (string a in Split(args)) fields.Add(new KeyValuePair<Component, string>(c, a));
            }
        }

        static List<string> Split(string args)
        {
            var list = new List<string>();
            int start = 0;
            bool quoted = false;
            for (int i = 0; i <= args.Length; i++)
            {
                if (i < args.Length && args[i] == '"') quoted = !quoted;
                if (i == args.Length || (args[i] == ' ' && !quoted))
                {
                    if (i > start) list.Add(args.Substring(start, i - start));
                    start = i + 1;
                }
            }
            return list;
        }

        static void ApplyAttributes(GameObject go, string attrs)
        {
            foreach (string a in Split(attrs))
            {
                int eq = a.IndexOf('=');
                string key = eq < 0 ? a : a.Substring(0, eq), value = eq < 0 ? "" : a.Substring(eq + 1);
                if (key == "tag") go.tag = value;
                else if (key == "layer") go.layer = int.Parse(value, CultureInfo.InvariantCulture);
                else if (key == "inactive") go.activeFlag = false;
                else if (key == "pos") go.transform.localPosition = (Vector3)Parse(typeof(Vector3), value, null);
                else if (key == "rot") go.transform.localEulerAngles = (Vector3)Parse(typeof(Vector3), value, null);
                else if (key == "scale") go.transform.localScale = (Vector3)Parse(typeof(Vector3), value, null);
                else throw new FormatException("Unknown layout attribute: " + a);
            }
        }

        static Type FindType(string name)
        {
            Type t;
            if (types.TryGetValue(name, out t)) return t;
            try { Assembly.Load("Assembly-CSharp"); } catch (FileNotFoundException) { }
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type found = asm.GetType(name) ?? asm.GetType("UnityEngine." + name);
                if (found != null && typeof(Component).IsAssignableFrom(found)) t = found;
            }
            if (t == null) throw new FormatException("Unknown component in layout: " + name);
            types[name] = t;
            return t;
        }

        static void SetField(Component c, string assignment, List<GameObject> roots)
        {
            int eq = assignment.IndexOf('=');
            string name = assignment.Substring(0, eq), value = assignment.Substring(eq + 1).Trim('"');
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, all | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(c, Parse(f.FieldType, value, roots)); return; }
                PropertyInfo p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(c, Parse(p.PropertyType, value, roots)); return; }
            }
            throw new FormatException("No field " + name + " on " + c.GetType().Name);
        }

        static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        static object Parse(Type type, string value, List<GameObject> roots)
        {
            string[] parts = value.Split(',');
            if (type == typeof(string)) return value;
            if (type == typeof(bool)) return bool.Parse(value);
            if (type.IsEnum) return Enum.Parse(type, value);
            if (type == typeof(Vector3)) return new Vector3(F(parts[0]), F(parts[1]), F(parts[2]));
            if (type.IsArray)
            {
                var arr = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (int i = 0; i < parts.Length; i++) arr.SetValue(Parse(type.GetElementType(), parts[i], roots), i);
                return arr;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (value.StartsWith("res:")) return Resources.Load(value.Substring(4), type);
                GameObject go = FindPath(roots, value);
                if (go == null) throw new FormatException("No object at layout path " + value);
                return type == typeof(GameObject) ? go : (object)go.GetComponent(type);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static GameObject FindPath(List<GameObject> roots, string path)
        {
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            Transform t = null;
            foreach (GameObject r in roots)
                if (r.name == first && t == null) t = slash < 0 ? r.transform : r.transform.Find(path.Substring(slash + 1));
            if (t == null) t = roots[0].transform.Find(path);
            return t == null ? null : t.gameObject;
        }
    }
}
