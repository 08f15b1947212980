/*
 * Builds and swaps each active character's suit from loaded assets, caches its transforms, and
 * shows or hides body parts from a per-character config string. On the start event, handlerStart
 * gathers active characters into goList and caches their transforms. It then registers a queue
 * entry and walks CharacterSuitManager, which rebuilds a suit only when the configured name
 * differs from the one recorded in DataStruct.AllSuitDic. The names of built suit objects are
 * remembered per suit, so returning to that suit shows them again instead of loading it. On the
 * finish event, handlerModelBodyBones gathers the characters again and applies the body config
 * before sending "CharacterFinish".
 */
using UnityEngine;
using System.Collections.Generic;
using ObbeLio;
/*
 * 角色资产配置管理
 **/
namespace ObbeLio
{
	public class CharacterAsset : ControllerCommand {
		/// <summary>
		/// Active character objects from the latest gathering walk. Each handler resets this list,
		/// and the step that follows in its callback reads it.
		/// </summary>
		private List<GameObject> goList = new List<GameObject>();
		private static Dictionary<string,int> loadCharacDic;
		private static Dictionary<string,int> loadCharacAsyncDic;
		private static Dictionary<string,int> loadSuitObjDic;
		private static Dictionary<string,int> loadSuitAssetDic;
		private static Dictionary<string,int> loadHairObjDic;
		private static Dictionary<string,int> loadHairAssetDic;
		private static Dictionary<string,int> loadModelObjDic;
		private static System.Action OnLoadFaceOver;
		private List<string> ListenerEventList 
		{
			get
			{
				List<string> strList = new List<string>();
				strList.Add("CharacterSuitManager");
				return strList;
			}
		}
		private List<string> BonesEventList 
		{
			get
			{
				List<string> strList = new List<string>();
				strList.Add("CharacterBonesBodySet");
				return strList;
			}
		}
		public override void Execute(IMessage message)
		{
			AppFacade.Instance.RegisterEventCommand("EventCharactStart",handlerStart);
			AppFacade.Instance.RegisterEventCommand("EventCharactFinish",handlerModelBodyBones);
		}

		private void handlerStart(UEvent evn)
		{
			goList = new List<GameObject>();
			List<string> names = evn.target as List<string>;
			bool isAddEvent = false;
			string action = evn.eventParams.ToString();
			switch(action)
			{
			case "suit":
				isAddEvent = true;
				break;
			case "all":
				isAddEvent = true;
				break;
			}
			if(isAddEvent)
			{
				// eventParams must be non-null and target must be a List<string>. Only "suit" and
				// "all" do anything, and both register and run the single CharacterSuitManager
				// entry.
				CharacterAsstManager(names,names.Count,()=>{
					switch(action)
					{
					case "suit":
						Util.AddQueueType("EventCharactAssetPartsInit",new string[] {"CharacterSuitManager"});
						break;
					case "all":
						Util.AddQueueType("EventCharactAssetPartsInit",ListenerEventList.ToArray());
						break;
					}
					
					switch(action)
					{
					case "suit":
						CharacterSuitManager(goList,goList.Count,()=>{
							EventIsOver("EventCharactAssetPartsInit","CharacterSuitManager");
						});
						break;
					case "all":
						CharacterSuitManager(goList,goList.Count,()=>{
							EventIsOver("EventCharactAssetPartsInit","CharacterSuitManager");
						});
						break;
					}
				});
			}
		}
		/**
		 *骨骼比例配置 
		 * 
		 **/
		private void handlerModelBodyBones(UEvent evt)
		{
			goList = new List<GameObject>();
			List<string> names = evt.target as List<string>;
			bool isAddEvent = false;
			string action = evt.eventParams.ToString();
			switch(action)
			{
			case "suit":
				isAddEvent = true;
				break;
			case "all":
				isAddEvent = true;
				break;
			}
			if(isAddEvent)
			{
				// The body config runs only after the gathering walk has filled goList.
				// CharacterFinish is sent from the last callback, once every character is set.
				CharacterBonesBodyManager(names,names.Count,()=>{
					CharacterBonesBodySet(goList,goList.Count,()=>{
						AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterFinish",typeof(CharacterAsset)));
					});

				});
			}

		}

		/**
		 *加载资源 
		 *
		 **/
		private void CharacterAsstManager(List<string> nameList,int number,System.Action action)
		{
			if(Util.BolListValue(nameList))
			{
				if(number != 0)
				{
					string strName = nameList[number-1].ToString();
					number--;
					GameObject characterObj = null; 
					if(DataStruct.CharacterStructDic.ContainsKey(strName))
					{
						characterObj = DataStruct.CharacterStructDic[strName].CharacterObj;
					}
					if(characterObj != null)
					{
						if(characterObj.activeSelf)
						{
							Transform[] hips = null;
							// Transforms are cached per character the first time it is seen
							// active. GetComponentsInChildren without includeInactive collects the
							// root and its active descendants only, and this array is what suit
							// building receives as hips.
							hips = this.CharacterManager.GetHips(strName);
							if(hips == null)
							{
								hips = characterObj.transform.GetComponentsInChildren<Transform>();
								this.CharacterManager.AddHips(strName,hips);
							}
							// Remove then Add keeps each character once. Because names are walked
							// from the end, goList comes out reversed, and the later backward walk
							// restores the original order of names.
							goList.Remove(characterObj);
							goList.Add(characterObj);
							CharacterAsstManager(nameList,number,action);
						}else
						{
							CharacterAsstManager(nameList,number,action);
						}
					}else
					{
						CharacterAsstManager(nameList,number,action);
					}
				}else
				{
					action();
				}
			}else
			{
				action();
			}
		}

