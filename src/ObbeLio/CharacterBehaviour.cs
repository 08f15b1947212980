/*
 * Drives a character model through facade events and one per-frame coroutine. Awake registers five
 * handlers that only set flags or fetch components. Start then runs IEStandbyFaceMoveEvent for the
 * object's lifetime, and it reads those flags each frame to return to a stand clip after
 * customisation, push face morph progress onto the skin, and rotate the model by touch drag. The
 * reset event does not go through the loop and sets the rotation directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace ObbeLio
{
	/// <summary>
	/// Character behaviour.
	/// </summary>
	public class CharacterBehaviour : View
	{
		private Animator animator;
		private GameObject skinobj;
		private bool bolCustom;
		private bool bolFace;
		private bool bolTouch;
		private GameObject MainCamera;
		void Awake () {
			// The camera is looked up once by path; if it is not found, RotaionObject returns at
			// once on every call, so touch rotation stays off.
			MainCamera=GameObject.Find("ChangeEquipScene/camera");
			AppFacade.Instance.RegisterEventCommand("EventCharactCustom",handlerCustom);
			AppFacade.Instance.RegisterEventCommand("EventCharactFaceStartUp",handlerFaceStart);
			AppFacade.Instance.RegisterEventCommand("EventCharactFaceEnd",handlerFaceEnd);
			AppFacade.Instance.RegisterEventCommand("EventCharactMove",handlerMove);
			AppFacade.Instance.RegisterEventCommand("EventCharactResetMove",handlerRotationReset);
			bolCustom=false;
			bolFace=false;
			bolTouch=false;
		}

		// Use this for initialization
		IEnumerator Start () {
			yield return StartCoroutine(IEStandbyFaceMoveEvent());
		}

		private void handlerCustom(UEvent evn){
			// The animator is only fetched here and in the stand-clip callback; until one of them
			// runs, the coroutine's custom and face branches just wait a frame.
			this.animator =this.gameObject.GetComponent<Animator>();
			this.skinobj=Util.Child(this.gameObject,"skin").transform.gameObject;
			//动画播放完成后再播放待机动画
			bolCustom=true;
		}

		private void handlerFaceStart(UEvent evn){
			this.skinobj=Util.Child(this.gameObject,"skin").transform.gameObject;
			MorphSkinManager.Instance.ReSetMorph(skinobj);
			bolFace=true;
		}

		private void handlerFaceEnd(UEvent evn){
			bolFace=false;
			bolCustom=false;
		}

		private void handlerMove(UEvent evn){
			string strName="true";
			// Only the exact texts "true" and "false" change bolTouch; any other parameter leaves
			// it as it was.
			strName=evn.eventParams.ToString();
			switch (strName) {
			case "true":
				bolTouch=true;
				break;
			case "false":
				bolTouch=false;
				break;
			}
		}

		private void handlerRotationReset(UEvent evn){
			ResetRotationEvent(gameObject);
		}

		IEnumerator IEStandbyFaceMoveEvent(){
			while (true) {
				// When bolCustom or bolFace is set and there is no animator yet, the continue
				// skips the rest of this frame, touch rotation included.
				if (bolCustom) {
					if (this.animator==null) {
						yield return null;
						continue;
					}
					if (AnimManager.BolAnimPlayEnd (this.animator)) {
						string baseModelName=string.Empty;
						if (DataStruct.CharacterStructDic.ContainsKey(this.gameObject.name.ToString())) {
							// The stand clip name comes from the base model name registered under
							// this object's name, so a base model "x" plays "x_stand"; with no
							// entry nothing plays and bolCustom stays set.
							baseModelName=DataStruct.CharacterStructDic[this.gameObject.name.ToString()].baseModeoInfo.baseModelName.ToString();
						}
						if (baseModelName!=string.Empty) {
							// The callback refreshes the animator and clears bolCustom, which ends
							// this branch; until it runs, the end-of-clip check repeats each
							// frame.
							AnimManager.PlayAnimatorEvent( baseModelName+"_stand", this.gameObject, () => {    
								this.animator=gameObject.GetComponent<Animator>();
								bolCustom=false;
							});
						}
					}
				}

				if (bolFace) {
					if (this.animator==null) {
						yield return null;
						continue;
					}
					string animatorFaceName=string.Empty;
					string currName = AnimManager.GetBasicAnimlink(this.animator.name);
					animatorFaceName = AnimManager.GetBasicFacelink(currName);
					if (animatorFaceName!=string.Empty) {
						// Morph parameters are reset to zero each frame before the face attribute
						// is set from the clip time returned by AnimationForHave.
						MorphSkinManager.Instance.SetMorphParamsReSetZero(skinobj);
						float animTime = AnimManager.AnimationForHave(animatorFaceName, animator);
						MorphSkinManager.Instance.SetAttributeProgress(skinobj,animatorFaceName,animTime);
					}
				}
				if (bolTouch) {
					RotaionObject(gameObject);
				}
				yield return null;
			}
		}

		//旋转模型
		public void RotaionObject (GameObject obj){
			if (MainCamera==null) {
				return;
			}
			// Rotation needs exactly one touch that is moving, and a ray from the camera through
			// Input.mousePosition that hits a collider.
			if (Input.touchCount==1) {
				if (Input.GetTouch(0).phase==TouchPhase.Moved) {
					RaycastHit hit;
					Ray ray=MainCamera.GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
					if (Physics.Raycast(ray, out hit, Mathf.Infinity)) {
						Debug.Log("Physics.RaycastPhysics.Raycast");
						float num=0.0f;
						//向左向右旋转
						num-= Input.GetAxis("Mouse X") * 120.0f * Time.deltaTime;
						obj.transform.Rotate(new Vector3(0,num,0));
					}
				}
			}
		}
		//重置旋转事件
		public void ResetRotationEvent(GameObject obj){
			if (obj!=null) {
				Debug.Log("ResetRotationEventResetRotationEvent");
				Quaternion q;
				q = new Quaternion();
				q.x = 0f;
				q.y = 0f;
				q.z = 0f;
				q.w = 1f;
				// This reads the quaternion's y component, not an Euler angle; when it is zero the
				// object is left as is, otherwise its rotation is set to identity.
				float y=obj.transform.rotation.y;
				if (y!=0f) {
					obj.transform.rotation=q;
				}
			}
		}
 			
	}
}
