/*
 * Turns character appearance JSON into per-character CharacterStruct records kept in the static
 * DataStruct.CharacterStructDic and DataStruct.GetJsonCharacterNameList, and builds or edits that
 * JSON. CharacterInfoJson rebuilds both collections from a whole list. SingleMaterialsJson merges
 * one material description, as made by GetSingleMatJson or ResetSingleMatJson, into a character
 * list for the suit, hair or glass slot, replaces one dictionary record and hands back the
 * reserialized list. DefaultJson produces a starting one-entry list for a gender, and its skin
 * path ends in the character name. Results go out through callbacks, which run before each method
 * returns.
 */
using ObbeLio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    public class CharacterJson
    {
        /// <summary>
        /// Backing field for Instance; it is set on the first read of Instance and reused after
        /// that.
        /// </summary>
        private static CharacterJson _instance;


        public CharacterJson()
        {
        }
        /// <summary>
        /// Lazily created shared instance. The constructor is public, so other instances can exist,
        /// but every method works on static DataStruct members, so all instances see the same
        /// collections.
        /// </summary>
        public static CharacterJson Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new CharacterJson();
                return _instance;
            }
        }


        private static Dictionary<string, int> ed;

        /// <summary>
        /// 解析角色json数据
        /// </summary>
        public CharacterAppearanceList CharacterInfoJson(string fullFilePath,string filecontent,Action<CharacterAppearanceList> action)
        {
            GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("CharacterInfoJson:");
            // Fallback result: when filecontent is empty, the callback and the return value get
            // this blank list, and the shared collections are left as they were.
            CharacterAppearanceList cl = new CharacterAppearanceList();

            if (filecontent != string.Empty)
            {
                cl = JsonUtility.FromJson<CharacterAppearanceList>(filecontent);
                // When Util.BolListValue rejects the parsed list, the callback gets it and the
                // method returns before the shared collections are cleared, so earlier character
                // data survives.
                if (!Util.BolListValue<CharacterAppearance>(cl.characterlist))
                {
                    action(cl);
                    return cl;
                }
                int count = cl.characterlist.Count;
                // Both shared collections are emptied before the loop, so afterwards they hold
                // only entries from this content; any entry skipped below is simply absent.
                DataStruct.GetJsonCharacterNameList.Clear();
                DataStruct.CharacterStructDic.Clear();
                for (int i = 0; i < count; i++)
                {
                    // Each surviving entry gets a fresh CharacterStruct with no CharacterObj, so
                    // replacing an existing key drops the object the old record held
                    // (SingleMaterialsJson copies it across instead).
                    CharacterStruct cs = new CharacterStruct();
                    CharacterAppearance ca = cl.characterlist[i];
                    if (ca == null)
                    {
                        continue;
                    }
                    BaseModeoItem bms = new BaseModeoItem();
                    BaseModeoItem bm = ca.character;
                    if (bm == null)
                    {
                        continue;
                    }
                    // baseModelName and skinMideoPath must be non-null, because ToString is called
                    // on them before the check, and the check filters only empty strings.
                    bms.baseModelName = bm.baseModelName.ToString();
                    if (bms.baseModelName == string.Empty)
                    {
                        continue;
                    }
                    bms.skinMideoPath = bm.skinMideoPath.ToString();
                    if (bms.skinMideoPath == string.Empty)
                    {
                        continue;
                    }
                    string[] str = bms.skinMideoPath.Split('/');
                    if (str == null)
                    {
                        continue;
                    }
                    if (str.Length <= 0)
                    {
                        continue;
                    }

                    // A non-null fullFilePath is used as the key for every entry, so a multi-entry
                    // list collapses onto that one key and the last valid entry wins. Otherwise
                    // the key is the last path segment, e.g. "AssetData/FacePack/abc" gives "abc".
                    string key = null;
                    if (fullFilePath != null)
                    {
                        key = fullFilePath;
                    }
                    else
                    {
                        key = str[str.Length - 1];
                    }

                    if (key == string.Empty)
                    {
                        continue;
                    }
                    bms.characterAnimName = bm.characterAnimName;
                    cs.baseModeoInfo = bms;

                    // A null suitdetail skips the entry, while hair, glass and skin are taken as
                    // they are, null included.
                    BaseClothMatItem bcm = new BaseClothMatItem();
                    BaseClothMatItem bs = ca.suitdetail;
                    if (bs == null)
                    {
                        continue;
                    }
                    bcm.baseMatName = bs.baseMatName.ToString();
                    bcm.baseMatConfig = bs.baseMatConfig.ToString();
                    cs.suitBaseConfig = bcm;
                    cs.hairBaseConfig = ca.hairdetail;
                    cs.glassBaseConfig = ca.glassdetail;
                    cs.skinItemConfig = ca.skindetail;
                    // A missing skin block is replaced with an empty SkinItem, so readers of
                    // skinItemConfig get an object.
                    if(cs.skinItemConfig == null)
                    {
                        cs.skinItemConfig = new SkinItem();
                    }
                    // The name list keeps each key once, in first-seen order, while the dictionary
                    // holds the last record stored for a key.
                    if (!DataStruct.GetJsonCharacterNameList.Contains(key))
                    {
                        DataStruct.GetJsonCharacterNameList.Add(key);
                    }

                    if (!DataStruct.CharacterStructDic.ContainsKey(key))
                    {
                        DataStruct.CharacterStructDic.Add(key, cs);
                    }
                    else
                    {
                        DataStruct.CharacterStructDic[key] = cs;
                    }
                }
            }
            // The callback gets the parsed list itself, including entries skipped above, and the
            // same object is returned.
            action(cl);
            return cl;
        }

        /// <summary>
        /// /选择布料后，将配置数据合并
        /// </summary>
        /// <param name="singlefilecontent">布料配置信息</param>
        /// <param name="characterfileconyent">角色CharacterList配置文件</param>
        /// <param name="type">合成配置信息的类型，衣服/头发/眼镜</param>
        /// <param name="currCharacterName">角色名称（唯一标识，作为字典Key，跟Json中CharacterList对应character对象中skinMeshPath）</param>
        /// <param name="action">反射配置Json信息</param>
        public void SingleMaterialsJson(string singlefilecontent, string characterfileconyent, string type, string currCharacterName, Action<CharacterAppearanceList,string> action)
        {
            // Material fields start as empty strings, so an empty singlefilecontent or a
            // description without materdetail acts like ResetSingleMatJson for the chosen slot.
            SingleMaterialsRoot smr = new SingleMaterialsRoot();
            CharacterAppearanceList cl = new CharacterAppearanceList();

            //获取布料数据
            string bmatName = string.Empty;
            string batConfig = string.Empty;
            string bmatAnim = string.Empty;
            if (singlefilecontent != string.Empty)
            {
                smr = JsonUtility.FromJson<SingleMaterialsRoot>(singlefilecontent);
                if (smr.materdetail != null)
                {
                    BaseClothMatItem bs = smr.materdetail;
                    if (bs != null)
                    {
                        bmatName = bs.baseMatName.ToString();
                        batConfig = bs.baseMatConfig.ToString();
                        bmatAnim = bs.baseMatAnim.ToString();
                    }
                }
            }

            //合成布料数据
            if (characterfileconyent != string.Empty)
            {
                cl = JsonUtility.FromJson<CharacterAppearanceList>(characterfileconyent);
                // A rejected list is passed on with an empty JSON string, and no shared data
                // changes.
                if(!Util.BolListValue<CharacterAppearance>(cl.characterlist))
                {
                    action(cl, string.Empty);
                    return;
                }

                int count = cl.characterlist.Count;
                // Every entry that passes the checks writes to the same key, currCharacterName, so
                // with several entries the dictionary ends up with the last valid one. The
                // dictionary is not cleared first, so other characters' records stay.
                for (int i = 0; i < count; i++)
                {
                    CharacterStruct cs = new CharacterStruct();
                    CharacterAppearance ca = cl.characterlist[i];
                    if (ca == null)
                    {
                        continue;
                    }
                    BaseModeoItem bms = new BaseModeoItem();
                    BaseModeoItem bm = ca.character;
                    if (bm == null)
                    {
                        continue;
                    }
                    bms.skinMideoPath = bm.skinMideoPath.ToString();
                    if (bms.skinMideoPath == string.Empty)
                    {
                        continue;
                    }
                    string[] str = bms.skinMideoPath.Split('/');
                    if (str == null)
                    {
                        continue;
                    }
                    if (str.Length <= 0)
                    {
                        continue;
                    }

                    string key = currCharacterName;
                    if (key == string.Empty)
                    {
                        continue;
                    }
                    bms.baseModelName = bm.baseModelName.ToString();
                    if (bms.baseModelName == string.Empty)
                    {
                        continue;
                    }
                    // If the character already has a record, its CharacterObj carries over into
                    // the replacement record.
                    if (DataStruct.CharacterStructDic.ContainsKey(key))
                    {
                        cs.CharacterObj = DataStruct.CharacterStructDic[key].CharacterObj;
                    }



                    bms.characterAnimName = bm.characterAnimName;
                    // A suit that brings its own animation replaces it both in the new record and
                    // in the parsed entry, so the returned JSON carries it. An empty bmatAnim
                    // keeps the current animation, so output from GetSingleMatJson never changes
                    // it for a suit.
                    if (type == "suit" && bmatAnim != string.Empty)
                    {
                        bms.characterAnimName = bmatAnim.ToString();
                        bm.characterAnimName = bmatAnim.ToString();
                    }
                    cs.baseModeoInfo = bms;

                    BaseClothMatItem bcm = new BaseClothMatItem();
                    BaseClothMatItem bs1 = ca.suitdetail;
                    if (bs1 != null)
                    {
                        bcm.baseMatName = bs1.baseMatName.ToString();
                        bcm.baseMatConfig = bs1.baseMatConfig.ToString();
                    }
                    // For a suit, the material's name and config win even when empty, so
                    // ResetSingleMatJson output clears the suit. bcm is a separate object, so the
                    // writes into ca.suitdetail are what put the change into the returned JSON.
                    if (type == "suit")
                    {
                        bcm.baseMatName = bmatName.ToString();
                        bcm.baseMatConfig = batConfig.ToString();

                        ca.suitdetail.baseMatName = bmatName.ToString();
                        ca.suitdetail.baseMatConfig = batConfig.ToString();
                    }
                    cs.suitBaseConfig = bcm;
                    cs.hairBaseConfig = ca.hairdetail;
                    // cs.hairBaseConfig is the parsed hairdetail object, so these writes change
                    // the entry that is reserialized below. Example: GetSingleMatJson("h2") sets
                    // name "h2" and animation "" and keeps the hang path; ResetSingleMatJson
                    // output empties all three.
                    if (type == "hair")
                    {
                        cs.hairBaseConfig.baseMatName = bmatName.ToString();
                        // A named material that brings no hang path keeps the one the
                        // description gives the part (GetSingleMatJson always sends "").
                        if (batConfig != string.Empty || bmatName == string.Empty)
                        {
                            cs.hairBaseConfig.baseMatConfig = batConfig.ToString();
                        }
                        cs.hairBaseConfig.baseMatAnim = bmatAnim.ToString();

                        ca.hairdetail = cs.hairBaseConfig;
                    }
                    cs.glassBaseConfig = ca.glassdetail;
                    // Same merge as hair, on glassdetail. A type other than suit, hair or glass
                    // changes no material or animation and only refreshes the dictionary record.
                    if (type == "glass")
                    {
                        cs.glassBaseConfig.baseMatName = bmatName.ToString();
                        // A named material that brings no hang path keeps the one the
                        // description gives the part (GetSingleMatJson always sends "").
                        if (batConfig != string.Empty || bmatName == string.Empty)
                        {
                            cs.glassBaseConfig.baseMatConfig = batConfig.ToString();
                        }
                        cs.glassBaseConfig.baseMatAnim = bmatAnim.ToString();

                        ca.glassdetail = cs.glassBaseConfig;
                    }

                    if (!DataStruct.GetJsonCharacterNameList.Contains(key))
                    {
                        DataStruct.GetJsonCharacterNameList.Add(key);
                    }

                    if (!DataStruct.CharacterStructDic.ContainsKey(key))
                    {
                        DataStruct.CharacterStructDic.Add(key, cs);
                    }
                    else
                    {
                        DataStruct.CharacterStructDic[key] = cs;
                    }
                }
            }
            // The callback gets the edited list and its JSON; only the fields written back into
            // the parsed entries above carry the new selection.
            action(cl, JsonUtility.ToJson(cl));
        }

        /// <summary>
        /// 创建默认的Json
        /// </summary>
        public void DefaultJson(string characterName, string gender ,Action<string> action)
        {
            // Builds a one-entry list. skinMideoPath ends in characterName, so CharacterInfoJson
            // called with a null file path keys the record by that name.
            string jsonfile = string.Empty;

            CharacterAppearanceList cl = new CharacterAppearanceList();
            List<CharacterAppearance> character = new List<CharacterAppearance>();
            CharacterAppearance c = new CharacterAppearance();
            BaseModeoItem b = new BaseModeoItem();
            BaseClothMatItem bc = new BaseClothMatItem();
            // Only "f" and "m" fill the entry; any other gender adds c without setting its model
            // or material parts.
            switch (gender)
            {
                case "f":
                    {
                        b = new BaseModeoItem();
                        b.baseModelName = "female";
                        b.skinMideoPath = "AssetData/FacePack/" + characterName;
                        b.characterAnimName = "f1_anim_stand01";//动作，女1_标准1

                        c.character = b;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = "f1_suit_01"; //当前穿戴的服装
                        bc.baseMatConfig = "111";
                        c.suitdetail = bc;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = string.Empty; //当前穿戴的头发，无
                        // Even with no hair chosen, the hair slot carries the Bip001 head bone
                        // path. SingleMaterialsJson keeps that hang path when a named hair arrives
                        // with an empty config.
                        bc.baseMatConfig = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";
                        c.hairdetail = bc;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = string.Empty; //当前穿戴的眼镜，无
                        bc.baseMatConfig = string.Empty;
                        c.glassdetail = bc;
                        break;
                    }

                case "m":
                    {
                        b = new BaseModeoItem();
                        b.baseModelName = "male";
                        b.skinMideoPath = "AssetData/FacePack/" + characterName;
                        b.characterAnimName = "m1_anim_stand01";//动作，男1_标准1

                        c.character = b;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = "m1_suit_01"; //当前穿戴的服装
                        bc.baseMatConfig = string.Empty;
                        c.suitdetail = bc;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = string.Empty; //当前穿戴的头发，无
                        bc.baseMatConfig = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";
                        c.hairdetail = bc;

                        bc = new BaseClothMatItem();
                        bc.baseMatName = string.Empty; //当前穿戴的眼镜，无
                        bc.baseMatConfig = string.Empty;
                        c.glassdetail = bc;
                        break;
                    }
            }
            character.Add(c);
            cl.characterlist = character;

            // The JSON is logged and handed to the callback rather than returned.
            jsonfile = JsonUtility.ToJson(cl);
            Debug.Log(jsonfile);
            action(jsonfile);
        }

        /// <summary>
        /// 获取单一布料的json配置信息
        /// </summary>
        public string GetSingleMatJson(string matName)
        {
            // Only the name is set. In SingleMaterialsJson, the empty config and animation keep a
            // hair or glass hang path and the suit animation, but write an empty suit config and
            // clear a hair or glass animation.
            SingleMaterialsRoot root = new SingleMaterialsRoot();
            BaseClothMatItem bc = new BaseClothMatItem();
            bc.baseMatName = matName;
            bc.baseMatConfig = string.Empty;
            bc.baseMatAnim = string.Empty;
            root.materdetail = bc;
            return JsonUtility.ToJson(root);
        }
        /// <summary>
        /// 重置布料的json配置信息
        /// </summary>
        public string ResetSingleMatJson()
        {
            // All fields are empty. When SingleMaterialsJson merges this, the chosen slot's name
            // and config are cleared, and for hair or glass its animation too.
            SingleMaterialsRoot root = new SingleMaterialsRoot();
            BaseClothMatItem bc = new BaseClothMatItem();
            bc.baseMatName = string.Empty;
            bc.baseMatConfig = string.Empty;
            bc.baseMatAnim = string.Empty;
            root.materdetail = bc;
            return JsonUtility.ToJson(root);
        }
    }
}
