/*
 * Builds and edits on-screen characters by reacting to events on the application facade, and each
 * step reports its progress through further events. Execute registers the handlers. A character's
 * JSON text is read from a given folder or from a default under the platform's face pack folder,
 * then parsed and its assets loaded. A "CharacterEventList" queue of handler types is then
 * registered and "EventCharactStart" is sent. EventIsOver checks each completion against the
 * queues, leading through CharacterEventListEnd and the "CharacterFinish" queue to
 * CharacterCreateFinish. MatType, characterNames, curRoot and bolGenerated carry state between
 * these asynchronous steps.
 */
namespace ObbeLio {
	using System.Collections.Generic;
	using System;
	using UnityEngine;

	public class CharacterCreate : ControllerCommand {
		/// <summary>
		/// Latest character JSON text, set by InitCharacter, by the StartUpCharacter parse callback
		/// and by the single-material callback.
		/// </summary>
		string currJson = string.Empty;
		/// <summary>
		/// Part changed by the running queue: "all", "suit", "hair" or "glass".
		/// CharacterEventListEnd switches on it to choose the finish queue.
		/// </summary>
		string MatType = "All";
		/// <summary>
		/// Characters affected by a single-part change; it is replaced with a fresh list on each
		/// request rather than appended to.
		/// </summary>
		List<string> characterNames = new List<string> ();
		/// <summary>
		/// Starts true, so the first build request is accepted.
		/// </summary>
		bool bolGenerated = true;
		private string m_BaseDownloadingURL = string.Empty;
		/// <summary>
		/// Appearance list returned by the last CharacterInfoJson parse; SaveChangeItem does
		/// nothing while it is null.
		/// </summary>
		CharacterAppearanceList curRoot = null;

		public CharacterCreate () {
		}
		public override void Execute (IMessage message) {
			// Rebuilt on each Execute, e.g. DataPath + platform + "/AssetData/FacePack/".
			// InitCharacter appends default character paths to it.
			m_BaseDownloadingURL = Util.DataPath + Util.GetRuntimePlatform () + "/" + "AssetData/" + "FacePack" + "/";

			/* 添加事件侦听 */
			AppFacade.Instance.RegisterEventCommand ("EventCharactInit", InitCharacter);
			AppFacade.Instance.RegisterEventCommand ("EventChangeItem", ChangeItem);
			AppFacade.Instance.RegisterEventCommand ("EventSaveChangeItem", SaveChangeItem);
			AppFacade.Instance.RegisterEventCommand ("EventCharactEventIsOver", EventIsOver);
			AppFacade.Instance.RegisterEventCommand ("EventStartUpCharacter", StartUpCharacter);
			// Single-material edits take two hops: SingleMaterials gathers the JSON texts and
			// re-sends them as "EventStartUpSingleMaterialsManager" for StartUpSingleMaterials.
			AppFacade.Instance.RegisterEventCommand ("EventStartUpSingleMaterials", SingleMaterials);
			AppFacade.Instance.RegisterEventCommand ("EventStartUpSingleMaterialsManager", StartUpSingleMaterials);
		}

		/// <summary>
		/// Reruns the full build for the already parsed characters without reading JSON. Unlike
		/// StartUpCharacter, it neither checks nor closes the bolGenerated gate.
		/// </summary>
		void ChangeItem (UEvent evn) {
			/* 初始化角色、开始角色处理事件队列 */
			Util.AddQueueType ("CharacterEventList", typeof (CharacterSkinHead), typeof (CharacterAsset), typeof (CharacterAnim));
			MatType = "all";
			AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactStart", "all", DataStruct.GetJsonCharacterNameList));
		}
		/// <summary>
		/// Copies the first listed character's suit base material and skin shader values into
		/// curRoot, then writes curRoot as JSON inside that character's folder.
		/// </summary>
		void SaveChangeItem (UEvent evn) {
			if (curRoot != null) {
				string name = DataStruct.GetJsonCharacterNameList [0].ToString ();
				GameObject obj = DataStruct.CharacterStructDic [name].CharacterObj;
				int Strlength;
				int Strindex;
				string _name = obj.name;
				Strlength = _name.Length;
				// The file name repeats the last path segment, e.g. "pack/hero" gives index 5,
				// "hero", and "pack/hero/hero.txt". With no '/', LastIndexOf gives -1, so the
				// whole name is used.
				Strindex = _name.LastIndexOf ('/') + 1;
				string CharacterName = _name.Substring (Strindex, Strlength - Strindex);
				string JSONPath = _name + "/" + CharacterName + ".txt";
				// Every entry receives the same values, all read from the first character.
				for (int i = 0; i < curRoot.characterlist.Count; i++) {
					curRoot.characterlist [i].suitdetail.baseMatName = DataStruct.CharacterStructDic [name].suitBaseConfig.baseMatName;

					SkinItem skinItem = new SkinItem ();
					Material newMat = DataStruct.CharacterStructDic [name].CharacterObj.transform.FindChild ("skin").GetComponent<Renderer> ().sharedMaterial;
					// The skin renderer's "_emission" and "_gloss" shader floats are stored as
					// brightValue and mopiValue.
					skinItem.brightValue = newMat.GetFloat ("_emission");
					skinItem.mopiValue = newMat.GetFloat ("_gloss");
					curRoot.characterlist [i].skindetail = skinItem;
				}
				GameManagerEx.instance.fileManager.writeTextToFile (JsonUtility.ToJson (curRoot), JSONPath);
			}
		}
		/// <summary>
		/// A new list is built on each read, in the same order ChangeItem registers: skin-head,
		/// asset, then anim.
		/// </summary>
		List<Type> CharacterEventList {
			get {
				List<Type> types = new List<Type> ();
				types.Add (typeof (CharacterSkinHead));
				types.Add (typeof (CharacterAsset));
				types.Add (typeof (CharacterAnim));
				return types;
			}
		}

