/*
 * Records and replays the transform, animation and particle state of each object, driven from
 * Update through flags on the GameManagerEx singleton. While isAction is set, each frame first
 * moves actors along their path lines, then places the follow camera, then appends one snapshot of
 * every child of parentTrans to the current clip. While isReplay is set, each frame restores every
 * recorded object from the clip's frame at replayFrameIndex and advances that index. Replay ends
 * once any object runs out of frames, and nothing runs while isRecordVideo is set.
 */
using UnityEngine;
using Vectrosity;

// 录像管理
public class RecordManager : MonoBehaviour 
{
	[HideInInspector]
	public float replayTimes = 0.0f;
	[HideInInspector]
	public float replayFrameIndex = 0.0f;

	// 记录所有的对象的信息
	public void recordObjectsInfo(int recordType)
	{
		GameManagerEx gameManager = GameManagerEx.instance;
		// 把所以信息录制到哪一个clip里面(临时的或者保存用的)
		ClipInfo clipInfo = null;
		if (recordType == 1) {
			clipInfo = gameManager.currentClipInfo;
		} else if (recordType == 2) {
			clipInfo = gameManager.saveClipInfo;
		}
		Transform parent = gameManager.parentTrans;
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild (i);
			// Inactive children are recorded too, so every object keeps one frame entry per
			// clip frame and replay finds its pose at the clip's frame index.
			ObjectInfoPerFrame objInfo = new ObjectInfoPerFrame (child.gameObject);
			ObjectInfo findObjInfo = null;
			// Objects are matched by GameObject name and the first match wins, so two children
			// with the same name share one ObjectInfo.
			for (int j = 0; j < clipInfo.objectInfos.Count; j++) {
				if (child.name == clipInfo.objectInfos [j].name) {
					findObjInfo = clipInfo.objectInfos [j];
					break;
				}
			}
			if (findObjInfo != null) {
				if (objInfo.specialTime != -1) {
					// specialTimeOffset is the change since the previous recorded frame: a
					// previous 1.20 and a current 1.25 give 0.05. A current value of -1 marks no
					// effect time and skips this.
					objInfo.specialTimeOffset = objInfo.specialTime - findObjInfo.frameInfos [findObjInfo.frameInfos.Count - 1].specialTime;
				}
				findObjInfo.frameInfos.Add (objInfo);
			} else {
				findObjInfo = new ObjectInfo (child.gameObject);
				clipInfo.objectInfos.Add (findObjInfo);
				findObjInfo.frameInfos.Add (objInfo);
			}
		}
		if (recordType == 1) {
			clipInfo.frameCount++;
		}
	}

	// ---------------------主循环--------------------------------
	public void Update () 
	{
		GameManagerEx gameManager = GameManagerEx.instance;
		if (gameManager.isRecordVideo) {
			return;
		}
		// Movement runs first so that the follow camera and the recorded snapshot both see this
		// frame's positions.
		if (gameManager.isAction) { 
			// 先处理移动，再处理动画，因为动作要覆盖那只脚着地，动作起的作用是位置/旋转，动作的动作的作用是动作
			for (int i = 0; i < gameManager.allVectorLines.Count; i++) {
				VectorLine vectorLine1 = gameManager.allVectorLines [i];
				GameObject actor = gameManager.findActorByName (vectorLine1.name);
				if (actor == null) {
					continue;
				}
				if (actor.tag == "play") {
					float distance = Vector3.Distance (vectorLine1.points3 [0], vectorLine1.points3 [1]);
					// In 3D only the facing is set here; this loop does not change the position.
					if (gameManager.sceneType == SceneType_.SceneType3D) {
						actor.transform.rotation = Quaternion.LookRotation (vectorLine1.points3 [1] - vectorLine1.points3 [0]);
					} else {
						gameManager.setActorRotationWhenDrawLine (vectorLine1.points3 [1], actor);
						// 2D actors move at 1.5 units per second. With distance 3, timeConst is 2,
						// so at 60 fps t rises by 1/120 per frame, or 0.025 units. Lerp clamps t
						// at 1, so the actor stops exactly on the end point.
						float timeConst = distance / 1.5f;
						float haveCoveredDistance = Vector3.Distance (actor.transform.position, vectorLine1.points3 [0]);
						actor.transform.position = Vector3.Lerp (vectorLine1.points3 [0], vectorLine1.points3 [1], haveCoveredDistance / distance + Time.deltaTime / timeConst);
					}
					// Reaching the end retags the actor "not_play" so later frames skip it,
					// removes its line, and returns animated actors to Idle.
					if (Vector3.Distance (vectorLine1.points3 [0], actor.transform.position) >= distance) {
						actor.tag = "not_play";
						gameManager.removeLineRenderByName (actor.name);
						Animator animator = actor.GetComponent<Animator> ();
						if (animator != null) {
							// 人还要进入Idle状态
							gameManager.playDefaultAction("Idle", actor, 0f, null, 0f);
						}
					}
				}
			}
			// 移动摄像机
			setCameraPosByType ();
			// 录制东西 move/action（行走和动画状态）
			recordOneFrame ();
		} else if (gameManager.isReplay) {
			// curReplayClipIndex selects the clip; a null entry skips the body and leaves
			// replayFrameIndex unchanged.
			ClipInfo clipInfo = gameManager.clipInfoList [gameManager.curReplayClipIndex];
			// 逐个对象回放
			if (clipInfo != null) {
				// 找到 当前clip的name，然后找到这片段的所有对象
				for (int i = 0; i < clipInfo.objectInfos.Count; i++) {
					// When any object has no frame at this index, isReplay is cleared, but the
					// remaining objects are still restored and the index still advances;
					// checkReplayEnd then runs once after the loop.
					ObjectInfo objInfo = clipInfo.objectInfos [i];
					Transform trans = gameManager.GetTransform (objInfo.name);
					// 回放播放到的帧数不能超过这个ObjectInfo包含的帧数
					if (gameManager.replayFrameIndex < objInfo.frameInfos.Count) {
						ObjectInfoPerFrame frameInfo = objInfo.frameInfos [gameManager.replayFrameIndex];
						trans.position = new Vector3 (frameInfo.px, frameInfo.py, frameInfo.pz);
						trans.rotation = new Quaternion (frameInfo.rx, frameInfo.ry, frameInfo.rz, frameInfo.rw);
						trans.localScale = new Vector3 (frameInfo.sx, frameInfo.sy, frameInfo.sz);
						if (frameInfo.animName != "") {
							Animator ar = trans.gameObject.GetComponent<Animator> ();
							if (ar != null) {
								// Speed 0 keeps the animator from advancing on its own, so the
								// pose comes only from the recorded animTime and faceAnimTime
								// passed to the play call.
								ar.speed = 0;
								if (ar.runtimeAnimatorController != null) {
									// 因为在create新工程的时候有个叫Idle的动画，为了方便直接判断Idle或Human_welcom
									if (frameInfo.animName == "Idle" || frameInfo.animName == "Human_welcom") {
										gameManager.playDefaultAction (frameInfo.animName, trans.gameObject,frameInfo.animTime,objInfo.faceAnimName,frameInfo.faceAnimTime);
									} else {
										// States other than the two defaults replay the object's
										// stored actionAnimPath rather than the frame's animName.
										gameManager.playAction (objInfo.actionAnimPath, trans.gameObject, objInfo.faceAnimName, frameInfo.animTime, frameInfo.faceAnimTime, false, false);
									}
								}
							}
						}
						// 特效
						float oldTimeScale = Time.timeScale;
						// Time.timeScale is zeroed only around the manual Simulate step and
						// restored to its previous value right after.
						Time.timeScale = 0;
						ParticleSystem ps = trans.gameObject.GetComponentInChildren<ParticleSystem> ();
						// 在动作没有移动到现在的特效绑点之前都需要计时，这样才能特效
						if (ps != null && frameInfo.specialTime != -1 && ps.IsAlive ()) {
							// time/deltaTime/fixedTime每次videoPostProcess还未recordFrame就会调用此方法，所以使用固定帧率
							float deltaTime = 1f / GameManagerEx.frameRate;
							// Advances a live system by one fixed step, such as 1/30 s at a frame
							// rate of 30, including children and without restarting. Objects
							// without a particle system, with specialTime -1 or with a dead system
							// are not stepped.
							ps.Simulate (deltaTime, true, false);
						}
						Time.timeScale = oldTimeScale;
					} else {
						gameManager.isReplay = false;
					}
				}
				gameManager.replayFrameIndex++;
			}
			if (!gameManager.isReplay) {
				gameManager.checkReplayEnd ();
			}
		}
	}

	// 录制频率
	private void recordOneFrame()
	{
		// recordTime grows by 1/targetFrameRate per recorded frame rather than by real elapsed
		// time: 1/30 s at 30 fps even if a frame runs slow. The frame that reaches recordTotalTime
		// is still recorded before stopAction is called.
		GameManagerEx gameManager = GameManagerEx.instance;
		// 如果只播放clip，那么还可以继续录制当前内容
		if (gameManager.isAction){
			// 记录时间和当前片段信息
			gameManager.recordTime += 1.0f/Application.targetFrameRate;
			// 通知UpdateTimeCounter
			gameManager.sendDeviceMsgManager.noticeUpdateProgess(gameManager.recordTime);
			// 记录交互对象和人物的信息
			recordObjectsInfo (1);
			// 是否录制的部分已经超时，现在界面是 => 最多拍摄五分钟，达到最大值不能继续录制
			if (gameManager.recordTime >= GameManagerEx.recordTotalTime) {
				gameManager.sendDeviceMsgManager.sendToastHint("录制时间达到最大值，不能继续录制");
				gameManager.stopAction ();
			}
		}
	}

	private void setCameraPosByType()
	{
		// Only a 3D scene in follow mode moves the camera. Each frame its position becomes the
		// target's position plus cameraGameObjOffsetPos, and its rotation is left alone.
		GameManagerEx gameManager = GameManagerEx.instance;
		if (gameManager.sceneType == SceneType_.SceneType3D) {
			Camera curCamera = gameManager.getCurCamera ();
			GameObject objCameraFollow = gameManager.gameObjCameraFollow;
			if (curCamera == null || objCameraFollow == null) {
				return;
			}
			Vector3 offsetPos = gameManager.cameraGameObjOffsetPos;
			if (gameManager.cameraType == CameraType_.CameraTypeFollow) {
				curCamera.transform.position = objCameraFollow.transform.position + offsetPos;
			}
		}
	}
}
