using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Shared state of the avatar code. InitializationStruct creates the collections; the three
    /// values at the end are fixed.
    /// </summary>
    public static class DataStruct
    {
        public static List<string> GetJsonCharacterNameList;
        public static List<string> CharacterNameList;
        public static Dictionary<string, CharacterStruct> CharacterStructDic;
        public static Dictionary<string, Transform> HeadBone;
        public static Dictionary<string, List<GameObject>> BodyObjDic;
        public static Dictionary<string, List<string>> MorphInfo;
        public static Dictionary<string, List<string>> SkinObjMainIdx;
        public static Dictionary<string, ModelBasicFileValue> ModelBasicFileValueDic;
        public static Dictionary<string, ModelHeadCoordinate> ModelHeadCoordinateDic;
        public static Dictionary<string, ModelHeadMeshValue> ModelHeadMeshValueDic;
        public static Dictionary<string, string> CharactPathDic;
        public static string CommonAssetPath;
        public static List<AllModelItem> AllModelInfo;
        public static Dictionary<string, List<Texture2D>> IconSuitDic;
        public static Dictionary<string, List<Texture2D>> IconHairDic;
        public static Dictionary<string, List<Texture2D>> IconGlassDic;
        public static Dictionary<string, string> AllSuitDic;
        public static Dictionary<string, Dictionary<string, List<string>>> AllSuitMatObjsDic;
        public static Dictionary<string, string> AllHairDic;
        public static Dictionary<string, Dictionary<string, HairGlassVector3Value>> AllHairMatObjsDic;
        public static Dictionary<string, string> AllGlassDic;
        public static Dictionary<string, Dictionary<string, HairGlassVector3Value>> AllGlassMatObjsDic;
        public static Dictionary<string, Dictionary<string, Vector3[]>> HairGlassVector3Dic;
        public static Dictionary<string, Dictionary<string, string>> AllAnimDic;
        public static Texture2D AlubmCameraImage;

        // Vertex files store mesh units times this value.
        public static int IntDivisor = 100;
        // Head renderers in the order BaseModelCtrl pairs them with the index files.
        public static string[] HeadSkinName = { "skin", "eyeL", "eyeR", "teethLower", "teethUpper", "tongue" };
        // Body-part mask used when a suit gives none: every part shown.
        public static string defaultNumber = "111";
    }
}
