/*
 * Receives string commands from the Android Java layer, which calls these public methods by name
 * with at most one string argument, and passes each on to the shared GameManagerEx singleton.
 * Messages with several values pack their fields into one string separated by '&'. They are split
 * here and parsed with int.Parse or float.Parse, so a missing field or non-numeric text throws
 * before anything is passed on. Most handlers first log the raw message back to the device through
 * sendDeviceMsgManager, then call the matching GameManagerEx method, starting it with
 * StartCoroutine on this component when it returns an iterator.
 */
using UnityEngine;
using ObbeLio;
using LitJson;
using System.IO;
using System;

// 接受java发来的消息
public class RecieveDeviceMsgManager : MonoBehaviour
{
	[HideInInspector]
	public static RecieveDeviceMsgManager instance;
	/// <summary>
	/// Field separator for every message with several values; the Java side must join fields with
	/// this same character.
	/// </summary>
	private static char sp = '&';

	void Awake()
	{
		RecieveDeviceMsgManager.instance = this;
	}

	void OnDestroy()
	{
		RecieveDeviceMsgManager.instance = null;
	}

	//----------------------以下是java发来的---------------------------
	// 选择场景
	public void chooseScene(string pathAndType)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseScene :" + pathAndType);
		// Expects "path&type": "scenes/park&2" gives path "scenes/park" and type 2. A message
		// without '&' throws at arr[1], and a non-integer type throws FormatException.
		string[] arr = pathAndType.Split(sp);
		string path = arr [0];
		int type = int.Parse (arr[1]);
		// The coroutine runs on this component, so it stops if this GameObject is disabled or
		// destroyed; the same holds for every StartCoroutine below.
		StartCoroutine(GameManagerEx.instance.chooseScene(path, type));
	}

	// 选择人物
	public void chooseActor(string actorName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseActor :" + actorName);
		StartCoroutine(GameManagerEx.instance.chooseActor(actorName));
	}

	// 选择动作
	public void chooseAction(string pathAndNameAndisMoveAction)
	{
		// Needs four fields "path&name&move&face". For "acts/run&run&1&smile", isMoveAction is
		// true; any move value other than exactly "1" counts as false.
		string[] arrParam = pathAndNameAndisMoveAction.Split (sp);
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseAction :" + pathAndNameAndisMoveAction);
		string actionPath = arrParam[0];
		string actionName = arrParam[1];
		// 是否是移动动作
		bool isMoveAction = arrParam[2] == "1";
		// 表情名字
		string faceActionName = arrParam [3];
		// The action is applied to whichever actor is selected at the moment of the call; the two
		// zeros and true are passed through as given.
		StartCoroutine(GameManagerEx.instance.chooseAction(actionPath, actionName, GameManagerEx.instance.selectActor, faceActionName, 0, 0, true, isMoveAction));
	}

	// 变化控制方式 1：控制衣橱 2：往前走 3：往后走
	public void changeControlType(string type)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager changeControlType :" + type);
		GameManagerEx.instance.changeControlType (int.Parse (type));
	}
	// 选择相机类型
	public void chooseCameraType(string type)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseCameraType :" + type);
		GameManagerEx.instance.chooseCameraType(int.Parse(type));
	}
	// 选择跟随相机的对象
	public void chooseFollowCameActor()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseFollowCameActor :");
		GameManagerEx.instance.chooseFollowCameraActor();
	}
	// 设置文字的位置和内容
	public void setWords(string posAndWords)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager setWords :" + posAndWords);
		string[] posAndWordsArr = posAndWords.Split (sp);
		// The words are everything after the first '&', not the second split field, so the text
		// may itself contain '&': "3&hi&there" yields position 3 and words "hi&there". With no
		// '&', IndexOf returns -1, words becomes the whole message, and int.Parse of it throws
		// unless the message is numeric.
		string words = posAndWords.Substring (posAndWords.IndexOf (sp) + 1);
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager words :" + words);
		GameManagerEx.instance.setTextPosAndWords (int.Parse (posAndWordsArr [0]), words);
	}
	// 开始动作
	public void beginAction()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager beginAction :");
		StartCoroutine(GameManagerEx.instance.beginAction());
	}
	// 停止动作
	public void stopAction()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager stopAction :");
		GameManagerEx.instance.stopAction ();
	}
	public void replay(string clipName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager replay :" + clipName);
		GameManagerEx.instance.replay (clipName);
	}
	public void loadFrameByClipName(string clipName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager loadFrameByClipName :" + clipName);
		// Loads frame index 0 of the named clip; the true flag is forwarded unchanged.
		GameManagerEx.instance.loadFrameByClipNameAndIndex (clipName, 0, true);
	}
	public void getClipList()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager getClipList :");
		GameManagerEx.instance.getClipList ();
	}
	public void deleteClip(string clipName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager deleteClip :" + clipName);
		GameManagerEx.instance.deleteClipPossibleCancel (clipName);
	}
	public void swapClip(string fromAndTo)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager swapClip :" + fromAndTo);
		// Expects two integer indices "from&to", such as "2&5". Both are parsed before
		// swapClipPosssibleCancel is called, so a malformed message changes nothing.
		string[] fromAndToArr = fromAndTo.Split (sp);
		int from = int.Parse (fromAndToArr [0]);
		int to = int.Parse (fromAndToArr [1]);
		GameManagerEx.instance.swapClipPosssibleCancel (from, to);
	}
	public void editClipEnd(string beSure)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager editClipEnd :" + beSure);
		// replayComplete is called before endEditClip, and the beSure text is passed on unparsed.
		GameManagerEx.instance.replayComplete ();
		GameManagerEx.instance.endEditClip (beSure);
	}
	public void deleteLastClip()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager deleteLastClip :");
		GameManagerEx.instance.deleteLastClip ();
	}
	public void recordVideo()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager recordVideo :");
		StartCoroutine (GameManagerEx.instance.recordVideo());
	}
	public void setFilmName(string filmName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager setFilmName :");
		GameManagerEx.instance.setFilmName (filmName);
	}
	// 镜头移动
	public void cameraMove(string moveDir)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager cameraMove :" + moveDir);
		GameManagerEx.instance.cameraMove (moveDir);
	}
	public void ratateEnd(string isOk)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager ratateEnd :" + isOk);
		GameManagerEx.instance.ratateEnd (isOk);
	}
	public void switchFragment(string index)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager switchFragment :" + index);
		// The index is parsed before the coroutine starts, so malformed text throws here rather
		// than inside switchFragment.
		StartCoroutine(GameManagerEx.instance.switchFragment(int.Parse(index)));
	}
	public void resetIntersectObj(string index)
	{
		// Sends no device log. The index is parsed first, so bad input throws before any Java
		// handle is touched.
		int idx = int.Parse (index);
		SendDeviceMsgManager sendDeviceMsgManager = GameManagerEx.instance.sendDeviceMsgManager;
		// Each old Java handle is disposed before it is replaced, which releases its Java
		// reference at once instead of leaving it to garbage collection.
		if (sendDeviceMsgManager.Jo != null) {
			sendDeviceMsgManager.Jo.Dispose ();
		}
		if (sendDeviceMsgManager.Ajo != null) {
			sendDeviceMsgManager.Ajo.Dispose ();
		}
		if (sendDeviceMsgManager.Jc != null) {
			sendDeviceMsgManager.Jc.Dispose ();
		}
		// The activity is looked up fresh through UnityPlayer.currentActivity, then Jo is pointed
		// at the fragment field matching the page type. For an index matching none of the three
		// page types, Jo is not reassigned.
		sendDeviceMsgManager.Jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		sendDeviceMsgManager.Ajo = sendDeviceMsgManager.Jc.GetStatic<AndroidJavaObject> ("currentActivity");
		if (idx == PageType_.PageTypeMakeVideo) 
		{
			sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject> ("makeVideoFragment");
		}
		else if (idx == PageType_.PageTypeEditVideo) 
		{
			sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject> ("editClipFragment");
		}
		else if(idx == PageType_.PageTypeChangeEquip)
		{
			sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject> ("changeEquipFragment");
		}
	}
	public void getVideoInfo()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager getVideoInfo :");
		GameManagerEx.instance.getVideoInfo ();
	}
	public void movePathEnd()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager movePathEnd :");
		GameManagerEx.instance.movePathEnd ();
		// The guide message for the action step is sent only after movePathEnd returns.
		GameManagerEx.instance.sendDeviceMsgManager.sendGuideMessage (GuideType_.GUIDE_TYPE_Action);
	}
	public void deleteActor()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager deleteActor :");
		GameManagerEx.instance.deleteActor (GameManagerEx.instance.selectActor);
	}
	public void getWordsPos()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager getWordsPos :");
		GameManagerEx.instance.sendDeviceMsgManager.showAddWordsDialog ();
	}
	public void getCameraType()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager getCameraType :");
		GameManagerEx.instance.sendDeviceMsgManager.sendCameraType ();
	}
	public void getCurrentScenePath()
	{
		// These two path queries log nothing before replying.
		GameManagerEx.instance.sendDeviceMsgManager.sendCurrentScenePath ();
	}
	public void getCurrentAllActorPath()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendCurrentAllActorPath ();
	}
	public void UnloadCurrentScene()
	{
		GameManagerEx.instance.ResetMainScene();
	}
	public void chooseSpecial(string pathAndName)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager chooseSpecial :" + pathAndName);
		// Expects "path&name"; a message without '&' throws at arr[1].
		string[] arr = pathAndName.Split(sp);
		string specialPath = arr [0];
		string specialName = arr [1];
		StartCoroutine(GameManagerEx.instance.chooseSpecial(specialPath,specialName));
	}

	public void saveToDraft()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager saveToDraft");
		GameManagerEx.instance.sendSaveToDraft(true);
	}

	public void resumeFromDraft(string filmFolderPath)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager resumeFromDraft");
		StartCoroutine(GameManagerEx.instance.resumeFromDraft(filmFolderPath));
	}

	public void cancelRecordVideo()
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager cancelRecordVideo");
		GameManagerEx.instance.cancelRecordVideo();
	}

	public void setCameraComplete(string param)
	{
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("RecieveDeviceMsgManager setCameraComplete:"+param);
		GameManagerEx.instance.setCameraComplete (param);
	}

	public void setMovePathForSelectActor(string position)
	{
		// Expects screen pixel coordinates "x&y". Any other field count falls back to (200, 200),
		// while two non-integer fields throw.
		string[] arr = position.Split (sp);
		int posX = 200;
		int posY = 200;
		if (arr.Length == 2) {
			posX = int.Parse (arr [0]);
			posY = int.Parse (arr [1]);
		}
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("setMovePathForSelectActor" + position);
		Camera camera = GameManagerEx.instance.getCurCamera ();
		GameObject selectActor = GameManagerEx.instance.selectActor;
		if (camera != null && selectActor != null) {
			// The screen point is converted at depth 0, and the resulting z is replaced with the
			// actor's own z, so the path's end stays in the actor's depth plane.
			Vector3 dstWorldPos = camera.ScreenToWorldPoint (new Vector3 (posX, posY, 0f));
			GameManagerEx.instance.drawLineRender (new Vector3 (dstWorldPos.x, dstWorldPos.y, selectActor.transform.position.z), true, selectActor);
		}
		// The guide message is sent even when there is no camera or selected actor and nothing was
		// drawn.
		GameManagerEx.instance.sendDeviceMsgManager.sendGuideMessage (GuideType_.GUIDE_TYPE_SetMovePathOk);
	}

	public void addActionForSelectActor()
	{
		GameObject selectActor = GameManagerEx.instance.selectActor;
		// 为了引导，做容错处理
		if (selectActor == null && GameManagerEx.instance.curAllActors.Count >0) {
			// With no selection, the most recently added actor (the last in curAllActors) is
			// chosen and stored back as selectActor, so later commands act on it too.
			selectActor = GameManagerEx.instance.curAllActors [GameManagerEx.instance.curAllActors.Count - 1];
			GameManagerEx.instance.selectActor = selectActor;
		}
		if (selectActor != null) {
			Animator speActorAnimator = selectActor.GetComponent<Animator> ();
			if (speActorAnimator != null) {
				// Both names stay empty when no known state matches, and selectAction is still
				// sent with the empty strings.
				string actionName = string.Empty;
				string faceActionName = string.Empty;
				// 第一层动画
				GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("layer0Name:" + speActorAnimator.GetLayerName (0));
				AnimatorStateInfo asi = speActorAnimator.GetCurrentAnimatorStateInfo (0);
				// Idle and Human_welcom report their state name. Action1 instead reports the first
				// clip on layer 0 whose name contains actionAssetRootFolderName, skipping null
				// clips. Any other state leaves actionName empty.
				if (asi.IsName ("Idle")) {
					actionName = "Idle";
				} else if (asi.IsName ("Human_welcom")) {
					actionName = "Human_welcom";
				} else if (asi.IsName ("Action1")) {
					AnimatorClipInfo[] aci = speActorAnimator.GetCurrentAnimatorClipInfo (0);
					for (int n = 0; n < aci.Length; ++n) {
						if (aci [n].clip == null) {
							continue;
						}
						if (aci [n].clip.name.Contains (GameManagerEx.actionAssetRootFolderName)) 
						{
							actionName = aci [n].clip.name;
							break;
						}
					}
				}
				// 判断第二层动画
				if (speActorAnimator.layerCount > 1) {
					// 第二层动画
					GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("layer0Name:" + speActorAnimator.GetLayerName (1));
					AnimatorStateInfo asi1 = speActorAnimator.GetCurrentAnimatorStateInfo (1);
					// Takes the first name in allFaceActionStateNamesArray that layer 1 is
					// playing; the no-face log fires only after the last name fails. An empty
					// array leaves faceActionName empty with no log.
					for (int i = 0; i < GameManagerEx.instance.allFaceActionStateNamesArray.Length; ++i) {
						GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog (GameManagerEx.instance.allFaceActionStateNamesArray [i]);
						if (asi1.IsName (GameManagerEx.instance.allFaceActionStateNamesArray [i])) {
							faceActionName = GameManagerEx.instance.allFaceActionStateNamesArray [i];
							break;
						} else {
							if (i == GameManagerEx.instance.allFaceActionStateNamesArray.Length - 1) {
								GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("此人物没有表情动作：" + faceActionName);
							}
						}
					}
				} else {
					GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog ("RecieveDeviceMsgManager - addActionForSelectActor - layerCount must be 2");
				}
				GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("faceActionName : " + faceActionName + ",actionPath : " + actionName);
				// Reports the actor's GameObject name with the face and body names; an actor
				// without an Animator sends nothing.
				GameManagerEx.instance.sendDeviceMsgManager.selectAction(selectActor.name, faceActionName, actionName);
			}
		}
	}

	public void pauseFaceModelAnim()
	{
		// Uses the first name in GetJsonCharacterNameList as the key into CharacterStructDic, so
		// an empty list or a missing key throws. Speed 0 freezes the animator, and
		// resumeFaceModelAnim sets it back to 1.
		GameObject gameObj = DataStruct.CharacterStructDic[DataStruct.GetJsonCharacterNameList[0]].CharacterObj;
		Animator curAnimator = gameObj.GetComponent<Animator> ();
		if (curAnimator != null) {
			curAnimator.speed = 0;
		}
	}
	public void resumeFaceModelAnim()
	{
		GameObject gameObj = DataStruct.CharacterStructDic[DataStruct.GetJsonCharacterNameList[0]].CharacterObj;
		Animator curAnimator = gameObj.GetComponent<Animator> ();
		if (curAnimator != null) {
			curAnimator.speed = 1;
		}
	}
	public void setCameraEffect(string effectName)
	{
		// Only "blur" is recognised and any other name does nothing; the BlurEffect must already
		// be on the current camera.
		if (effectName == "blur") {
			Camera camera = GameManagerEx.instance.getCurCamera ();
			if (camera != null) {
				BlurEffect blurEffect = camera.GetComponent<BlurEffect> ();
				if (blurEffect != null) {
					blurEffect.enabled = true;
				}
			}
		}
	}
	public void cancleCameraEffect()
	{
		// Disables blur whatever effect was set, and does nothing when there is no camera or
		// BlurEffect.
		Camera camera = GameManagerEx.instance.getCurCamera ();
		if (camera != null) {
			BlurEffect blurEffect = camera.GetComponent<BlurEffect> ();
			if (blurEffect != null) {
				blurEffect.enabled = false;
			}
		}
	}
	public void recieveFaceBeautyData(string prams)
	{
		// Expects "type&progress". Progress is parsed with the invariant culture, so "0.5" reads
		// the same on devices whose locale uses a decimal comma.
		int skinType = int.Parse (prams.Split (sp) [0]);
		float progress = float.Parse (prams.Split (sp) [1], System.Globalization.CultureInfo.InvariantCulture);
		Transform skinTransform = DataStruct.CharacterStructDic[DataStruct.GetJsonCharacterNameList[0]].CharacterObj.transform.FindChild ("skin");
		// sharedMaterial is edited, so the change reaches every renderer that uses this material,
		// not just this character.
		Material material = skinTransform.GetComponent<Renderer> ().sharedMaterial;
		if (skinType == 1) {
			// Type 1 maps progress 0..1 to _emission 0.5..1, so 0.4 gives 0.7. Type 2 inverts
			// progress into _gloss, so 0.4 gives 0.6. Other types change nothing.
			material.SetFloat ("_emission",progress/2 + 0.5f);
		} else if (skinType == 2) {
			material.SetFloat ("_gloss", 1 - progress);
		}
	}
	public void chooseGuideActor(string actorPath)
	{
		// The actor is loaded only when no actor of that name exists, so repeated guide messages
		// do not add duplicates.
		GameObject actorObj = GameManagerEx.instance.findActorByName (actorPath);
		if (actorObj == null) {
			StartCoroutine (GameManagerEx.instance.chooseActor (actorPath, true));
		}
	}
	public void ShowAvatar(string pathAndGender)
	{
		// Expects "dir" or "dir&gender"; gender defaults to "m" unless exactly two fields arrive.
		string[] param = pathAndGender.Split (sp);
		string dirName = param [0];
		string gender = "m";
		if (param.Length == 2) {
			gender = param [1];
		}
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog(dirName);
		// 获取资源文件名
		int dirNameLength = dirName.Length;
		// ResourceFile is the last path segment: "packs/hair01" gives index 6, ResourceFile
		// "hair01" and txtPath "packs/hair01/hair01.txt". Without '/', LastIndexOf returns -1,
		// index is 0 and the whole name is used.
		int index = dirName.LastIndexOf ('/') + 1;
		string ResourceFile = dirName.Substring (index, dirNameLength - index);
		string txtPath = dirName + "/" + ResourceFile + ".txt";
		// 判断路径下文件是否存在
		if (dirName != string.Empty && !File.Exists (txtPath)) {
			// A default description is written only when the file is absent, so an existing edited
			// file is never overwritten. An empty path has no pack to describe: it builds a default
			// avatar from the FacePack folder.
			CharacterJson.Instance.DefaultJson(ResourceFile, gender, str => File.WriteAllText(txtPath, str));
		}
		// EventCharactInit is raised with dirName whether or not a description was written.
		GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog("ShowAvatar:");
		// event
		AppFacade.Instance.SendEventCommand(new UEvent("EventCharactInit", dirName, null));
	}

	public void ChangeItem(string assetName)
	{
		StartCoroutine (GameManagerEx.instance.changeItem(assetName));
	}

	public void saveFaceModelIcon(string iconPath)
	{
		// EventSaveChangeItem is raised before the icon-saving coroutine is started.
		AppFacade.Instance.SendEventCommand(new UEvent("EventSaveChangeItem", null, null));
		StartCoroutine (GameManagerEx.instance.saveFaceModelIcon(iconPath));
	}

	public void removeCharacter()
	{
		GameManagerEx.instance.removeCharacter ();
	}
}