		/// <summary>
		/// Same gathering walk as CharacterAsstManager, but without caching transforms.
		/// </summary>
		private void CharacterBonesBodyManager(List<string> nameList,int number,System.Action action)
		{
			if(Util.BolListValue(nameList))
			{
				if(number != 0)
				{
					string strName = nameList[number-1].ToString();
					number--;
					GameObject characterObj = null; 
					if(DataStruct.CharacterStructDic.ContainsKey(strName))
					{
						characterObj = DataStruct.CharacterStructDic[strName].CharacterObj;
					}
					if(characterObj != null)
					{
						if(characterObj.activeSelf)
						{
							goList.Remove(characterObj);
							goList.Add(characterObj);
							CharacterBonesBodyManager(nameList,number,action);
						}else
						{
							CharacterBonesBodyManager(nameList,number,action);
						}
					}else
					{
						CharacterBonesBodyManager(nameList,number,action);
					}
				}else
				{
					action();
				}
			}else
			{
				action();
			}
		}

		private void CharacterSuitManager(List<GameObject> goLists,int number,System.Action action)
		{
			if(Util.BolListValue(goLists))
			{
				if(number != 0)
				{
					GameObject go = goLists[number-1];
					number--;
					string characterName = go.name.ToString();
					// The object's name is the key into CharacterStructDic, so a name with no
					// entry throws. With no recorded suit, OldSuit stays empty. For example, a
					// recorded "A" and a configured "B" trigger a rebuild, while "B" and "B" skip
					// the character.
					Transform[] hips = this.CharacterManager.GetHips(characterName);
					string newSuit = string.Empty;
					newSuit = DataStruct.CharacterStructDic[characterName].suitBaseConfig.baseMatName.ToString();
					string OldSuit = string.Empty;
					if(DataStruct.AllSuitDic.ContainsKey(characterName))
					{
						OldSuit = DataStruct.AllSuitDic[characterName];
					}
					if(OldSuit != newSuit)
					{
						CreateAssetManager(characterName,go,OldSuit,newSuit,hips,DataStruct.AllSuitDic,DataStruct.AllSuitMatObjsDic,()=>{
							CharacterSuitManager(goLists,number,action);
						});
					}else
					{
						CharacterSuitManager(goLists,number,action);
					}
				}else
				{
					action();
				}
			}else
			{
				action();
			}

		}

		/// <summary>
		/// AllAssetDic holds the current suit name per character. AllAssetMatDic holds, per
		/// character, the object names built for each suit. If suitName's objects were built
		/// before, they are shown again and bol is set, so CreateAsset returns that list without
		/// loading.
		/// </summary>
		private void CreateAssetManager(string characterName,GameObject tagObj,string oldSuit,string suitName,Transform[] hips,Dictionary<string,string> AllAssetDic,Dictionary<string,Dictionary<string,List<string>>> AllAssetMatDic,System.Action action)
		{
			bool bol = false;
			Dictionary<string,List<string>> oldAllSuitMatObjsDic = new Dictionary<string,List<string>>();
			List<string> matList = new List<string>();
			if(AllAssetMatDic.ContainsKey(characterName))
			{
				// This is the stored inner map itself, so the entries written into it below change
				// AllAssetMatDic directly.
				oldAllSuitMatObjsDic = AllAssetMatDic[characterName];
			}
			if(oldAllSuitMatObjsDic.ContainsKey(suitName))
			{
				matList = oldAllSuitMatObjsDic[suitName];
				MatObjsSetActive(matList,tagObj,true);
				bol = true;
			}
			CreateAsset(suitName,tagObj.transform,hips,bol,matList,(List<string> list)=>{
				// A build that made nothing keeps the old suit on and records nothing, so the suit
				// is tried again on the next request.
				if(!Util.BolListValue(list))
				{
					action();
					return;
				}
				if(oldAllSuitMatObjsDic.ContainsKey(suitName))
				{
					oldAllSuitMatObjsDic[suitName] = list;
				}else
				{
					oldAllSuitMatObjsDic.Add(suitName,list);
				}

				// The records for the current suit and its objects are written before the old suit
				// is hidden.
				if(AllAssetDic.ContainsKey(characterName))
				{
					AllAssetDic[characterName] = suitName;
				}else
				{
					AllAssetDic.Add(characterName,suitName);
				}

				if(AllAssetMatDic.ContainsKey(characterName))
				{
					AllAssetMatDic[characterName] = oldAllSuitMatObjsDic;
				}else
				{
					AllAssetMatDic.Add(characterName,oldAllSuitMatObjsDic);
				}
				//old asset隐藏
				if(oldAllSuitMatObjsDic.ContainsKey(oldSuit))
				{
					// An old suit with no recorded object list hides nothing.
					matList = oldAllSuitMatObjsDic[oldSuit];
					MatObjsSetActive(matList,tagObj,false);
				}
				action();
			});
		}