		/***********************************************************
			Type : function
			Desc : 完成后回调
		************************************************************/
		void EventIsOver (UEvent evn) {
			// eventParams names the queue, and target is the handler type that just completed.
			string eventName = evn.eventParams.ToString ();
			Type type = evn.target as Type;
			bool m_isAllOver = false;
			/* 判定队列是否全部完成 */
			m_isAllOver = Util.GetQueueType (eventName, type);
			if (m_isAllOver) {
				// Only these two queue names lead anywhere; any other completed queue is ignored.
				switch (eventName) {
					case "CharacterEventList":
						GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("CharacterEventList");
						CharacterEventListEnd ();
						break;
					case "CharacterFinish":
						GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("CharacterFinish");
						CharacterCreateFinish ();
						break;
				}
			}
		}

		/***********************************************************
			Type : function
			Desc : 初始化角色
		************************************************************/
		void InitCharacter (UEvent evn) {
			// Only a string parameter counts as a folder path; any other type, null or empty is
			// treated as a request for a default character.
			string dirPath = null;
			if (evn.eventParams != null && evn.eventParams.GetType ().Equals (typeof (string))) {
				dirPath = evn.eventParams as string;
			}
			if (!string.IsNullOrEmpty(dirPath)) {
				GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("InitCharacter:"+ dirPath);
				string path = dirPath;
				int Strlength;
				int Strindex;
				Strlength = path.Length;
				// With "faces/hero", Strindex is 6, so the file read is "faces/hero/hero.txt" and
				// the character is named "hero".
				Strindex = path.LastIndexOf ('/') + 1;
				string CharacterName = path.Substring (Strindex, Strlength - Strindex);

				string JSONPath = path + "/" + CharacterName + ".txt";
				string AssetJson = Util.GetFileText (JSONPath);
				currJson = AssetJson;
				// The third element forwards the folder to StartUpCharacter, which passes it on to
				// CharacterInfoJson as the file path.
				AppFacade.Instance.SendEventCommand (new UEvent ("EventStartUpCharacter", new string[] { CharacterName, AssetJson ,dirPath}, null));
			} else {
				/* 加载人物  */
				if (defaultLoadCount==0) {
					string male_path = "TSK-WEU-IRVSZLYJ-OCQ/TSK-WEU-IRVSZLYJ-OCQ";
					string LoadPath = m_BaseDownloadingURL + male_path + ".txt";
					if (Util.FileIsExistence (LoadPath)) {
						String AssetJson = Util.GetFileText (LoadPath);
						currJson = AssetJson;
						// Only two arguments are sent, so StartUpCharacter passes a null file
						// path.
						AppFacade.Instance.SendEventCommand (new UEvent ("EventStartUpCharacter", new string[] { "TSK-WEU-IRVSZLYJ-OCQ", AssetJson }, null));
					}
				} else {
					string female_path = "default_female/default_female";
					string LoadPath = m_BaseDownloadingURL + female_path + ".txt";
					if (Util.FileIsExistence (LoadPath)) {
						String AssetJson = Util.GetFileText (LoadPath);
						currJson = AssetJson;
						AppFacade.Instance.SendEventCommand (new UEvent ("EventStartUpCharacter", new string[] { "default_female", AssetJson }, null));
					}
				}
				defaultLoadCount++;
			}
		}
		/// <summary>
		/// Counts pathless InitCharacter calls; it selects which default character loads.
		/// </summary>
		private int defaultLoadCount = 0;
		void AddCharacter (UEvent evn) {
		}

