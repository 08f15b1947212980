/*
 * Attaches animator controllers and hair animations to the active characters named in a start
 * event, and answers the finish event for the animation side. Each step walks a list from its last
 * index down to zero by recursion and calls its callback once at the end, so asynchronous steps
 * run one after another. handlerInitAnim first gathers the active characters into goList, then
 * registers the queue entry for the part it will run, then runs that part. EventIsOver tells the
 * controller once Util.GetQueueType returns true for that entry. Lookups use each GameObject's
 * name as its key in DataStruct.CharacterStructDic.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObbeLio;

//角色动画
namespace ObbeLio
{
	public class CharacterAnim : ControllerCommand {

		/// <summary>
		/// Active character objects from the latest walk over names. handlerInitAnim resets this
		/// list, and the callbacks that run after that walk read it.
		/// </summary>
		private List<GameObject> goList = new List<GameObject>();
		/// <summary>
		/// Per character name, every object under that character that carries an Animator, inactive
		/// ones included. GetAnimatorManager fills it and PlayAnimatorManager reads it.
		/// </summary>
		private Dictionary<string,List<GameObject>> goDic = new Dictionary<string,List<GameObject>>();
		private List<string> InitListenerEventList 
		{
			get
			{
				List<string> strList = new List<string>();
				strList.Add("AddCharactAnimManager");
				return strList;
			}
		}

		private List<string> PlayListenerEventList 
		{
			get
			{
				List<string> strList = new List<string>();
				strList.Add("PlayAnimatorManager");
				return strList;
			}
		}
		public override void Execute(IMessage message)
		{
			// Both handlers use the same event names that CharacterAsset registers, so both
			// commands react to each start and finish.
			AppFacade.Instance.RegisterEventCommand("EventCharactStart", handlerInitAnim);
			AppFacade.Instance.RegisterEventCommand("EventCharactFinish", handlerPlayAnim);
		}

		/// <summary>
		/// evn.target must be a List&lt;string&gt; of character names and eventParams must be
		/// non-null. Only "suit", "hair" and "all" start any work; any other action sends nothing.
		/// </summary>
		private void handlerInitAnim(UEvent evn)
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
			case "hair":
				isAddEvent = true;
				break;
			case "all":
				isAddEvent = true;
				break;
			}
			if(isAddEvent)
			{
				// The queue entry is added after goList is complete and before the part starts, so
				// it already exists when the part's callback reaches EventIsOver.
				InitAnimatorManager(names,names.Count,()=>{
					switch(action)
					{
					case "suit":
						Util.AddQueueType("EventCharactAnimPartsInit",new string[] {"AddCharactAnimManager"});
						break;
					case "hair":
						Util.AddQueueType("EventCharactAnimPartsInit",new string[] {"AddHairAnimManager"});
						break;
					case "all":
						Util.AddQueueType("EventCharactAnimPartsInit",InitListenerEventList.ToArray());
						break;
					}
					switch(action)
					{
					case "suit":
						AddCharactAnimManager(goList,goList.Count,()=>{
							EventIsOver("EventCharactAnimPartsInit","AddCharactAnimManager");
						});
						break;
					case "hair":
						AddHairAnimManager(goList,goList.Count,()=>{
							EventIsOver("EventCharactAnimPartsInit","AddHairAnimManager");
						});
						break;
					case "all":
						// The "all" action runs the same controller step as "suit". Its queue list
						// holds only that one entry, so finishing this step completes the queue.
						AddCharactAnimManager(goList,goList.Count,()=>{
							EventIsOver("EventCharactAnimPartsInit","AddCharactAnimManager");
						});
						break;
					}
				});
			}
		}

		private void handlerPlayAnim(UEvent evn)
		{
			// Reports the animation side finished at once; no play step runs here.
			AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterFinish",typeof(CharacterAnim)));
		}

		#region Action
		/**
		 *初始化动画
		 **/
		private void InitAnimatorManager(List<string> nameList,int number,System.Action action)
		{
			// Walks nameList from index number-1 down to 0. Names that are empty, unknown, or
			// whose object is inactive are skipped. action runs once, either when number reaches 0
			// or when Util.BolListValue rejects the list.
			if(Util.BolListValue(nameList))
			{
				if(number != 0)
				{
					string strName = nameList[number - 1].ToString();
					number--;
					if(strName != string.Empty)
					{
						GameObject characterObj = null;
						if(DataStruct.CharacterStructDic.ContainsKey(strName))
						{
							characterObj = DataStruct.CharacterStructDic[strName].CharacterObj;
						}
						if(characterObj != null)
						{
							if(characterObj.activeSelf)
							{
								// Remove then Add keeps each object once and moves it to the end,
								// so goList holds the names in reverse. For example, names [A,B,C]
								// give goList [C,B,A], and the later backward walk over goList
								// then handles A, B, C in that order.
								goList.Remove(characterObj);
								goList.Add(characterObj);
								InitAnimatorManager(nameList,number,action);
							}else
							{
								InitAnimatorManager(nameList,number,action);		
							}
						}else
						{
							InitAnimatorManager(nameList,number,action);
						}
					}else
					{
						InitAnimatorManager(nameList,number,action);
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
		/// go.name must be a key in DataStruct.CharacterStructDic, or the indexer throws. A base
		/// model of "female" loads BaseWomanController, any other non-empty value loads
		/// BaseManController, and an empty value leaves the Animator unchanged.
		/// </summary>
		private void AddCharactAnimManager(List<GameObject> goLists,int number,System.Action action)
		{
			if(Util.BolListValue(goLists))
			{
				if(number != 0)
				{
					GameObject go = goLists[number-1];
					number--;
					string characterName = go.name.ToString();
					string strBaseModelName = DataStruct.CharacterStructDic[characterName].baseModeoInfo.baseModelName;
					RuntimeAnimatorController rc = null;
					if(strBaseModelName != string.Empty)
					{
						if(strBaseModelName == "female")
						{
							rc = Resources.Load<RuntimeAnimatorController>("Animator/BaseWomanController");
						}else
						{
							rc = Resources.Load<RuntimeAnimatorController>("Animator/BaseManController");
						}
						go.GetComponent<Animator>().runtimeAnimatorController = rc;
						AddCharactAnimManager(goLists,number,action);
					}else
					{
						AddCharactAnimManager(goLists,number,action);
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
		/// Each character waits for AddAnimManager's callback before the walk moves on. A character
		/// missing either the material name or its animation name is skipped.
		/// </summary>
		private void AddHairAnimManager(List<GameObject> goLists,int number,System.Action action)
		{
			if(Util.BolListValue(goLists))
			{
				if(number != 0)
				{
					GameObject go = goLists[number-1];
					number--;
					string characterName = go.name.ToString();
					string matName = DataStruct.CharacterStructDic[characterName].hairBaseConfig.baseMatName.ToString();
					string baseMatAnim = DataStruct.CharacterStructDic[characterName].hairBaseConfig.baseMatAnim.ToString();
					if(matName != string.Empty && baseMatAnim != string.Empty)
					{
						AddAnimManager(baseMatAnim,matName,characterName,()=>{
							AddHairAnimManager(goLists,number,action);
						});
					}else
					{
						AddHairAnimManager(goLists,number,action);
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
		/// After AnimManager.InitRuntimeAnimatorController has processed the one-entry queue, the
		/// character's entry in DataStruct.AllAnimDic is replaced by a new map from material name
		/// to animation name. Any earlier mapping for that character is dropped, and an empty
		/// matname stores an empty map.
		/// </summary>
		private void AddAnimManager(string animName,string matname,string characterName,System.Action action)
		{
			Queue<string> NameQueue = new Queue<string>();
			NameQueue.Enqueue(animName);
			AnimManager.InitRuntimeAnimatorController(NameQueue,()=>{
				Dictionary<string,string> tempDic = new Dictionary<string, string>();
				if(matname != string.Empty)
				{
					if(!tempDic.ContainsKey(matname))
					{
						tempDic.Add(matname,animName);
					}
				}
				if(DataStruct.AllAnimDic.ContainsKey(characterName))
				{
					DataStruct.AllAnimDic[characterName] = tempDic;
				}else
				{
					DataStruct.AllAnimDic.Add(characterName,tempDic);
				}
				action();
			});
		}

		//获取动画
		private void GetAnimatorManager(List<string> nameList,int number,System.Action action)
		{
			// Same backward walk as InitAnimatorManager. For each active character it also records
			// every child object that has an Animator, replacing that character's earlier entry in
			// goDic.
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
							Animator[] baseAnims = characterObj.transform.GetComponentsInChildren<Animator>(true);
							List<GameObject> baseAnimObjList = new List<GameObject>();
							if(baseAnims != null && baseAnims.Length >0)
							{
								foreach(Animator ani in baseAnims)
								{
									if(ani != null)
									{
										baseAnimObjList.Add(ani.gameObject);
									}
								}
							}
							if(goDic.ContainsKey(strName))
							{
								goDic[strName] = baseAnimObjList;
							}else
							{
								goDic.Add(strName,baseAnimObjList);
							}
							GetAnimatorManager(nameList,number,action);
						}else
						{
							GetAnimatorManager(nameList,number,action);
						}
					}else
					{
						GetAnimatorManager(nameList,number,action);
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
		/// A character with no entry in goDic gets an empty list, so GetCharacterAnimInfo calls
		/// back at once and the walk continues.
		/// </summary>
		private void PlayAnimatorManager(List<GameObject> goLists,int number,System.Action action)
		{
			if(Util.BolListValue(goLists))
			{
				if(number != 0)
				{
					GameObject go = goLists[number-1];
					number--;
					string characterName = go.name.ToString();
					List<GameObject> objList = new List<GameObject>();
					if(goDic.ContainsKey(characterName))
					{
						objList = goDic[characterName];
					}
					GetCharacterAnimInfo(characterName,objList,objList.Count,()=>{
						PlayAnimatorManager(goLists,number,action);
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

		/// <summary>
		/// characterName must already have an entry in DataStruct.AllAnimDic, or the indexer
		/// throws. Each object whose name matches a stored material name gets its animation linked
		/// and played. The walk resumes only from PlayAnimatorEvent's callback.
		/// </summary>
		private void GetCharacterAnimInfo (string characterName,List<GameObject> objsList,int number,System.Action action)
		{
			if(Util.BolListValue(objsList))
			{
				if(number != 0)
				{
					GameObject go = objsList[number-1];
					string goName = go.name.ToString();
					number--;
					if(DataStruct.AllAnimDic[characterName].ContainsKey(goName))
					{
						string baseMatAnim = DataStruct.AllAnimDic[characterName][goName].ToString();
						AnimManager.AddClothsBasicAnimlink(goName,baseMatAnim);
						AnimManager.PlayAnimatorEvent(goName,go,()=>{
							GetCharacterAnimInfo(characterName,objsList,number,action);
						});
					}else
					{
						GetCharacterAnimInfo(characterName,objsList,number,action);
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

		/*
		 * 事件已经执行完毕，进行下一个事件
		 * typeName 处理队列类型
		 * commandType 已执行完毕事件类型
		 */
		private void EventIsOver(string typeName,string commandType)
		{
			// Util.GetQueueType receives the finished commandType, and the controller is told only
			// when it returns true. "EventCharactAnimPartsInit" sends "CharacterEventList",
			// "EventCharactAnimPlay" sends "CharacterFinish", and any other type sends nothing.
			bool isNext = false;
			isNext = Util.GetQueueType(typeName,commandType);
			if(isNext)
			{
				switch(typeName)
				{
				case "EventCharactAnimPartsInit":
					AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterEventList",typeof(CharacterAnim)));
					break;
				case "EventCharactAnimPlay":
					AppFacade.Instance.SendEventCommand(new UEvent("EventCharactEventIsOver","CharacterFinish",typeof(CharacterAnim)));
					break;
				}
			}
		}


		#endregion

		#region DataDic

		private static Dictionary<string,int> loadCharacDic;
		private static Dictionary<string,int> loadCharacAsyncDic;
		private static Dictionary<string,int> loadSuitObjDic;
		private static Dictionary<string,int> loadSuitAssetDic;
		private static Dictionary<string,int> loadHairObjDic;
		private static Dictionary<string,int> loadHairAssetDic;
		#endregion
	}
}