		//Create new Matobjs
		private void CreateAsset(string suitName,Transform tagObj,Transform[] hips,bool bol,List<string> strList,System.Action<List<string>> action)
		{
			// Without cached objects, the suit data is loaded and an instance is created.
			// LoadAvatarDate then runs with that instance, tagObj and hips. The instance is
			// destroyed afterwards, and the names LoadAvatarDate returns are passed on.
			if(!bol)
			{
				this.CharacterManager.LoadCharactDate(suitName,()=>{
					this.CharacterManager.InstantCharacter(suitName,(GameObject obj)=>{
						strList = new List<string>();
						if(obj == null)
						{
							// A missing instance, target or hips still calls back with an empty
							// list, so the chain carries on.
							action(strList); 
						}else{
							if(tagObj == null)
							{
								action(strList);
							}else
							{
								if(hips != null)
								{
									this.CharacterManager.LoadAvatarDate(obj.transform,tagObj,hips,(List<string> list)=>{
										if(obj != null)
										{
											GameObject.Destroy(obj);
										}
										action(list);
									});
								}else
								{
									action(strList);
								}
							}
						}
					});
				});
			}else
			{
				// The cached path passes back the list it was given, unchanged.
				action(strList);
			}
		}

		/// <summary>
		/// Each name is looked up under go with Util.Child; names with no matching object are
		/// skipped.
		/// </summary>
		private void MatObjsSetActive(List<string> strList,GameObject go,bool bol)
		{
			if(Util.BolListValue(strList))
			{
				for(int i=0;i<strList.Count;i++)
				{
					string name = strList[i].ToString();
					GameObject obj = Util.Child(go,name);
					if(obj)
					{
						obj.SetActive(bol);
					}
				}	
			}
		}

		/// <summary>
		/// At most one config name is taken: the character's suit baseMatConfig.
		/// Util.GetConfigNmber resolves it with DataStruct.defaultNumber into a string that is read
		/// one character per body object.
		/// </summary>
		private void CharacterBonesBodySet(List<GameObject> goLists,int number,System.Action action)
		{
			if(Util.BolListValue(goLists))
			{
				if(number != 0)
				{
					GameObject go = goLists[number-1];
					number--;
					string characterName = go.name.ToString();
					List<string> strConfigList = new List<string>();
					string strmatconfig = string.Empty;
					strmatconfig = DataStruct.CharacterStructDic[characterName].suitBaseConfig.baseMatConfig.ToString();
					if(strmatconfig != string.Empty && !strConfigList.Contains(strmatconfig))
					{
						strConfigList.Add(strmatconfig);
					}
					Util.GetConfigNmber(DataStruct.defaultNumber,strConfigList,strConfigList.Count,(string strConfig)=>{
						List<GameObject> bodyObjList = new List<GameObject>();
						if(DataStruct.BodyObjDic.ContainsKey(characterName))
						{
							bodyObjList = DataStruct.BodyObjDic[characterName];
						}
						if(Util.BolListValue(bodyObjList))
						{
							if(strConfig != string.Empty)
							{
								bool bol = false;
								for(int i=0;i<bodyObjList.Count;i++)
								{
									// Character i controls object i: '0' hides it and any other
									// character shows it. For example, "101" over three objects
									// shows the first and third. The string must be at least as
									// long as the body object list, or indexing throws.
									bol = strConfig[i] != '0';
									bodyObjList[i].SetActive(bol);
								}
							}

						}
						// The walk goes on to the next character; the finish event goes out once
						// every character in goLists is set.
						CharacterBonesBodySet(goLists,number,action);
					});
				}else
				{
					action();
				}
			}else
			{
				action();
			}
		}



		/*
		 * 事件已经执行完毕，进行下一个事件
		 * typeName 处理队列类型
		 * commandType 已执行完毕事件类型
		 */
		private void EventIsOver(string typeName,string commandType)
		{
			// Util.GetQueueType receives the finished commandType, and the controller is told only
			// when it returns true. "EventCharactAssetPartsInit" sends "CharacterEventList",
			// "EventCharactAssetPartsShow" sends "CharacterFinish", and other types send nothing.
			bool isNext = false;
			isNext = Util.GetQueueType(typeName,commandType);
			if(isNext)
			{
				switch(typeName)
				{
				case "EventCharactAssetPartsInit":
					AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterEventList",typeof(CharacterAsset)));
					break;
				case "EventCharactAssetPartsShow":
					AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterFinish",typeof(CharacterAsset)));
					break;
				}
			}
		}
	}
}
