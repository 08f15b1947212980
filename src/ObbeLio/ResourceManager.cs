using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Loads assets from the app's bundles in Util.GetRelativeAssetPath(). Each bundle file is
    /// loaded once and kept.
    /// </summary>
    public class ResourceManager
    {
        private Dictionary<string, AssetBundle> bundleDic = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Calls back at once with one slot per name, in order: the asset, or null when the
        /// bundle or the asset is missing. Never a null array. ".unity3d" is added to the bundle
        /// name when it is missing.
        /// </summary>
        public void LoadPrefab(string bundleName, string[] assetNames, Action<UnityEngine.Object[]> action)
        {
            UnityEngine.Object[] objs = new UnityEngine.Object[assetNames.Length];
            AssetBundle bundle = LoadBundle(bundleName);
            if (bundle != null)
            {
                for (int i = 0; i < assetNames.Length; i++)
                {
                    objs[i] = bundle.LoadAsset(assetNames[i]);
                }
            }
            if (action != null)
            {
                action(objs);
            }
        }

        private AssetBundle LoadBundle(string bundleName)
        {
            if (!bundleName.EndsWith(".unity3d"))
            {
                bundleName += ".unity3d";
            }
            string path = Util.GetRelativeAssetPath() + bundleName;
            AssetBundle bundle;
            if (bundleDic.TryGetValue(path, out bundle))
            {
                return bundle;
            }
            if (!File.Exists(path))
            {
                Util.LogError("ResourceManager: no bundle " + path);
                return null;
            }
            bundle = AssetBundle.LoadFromFile(path);
            if (bundle != null)
            {
                bundleDic.Add(path, bundle);
            }
            return bundle;
        }
    }
}