		/***********************************************************
			Type : function
			Desc : 单个材质颜色、亮度、磨砂粗细
		************************************************************/
		void  SingleMaterials (UEvent evn) {
			// This flag gates StartUpCharacter and SingleMaterials. Each sets it to false, and
			// CharacterCreateFinish, or a request that builds nothing, sets it back to true. A
			// request that arrives while a build is still running is dropped, not queued.
			if (!bolGenerated)
				return;
			bolGenerated = false;

			// These three movement and icon events are sent before the arguments are checked, so
			// they go out even when args is null.
			AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactResetMove", null, null));
			AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactMove", "false", null));
			AppFacade.Instance.SendEventCommand (new UEvent ("EventOpenRotateIconCustom", null, null));
			// Expected arguments: character name, part type, and base material name.
			string[] args = evn.eventParams as string[];
			if (args != null) {
				string name = args [0].ToString ();
				string typeName = args [1].ToString ();
				string basematname = args [2].ToString ();

				string modelname = string.Empty;

				if (DataStruct.CharacterStructDic.ContainsKey (name)) {
					modelname = DataStruct.CharacterStructDic [name].baseModeoInfo.baseModelName.ToString ();
				}

				if (DataStruct.ModelBasicFileValueDic.ContainsKey (modelname)) {
					string characterJson = string.Empty;
					string SingleGameObjJson = string.Empty;

					// An empty material name asks for reset JSON; any other name asks for that
					// material's JSON.
					if (basematname == string.Empty) {
						SingleGameObjJson = CharacterJson.Instance.ResetSingleMatJson ();
					} else {
						SingleGameObjJson = CharacterJson.Instance.GetSingleMatJson (basematname);
					}

					int Strlength;
					int Strindex;
					Strlength = name.Length;
					Strindex = name.LastIndexOf ('/') + 1;
					string CharacterName = name.Substring (Strindex, Strlength - Strindex);
					// Same folder/name.txt rule as InitCharacter; the character name here is its
					// folder path.
					string CharacterPath = name + "/" + CharacterName + ".txt";
					GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("模型形象原始JSON" + CharacterPath);
					if (Util.FileIsExistence (CharacterPath)) {
						characterJson = Util.GetFileText (CharacterPath);
					}

					// Both texts are required; if either is empty, the gate reopens and nothing is
					// built.
					if (SingleGameObjJson != string.Empty && characterJson != string.Empty) {
						AppFacade.Instance.SendEventCommand (
							new UEvent ("EventStartUpSingleMaterialsManager", new string[] {
								name,
								typeName,
								SingleGameObjJson,
								characterJson,
							}, null)
						);

					} else {
						bolGenerated = true;
					}
				} else {
					bolGenerated = true;
				}

			} else {
				bolGenerated = true;
			}

		}
		/// <summary>
		/// args[0] is the name, args[1] the JSON text, and an optional args[2] the folder path;
		/// without args[2], filepath stays null.
		/// </summary>
		void StartUpCharacter (UEvent evn) {
			if (!bolGenerated)
				return;
			bolGenerated = false;

			characterNames = new List<string> ();
			string[] args = evn.eventParams as string[];
			string filecontent = args [1].ToString (); 
			string filepath=null;
			if (args.Length >= 3) {
				filepath = args[2];
			}

			//解析Json并保存到字典DataStruct
			curRoot = CharacterJson.Instance.CharacterInfoJson (filepath,filecontent, delegate (CharacterAppearanceList Json) {
				// When parsing fails or no character is listed, nothing is built and the gate
				// reopens.
				if (Json == null) {
					bolGenerated = true;
					return;
				}

				currJson = filecontent;
				/* 加载Unity资源 */
				if (!Util.BolListValue (DataStruct.GetJsonCharacterNameList)) {
					bolGenerated = true;
					return;
				}

				AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactFaceEnd", null, null));

				// Assets for every listed name are loaded first. Only in the completion callback
				// is the queue registered and "EventCharactStart" sent.
				CharacterManager.CharacterAssetManager (DataStruct.GetJsonCharacterNameList, DataStruct.GetJsonCharacterNameList.Count, delegate () {

			
					/* 初始化角色、开始角色处理事件队列 */
					Util.AddQueueType ("CharacterEventList", CharacterEventList.ToArray ());
					MatType = "all";
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactStart", "all", DataStruct.GetJsonCharacterNameList));

				});

			});
		}
		/// <summary>
		/// Arguments are character, part type, the material JSON and the character's file JSON. The
		/// gate was already closed by SingleMaterials, so it is not checked here.
		/// </summary>
		void StartUpSingleMaterials (UEvent evn) {
			string[] args = evn.eventParams as string[];
			string character = args [0].ToString ();
			string typeName = args [1].ToString ();
			string basejson = args [2].ToString ();
			string comparasonjson = args [3].ToString ();

			// The callback receives the parsed list and the merged JSON text, which becomes
			// currJson.
			CharacterJson.Instance.SingleMaterialsJson (basejson, comparasonjson, typeName, character, delegate (CharacterAppearanceList Json, string str) {
				if (Json == null) {
					bolGenerated = true;
					return;
				}

				currJson = str;

				GameObject obj = null;
				if (DataStruct.CharacterStructDic.ContainsKey (character)) {
					obj = DataStruct.CharacterStructDic [character].CharacterObj;
				}

				// If the character is missing or inactive, or the part type is unknown, nothing is
				// queued and bolGenerated is set back to true here.
				if (obj != null && obj.activeSelf) {
					string modelname = DataStruct.CharacterStructDic [character].baseModeoInfo.baseModelName.ToString ();
					// Plays "<model>_reset", e.g. "m01_reset", on the character, and queues the
					// part change only once that animation finishes.
					AnimManager.PlayAnimatorEvent (modelname + "_reset", obj, delegate () {

						// The change applies only to this one character, and CharacterEventListEnd
						// reuses characterNames for the finish step.
						characterNames = new List<string> ();
						characterNames.Add (character);
						MatType = typeName;
						// Queue per part: suit gets anim and asset, hair gets anim and hair/glass,
						// and glass gets only hair/glass.
						switch (typeName) {
							case "suit":
								Util.AddQueueType ("CharacterEventList", typeof (CharacterAnim), typeof (CharacterAsset));
								AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactStart", "suit", characterNames));
								break;
							case "hair":
								Util.AddQueueType ("CharacterEventList", typeof (CharacterAnim), typeof (CharacterHairGlass));
								AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactStart", "hair", characterNames));
								break;
							case "glass":
								Util.AddQueueType ("CharacterEventList", typeof (CharacterHairGlass));
								AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactStart", "glass", characterNames));
								break;
							default:
								bolGenerated = true;
								break;
						}
					});
				} else {
					bolGenerated = true;
				}
			});
		}
		/***********************************************************
			Type : function
			Desc : 每步完成后回调
		************************************************************/
		void CharacterEventListEnd () {
			// MatType was set by whichever request started the queue. It picks which finish queue
			// to register, and it must match the types that the "EventCharactFinish" handlers
			// report back. Partial changes finish only the characters in characterNames; "all"
			// finishes every loaded character.
			switch (MatType) {
				/* 初始化角色、开始角色处理事件队列 */
				case "suit":
					Util.AddQueueType ("CharacterFinish", typeof (CharacterAnim), typeof (CharacterAsset));
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactFinish", "suit", characterNames));
					break;
				case "hair":
					Util.AddQueueType ("CharacterFinish", typeof (CharacterAnim), typeof (CharacterHairGlass));
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactFinish", "hair", characterNames));
					break;
				case "glass":
					Util.AddQueueType ("CharacterFinish", typeof (CharacterAnim), typeof (CharacterHairGlass));
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactFinish", "glass", characterNames));
					break;
				case "all":
					Util.AddQueueType ("CharacterFinish", typeof (CharacterAnim), typeof (CharacterAsset));
					// Unlike the partial cases, "all" sends the full parsed name list rather than
					// characterNames.
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactFinish", "all", DataStruct.GetJsonCharacterNameList));
					break;
			}
		}
		/***********************************************************
			Type : function
			Desc : 角色加载完后回调处理
		************************************************************/
		void CharacterCreateFinish () {
			GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("CharacterCreateFinish");
			// Reopening the gate here ends the build, so the next StartUpCharacter or
			// SingleMaterials request is accepted.
			bolGenerated = true;
			
            if (GameManagerEx.instance != null)
            {
                // The whole parsed name list is handed over, even when only one character's part
                // changed.
                GameManagerEx.instance.AddCustomPerson(DataStruct.GetJsonCharacterNameList);
            }

        }

	}
}
