using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Keeps the base heads and the built characters by name, the loaded suit templates, and each
    /// character's bone list.
    /// </summary>
    public class CharacterManager
    {
        private Dictionary<string, GameObject> characterDic = new Dictionary<string, GameObject>();
        private Dictionary<string, GameObject> assetDic = new Dictionary<string, GameObject>();
        private Dictionary<string, Transform[]> hipsDic = new Dictionary<string, Transform[]>();

        /// <summary>
        /// The object registered under name, or null.
        /// </summary>
        public GameObject Get(string name)
        {
            GameObject go;
            if (characterDic.TryGetValue(name, out go))
            {
                return go;
            }
            return null;
        }

        public void Add(string name, GameObject go)
        {
            characterDic[name] = go;
        }

        /// <summary>
        /// Forgets the name; the object itself is left alone.
        /// </summary>
        public void removeObjByName(string name)
        {
            characterDic.Remove(name);
        }

        public Transform[] GetHips(string name)
        {
            Transform[] hips;
            if (hipsDic.TryGetValue(name, out hips))
            {
                return hips;
            }
            return null;
        }

        public void AddHips(string name, Transform[] hips)
        {
            hipsDic[name] = hips;
        }

        public void removeHips(string name)
        {
            hipsDic.Remove(name);
        }

        /// <summary>
        /// Gives each of the first count names its character object: the live one already
        /// registered under that name, else an active clone of its base model's head rig, named
        /// by the key and registered. It is set as CharacterStructDic[name].CharacterObj. A name
        /// without a description or base model is logged and skipped. action runs once, after all names.
        /// </summary>
        public void CharacterAssetManager(List<string> nameList, int count, Action action)
        {
            for (int i = 0; i < count && i < nameList.Count; i++)
            {
                BuildCharacter(nameList[i]);
            }
            action();
        }

        private void BuildCharacter(string name)
        {
            CharacterStruct cs;
            if (!DataStruct.CharacterStructDic.TryGetValue(name, out cs) || cs == null || cs.baseModeoInfo == null)
            {
                Util.LogError("CharacterManager: no description for " + name);
                return;
            }
            GameObject character = Get(name);
            if (character == null)
            {
                GameObject baseHead = Get(cs.baseModeoInfo.baseModelName);
                if (baseHead == null)
                {
                    Util.LogError("CharacterManager: no base model " + cs.baseModeoInfo.baseModelName + " for " + name);
                    return;
                }
                character = UnityEngine.Object.Instantiate(baseHead);
                character.name = name;
                Add(name, character);
            }
            character.SetActive(true);
            cs.CharacterObj = character;
        }

        /// <summary>
        /// Loads the template asset name from bundle name once. action always runs, also for an
        /// empty or missing name.
        /// </summary>
        public void LoadCharactDate(string name, Action action)
        {
            if (!string.IsNullOrEmpty(name) && !assetDic.ContainsKey(name))
            {
                ResourceManager resManager = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
                resManager.LoadPrefab(name, new string[] { name }, delegate (UnityEngine.Object[] objs)
                {
                    GameObject prefab = objs[0] as GameObject;
                    if (prefab != null)
                    {
                        assetDic.Add(name, prefab);
                    }
                });
            }
            action();
        }

        /// <summary>
        /// Calls back with a new instance of the loaded template, named exactly name, or with null
        /// when the template is not loaded.
        /// </summary>
        public void InstantCharacter(string name, Action<GameObject> action)
        {
            GameObject prefab;
            if (string.IsNullOrEmpty(name) || !assetDic.TryGetValue(name, out prefab))
            {
                action(null);
                return;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab);
            go.name = name;
            action(go);
        }

        /// <summary>
        /// For each SkinnedMeshRenderer in template, makes a direct child of target named
        /// "<template>_<renderer object>" with the same mesh and materials, its bones taken by name
        /// from hips (null when hips has no bone of that name). Calls back once with the names of
        /// the children made.
        /// </summary>
        public void LoadAvatarDate(Transform template, Transform target, Transform[] hips, Action<List<string>> action)
        {
            Dictionary<string, Transform> boneDic = new Dictionary<string, Transform>();
            for (int i = 0; i < hips.Length; i++)
            {
                if (hips[i] != null && !boneDic.ContainsKey(hips[i].name))
                {
                    boneDic.Add(hips[i].name, hips[i]);
                }
            }
            List<string> names = new List<string>();
            SkinnedMeshRenderer[] renderers = template.GetComponentsInChildren<SkinnedMeshRenderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                SkinnedMeshRenderer source = renderers[i];
                GameObject part = new GameObject(template.name + "_" + source.gameObject.name);
                part.transform.SetParent(target, false);
                SkinnedMeshRenderer renderer = part.AddComponent<SkinnedMeshRenderer>();
                renderer.sharedMesh = source.sharedMesh;
                renderer.sharedMaterials = source.sharedMaterials;
                Transform[] sourceBones = source.bones;
                Transform[] bones = new Transform[sourceBones.Length];
                for (int j = 0; j < sourceBones.Length; j++)
                {
                    bones[j] = FindBone(boneDic, sourceBones[j]);
                }
                renderer.bones = bones;
                renderer.rootBone = FindBone(boneDic, source.rootBone);
                names.Add(part.name);
            }
            action(names);
        }

        private Transform FindBone(Dictionary<string, Transform> boneDic, Transform bone)
        {
            Transform found;
            if (bone != null && boneDic.TryGetValue(bone.name, out found))
            {
                return found;
            }
            return null;
        }
    }
}
