// Stand-in for UnityEngine's WWW, AssetBundle and Resources (the engine cannot run here): files are
// read synchronously from disk; bundles and Resources are text files in the plain asset format
// (AssetText.cs), images are real PNG/JPEG files.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class WWW
    {
        readonly string path;
        readonly byte[] data;
        AssetBundle bundle;
        Texture2D image;

        // "file://" is dropped; a bare path is used as given. The file is read at once.
        public WWW(string url)
        {
            path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring("file://".Length) : url;
            try { data = File.ReadAllBytes(path); }
            catch (Exception e) { error = "Couldn't open file " + path + ": " + e.Message; }
        }

        public string error { get; private set; }

        public AssetBundle assetBundle => bundle ?? (data == null ? null : bundle = new AssetBundle(AssetFile.Parse(path, data)));

        public Texture2D texture
        {
            get
            {
                if (image != null || data == null) return image;
                image = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
                image.LoadImage(data);
                return image;
            }
        }
    }

    public class AssetBundle : Object
    {
        readonly AssetFile file;
        bool unloaded;

        internal AssetBundle(AssetFile file)
        {
            this.file = file;
            name = Path.GetFileName(file.path);
        }

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(AssetFile.Read(path)) : null;

        public Object LoadAsset(string name) => unloaded ? null : file.Get(name, typeof(Object));

        // Assets already loaded stay usable (instances share them).
        public void Unload(bool unloadAllLoadedObjects) => unloaded = true;
    }

    public static class Resources
    {
        static readonly Dictionary<string, AssetFile> files = new Dictionary<string, AssetFile>();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        // Reads <Application.dataPath>/Resources/<path>.txt once; gives the asset named like the last
        // path segment, else the file's first asset of the type; null for a missing file.
        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Application.dataPath + "/Resources/" + path + ".txt";
            if (!files.TryGetValue(name, out AssetFile assets))
            {
                if (!File.Exists(name)) return null;
                files[name] = assets = AssetFile.Read(name);
            }
            return assets.Get(path.Substring(path.LastIndexOf('/') + 1), systemTypeInstance) ?? assets.First(systemTypeInstance);
        }

        public static void UnloadUnusedAssets() { }

        // Engine.Reset.
        internal static void ClearCache() => files.Clear();
    }
}
