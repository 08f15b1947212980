// Stand-in for UnityEngine's Shader, Material, Renderer, SkinnedMeshRenderer, Mesh and
// Skybox (the engine cannot run here): nothing is drawn; materials keep named float and texture
// properties, meshes keep vertex and normal arrays (copied in and out, as in Unity).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with that name; Unity gives null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        internal Material(string name) { this.name = name; }

        /// <summary>
        /// The shader is ignored: the material starts with no properties, so HasProperty is false
        /// for every name until a value is set, unlike Unity, where the shader defines the
        /// properties.
        /// </summary>
        public Material(Shader shader) { name = ""; }

        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
        }

        public bool HasProperty(string propertyName) => floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
        public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out float v) ? v : 0f;
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
        public Texture GetTexture(string propertyName) => textures.TryGetValue(propertyName, out Texture t) ? t : null;
        public void SetTexture(string propertyName, Texture value) => textures[propertyName] = value;
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];
        bool instanced;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => mats.Length > 0 ? mats[0] : null;
            set { mats = new[] { value }; instanced = false; }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])mats.Clone();
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
        }

        // The first read gives this renderer its own copies of its materials, as in Unity.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < mats.Length; i++)
                        if (mats[i] != null) mats[i] = new Material(mats[i]) { name = mats[i].name + " (Instance)" };
                    instanced = true;
                }
                return sharedMaterial;
            }
        }

        internal override void OnCloned()
        {
            mats = (Material[])mats.Clone();
            instanced = false;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Transform[] boneList = new Transform[0];

        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }

        public Transform[] bones
        {
            get => (Transform[])boneList.Clone();
            set => boneList = value == null ? new Transform[0] : (Transform[])value.Clone();
        }
    }

    public sealed class Mesh : Object
    {
        Vector3[] vertexList = new Vector3[0], normalList = new Vector3[0];

        public Vector3[] vertices
        {
            get => (Vector3[])vertexList.Clone();
            set => vertexList = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])normalList.Clone();
            set => normalList = value == null ? new Vector3[0] : (Vector3[])value.Clone();
        }

        public int vertexCount => vertexList.Length;
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }
}
