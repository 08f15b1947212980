/*
 * Re-skins the heads of a list of characters when a start event arrives. Execute registers
 * handlerStart. On the parameter "all", handlerStart subscribes six part handlers to
 * "EventCharactHeadParts", and HeadSkinManager then walks the names; for each active character
 * whose skin folder differs from the one in DataStruct.CharactPathDic, it records the new folder
 * and sends that event. The handlers load the texture and vertex files from that folder into the
 * skin, eyes, teeth and tongue. When the walk ends, a completion event is sent and the six
 * handlers are unsubscribed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace ObbeLio
{
	/// <summary>
	/// Character skin head.
	/// </summary>
	public class CharacterSkinHead:ControllerCommand
	{

		/// <summary>
		/// HeadSkinManager sets this to the folder of the character being processed, and every part
		/// handler reads it; the handlers take the folder from here, not from the event, so it must
		/// still hold that character's path when they run.
		/// </summary>
		string headModelPath=string.Empty;

		public override void Execute(IMessage message) {
			//事件切换脸皮肤
			AppFacade.Instance.RegisterEventCommand("EventCharactStart", handlerStart);
		}

		private void handlerStart(UEvent evn){
			List<string> strlist=evn.target as List<string>;
			bool bol=false;
			string str;
			str=evn.eventParams.ToString();
			switch (str) {
			case "all":
				bol=true;
				break;
			default:
				break;
			}
			if (bol) {
				// Subscribing before the walk and unsubscribing in its completion callback means
				// the part handlers only respond to events sent during this run.
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadSkin);
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadEyeL);
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadEyeR);
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadTeethU);
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadTeethL);
				AppFacade.Instance.RegisterEventCommand ("EventCharactHeadParts", CharacterHeadTongue);
				HeadSkinManager (strlist, strlist.Count, ()=>{
					AppFacade.Instance.SendEventCommand (new UEvent ("EventCharactEventIsOver", "CharacterEventList", typeof(CharacterSkinHead)));
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadSkin);
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadEyeL);
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadEyeR);
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadTeethU);
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadTeethL);
					AppFacade.Instance.RemoveEventCommand ("EventCharactHeadParts", CharacterHeadTongue);
				});
			}
		}

		/// <summary>
		/// Heads the skin manager.
		/// </summary>
		/// <param name="nameList">Name list.</param>
		/// <param name="action">Action.</param>
		void HeadSkinManager(List<string> nameList,int number,System.Action action){
			// A list that Util.BolListValue rejects finishes at once by calling action.
			if (Util.BolListValue (nameList)) {
				if (number!=0) {
					// number counts the names left and indexes from the end: ["a","b"] with number
					// 2 handles "b", then "a", then calls action at 0. Each name adds one level of
					// recursion.
					string curName=nameList[number-1].ToString();
					number-=1;
					if (curName!=string.Empty) {
						GameObject headObj=null;
						// With no path stored for this name, skinPath keeps this initial text, so
						// the comparison below normally fails and the new path is recorded.
						string skinPath="null";
						if (DataStruct.CharacterStructDic.ContainsKey(curName)) {
							headObj=DataStruct.CharacterStructDic[curName].CharacterObj;
						}
						if (headObj!=null) {
							// Names that are empty or unregistered, that have no object, or whose
							// object is inactive are skipped without any event.
							if (headObj.activeSelf) {
								headModelPath=DataStruct.CommonAssetPath+DataStruct.CharacterStructDic[curName].baseModeoInfo.skinMideoPath.ToString();
								if (DataStruct.CharactPathDic.ContainsKey(curName)) {
									skinPath=DataStruct.CharactPathDic[curName].ToString();
								}
								// An unchanged path means this skin is already applied, so no
								// event is sent for it.
								if (headModelPath==skinPath) {
									HeadSkinManager(nameList,number,action);
								}else if (headModelPath!=string.Empty) {
									if (DataStruct.CharactPathDic.ContainsKey(curName)) {
										DataStruct.CharactPathDic[curName]=headModelPath;
									}else{
										DataStruct.CharactPathDic.Add(curName,headModelPath);
									}
									string baseModelName=DataStruct.CharacterStructDic[curName].baseModeoInfo.baseModelName.ToString();
									// The event carries the base model name as its parameter and
									// the head object as its target, which is what each part
									// handler reads back.
									AppFacade.Instance.SendEventCommand(new UEvent("EventCharactHeadParts",baseModelName,headObj));
									HeadSkinManager(nameList,number,action);
								}else{
									HeadSkinManager(nameList,number,action);
								}
							}else{
								HeadSkinManager(nameList,number,action);
							}
						}else{
							HeadSkinManager(nameList,number,action);
						}
					}
					else{
						HeadSkinManager(nameList,number,action);
					}
				}else{
					action();
				}
			}else{
				action();
			}
		}
		/// <summary>
		/// Characters the head skin.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void CharacterHeadSkin(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			TextureProcessing tps=new TextureProcessing();
			Texture2D skinTexture=tps.LoadTexture(headModelPath+"/skinImg.jpg");
			Renderer _smr=Util.Get<Renderer>(tag,"skin");
			// Renderer.material gives this renderer its own material instance, so other objects
			// sharing the material keep their texture.
			_smr.material.SetTexture("_diffuse", skinTexture);
		}

		/// <summary>
		/// 眼睛左- Characters the head eye l.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void  CharacterHeadEyeL(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			SkinnedMeshRenderer smrEyel=Util.Get<SkinnedMeshRenderer>(tag,"eyeL");
			// The callback gets a point fv and the morphed vertices. The point is converted by
			// swapping axes and scaling: x stays, z becomes y and -y becomes z, each divided by
			// IntDivisor, so fv (10, 20, 30) with a divisor of 100 gives (0.1, 0.3, -0.2).
			MorphSkinManager.Instance.LoadVertexPositions(this.headModelPath+"/BineyeLObjOrder.txt",smrEyel,"EyeLU3dMainIdx",baseModelName.ToString(),true,(fv,morphedVertices)=>{
				float x1 = fv.x;
				float y1 = fv.y;
				float z1 = fv.z;
				Vector3 result = Vector3.zero;
				result.x = x1 / DataStruct.IntDivisor;
				result.y = z1 / DataStruct.IntDivisor;
				result.z = -y1 / DataStruct.IntDivisor;
				if (DataStruct.HeadBone.ContainsKey (tag.name.ToString() + "l")) {
					// The converted point is treated as a world position, turned into the bone's
					// parent space and set as the bone's local position. The bone is looked up
					// under the object name plus "l" and is left alone when absent.
					Vector3 localLocation=DataStruct.HeadBone [tag.name.ToString() + "l"].parent.transform.InverseTransformPoint(result);
					DataStruct.HeadBone [tag.name.ToString() + "l"].localPosition=localLocation;
				}
				// Assigning to sharedMesh changes the mesh asset itself, so every renderer using
				// that mesh shows the new vertices.
				smrEyel.sharedMesh.vertices = morphedVertices;
			});
		}

		/// <summary>
		/// 眼睛右- Characters the head eye r.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void  CharacterHeadEyeR(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			SkinnedMeshRenderer smrEyer=Util.Get<SkinnedMeshRenderer>(tag,"eyeR");
			MorphSkinManager.Instance.LoadVertexPositions(this.headModelPath+"/BineyeRObjOrder.txt",smrEyer,"EyeRU3dMainIdx",baseModelName.ToString(),true,(fv,morphedVertices)=>{
				float x1 = fv.x;
				float y1 = fv.y;
				float z1 = fv.z;
				Vector3 result = Vector3.zero;
				result.x = x1 / DataStruct.IntDivisor;
				result.y = z1 / DataStruct.IntDivisor;
				result.z = -y1 / DataStruct.IntDivisor;	
				// Same as the left eye, with the bone keyed by the object name plus "r".
				if (DataStruct.HeadBone.ContainsKey (tag.name.ToString() + "r")) {
					Vector3 localLocation=DataStruct.HeadBone [tag.name.ToString() + "r"].parent.transform.InverseTransformPoint(result);
					DataStruct.HeadBone [tag.name.ToString() + "r"].localPosition=localLocation;
				}
				smrEyer.sharedMesh.vertices = morphedVertices;
			});
		}

		/// <summary>
		/// 上牙- Characters the head teeth u.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void CharacterHeadTeethU(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			SkinnedMeshRenderer smrTeethu=Util.Get<SkinnedMeshRenderer>(tag,"teethUpper");
			// The upper teeth pass false and their callback ignores fv, so no bone moves; only the
			// vertices are replaced.
			MorphSkinManager.Instance.LoadVertexPositions(this.headModelPath+"/BinteethUpperObjOrder.txt",smrTeethu,"TeethUpperU3dMainIdx",baseModelName.ToString(),false,(fv,morphedVertices)=>{
				smrTeethu.sharedMesh.vertices = morphedVertices;
			});
		}

		/// <summary>
		/// 下牙- Characters the head teeth l.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void CharacterHeadTeethL(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			SkinnedMeshRenderer smrTeethd=Util.Get<SkinnedMeshRenderer>(tag,"teethLower");
			MorphSkinManager.Instance.LoadVertexPositions(this.headModelPath+"/BinteethLowerObjOrder.txt",smrTeethd,"TeethLowerU3dMainIdx",baseModelName.ToString(),true,(fv,morphedVertices)=>{
				float x1 = fv.x;
				float y1 = fv.y;
				float z1 = fv.z;
				Vector3 result = Vector3.zero;
				result.x = x1 / DataStruct.IntDivisor;
				result.y = z1 / DataStruct.IntDivisor;
				result.z = -y1 / DataStruct.IntDivisor;
				// The lower teeth move the bone keyed by the object name plus "z", using the same
				// axis conversion as the eyes.
				if (DataStruct.HeadBone.ContainsKey (tag.name.ToString() + "z")) {
					Vector3 localLocation=DataStruct.HeadBone [tag.name.ToString() + "z"].parent.transform.InverseTransformPoint(result);
					DataStruct.HeadBone [tag.name.ToString() + "z"].localPosition=localLocation;
				}
				smrTeethd.sharedMesh.vertices = morphedVertices;
			});
		}

		/// <summary>
		/// 舌头- Characters the head tongue.
		/// </summary>
		/// <param name="uet">Uet.</param>
		private void CharacterHeadTongue(UEvent uet){
			string baseModelName=uet.eventParams.ToString();
			GameObject tag = uet.target as GameObject;
			SkinnedMeshRenderer smrTongue=Util.Get<SkinnedMeshRenderer>(tag,"tongue");
			MorphSkinManager.Instance.LoadVertexPositions(this.headModelPath+"/BintongueObjOrder.txt",smrTongue,"TongueU3dMainIdx",baseModelName.ToString(),false,(fv,morphedVertices)=>{
				smrTongue.sharedMesh.vertices = morphedVertices;
			});
		}

		/// <summary>
		/// Reads six values from fixed vertex indices chosen by typeName and stores them as a
		/// ModelHeadCoordinate under currObjName, replacing any existing entry. The array must have
		/// at least 956 vertices for "female" and 1495 for "male", or indexing throws.
		/// </summary>
		void GetHeadModelArrayValue(Vector3[] vCurVertices,string typeName,string currObjName){
			if (typeName==string.Empty) {
				return;
			}
			float topHeight=0f;
			float bottomHeight=0f;
			float modelHeight=0f;
			float modelMinX=0f;
			float modelMaxX=0f;
			float modelMinZ=0f;
			// Any typeName other than these two leaves all six values at 0, yet that zeroed entry
			// is still stored; only an empty typeName stores nothing.
			switch (typeName) {
			case "female":
				modelMinX=vCurVertices[184].x;
				modelMaxX=vCurVertices[699].x;
				modelMinZ=vCurVertices[49].z;
				bottomHeight=vCurVertices[955].z;
				modelHeight=vCurVertices[62].y;
				topHeight=vCurVertices[37].y;
				break;
			case "male":
				modelMinX=vCurVertices[634].x;
				modelMaxX=vCurVertices[1494].x;
				modelMinZ=vCurVertices[757].z;
				bottomHeight=vCurVertices[810].z;
				modelHeight=vCurVertices[740].y;
				topHeight=vCurVertices[795].y;
				break;
			}
			ModelHeadCoordinate MHC = new ModelHeadCoordinate(topHeight, bottomHeight, modelHeight, modelMinX, modelMaxX, modelMinZ);
			if (DataStruct.ModelHeadCoordinateDic.ContainsKey(currObjName)) {
				DataStruct.ModelHeadCoordinateDic[currObjName]=MHC;
			}else{
				DataStruct.ModelHeadCoordinateDic.Add(currObjName,MHC);
			}
		}

	}
}
