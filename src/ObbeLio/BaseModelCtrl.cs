/*
 * Turns the entries in DataStruct.AllModelInfo into name lookups, then loads each accepted model's
 * head prefab in turn from the character asset bundle, registers the hidden instance with
 * CharacterManager and reports completion to GameController. Execute fills the private name list
 * and head/body map, adds per-name values to shared DataStruct dictionaries, registers the
 * "InitializeModelEnd" completion entry, and only then starts the load walk. Each walk step takes
 * the last unhandled name and continues from inside the load callback, so loads run one at a time
 * from the end of the list. The icon, animation and face readers use the same countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO.Compression;
using System.Linq;
namespace ObbeLio
{
    public class BaseModelCtrl : ControllerCommand
    {
        //所有模型的名字列表
        private Dictionary<string, string[]> dic = new Dictionary<string, string[]>();
        /// <summary>
        /// Names accepted by Execute, in AllModelInfo order with repeats dropped; LoadPrefab reads
        /// it from the last entry back to the first.
        /// </summary>
        private List<string> modelList = new List<string>();
        /// <summary>
        /// Built anew on each read and holds one entry, "LoadPrefab", the only sub-step that has to
        /// report before "InitializeModelEnd" counts as done.
        /// </summary>
        private List<string> InitializeModelEventList
        {
            get
            {
                List<string> s_Event = new List<string>();
                s_Event.Add("LoadPrefab");
                return s_Event;
            }
        }
        /// <summary>
        /// An entry is skipped entirely, including its basic file and head mesh values, when its
        /// name, head or body string is empty.
        /// </summary>
        public override void Execute(IMessage message)
        {
            // Resetting both here means a second run does not keep names from the first; the
            // DataStruct dictionaries filled below are not reset.
            modelList = new List<string>();
            dic = new Dictionary<string, string[]>();
            for (int i = 0; i < DataStruct.AllModelInfo.Count; i++)
            {
                string tempModelName = DataStruct.AllModelInfo[i].name.ToString();
                if (tempModelName == string.Empty)
                {
                    continue;
                }
                string tempModelhead = DataStruct.AllModelInfo[i].head.ToString();
                if (tempModelhead == string.Empty)
                {
                    continue;
                }
                string tepModelBody = DataStruct.AllModelInfo[i].body.ToString();
                if (tepModelBody == string.Empty)
                {
                    continue;
                }
                // With a repeated name the first entry keeps its head/body pair and list slot:
                // entries ("A","h1","b1") then ("A","h2","b2") give dic["A"] = {"h1","b1"} and
                // modelList = ["A"].
                if (!dic.ContainsKey(tempModelName))
                {
                    dic.Add(tempModelName, new string[2] { tempModelhead, tepModelBody });
                    modelList.Add(tempModelName);
                }
                // The six strings go into the ModelBasicFileValue constructor in the order anim,
                // face, skin index path, text path, basic icon, icon path.
                ModelBasicFile m_BasicFile = DataStruct.AllModelInfo[i].basicFile;
                if (m_BasicFile != null)
                {
                    string basicAnimFile = m_BasicFile.basicAnimFile.ToString();
                    string basicFaceFile = m_BasicFile.basicFaceFile.ToString();
                    string skinIndexPath = m_BasicFile.skinIndexPath.ToString();
                    string txtFilePath = m_BasicFile.txtFilePath.ToString();
                    string basicIconFile = m_BasicFile.basicIconFile.ToString();
                    string iconFilePath = m_BasicFile.iconFilePath.ToString();
                    // Execute never clears ModelBasicFileValueDic, so a value stored for this name
                    // earlier, by an earlier entry or run, is kept and this one is dropped.
                    if (!DataStruct.ModelBasicFileValueDic.ContainsKey(tempModelName))
                    {
                        ModelBasicFileValue modelBasicFileValue = new ModelBasicFileValue(basicAnimFile, basicFaceFile, skinIndexPath, txtFilePath, basicIconFile, iconFilePath);
                        DataStruct.ModelBasicFileValueDic.Add(tempModelName, modelBasicFileValue);
                    }
                }
                HeadMeshValue m_MeshValue = DataStruct.AllModelInfo[i].headMeshValue;
                if (m_MeshValue != null)
                {
                    string headLeftX = m_MeshValue.headLeftX.ToString();
                    string headRightX = m_MeshValue.headRightX.ToString();
                    string headTopZ = m_MeshValue.headTopZ.ToString();
                    string headBottomZ = m_MeshValue.headBottomZ.ToString();
                    string headFrontY = m_MeshValue.headFrontY.ToString();
                    string headBackY = m_MeshValue.headBackY.ToString();
                    // As with the basic files, an existing entry for the name wins over this one.
                    if (!DataStruct.ModelHeadMeshValueDic.ContainsKey(tempModelName))
                    {
                        // float.Parse throws FormatException on text that is not a number, which
                        // ends Execute before the completion queue below is registered and before
                        // any load starts. Argument order is left X, right X, top Z, bottom Z,
                        // front Y, back Y.
                        ModelHeadMeshValue modelHeadMeshValue = new ModelHeadMeshValue(float.Parse(headLeftX), float.Parse(headRightX), float.Parse(headTopZ), float.Parse(headBottomZ), float.Parse(headFrontY), float.Parse(headBackY));
                        DataStruct.ModelHeadMeshValueDic.Add(tempModelName, modelHeadMeshValue);
                    }
                }
            }
            // This has to come before InitializeModelEvent, because EventIsOver looks the pair up
            // through Util.GetQueueType and an empty model list reports straight away.
            Util.AddQueueType<string>("InitializeModelEnd", InitializeModelEventList.ToArray());
            InitializeModelEvent();
        }
        private void InitializeModelEvent()
        {
            // When no model was accepted, no load starts and LoadPrefab is reported at once.
            if (!Util.BolListValue<string>(modelList))
            {
                // Without this early report the "InitializeModelEnd" step would never be reported
                // done to GameController.
                EventIsOver("InitializeModelEnd", "LoadPrefab");
                return;
            }
            // Starting with number equal to Count makes the first name handled the last one in the
            // list; the callback reports "LoadPrefab" once the walk reaches zero.
            LoadPrefab(modelList, modelList.Count, delegate ()
            {
                EventIsOver("InitializeModelEnd", "LoadPrefab");
            });
        }
        /// <summary>
        /// Handles modelList[number - 1] and recurses with number - 1 until number is 0, then calls
        /// action. With ["A","B","C"] and number 3 the order is C, B, A, then action. Names that
        /// are empty or missing from dic are skipped, and so are names that CharacterManager.Get
        /// already yields.
        /// </summary>
        private void LoadPrefab(List<string> modelList, int number, Action action)
        {
            if (Util.BolListValue<string>(modelList))
            {
                if (number != 0)
                {
                    // number is lowered before the bundle request, so the value captured by the
                    // callback already points at the next name.
                    string modelName = modelList[number - 1].ToString();
                    number--;
                    if (modelName == string.Empty)
                    {
                        LoadPrefab(modelList,number,action);
                        return;
                    }
                    if (!dic.ContainsKey(modelName))
                    {
                        LoadPrefab(modelList, number, action);
                        return;
                    }
                    string[] model = dic[modelName];
                    // Only when CharacterManager.Get tests false for the name are the head and
                    // body assets requested.
                    if (!CharacterManager.Get(modelName))
                    {
                        Transform Target = null;
                        Transform[] hips = null;
                        // The two asset names in model are the head and body strings stored by
                        // Execute, looked up in the bundle named AppConst.CharacterName +
                        // ".unity3d".
                        ResManager.LoadPrefab(AppConst.CharacterName + ".unity3d", model, delegate (UnityEngine.Object[] objs) {
                            // An empty result registers nothing for this name and moves on to the
                            // next one.
                            if (objs.Length == 0)
                            {
                                LoadPrefab(modelList, number, action);
                                return;
                            }
                            for (int i = 0; i < objs.Length; i++)
                            {
                                GameObject obj = objs[i] as GameObject;
                                if (obj == null)
                                {
                                    continue;
                                }
                                // Only objects whose name has "Head" as its second '_'-separated
                                // part are instantiated: "M_Head" matches, "M_Body" and "Head" do
                                // not. If several match, the last one sets Target and hips.
                                string[] tempName = obj.name.Split('_');
                                if (tempName != null && tempName.Length > 1)
                                {
                                    switch (tempName[1])
                                    {
                                        case "Head":
                                            GameObject head = GameObject.Instantiate(obj);
                                            Target = head.transform;
                                            // Renaming replaces the "(Clone)" suffix Unity adds,
                                            // so the instance name equals its CharacterManager
                                            // key.
                                            Target.name = modelName;
                                            // GetComponentsInChildren includes the root transform
                                            // itself, so the array is not empty once a head was
                                            // instantiated.
                                            hips = Target.GetComponentsInChildren<Transform>();
                                            break;
                                    }
                                }
                            }
                            if (Target == null)
                            {
                                LoadPrefab(modelList, number, action);
                                return;
                            }
                            if (hips == null)
                            {
                                LoadPrefab(modelList, number, action);
                                return;
                            }
                            // The instance is registered and then deactivated; it stays hidden
                            // until other code turns it on, and the walk moves to the next name.
                            CharacterManager.Add(modelName, Target.gameObject);
                            Target.gameObject.SetActive(false);
                            LoadPrefab(modelList, number, action);
                        });
                    }
                    else
                    {
                        // Already registered, e.g. by an earlier run: the walk moves on.
                        LoadPrefab(modelList, number, action);
                    }
                }
                else
                {
                    // number reached zero: every name has been handled, so the completion callback
                    // runs.
                    action();
                }
            }
            else
            {
                // A list that Util.BolListValue rejects skips straight to the completion callback.
                action();
            }
        }
        
        /// <summary>
        /// With a stored value whose skinIndexPath is, for example, "m1", reads CommonAssetPath +
        /// "m1/MorphInfo.txt" and CommonAssetPath + "m1/SkinObjMainIdx.txt" and stores both line
        /// lists under the object's name. Dictionary.Add throws on a key already present, so each
        /// object name can be processed only once per DataStruct reset.
        /// </summary>
        private void GetMeshIndex(GameObject go, string modelName)
        {
            ModelBasicFileValue modelBasicFileValue = null;
            if (DataStruct.ModelBasicFileValueDic.ContainsKey(modelName))
            {
                modelBasicFileValue = DataStruct.ModelBasicFileValueDic[modelName];
            }
            List<string> tempDataList = new List<string>();
            if (modelBasicFileValue != null && modelBasicFileValue.skinIndexPath != string.Empty)
            {
                tempDataList = Util.GetFileTextVlaue(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath + "/MorphInfo.txt");
                DataStruct.MorphInfo.Add(go.name, tempDataList);
                tempDataList = Util.GetFileTextVlaue(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath + "/SkinObjMainIdx.txt");
                DataStruct.SkinObjMainIdx.Add(go.name, tempDataList);
            }
        }
        /// <summary>
        /// Finds six SkinnedMeshRenderers under go by DataStruct.HeadSkinName[0..5] and passes each
        /// shared mesh, together with an index file name under the model's skin index folder, to
        /// MorphSkinManager. The call pairs HeadSkinName[4] with "TeethUpperU3dMainIdx" and
        /// HeadSkinName[3] with "TeethLowerU3dMainIdx", so the names at those positions must follow
        /// that pairing. HeadSkinName needs at least six entries.
        /// </summary>
        private void GetSkinMeshIndexValue(GameObject go, string modelName)
        {
            ModelBasicFileValue modelBasicFileValue = null;
            if (DataStruct.ModelBasicFileValueDic.ContainsKey(modelName))
            {
                modelBasicFileValue = DataStruct.ModelBasicFileValueDic[modelName];
            }
            if (modelBasicFileValue == null)
            {
                return;
            }
            SkinnedMeshRenderer Target1 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[0]);
            SkinnedMeshRenderer Target2 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[1]);
            SkinnedMeshRenderer Target3 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[2]);
            SkinnedMeshRenderer Target4 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[3]);
            SkinnedMeshRenderer Target5 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[4]);
            SkinnedMeshRenderer Target6 = Util.Get<SkinnedMeshRenderer>(go, DataStruct.HeadSkinName[5]);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "SkinU3dMainIdx", Target1.sharedMesh, go.name);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "EyeLU3dMainIdx", Target2.sharedMesh, go.name);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "EyeRU3dMainIdx", Target3.sharedMesh, go.name);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "TeethUpperU3dMainIdx", Target5.sharedMesh, go.name);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "TeethLowerU3dMainIdx", Target4.sharedMesh, go.name);
            MorphSkinManager.Instance.GetSkinMeshIndexValueEvent(DataStruct.CommonAssetPath + modelBasicFileValue.skinIndexPath, "TongueU3dMainIdx", Target6.sharedMesh, go.name);
        }

        //框架缓存图片
        private void GetBasicIconFileInfo(List<string> modelList, int number, Action action)
        {
            // Same countdown as LoadPrefab. For each model with a stored basic file value, it
            // reads CommonAssetPath + basicIconFile + ".txt" as JSON and loads the suit, hairstyle
            // and glasses icon lists from CommonAssetPath + iconFilePath. A missing file, empty
            // text or empty icon path skips the model.
            if (Util.BolListValue<string>(modelList))
            {
                if (number != 0)
                {
                    string modelName = modelList[number - 1];
                    number--;
                    if (modelName == string.Empty)
                    {
                        GetBasicIconFileInfo(modelList, number, action);
                        return;
                    }
                    if (!DataStruct.ModelBasicFileValueDic.ContainsKey(modelName))
                    {
                        GetBasicIconFileInfo(modelList, number, action);
                        return;
                    }
                    ModelBasicFileValue tempModelBasicFileValue = DataStruct.ModelBasicFileValueDic[modelName];
                    string tempIconFilePath = tempModelBasicFileValue.iconFilePath.ToString();
                    // Checking first avoids reading a file that is not there; such a model is
                    // skipped.
                    if (Util.FileIsExistence(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicIconFile + ".txt"))
                    {
                        string fileValue = Util.GetFileText(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicIconFile + ".txt");
                        if (fileValue != string.Empty && tempIconFilePath != string.Empty)
                        {
                            // The icon folder is made absolute only here, after both strings are
                            // known to be non-empty.
                            tempIconFilePath = DataStruct.CommonAssetPath + tempIconFilePath;
                            BasicIconRoot tempRoot = JsonUtility.FromJson<BasicIconRoot>(fileValue);
                            if (Util.BolListValue<string>(tempRoot.suit_icon))
                            {
                                List<string> tempList = new List<string>();
                                for (int i = 0; i < tempRoot.suit_icon.Count; i++)
                                {
                                    // Names are lowercased and empty ones dropped, so "Suit_A" is
                                    // looked up as "suit_a.png".
                                    string tempSuitIcon = tempRoot.suit_icon[i].ToLower().ToString();
                                    if(tempSuitIcon != string.Empty)
                                    {
                                        tempList.Add(tempSuitIcon);
                                    }
                                }
                                // GetIconData calls back before it returns, so the dictionary
                                // holds this model's list before the walk moves on.
                                GetIconData(tempIconFilePath, tempList, delegate (List<Texture2D> t2dlist) {
                                    if (DataStruct.IconSuitDic.ContainsKey(modelName))
                                    {
                                        // An existing list for the name is replaced rather than
                                        // merged, so a rerun leaves only the latest textures.
                                        DataStruct.IconSuitDic[modelName] = t2dlist;
                                    }
                                    else
                                    {
                                        DataStruct.IconSuitDic.Add(modelName, t2dlist);
                                    }
                                });
                            }
                            if (Util.BolListValue<string>(tempRoot.hairstyle_icon))
                            {
                                List<string> tempList = new List<string>();
                                for (int i = 0; i < tempRoot.hairstyle_icon.Count; i++)
                                {
                                    string tempHairIcon = tempRoot.hairstyle_icon[i].ToLower().ToString();
                                    if (tempHairIcon != string.Empty)
                                    {
                                        tempList.Add(tempHairIcon);
                                    }
                                }
                                GetIconData(tempIconFilePath, tempList, delegate (List<Texture2D> t2dlist)
                                {
                                    if (DataStruct.IconHairDic.ContainsKey(modelName))
                                    {
                                        DataStruct.IconHairDic[modelName] = t2dlist;
                                    }
                                    else
                                    {
                                        DataStruct.IconHairDic.Add(modelName, t2dlist);
                                    }
                                });
                            }
                            // The JSON key read here is gless_icon, and the results go into
                            // IconGlassDic.
                            if (Util.BolListValue<string>(tempRoot.gless_icon))
                            {
                                List<string> tempList = new List<string>();
                                for (int i = 0; i < tempRoot.gless_icon.Count; i++)
                                {
                                    string tempGlassIcon = tempRoot.gless_icon[i].ToLower().ToString();
                                    if (tempGlassIcon != string.Empty)
                                    {
                                        tempList.Add(tempGlassIcon);
                                    }
                                }
                                GetIconData(tempIconFilePath, tempList, delegate (List<Texture2D> t2dlist)
                                {
                                    if (DataStruct.IconGlassDic.ContainsKey(modelName))
                                    {
                                        DataStruct.IconGlassDic[modelName] = t2dlist;
                                    }
                                    else
                                    {
                                        DataStruct.IconGlassDic.Add(modelName, t2dlist);
                                    }
                                });
                            }
                            // The walk goes on to the next model only after all three icon groups
                            // have been stored.
                            GetBasicIconFileInfo(modelList, number, action);
                        }
                        else
                        {
                            GetBasicIconFileInfo(modelList, number, action);
                        }
                    }
                    else
                    {
                        GetBasicIconFileInfo(modelList, number, action);
                    }
                }
                else
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }
        /// <summary>
        /// Loads filepath + "/" + name + ".png" for each name in order, names each texture after
        /// its entry and hands the list to action before returning. With filepath "P" and ["a","b"]
        /// the files are "P/a.png" and "P/b.png". A null load is left out, and an empty or rejected
        /// name list yields an empty list.
        /// </summary>
        private void GetIconData(string filepath,List<string> que,Action<List<Texture2D>> action)
        {
            List<Texture2D> tempT2dlist = new List<Texture2D>();
            TextureProcessing textureProcessing = new TextureProcessing();
            if (Util.BolListValue<string>(que))
            {
                Texture2D tempTexture2D = null;
                for (int i = 0; i < que.Count; i++)
                {
                    tempTexture2D = textureProcessing.LoadTexture(filepath + "/" + que[i] + ".png");
                    if (tempTexture2D != null)
                    {
                        tempTexture2D.name = que[i].ToString();
                        // Removing before adding keeps a texture object returned twice only once,
                        // at its later position.
                        tempT2dlist.Remove(tempTexture2D);
                        tempT2dlist.Add(tempTexture2D);
                    }
                }
            }
            action(tempT2dlist);
        }

        /// <summary>
        /// Same countdown. For each model it reads CommonAssetPath + basicAnimFile + ".txt" as
        /// JSON, links each animdetail item whose lowercased asset and animation names are both
        /// non-empty through AnimManager.AddBasicAnimlink, and queues the animation names.
        /// </summary>
        private void GetBasicAnimFileInfo(List<string> modelList, int number, Action action)
        {
            if (Util.BolListValue<string>(modelList))
            {
                if (number != 0)
                {
                    string modelName = modelList[number - 1];
                    number--;
                    if (modelName == string.Empty)
                    {
                        GetBasicAnimFileInfo(modelList, number, action);
                        return;
                    }
                    if (!DataStruct.ModelBasicFileValueDic.ContainsKey(modelName))
                    {
                        GetBasicAnimFileInfo(modelList, number, action);
                        return;
                    }
                    ModelBasicFileValue tempModelBasicFileValue = DataStruct.ModelBasicFileValueDic[modelName];
                    if (Util.FileIsExistence(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicAnimFile + ".txt"))
                    {
                        string fileValue = Util.GetFileText(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicAnimFile + ".txt");
                        if(fileValue!=string.Empty)
                        {
                            BasicAnimRoot tempBasicAnimRoot = JsonUtility.FromJson<BasicAnimRoot>(fileValue);
                            if (Util.BolListValue<AnimItem>(tempBasicAnimRoot.animdetail))
                            {
                                // A new queue per model, so InitRuntimeAnimatorController receives
                                // only this model's animation names.
                                Queue<string> aniNameQue = new Queue<string>();
                                for (int i = 0; i < tempBasicAnimRoot.animdetail.Count; i++)
                                {
                                    string assetName = tempBasicAnimRoot.animdetail[i].assetName.ToLower().ToString();
                                    string animName = tempBasicAnimRoot.animdetail[i].animName.ToLower().ToString();
                                    if (assetName != string.Empty && animName != string.Empty)
                                    {
                                        aniNameQue.Enqueue(animName);
                                        AnimManager.AddBasicAnimlink(assetName, animName);
                                    }
                                }
                                // The next model is handled only inside this callback, so models
                                // are set up strictly one after another.
                                AnimManager.InitRuntimeAnimatorController(aniNameQue, delegate ()
                                {
                                    GetBasicAnimFileInfo(modelList, number, action);
                                });
                            }
                            else
                            {
                                GetBasicAnimFileInfo(modelList, number, action);
                            }
                        }
                        else
                        {
                            GetBasicAnimFileInfo(modelList, number, action);
                        }
                    }
                    else
                    {
                        GetBasicAnimFileInfo(modelList, number, action);
                    }
                }
                else
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }
        /// <summary>
        /// Same countdown. For each model it reads CommonAssetPath + basicFaceFile + ".txt" as JSON
        /// and queues "faceName/animName" for every facedetail item whose lowercased names are both
        /// non-empty. The queue is loaded from the folder CommonAssetPath + txtFilePath, and the
        /// walk continues once that load finishes. An empty text path skips the model.
        /// </summary>
        private void GetBasicFaceFileInfo(List<string> modelList, int number, Action action)
        {
            if (Util.BolListValue<string>(modelList))
            {
                if (number != 0)
                {
                    string modelName = modelList[number - 1];
                    number--;
                    if (modelName == string.Empty)
                    {
                        GetBasicFaceFileInfo(modelList, number, action);
                        return;
                    }
                    if (!DataStruct.ModelBasicFileValueDic.ContainsKey(modelName))
                    {
                        GetBasicFaceFileInfo(modelList, number, action);
                        return;
                    }
                    ModelBasicFileValue tempModelBasicFileValue = DataStruct.ModelBasicFileValueDic[modelName];
                    string tempTxtFilePath = tempModelBasicFileValue.txtFilePath.ToString();
                    if (Util.FileIsExistence(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicFaceFile + ".txt"))
                    {
                        string fileValue = Util.GetFileText(DataStruct.CommonAssetPath + tempModelBasicFileValue.basicFaceFile + ".txt");
                        if (fileValue != string.Empty && tempTxtFilePath != string.Empty)
                        {
                            tempTxtFilePath = DataStruct.CommonAssetPath + tempTxtFilePath;
                            BasicFaceRoot tempBasicFaceRoot = JsonUtility.FromJson<BasicFaceRoot>(fileValue);
                            if (Util.BolListValue<BaseFaceItem>(tempBasicFaceRoot.facedetail))
                            {
                                Queue<string> aniFaceQue = new Queue<string>();
                                for (int i = 0; i < tempBasicFaceRoot.facedetail.Count; i++)
                                {
                                    string faceName = tempBasicFaceRoot.facedetail[i].faceName.ToLower().ToString();
                                    string animName = tempBasicFaceRoot.facedetail[i].animName.ToLower().ToString();
                                    if (faceName != string.Empty && animName != string.Empty)
                                    {
                                        // The pair is packed into one string and split again at
                                        // the last '/': "smile" and "a1" become "smile/a1".
                                        aniFaceQue.Enqueue(faceName+"/"+animName);
                                    }
                                }
                                ReginAnimFaceFileInfo(tempTxtFilePath, aniFaceQue,delegate () {
                                    GetBasicFaceFileInfo(modelList, number, action);
                                });
                            }
                            else
                            {
                                GetBasicFaceFileInfo(modelList, number, action);
                            }
                        }
                        else
                        {
                            GetBasicFaceFileInfo(modelList, number, action);
                        }
                    }
                    else
                    {
                        GetBasicFaceFileInfo(modelList, number, action);
                    }
                }
                else
                {
                    action();
                }
            }
            else
            {
                action();
            }
        }
        /// <summary>
        /// Takes one entry off the queue, loads filepath + "/" + face + ".txt" for that animation
        /// name, and calls itself again from MorphSkinManager's callback, so files load one at a
        /// time. The queue is emptied as it goes, and action runs once it is empty.
        /// </summary>
        private void ReginAnimFaceFileInfo(string filepath, Queue<string> needLoadQueue, Action action)
        {
            if (needLoadQueue.Count > 0)
            {
                string tempValue = needLoadQueue.Dequeue();
                // Splitting at the last '/' lets a face name that itself contains '/' survive:
                // "x/y/z" gives file "x/y" and animation "z". An entry with no '/' gives -1 here,
                // and Substring(0, -1) throws.
                int slashIndex = tempValue.LastIndexOf("/");
                string fileName = tempValue.Substring(0, slashIndex);
                string animName = tempValue.Substring(slashIndex + 1);
                MorphSkinManager.Instance.LoadAnimationFaceInfoFile(filepath + "/" + fileName + ".txt", animName, delegate ()
                {
                    ReginAnimFaceFileInfo(filepath, needLoadQueue, action);
                });
            }
            else
            {
                Debug.Log("all AnimFaceFileInfo finished");
                action();
            }
        }
        /// <summary>
        /// Asks Util.GetQueueType about the sub-step under the given type name. Only when it
        /// returns true, and only for "InitializeModelEnd", is BaseModelCtrl's completion forwarded
        /// to GameController under "InitEventList"; other type names do nothing.
        /// </summary>
        public void EventIsOver(string typeName, string commandType)
        {
            bool isOver = false;
            isOver = Util.GetQueueType<string>(typeName, commandType);
            if (isOver)
            {
                switch (typeName)
                {
                    case "InitializeModelEnd":
                        GameController.Instance.EventIsOver("InitEventList", typeof(BaseModelCtrl));
                        break;
                }
            }
        }
        /// <summary>
        /// Only logs; unlike the panel controller, this class keeps no scene object to destroy.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("OnDestroy---->>>");
        }
    }
}
