/*
 * Builds the start-up configuration for a female and a male base model and loads it into
 * DataStruct. GetJsonString fills an InitializeRoot in code with the asset path from
 * Util.GetRelativeAssetPath, per-model file paths and head bounds, then serializes it with
 * JsonUtility. InitializationInfoJson parses that string back, records the asset path and model
 * list in DataStruct, and passes the parsed root to the caller's callback.
 */
using ObbeLio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    public class InitializeJson
    {
        /// <summary>
        /// Set lazily by Instance on first read and returned on every later read.
        /// </summary>
        static InitializeJson _instance;
        public InitializeJson() { }
        public static InitializeJson Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new InitializeJson();
                }

                return _instance;
            }
        }

        //  基础操作
        public void InitializationInfoJson(Action<InitializeRoot> action)
        {
            // If the JSON string is empty, this default root is kept and DataStruct is left
            // unchanged.
            InitializeRoot root = new InitializeRoot();
            string jsonString = GetJsonString();    //  生成JSON字符串

            if (jsonString!= string.Empty)
            {
                // Only fields that JsonUtility serializes carry over from GetJsonString into this
                // new object.
                root = JsonUtility.FromJson<InitializeRoot>(jsonString);
                DataStruct.CommonAssetPath = root.assetPath.ToString();    //  记录资源路径
                DataStruct.AllModelInfo = root.allModel;    //  记录模板信息

            }
            // Called on both branches, synchronously, before this method returns.
            action(root);
        }


        /// <summary>
        /// 生成初始化配置的json字符串
        /// </summary>
        /// <returns>The json string.</returns>
        string GetJsonString()
        {
            // Each model's paths follow AssetData/BaseModel/<name>/..., where <name> matches the
            // item's name field; its head and body are "<name>_Head" and "<name>_Body".
            InitializeRoot root = new InitializeRoot{
                assetPath = Util.GetRelativeAssetPath(),
                allModel = new List<AllModelItem>
                {
                    new AllModelItem{
                        // Head bounds are stored as strings and are symmetric on X: -5.987698 and
                        // 5.987698 for female, -6.5381 and 6.5381 for male; the Y and Z pairs are
                        // not symmetric.
                        name = "female",
                        head = "female_Head",
                        body = "female_Body",
                        basicFile = new ModelBasicFile{
                            basicFaceFile = "AssetData/BaseModel/female/BasicFaceFile",
                            basicAnimFile = "AssetData/BaseModel/female/BasicAnimFile",
                            skinIndexPath = "AssetData/BaseModel/female/SkinIndexValue",
                            basicIconFile = "AssetData/BaseModel/female/BasicIconFile",
                            txtFilePath = "AssetData/BaseModel/female/File",
                            iconFilePath = "AssetData/BaseModel/female/Image",
                        },
                    headMeshValue = new HeadMeshValue{
                            headLeftX = "-5.987698",
                            headRightX = "5.987698",
                            headTopZ = "69.50872",
                            headBottomZ = "55.0211",
                            headFrontY = "-9.050461",
                            headBackY = "6.811543",
                        },
                    },
                    new AllModelItem{
                        name = "male",
                        head = "male_Head",
                        body = "male_Body",
                        basicFile = new ModelBasicFile{
                            basicFaceFile = "AssetData/BaseModel/male/BasicFaceFile",
                            basicAnimFile = "AssetData/BaseModel/male/BasicAnimFile",
                            skinIndexPath = "AssetData/BaseModel/male/SkinIndexValue",
                            basicIconFile = "AssetData/BaseModel/male/BasicIconFile",
                            txtFilePath = "AssetData/BaseModel/male/File",
                            iconFilePath = "AssetData/BaseModel/male/Image",
                        },
                        headMeshValue = new HeadMeshValue
                        {
                            headLeftX = "-6.5381",
                            headRightX = "6.5381",
                            headTopZ = "70.62189",
                            headBottomZ = "54.01149",
                            headFrontY = "-8.2772",
                            headBackY = "7.7539",
                        }
                    }
                }
            };

            // InitializationInfoJson compares this result with string.Empty before parsing it.
            return JsonUtility.ToJson(root);
        }

    }

}
