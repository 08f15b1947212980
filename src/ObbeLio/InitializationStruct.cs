/*
 * Constructing an InitializationStruct replaces each static collection named here on DataStruct
 * with a new empty one and clears CommonAssetPath, which drops everything stored before.
 * BaseModelCtrl.Execute only checks ContainsKey before adding to ModelBasicFileValueDic and
 * ModelHeadMeshValueDic, so old entries there last until this constructor runs again.
 */
using System.Collections.Generic;
using UnityEngine;
namespace ObbeLio
{
    /// <summary>
    /// 初始化参数
    /// </summary>
    public class InitializationStruct
    {
        //初始化化所有的基础参数
        public InitializationStruct()
        {
            DataStruct.GetJsonCharacterNameList = new List<string>();
            DataStruct.CharacterNameList = new List<string>();
            DataStruct.CharacterStructDic = new Dictionary<string, CharacterStruct>();
            DataStruct.HeadBone = new Dictionary<string, Transform>();
            DataStruct.BodyObjDic = new Dictionary<string, List<GameObject>>();
            DataStruct.MorphInfo = new Dictionary<string, List<string>>();
            DataStruct.SkinObjMainIdx = new Dictionary<string, List<string>>();
            DataStruct.ModelBasicFileValueDic = new Dictionary<string, ModelBasicFileValue>();
            DataStruct.ModelHeadCoordinateDic = new Dictionary<string, ModelHeadCoordinate>();
            DataStruct.ModelHeadMeshValueDic = new Dictionary<string, ModelHeadMeshValue>();
            DataStruct.CharactPathDic = new Dictionary<string, string>();
            // While this is empty, paths that BaseModelCtrl builds by prefixing it are just the
            // relative parts: skinIndexPath "m1" gives "m1/MorphInfo.txt".
            DataStruct.CommonAssetPath = string.Empty;
            // With this empty, BaseModelCtrl.Execute accepts no models and reports its
            // "LoadPrefab" step at once.
            DataStruct.AllModelInfo = new List<AllModelItem>();
            // Keyed by model name; GetBasicIconFileInfo replaces a name's list on each run.
            DataStruct.IconSuitDic = new Dictionary<string, List<Texture2D>>();
            DataStruct.IconHairDic = new Dictionary<string, List<Texture2D>>();
            DataStruct.IconGlassDic = new Dictionary<string, List<Texture2D>>();
            DataStruct.AllSuitDic = new Dictionary<string, string>();
            DataStruct.AllSuitMatObjsDic = new Dictionary<string, Dictionary<string, List<string>>>();
            DataStruct.AllHairDic = new Dictionary<string, string>();
            DataStruct.AllHairMatObjsDic = new Dictionary<string, Dictionary<string, HairGlassVector3Value>>();
            DataStruct.AllGlassDic = new Dictionary<string, string>();
            DataStruct.HairGlassVector3Dic = new Dictionary<string, Dictionary<string,Vector3[]>>();
            DataStruct.AllGlassMatObjsDic = new Dictionary<string, Dictionary<string, HairGlassVector3Value>>();
            DataStruct.AllAnimDic = new Dictionary<string, Dictionary<string, string>>();
        }
    }
}
