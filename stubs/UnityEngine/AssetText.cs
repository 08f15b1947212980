// Stand-in for Unity's serialized assets (the engine cannot run here): reads the plain text asset format
// of bundles and Resources files (prefab, controller, clip, material, mesh, texture; described in
// the README). Assets are built on first lookup; a prefab becomes asset GameObjects outside
// the scene, with components found by simple type name and their members set by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Parses a line-based text format into assets on demand, in place of Unity's serialized asset
    /// files. Parse only splits the text into named entries. Get or First builds an entry the first
    /// time it is asked for and keeps the result, so two lookups of one name give the same object.
    /// Building may look up other entries, images beside the file or Resources, and a chain of
    /// lookups that leads back to an entry still being built throws.
    /// </summary>
    internal sealed class AssetFile
    {
        sealed class Line
        {
            public int no;
            public List<string> tokens;
        }

        sealed class Entry
        {
            public string kind, name;
            public List<Line> lines = new List<Line>();
            public Object asset;
            public bool building;
        }

        static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>
        {
            { "prefab", typeof(GameObject) }, { "controller", typeof(RuntimeAnimatorController) }, { "clip", typeof(AnimationClip) },
            { "material", typeof(Material) }, { "mesh", typeof(Mesh) }, { "texture", typeof(Texture2D) }
        };

        // Short keys of the built-in components ("Type.key" -> member), checked up the type's bases.
        static readonly Dictionary<string, string> aliases = new Dictionary<string, string>
        {
            { "Camera.fov", "fieldOfView" }, { "Animator.controller", "runtimeAnimatorController" }, { "Animator.root", "applyRootMotion" },
            { "ParticleSystem.play", "playOnAwake" }, { "Renderer.mesh", "sharedMesh" }, { "Renderer.material", "sharedMaterial" },
            { "SkinnedMeshRenderer.root", "rootBone" }, { "RectTransform.size", "sizeDelta" }, { "Text.size", "fontSize" }
        };

        static Dictionary<string, Type> componentTypes;

        internal readonly string path;
        readonly string folder;
        readonly List<Entry> entries = new List<Entry>();
        readonly Dictionary<string, Texture2D> images = new Dictionary<string, Texture2D>();

        AssetFile(string path)
        {
            this.path = path;
            folder = Path.GetDirectoryName(Path.GetFullPath(path));
        }

        internal static AssetFile Read(string path) => Parse(path, File.ReadAllBytes(path));

        // Splits the file into assets: a line starting with a kind keyword begins one.
        internal static AssetFile Parse(string path, byte[] data)
        {
            AssetFile file = new AssetFile(path);
            string[] lines = Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Split('\n');
            Entry entry = null;
            for (int i = 0; i < lines.Length; i++)
            {
                Line line = new Line { no = i + 1, tokens = file.Tokenize(lines[i].TrimEnd('\r'), i + 1) };
                if (line.tokens.Count == 0) continue;
                if (kinds.ContainsKey(line.tokens[0]))
                {
                    if (line.tokens.Count < 2) throw file.Error(line.no, "a " + line.tokens[0] + " needs a name");
                    entry = new Entry { kind = line.tokens[0], name = line.tokens[1] };
                    line.tokens.RemoveRange(0, 2);
                    file.entries.Add(entry);
                }
                else if (entry == null) throw file.Error(line.no, "a line before the first asset header");
                entry.lines.Add(line);
            }
            return file;
        }

        Exception Error(int line, string message) => new InvalidDataException(path + ":" + line + ": " + message);

        // Whitespace-separated; "..." groups (with \" \\ \n escapes); a token starting with # ends the line.
        List<string> Tokenize(string text, int no)
        {
            List<string> tokens = new List<string>();
            StringBuilder sb = new StringBuilder();
            bool inToken = false, quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '\\' && i + 1 < text.Length) sb.Append(text[++i] == 'n' ? '\n' : text[i]);
                    else if (c == '"') quoted = false;
                    else sb.Append(c);
                }
                else if (c == ' ' || c == '\t')
                {
                    if (inToken) tokens.Add(sb.ToString());
                    sb.Clear();
                    inToken = false;
                }
                else if (c == '#' && !inToken) break;
                else
                {
                    quoted = c == '"';
                    if (!quoted) sb.Append(c);
                    inToken = true;
                }
            }
            if (quoted) throw Error(no, "unterminated quote");
            if (inToken) tokens.Add(sb.ToString());
            return tokens;
        }

        // The asset of a fitting kind with that name, built on first use.
        internal Object Get(string name, Type type)
        {
            Entry entry = entries.Find(e => e.name == name && type.IsAssignableFrom(kinds[e.kind]));
            return entry != null ? Build(entry) : null;
        }

        internal Object First(Type type)
        {
            Entry entry = entries.Find(e => type.IsAssignableFrom(kinds[e.kind]));
            return entry != null ? Build(entry) : null;
        }

        Object Build(Entry entry)
        {
            if (entry.asset != null) return entry.asset;
            if (entry.building) throw Error(entry.lines[0].no, entry.kind + " " + entry.name + " refers to itself");
            entry.building = true;
            try
            {
                entry.asset = entry.kind == "prefab" ? BuildPrefab(entry) : entry.kind == "controller" ? BuildController(entry) : BuildSimple(entry);
            }
            finally
            {
                entry.building = false;
            }
            return entry.asset;
        }

        // clip, material, mesh, texture: key=value tokens on the header line and the lines below it.
        Object BuildSimple(Entry entry)
        {
            AnimationClip clip = entry.kind == "clip" ? new AnimationClip { name = entry.name } : null;
            Material material = entry.kind == "material" ? new Material(entry.name) : null;
            List<Vector3> vertices = new List<Vector3>();
            foreach (Line line in entry.lines)
            {
                foreach (string token in line.tokens)
                {
                    int eq = token.IndexOf('=');
                    if (eq <= 0) throw Error(line.no, "expected key=value, found '" + token + "'");
                    string key = token.Substring(0, eq), value = token.Substring(eq + 1);
                    switch (entry.kind + "." + key)
                    {
                        case "clip.length": clip.clipLength = (float)Convert(value, typeof(float), line.no, null); break;
                        case "clip.loop": clip.looping = (bool)Convert(value, typeof(bool), line.no, null); break;
                        case "clip.root": clip.rootSpeed = (float)Convert(value, typeof(float), line.no, null); break;
                        case "mesh.count": vertices.AddRange(new Vector3[(int)Convert(value, typeof(int), line.no, null)]); break;
                        case "mesh.v": vertices.AddRange((Vector3[])Convert(value, typeof(Vector3[]), line.no, null)); break;
                        default:
                            if (material == null) throw Error(line.no, "unknown key '" + key + "' for a " + entry.kind);
                            if (value.StartsWith("tex:")) material.SetTexture(key, (Texture)ResolveAsset(value.Substring(4), typeof(Texture), line.no));
                            else material.SetFloat(key, (float)Convert(value, typeof(float), line.no, null));
                            break;
                    }
                }
            }
            if (clip != null) return clip;
            if (material != null) return material;
            if (entry.kind == "mesh")
            {
                // Every normal points along +y. The only data a mesh gets are vertices: zero
                // vectors from count=N, or listed ones from v, as in v=0,0,0;1,0,0 for two
                // vertices. Unlike a Unity mesh, its normals do not come from imported data.
                Vector3[] normals = new Vector3[vertices.Count];
                for (int i = 0; i < normals.Length; i++) normals[i] = new Vector3(0f, 1f, 0f);
                return new Mesh { name = entry.name, vertices = vertices.ToArray(), normals = normals };
            }
            // A texture entry accepts no keys, because only a material takes keys outside the
            // cases above. It always yields a 2×2 texture with every entry of pixels set to 255,
            // unlike an imported Unity texture, which carries its image's size and pixels.
            Texture2D texture = new Texture2D(2, 2) { name = entry.name };
            for (int i = 0; i < texture.pixels.Length; i++) texture.pixels[i] = 255;
            return texture;
        }

        // Lines: layer <layerName> <state>=<clip>[><nextState>] ...
        Object BuildController(Entry entry)
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = entry.name };
            foreach (Line line in entry.lines)
            {
                if (line.tokens.Count == 0) continue;
                if (line.tokens[0] != "layer" || line.tokens.Count < 3) throw Error(line.no, "expected: layer <name> <state>=<clip>...");
                RuntimeAnimatorController.Layer layer = new RuntimeAnimatorController.Layer { name = line.tokens[1] };
                for (int i = 2; i < line.tokens.Count; i++)
                {
                    string token = line.tokens[i];
                    int eq = token.IndexOf('='), gt = token.IndexOf('>');
                    if (eq <= 0) throw Error(line.no, "expected <state>=<clip>, found '" + token + "'");
                    string clipName = gt > eq ? token.Substring(eq + 1, gt - eq - 1) : token.Substring(eq + 1);
                    layer.states.Add(new RuntimeAnimatorController.State
                    {
                        name = token.Substring(0, eq),
                        clip = clipName == "none" || clipName == "" ? null : (AnimationClip)ResolveAsset(clipName, typeof(AnimationClip), line.no),
                        next = gt > eq ? token.Substring(gt + 1) : null
                    });
                }
                foreach (RuntimeAnimatorController.State state in layer.states)
                    if (state.next != null && layer.Find(state.next) == null) throw Error(line.no, "no state '" + state.next + "' in layer " + layer.name);
                controller.layers.Add(layer);
            }
            return controller;
        }

        // Lines: <path> [object keys] [Component [key=value...]]...; member values are set once the
        // whole hierarchy exists, so they may name any object of the prefab.
        Object BuildPrefab(Entry entry)
        {
            GameObject root = GameObject.CreateAsset(entry.name);
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject> { { entry.name, root } };
            List<Action> values = new List<Action>();
            foreach (Line line in entry.lines)
            {
                if (line.tokens.Count == 0) continue;
                string objectPath = line.tokens[0];
                if (objectPath != entry.name && !objectPath.StartsWith(entry.name + "/"))
                    throw Error(line.no, "the path '" + objectPath + "' does not start with the prefab name " + entry.name);
                GameObject go = GetObject(objects, objectPath);
                int i = 1;
                for (; i < line.tokens.Count && line.tokens[i].Contains("="); i++)
                {
                    string key = line.tokens[i].Substring(0, line.tokens[i].IndexOf('='));
                    SetObjectKey(go, key, line.tokens[i].Substring(key.Length + 1), line.no);
                }
                Component component = null;
                for (; i < line.tokens.Count; i++)
                {
                    string token = line.tokens[i];
                    int eq = token.IndexOf('=');
                    if (eq < 0)
                    {
                        Type type = ComponentType(token);
                        if (type == null) throw Error(line.no, "unknown component '" + token + "'");
                        component = go.AddComponent(type);
                        continue;
                    }
                    Component target = component;
                    string key = token.Substring(0, eq), value = token.Substring(eq + 1);
                    int no = line.no;
                    values.Add(() => SetMember(target, key, value, no, root));
                }
            }
            foreach (Action set in values) set();
            return root;
        }

        static GameObject GetObject(Dictionary<string, GameObject> objects, string objectPath)
        {
            if (objects.TryGetValue(objectPath, out GameObject go)) return go;
            int slash = objectPath.LastIndexOf('/');
            GameObject parent = GetObject(objects, objectPath.Substring(0, slash));
            go = GameObject.CreateAsset(objectPath.Substring(slash + 1));
            go.transform.SetParent(parent.transform, false);
            return objects[objectPath] = go;
        }

        void SetObjectKey(GameObject go, string key, string value, int no)
        {
            switch (key)
            {
                case "pos": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), no, null); break;
                case "rot":
                    Vector3 e = (Vector3)Convert(value, typeof(Vector3), no, null);
                    go.transform.lr = Quaternion.Euler(e.x, e.y, e.z);
                    break;
                case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3), no, null); break;
                default: throw Error(no, "unknown object key '" + key + "'");
            }
        }

        // By simple name among the Component types of the loaded assemblies (UnityEngine first), or by full name.
        static Type ComponentType(string name)
        {
            // Components are matched by their simple or full type name, whereas Unity's serialized
            // prefabs identify a script by the GUID of its script asset. When two types share a
            // simple name, one in UnityEngine wins over one in UnityEngine.UI, which wins over the
            // rest; among equals, the first one seen stays. On every miss the table is rebuilt
            // from all loaded assemblies.
            if (componentTypes != null && componentTypes.TryGetValue(name, out Type type)) return type;
            componentTypes = new Dictionary<string, Type>();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !typeof(Component).IsAssignableFrom(t)) continue;
                    componentTypes[t.FullName] = t;
                    if (!componentTypes.TryGetValue(t.Name, out Type known) || Rank(t) < Rank(known)) componentTypes[t.Name] = t;
                }
            }
            return componentTypes.TryGetValue(name, out type) ? type : null;
        }

        static int Rank(Type t) => t.Namespace == "UnityEngine" ? 0 : t.Namespace == "UnityEngine.UI" ? 1 : 2;

        // A field or settable property (any visibility) named like the key or its alias.
        void SetMember(Component component, string key, string value, int no, GameObject root)
        {
            // Fields of any visibility, and properties with any setter, are written by reflection.
            // Unity's deserializer fills only public or [SerializeField] fields and never calls
            // property setters. An alias is looked up first under the component's own class name,
            // then under each base class name in turn, so a key such as material on a Renderer
            // subclass resolves to sharedMaterial.
            string member = key;
            for (Type t = component.GetType(); t != typeof(Object); t = t.BaseType)
                if (aliases.TryGetValue(t.Name + "." + key, out string alias)) { member = alias; break; }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, flags);
                if (field != null)
                {
                    field.SetValue(component, Convert(value, field.FieldType, no, root));
                    return;
                }
                PropertyInfo property = t.GetProperty(member, flags);
                if (property != null && property.GetSetMethod(true) != null)
                {
                    property.SetValue(component, Convert(value, property.PropertyType, no, root));
                    return;
                }
            }
            throw Error(no, component.GetType().Name + " has no member '" + key + "'");
        }

        // Scene-type references (GameObject, components) are objects of the prefab (root); other
        // UnityEngine.Object types, and GameObjects not in the prefab, are assets.
        object Convert(string value, Type type, int no, GameObject root)
        {
            try
            {
                if (type == typeof(string)) return value;
                if (type == typeof(bool)) return value == "1" || value == "0" ? value == "1" : bool.Parse(value);
                if (type.IsEnum) return Enum.Parse(type, value, true);
                if (type.IsPrimitive) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                Type element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null)
                {
                    IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                    foreach (string item in value.Split(';')) if (item.Length > 0) list.Add(Convert(item, element, no, root));
                    if (!type.IsArray) return list;
                    Array array = Array.CreateInstance(element, list.Count);
                    list.CopyTo(array, 0);
                    return array;
                }
                if (type.IsValueType)
                {
                    // Vector2, Vector3...: the float fields in declaration order.
                    object boxed = Activator.CreateInstance(type);
                    List<FieldInfo> fields = new List<FieldInfo>(type.GetFields(BindingFlags.Public | BindingFlags.Instance)).FindAll(f => f.FieldType == typeof(float));
                    string[] parts = value.Split(',');
                    if (fields.Count == 0 || parts.Length != fields.Count)
                        throw Error(no, "expected " + fields.Count + " comma-separated numbers for a " + type.Name + ", found '" + value + "'");
                    for (int i = 0; i < parts.Length; i++) fields[i].SetValue(boxed, float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture));
                    return boxed;
                }
                if (value == "none" || value.Length == 0) return null;
                if (root != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
                {
                    Transform found = FindInPrefab(root.transform, value);
                    if (found != null)
                    {
                        if (type == typeof(GameObject)) return found.gameObject;
                        Component c = found.gameObject.GetComponent(type);
                        return c ?? throw Error(no, "'" + value + "' has no " + type.Name);
                    }
                    if (type != typeof(GameObject)) throw Error(no, "no object '" + value + "' in the prefab");
                }
                if (typeof(Object).IsAssignableFrom(type)) return ResolveAsset(value, type, no);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
            {
                throw Error(no, "bad value '" + value + "' for a " + type.Name + ": " + e.Message);
            }
            throw Error(no, "cannot set a member of type " + type.Name);
        }

        // A path from the root ("root/a/b"), or a bare name searched depth-first, root included.
        static Transform FindInPrefab(Transform root, string value)
        {
            if (value.Contains("/"))
                return value.StartsWith(root.name + "/") ? root.Find(value.Substring(root.name.Length + 1)) : null;
            if (root.name == value) return root;
            for (int i = 0; i < root.childCount; i++)
            {
                Transform found = FindInPrefab(root.GetChild(i), value);
                if (found != null) return found;
            }
            return null;
        }

        // Same file first, then an image file (textures; relative to this file's folder), then Resources.
        Object ResolveAsset(string value, Type type, int no)
        {
            Object asset = Get(value, type);
            if (asset != null) return asset;
            string extension = Path.GetExtension(value).ToLowerInvariant();
            if (type.IsAssignableFrom(typeof(Texture2D)) && (extension == ".png" || extension == ".jpg" || extension == ".jpeg"))
            {
                if (images.TryGetValue(value, out Texture2D image)) return image;
                string file = Path.Combine(folder, value);
                image = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(value) };
                if (!File.Exists(file) || !image.LoadImage(File.ReadAllBytes(file))) throw Error(no, "cannot read the image " + file);
                return images[value] = image;
            }
            // An asset reference that resolves nowhere throws an InvalidDataException naming the
            // file and line. In a Unity asset, a broken reference loads as null instead.
            return Resources.Load(value, type) ?? throw Error(no, "cannot find the " + type.Name + " '" + value + "' in this file or in Resources");
        }
    }
}
