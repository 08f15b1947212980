/*
 * Swaps and reshapes the hair and glasses worn by characters in response to two facade events. A
 * start event collects the active character objects named in its list, loads or re-shows the hair
 * and glass assets each character's config names, and records which asset each character now
 * wears. A finish event collects the characters again and refits the skinned meshes of those
 * current assets to each character's head bounds. In each phase the code queues the names of the
 * chains it is about to start, and every chain reports to EventIsOver, which sends one completion
 * event when Util.GetQueueType returns true. Per-character state is kept in the static DataStruct
 * dictionaries, not in this class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Execute only subscribes the two handlers; all the work happens later, when the start and
    /// finish events arrive.
    /// </summary>
    public class CharacterHairGlass : ControllerCommand
    {
        /// <summary>
        /// Characters collected by the latest handler call. Each handler replaces it with a new
        /// list before collecting, and the chains get the list as a parameter, so reassigning this
        /// field later does not change a chain that is already running.
        /// </summary>
        private List<GameObject> goList = new List<GameObject>();

        public CharacterHairGlass()
        {
        }

        /// <summary>
        /// Builds a new list on each read, holding the hair and glass init names in the same
        /// spelling that InitHairManager and InitGlassManager pass to EventIsOver, so the queued
        /// names match the names reported for the "all" case.
        /// </summary>
        private List<string> InitListenerEventList
        {
            get
            {
                List<string> list = new List<string> ();
                list.Add ("InitHairManager");
                list.Add ("InitGlassManager");
                return list;
            }
        }

        /// <summary>
        /// Same as InitListenerEventList, but for the two mesh chains that report under the
        /// mesh-changer queue name.
        /// </summary>
        private List<string> MeshListenerEventList
        {
            get
            {
                List<string> list = new List<string> ();
                list.Add ("HairMeshManager");
                list.Add ("GlassMeshManager");
                return list;
            }
        }

        /// <summary>
        /// Subscribes handlerInstant to the start event and handlerMesh to the finish event.
        /// </summary>
        public override void Execute(IMessage message)
        {
            AppFacade.Instance.RegisterEventCommand ("EventCharactStart", handlerInstant);
            AppFacade.Instance.RegisterEventCommand ("EventCharactFinish", handlerMesh);
        }

        private void handlerInstant(UEvent evn)
        {
            // Clears the characters from any earlier event, so only characters named in this event
            // are processed.
            goList = new List<GameObject> ();
            List<string> dataList = evn.target as List<string>;
            bool bol = false;
            // The event parameter chooses the parts to process: "hair", "glass" or "all";
            // evn.target is expected to be the list of character names.
            string typeName = evn.eventParams.ToString ();
            switch (typeName) 
            {
                case "hair":
                    bol = true;
                    break;
                case "glass":
                    bol = true;
                    break;
                case "all":
                    bol = true;
                    break;
            }
            // With any other type, or when the target is not a List<string>, nothing is queued and
            // no completion event is ever sent for this event.
            if (bol == true && dataList != null) 
            {
                // The collector fills goList first; the callback then starts the init chains over
                // the characters that were found active.
                HairGlassAssetManager (dataList, dataList.Count, delegate() 
                {
                    // The names are queued before any chain starts. With an empty goList a chain
                    // calls its callback synchronously, so EventIsOver runs at once; queuing first
                    // makes sure that callback finds its name already in the queue.
                    switch (typeName) 
                    {
                        case "hair":
                            Util.AddQueueType<string> ("EventCharactHairGlassPartsInit", new string[] {
                            "InitHairManager"
                        });
                            break;
                        case "glass":
                            Util.AddQueueType<string> ("EventCharactHairGlassPartsInit", new string[] {
                            "InitGlassManager"
                        });
                            break;
                        case "all":
                            Util.AddQueueType<string> ("EventCharactHairGlassPartsInit", InitListenerEventList.ToArray ());
                            break;
                    }
                    switch (typeName) 
                    {
                        case "hair":
                            InitHairManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassPartsInit", "InitHairManager");
                            });
                            break;
                        case "glass":
                            InitGlassManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassPartsInit", "InitGlassManager");
                            });
                            break;
                        // For "all", the hair and glass chains run independently over the same
                        // list, and each one reports its own name, so the phase finishes only
                        // after both have reported.
                        case "all":
                            InitHairManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassPartsInit", "InitHairManager");
                            });
                            InitGlassManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassPartsInit", "InitGlassManager");
                            });
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Mirrors handlerInstant for the finish event, but it refits meshes of the assets that are
        /// already attached instead of loading assets.
        /// </summary>
        private void handlerMesh(UEvent evn)
        {
            goList = new List<GameObject> ();
            List<string> dataList = evn.target as List<string>;
            bool bol = false;
            string typeName = evn.eventParams.ToString ();
            switch (typeName) 
            {
                case "hair":
                    bol = true;
                    break;
                case "glass":
                    bol = true;
                    break;
                case "all":
                    bol = true;
                    break;
            }
            if (bol == true && dataList != null) 
            {
                // Collects active characters exactly as in the start phase, then queues the
                // mesh-chain names before starting the chains, for the same synchronous-callback
                // reason.
                HairGlassMeshManager (dataList, dataList.Count, delegate() 
                {
                    switch (typeName) 
                    {
                        case "hair":
                            Util.AddQueueType<string> ("EventCharactHairGlassMeshChanger", new string[] {
                            "HairMeshManager"
                        });
                            break;
                        case "glass":
                            Util.AddQueueType<string> ("EventCharactHairGlassMeshChanger", new string[] {
                            "GlassMeshManager"
                        });
                            break;
                        case "all":
                            Util.AddQueueType<string> ("EventCharactHairGlassMeshChanger", MeshListenerEventList.ToArray ());
                            break;
                    }
                    switch (typeName) 
                    {
                        case "hair":
                            HairMeshManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassMeshChanger", "HairMeshManager");
                            });
                            break;
                        case "glass":
                            GlassMeshManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassMeshChanger", "GlassMeshManager");
                            });
                            break;
                        case "all":
                            HairMeshManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassMeshChanger", "HairMeshManager");
                            });
                            GlassMeshManager (goList, goList.Count, delegate() 
                            {
                                EventIsOver ("EventCharactHairGlassMeshChanger", "GlassMeshManager");
                            });
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Walks nameList from the end towards the start by counting number down, so each step uses
        /// index number - 1. For example, names ["A","B","C"] with number 3 visit C, then B, then
        /// A, and leave goList as C,B,A when all three are active. Names with no CharacterStructDic
        /// entry, a null CharacterObj or an inactive object are skipped. action runs exactly once,
        /// after the last step.
        /// </summary>
        private void HairGlassAssetManager(List<string> nameList, int number, Action action)
        {
            if (Util.BolListValue<string> (nameList)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    string name = nameList [index].ToString ();
                    number--;
                    GameObject obj = null;
                    if (DataStruct.CharacterStructDic.ContainsKey (name)) 
                    {
                        obj = DataStruct.CharacterStructDic [name].CharacterObj;
                    }
                    if (obj != null) 
                    {
                        if (obj.activeSelf == true) 
                        {
                            // Removing before adding keeps each object in the list only once, even
                            // if a name repeats; the repeated object moves to the end.
                            goList.Remove (obj);
                            goList.Add (obj);
                            HairGlassAssetManager (nameList, number, action);
                        } 
                        else 
                        {
                            HairGlassAssetManager (nameList, number, action);
                        }
                    } 
                    else 
                    {
                        HairGlassAssetManager (nameList, number, action);
                    }
                } 
                else 
                {
                    // number reaching zero means every name has been visited, so the continuation
                    // runs.
                    action ();
                    return;
                }
            } 
            else 
            {
                // When Util.BolListValue rejects the list, nothing is collected and the
                // continuation runs at once.
                action ();
            }
        }

        /// <summary>
        /// Visits goLists from last to first, as the collectors do, and only moves to the next
        /// character from inside the callback of the previous one. This way one asynchronous asset
        /// load finishes before the next begins, and action runs after the final character.
        /// </summary>
        private void InitHairManager(List<GameObject> goLists, int number, Action action)
        {
            if (Util.BolListValue<GameObject> (goLists)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    GameObject goCharacter = goLists [index];
                    number--;
                    string characterName = goCharacter.name.ToString ();
                    string newHairName = string.Empty;
                    // Precondition: the object's name must be a key of CharacterStructDic. This
                    // holds for objects taken from CharacterObj when the name matches its key;
                    // otherwise the indexer throws.
                    newHairName = DataStruct.CharacterStructDic [characterName].hairBaseConfig.baseMatName.ToString ();
                    string oldHairName = string.Empty;
                    if (DataStruct.AllHairDic.ContainsKey (characterName)) 
                    {
                        oldHairName = DataStruct.AllHairDic [characterName];
                    }
                    // AllHairDic holds the hair each character currently wears, so an unchanged
                    // config is skipped. For example, old "h1" and new "h1" go straight to the
                    // next character, while "h1" to "h2" swaps the asset. A character with no
                    // entry compares against an empty string.
                    if (newHairName != oldHairName) 
                    {
                        string matParentPath = DataStruct.CharacterStructDic [characterName].hairBaseConfig.baseMatConfig.ToString ();
                        // The recursion sits inside the callback, so the next character waits
                        // until this swap has been recorded in both dictionaries.
                        CreateAssetManager (characterName, oldHairName, newHairName, goCharacter, matParentPath, DataStruct.AllHairDic, DataStruct.AllHairMatObjsDic, delegate 
                        {
                            InitHairManager (goLists, number, action);
                        });
                    } 
                    else 
                    {
                        InitHairManager (goLists, number, action);
                    }
                } 
                else 
                {
                    action ();
                    return;
                }
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Same as InitHairManager, but it reads glassBaseConfig and records into AllGlassDic and
        /// AllGlassMatObjsDic.
        /// </summary>
        private void InitGlassManager(List<GameObject> goLists, int number, Action action)
        {
            if (Util.BolListValue<GameObject> (goLists)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    GameObject goCharacter = goLists [index];
                    number--;
                    string characterName = goCharacter.name.ToString ();
                    string newGlassName = string.Empty;
                    newGlassName = DataStruct.CharacterStructDic [characterName].glassBaseConfig.baseMatName.ToString ();
                    string oldGlassName = string.Empty;
                    if (DataStruct.AllGlassDic.ContainsKey (characterName)) 
                    {
                        oldGlassName = DataStruct.AllGlassDic [characterName];
                    }
                    if (newGlassName != oldGlassName) 
                    {
                        string matParentPath = DataStruct.CharacterStructDic [characterName].glassBaseConfig.baseMatConfig.ToString ();
                        CreateAssetManager (characterName, oldGlassName, newGlassName, goCharacter, matParentPath, DataStruct.AllGlassDic, DataStruct.AllGlassMatObjsDic, delegate 
                        {
                            InitGlassManager (goLists, number, action);
                        });
                    } 
                    else 
                    {
                        InitGlassManager (goLists, number, action);
                    }
                } 
                else 
                {
                    action ();
                    return;
                }
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Swaps one asset on one character. It hides the old asset's child object, shows the new
        /// one if it was created before, and otherwise loads and attaches it. It then records
        /// newName as current and stores the character's name-to-value map. action runs only after
        /// those two records are written.
        /// </summary>
        private void CreateAssetManager(string characterName, string oldName, string newName, GameObject tagObj, string parentPath, Dictionary<string, string> AllAssetDic, Dictionary<string, Dictionary<string, HairGlassVector3Value>> AllAssetMatDic, Action action)
        {
            bool bol = false;
            // A character seen for the first time starts with an empty map, which the callback
            // stores so that later swaps and mesh changes can find it.
            Dictionary<string, HairGlassVector3Value> hairGlassClassDic = new Dictionary<string, HairGlassVector3Value> ();
            if (AllAssetMatDic.ContainsKey (characterName)) 
            {
                hairGlassClassDic = AllAssetMatDic [characterName];
            }
            // Only assets stored with a non-empty parentPath can be found again, through the path
            // parentPath/name under the character.
            if (hairGlassClassDic.ContainsKey (oldName)) 
            {
                HairGlassVector3Value value = hairGlassClassDic [oldName];
                if (value.parentPath != string.Empty) 
                {
                    GameObject obj = Util.Child (tagObj, value.parentPath + "/" + oldName.ToString ());
                    if (obj) 
                    {
                        obj.SetActive (false);
                    }
                }
            }
            // An asset already in the map is only reactivated; bol tells CreateAsset to skip
            // loading, so the same asset is never instantiated twice for a character.
            if (hairGlassClassDic.ContainsKey (newName)) 
            {
                HairGlassVector3Value value = hairGlassClassDic [newName];
                if (value.parentPath != string.Empty) 
                {
                    GameObject obj = Util.Child (tagObj, value.parentPath + "/" + newName.ToString ());
                    if (obj) 
                    {
                        obj.SetActive (true);
                    }
                }
                bol = true;
            }
            // Runs after any load, so the current-name record changes only once the new asset
            // exists.
            CreateAsset (newName, parentPath, tagObj.transform, bol, hairGlassClassDic, delegate(Dictionary<string, HairGlassVector3Value> hairDic) 
            {
                if (AllAssetDic.ContainsKey (characterName)) 
                {
                    AllAssetDic [characterName] = newName;
                } 
                else 
                {
                    AllAssetDic.Add (characterName, newName);
                }

                if (AllAssetMatDic.ContainsKey (characterName)) 
                {
                    AllAssetMatDic [characterName] = hairDic;
                } else 
                {
                    AllAssetMatDic.Add (characterName, hairDic);
                }
                action ();
            });
        }

        /// <summary>
        /// When bol is false, it loads the named data, instantiates it, places it under the child
        /// at parentPath, and adds or replaces its entry in hairDic before handing the map back.
        /// When bol is true, it returns the map unchanged at once.
        /// </summary>
        private void CreateAsset(string hairName, string parentPath, Transform tagObj, bool bol, Dictionary<string, HairGlassVector3Value> hairDic, Action<Dictionary<string, HairGlassVector3Value>> action)
        {
            if (bol == false) 
            {
                CharacterManager.LoadCharactDate (hairName, delegate 
                {
                    CharacterManager.InstantCharacter (hairName, delegate(GameObject obj) 
                    {
                        // The value stores where the asset was attached; CreateAssetManager and
                        // MeshChangeManager later rebuild the child path from it.
                        HairGlassVector3Value value = new HairGlassVector3Value (parentPath);
                        // With an empty parentPath the instance is left unparented, and its stored
                        // value makes later lookups skip it.
                        if (value.parentPath != string.Empty) 
                        {
                            obj.transform.parent = Util.Child (tagObj, parentPath).transform;
                        }
                        if (hairDic.ContainsKey (hairName.ToString ())) 
                        {
                            hairDic [hairName.ToString ()] = value;
                        } 
                        else 
                        {
                            hairDic.Add (hairName.ToString (), value);
                        }
                        action (hairDic);
                    });
                });
            } 
            else 
            {
                action (hairDic);
            }
        }

        /// <summary>
        /// Identical collector to HairGlassAssetManager, used for the finish event; it fills the
        /// shared goList the same way.
        /// </summary>
        private void HairGlassMeshManager(List<string> nameList, int number, Action action)
        {
            if (Util.BolListValue<string> (nameList)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    string name = nameList [index].ToString ();
                    number--;
                    GameObject obj = null;
                    if (DataStruct.CharacterStructDic.ContainsKey (name)) 
                    {
                        obj = DataStruct.CharacterStructDic [name].CharacterObj;
                    }
                    if (obj != null) 
                    {
                        if (obj.activeSelf == true) 
                        {
                            goList.Remove (obj);
                            goList.Add (obj);
                            HairGlassMeshManager (nameList, number, action);
                        } 
                        else 
                        {
                            HairGlassMeshManager (nameList, number, action);
                        }
                    } 
                    else 
                    {
                        HairGlassMeshManager (nameList, number, action);
                    }
                } 
                else 
                {
                    action ();
                    return;
                }
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Refits the current hair of each character in turn, from last to first, waiting for each
        /// refit before moving to the next. Unlike the init chain, it does not compare against an
        /// older name, so it refits every time the event arrives.
        /// </summary>
        private void HairMeshManager(List<GameObject> goLists, int number, Action action)
        {
            if (Util.BolListValue<GameObject> (goLists)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    GameObject goCharacter = goLists [index];
                    number--;
                    string characterName = goCharacter.name.ToString ();
                    string hairName = string.Empty;
                    hairName = DataStruct.CharacterStructDic [characterName].hairBaseConfig.baseMatName.ToString ();
                    // A character with no configured hair is skipped.
                    if (hairName != string.Empty) 
                    {
                        MeshChangeManager (characterName, hairName, goCharacter, DataStruct.AllHairMatObjsDic, delegate 
                        {
                            HairMeshManager (goLists, number, action);
                        });
                    } 
                    else 
                    {
                        HairMeshManager (goLists, number, action);
                    }
                } 
                else 
                {
                    action ();
                    return;
                }
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Same as HairMeshManager, using glassBaseConfig and AllGlassMatObjsDic.
        /// </summary>
        private void GlassMeshManager(List<GameObject> goLists, int number, Action action)
        {
            if (Util.BolListValue<GameObject> (goLists)) 
            {
                if (number != 0) 
                {
                    int index = number - 1;
                    GameObject goCharacter = goLists [index];
                    number--;
                    string characterName = goCharacter.name.ToString ();
                    string glassName = string.Empty;
                    glassName = DataStruct.CharacterStructDic [characterName].glassBaseConfig.baseMatName.ToString ();
                    if (glassName != string.Empty) 
                    {
                        MeshChangeManager (characterName, glassName, goCharacter, DataStruct.AllGlassMatObjsDic, delegate 
                        {
                            GlassMeshManager (goLists, number, action);
                        });
                    } 
                    else 
                    {
                        GlassMeshManager (goLists, number, action);
                    }
                } 
                else 
                {
                    action ();
                    return;
                }
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Finds the attached asset object through the per-character map filled by
        /// CreateAssetManager; when the asset was never attached, only action runs. Otherwise, each
        /// skinned renderer under it is reset to its cached unadjusted vertices and then reshaped
        /// by HairAdjustment.
        /// </summary>
        private void MeshChangeManager(string characterName, string hairName, GameObject tagObj, Dictionary<string, Dictionary<string, HairGlassVector3Value>> AllAssetMatDic, Action action)
        {
            Dictionary<string, HairGlassVector3Value> hairGlassClassDic = new Dictionary<string, HairGlassVector3Value> ();
            if (AllAssetMatDic.ContainsKey (characterName)) 
            {
                hairGlassClassDic = AllAssetMatDic [characterName];
            }
            GameObject obj = null;
            if (hairGlassClassDic.ContainsKey (hairName)) 
            {
                HairGlassVector3Value value = hairGlassClassDic [hairName];
                if (value.parentPath != string.Empty) 
                {
                    obj = Util.Child (tagObj, value.parentPath + "/" + hairName.ToString ());
                }
            }
            if (obj != null) 
            {
                Dictionary<string, Vector3[]> skinDic = new Dictionary<string, Vector3[]> ();
                // The cache is keyed by character name plus asset object name, and inside that by
                // renderer name, so every character keeps its own unadjusted vertices for each
                // asset.
                if (DataStruct.HairGlassVector3Dic.ContainsKey (characterName + "_" + obj.name)) 
                {
                    skinDic = DataStruct.HairGlassVector3Dic [characterName + "_" + obj.name];
                }
                SkinnedMeshRenderer[] sMRenders = obj.GetComponentsInChildren<SkinnedMeshRenderer> ();
                if (sMRenders != null && sMRenders.Length > 0) 
                {
                    SkinnedMeshRenderer sMRender = null;
                    for (int i = 0; i < sMRenders.Length; i++) 
                    {
                        sMRender = sMRenders [i];
                        if (skinDic.ContainsKey (sMRender.name)) 
                        {
                            // Restoring the unadjusted vertices first means each refit starts from
                            // the original shape; without this step, repeated finish events would
                            // stack the deformation.
                            sMRender.sharedMesh.vertices = skinDic [sMRender.name];
                        } 
                        else 
                        {
                            // On first sight of this renderer, it gets its own copy of the mesh,
                            // whose unadjusted vertices are cached before HairAdjustment changes
                            // them; a mesh shared with another character stays as it was.
                            sMRender.sharedMesh = UnityEngine.Object.Instantiate(sMRender.sharedMesh);
                            Vector3[] v3Array = null;
                            // Mesh.vertices returns a copy of the array, so the cached array does
                            // not change when HairAdjustment later writes to the mesh.
                            v3Array = sMRender.sharedMesh.vertices;
                            skinDic.Remove (sMRender.name);
                            skinDic.Add (sMRender.name, v3Array);
                        }
                        HairAdjustment (characterName, sMRender);
                    }
                }
                // The cache entry is written after the loop, so renderers seen for the first time
                // are stored for later refits.
                if (skinDic != null && skinDic.Count > 0) 
                {
                    if (DataStruct.HairGlassVector3Dic.ContainsKey (characterName + "_" + obj.name)) 
                    {
                        DataStruct.HairGlassVector3Dic [characterName + "_" + obj.name] = skinDic;
                    } 
                    else 
                    {
                        DataStruct.HairGlassVector3Dic.Add (characterName + "_" + obj.name, skinDic);
                    }
                }
                action ();
            } 
            else 
            {
                action ();
            }
        }

        /// <summary>
        /// Maps every vertex along each axis with a piecewise-linear fit. It changes the model's
        /// head bounds (from ModelHeadMeshValueDic, divided by DataStruct.IntDivisor) into the
        /// character's current bounds (from ModelHeadCoordinateDic, used as stored). Points between
        /// a bound and the midpoint are scaled about the midpoint, and points beyond a bound are
        /// shifted so they keep their distance from it.
        /// </summary>
        private void HairAdjustment(string characterName, SkinnedMeshRenderer smr)
        {
            try
            {
                Mesh mesh = smr.sharedMesh;
                Vector3[] v3Array = mesh.vertices;

                string baseModelName = string.Empty;
                if (DataStruct.CharacterStructDic.ContainsKey (characterName)) 
                {
                    baseModelName = DataStruct.CharacterStructDic [characterName].baseModeoInfo.baseModelName.ToString ();
                }

                // Without a base model name, no bounds can be looked up, so the mesh is left as it
                // is.
                if (baseModelName == string.Empty) 
                {
                    return;
                }

                float fCurHBBack = 0f;
                float fCurHBBottom = 0f;
                float fCurHBFront = 0f;
                float fCurHBLeft = 0 ; 
                float fCurHBRight = 0f;
                float fCurHBTop = 0f;

                float ModelHairBoundLeftX = 0f;
                float ModelHairBoundRightX = 0f ;   
                float ModelHairBoundTopZ = 0f; 
                float ModelHairBoundBottomZ = 0f;  
                float ModelHairBoundFrontY = 0f;
                float ModelHairBoundBackY = 0f;

                // A missing entry leaves all model bounds at zero; on each axis the two middle
                // branches then become unreachable, so the divisions below never use a zero span.
                if (DataStruct.ModelHeadMeshValueDic.ContainsKey (baseModelName)) 
                {
                    ModelHeadMeshValue mhm = DataStruct.ModelHeadMeshValueDic [baseModelName]; 
                    ModelHairBoundLeftX = mhm.modelHeadBoundLeftX / DataStruct.IntDivisor;
                    ModelHairBoundRightX = mhm.modelHeadBoundRightX / DataStruct.IntDivisor ;   
                    ModelHairBoundTopZ = mhm.modelHeadBoundTopZ / DataStruct.IntDivisor; 
                    ModelHairBoundBottomZ = mhm.modelHeadBoundBottomZ / DataStruct.IntDivisor;  
                    ModelHairBoundFrontY = mhm.modelHeadBoundFrontY / DataStruct.IntDivisor;
                    ModelHairBoundBackY = mhm.modelHeadBoundBackY / DataStruct.IntDivisor;
                }

                // A missing entry leaves the current bounds at zero. If the model entry is missing
                // too, every vertex maps to itself.
                if (DataStruct.ModelHeadCoordinateDic.ContainsKey (characterName)) 
                {
                    ModelHeadCoordinate mh = DataStruct.ModelHeadCoordinateDic [characterName]; 
                    fCurHBBack = mh.fCurHBBack;
                    fCurHBBottom = mh.fCurHBBottom;
                    fCurHBFront = mh.fCurHBFront;
                    fCurHBLeft = mh.fCurHBLeft; 
                    fCurHBRight = mh.fCurHBRight;
                    fCurHBTop = mh.fCurHBTop;
                }

                // Each midpoint stays fixed under the mapping; only distances from it scale.
                float midX = (ModelHairBoundLeftX + ModelHairBoundRightX) / 2f;
                float midZ = (ModelHairBoundTopZ + ModelHairBoundBottomZ) / 2f;
                float midY = (ModelHairBoundFrontY + ModelHairBoundBackY) / 2f;

                for (int i = 0; i < v3Array.Length; i++)
                {
                    Vector3 v3 = v3Array [i];

                    // Example with LeftX -1, RightX 1 (so midX 0) and fCurHBLeft -1.2: x -0.5
                    // becomes -0.5 * -1.2 / -1 = -0.6, and x -1.5 becomes -1.5 + 1 - 1.2 = -1.7. A
                    // point exactly at midX goes through the left branch and stays where it is.
                    if (v3.x <= ModelHairBoundLeftX)
                    {
                        v3.x = v3.x - ModelHairBoundLeftX + fCurHBLeft;
                    }
                    else if (v3.x > ModelHairBoundLeftX && v3.x <= midX)
                    {
                        v3.x = midX + (v3.x - midX) * (fCurHBLeft - midX) / (ModelHairBoundLeftX - midX);
                    }
                    else if (v3.x > midX && v3.x <= ModelHairBoundRightX)
                    {
                        v3.x = midX + (v3.x - midX) * (fCurHBRight - midX) / (ModelHairBoundRightX - midX);
                    }
                    else if (v3.x > ModelHairBoundRightX)
                    {
                        v3.x = v3.x - ModelHairBoundRightX + fCurHBRight;
                    }

                    // On the z axis the bottom bound is the low side and the top bound the high
                    // side, with the same scaling and shifting as on x.
                    if(v3.z <= ModelHairBoundBottomZ)
                    {
                        v3.z = v3.z - ModelHairBoundBottomZ + fCurHBBottom;
                    }
                    else if(v3.z > ModelHairBoundBottomZ && v3.z <= midZ)
                    {
                        v3.z = midZ + (v3.z - midZ) * (fCurHBBottom - midZ) / (ModelHairBoundBottomZ - midZ);
                    }
                    else if(v3.z > midZ && v3.z <= ModelHairBoundTopZ)
                    {
                        v3.z = midZ + (v3.z - midZ) * (fCurHBTop - midZ) / (ModelHairBoundTopZ - midZ);
                    }
                    else if (v3.z > ModelHairBoundTopZ)
                    {
                        v3.z = v3.z - ModelHairBoundTopZ + fCurHBTop;
                    }

                    // On the y axis the front bound is the low side (<=) and the back bound the
                    // high side.
                    if (v3.y <= ModelHairBoundFrontY)
                    {
                        v3.y = v3.y - ModelHairBoundFrontY + fCurHBFront;
                    }
                    else if (v3.y > ModelHairBoundFrontY && v3.y <= midY)
                    {
                        v3.y = midY + (v3.y - midY) * (fCurHBFront - midY) / (ModelHairBoundFrontY - midY);
                    }
                    else if (v3.y > midY && v3.y <= ModelHairBoundBackY)
                    {
                        v3.y = midY + (v3.y - midY) * (fCurHBBack - midY) / (ModelHairBoundBackY - midY);
                    }
                    else if (v3.y > ModelHairBoundBackY)
                    {
                        v3.y = v3.y - ModelHairBoundBackY + fCurHBBack;
                    }

                    v3Array[i] = v3;
                }

                // Writes to the renderer's own mesh copy that MeshChangeManager made, not to an
                // asset mesh shared with other characters.
                mesh.vertices = v3Array;
            } 
            catch (Exception ex) 
            {
                // An exception thrown before the assignment above leaves the mesh vertices
                // unchanged; the error is only logged, and the chain goes on.
                Debug.Log ("log.HairAdjustment err=" + ex.Message + " smr=" + smr);
            }
        }

        /// <summary>
        /// Passes the finished chain's name to Util.GetQueueType under the phase's queue. On true,
        /// it sends the phase's completion event: "CharacterEventList" after init,
        /// "CharacterFinish" after the mesh refit.
        /// </summary>
        private void EventIsOver(string typeName, string commandType)
        {
            bool bol = false;
            bol = Util.GetQueueType<string> (typeName, commandType);
            if (bol == true) 
            {
                // Any other queue name sends nothing.
                switch (typeName) 
                {
                    case "EventCharactHairGlassPartsInit":
                        AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactEventIsOver", "CharacterEventList", typeof(CharacterHairGlass)));
                        break;
                    case "EventCharactHairGlassMeshChanger":
                        AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactEventIsOver", "CharacterFinish", typeof(CharacterHairGlass)));
                        break;
                }
            }
        }
    }
}
