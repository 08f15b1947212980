using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// One recorded clip: its scene, caption, special effect and camera settings, and the frames of
/// every object that was active under the recording root.
/// </summary>
[System.Serializable]
public class ClipInfo
{
	public string words;
	public string sceneName;
	public string specialName;
	public int wordsPos;
	public int sceneType;
	public int cameraType;
	public string followActorName;
	public string selectActorName;
	public int frameCount;
	public List<ObjectInfo> objectInfos;

	public ClipInfo(string words,string sceneName,string specialName,int wordsPos,int sceneType,int cameraType,string followActorName,string selectActorName){
		this.words=words;
		this.sceneName=sceneName;
		this.specialName=specialName;
		this.wordsPos=wordsPos;
		this.sceneType=sceneType;
		this.cameraType=cameraType;
		this.followActorName=followActorName;
		this.selectActorName=selectActorName;
		frameCount=0;
		objectInfos=new List<ObjectInfo>();
	}
}

/// <summary>
/// One object of a clip. The caller adds the frames; the constructor only takes what stays the
/// same for the whole clip.
/// </summary>
[System.Serializable]
public class ObjectInfo
{
	public string name;
	/// <summary>
	/// "path&amp;asset" of the clip playing as Action1, else empty.
	/// </summary>
	public string actionAnimPath;
	/// <summary>
	/// The layer-1 face state, else empty.
	/// </summary>
	public string faceAnimName;
	/// <summary>
	/// End of the object's path line; -1 when it has none.
	/// </summary>
	public float px;
	public float py;
	public float pz;
	public List<ObjectInfoPerFrame> frameInfos;

	public ObjectInfo(GameObject obj){
		name=obj.name;
		frameInfos=new List<ObjectInfoPerFrame>();
		actionAnimPath=string.Empty;
		faceAnimName=string.Empty;
		px=-1f;
		py=-1f;
		pz=-1f;

		Animator ani=obj.GetComponent<Animator>();
		if(ani!=null&&ani.runtimeAnimatorController!=null){
			if(ani.GetCurrentAnimatorStateInfo(0).IsName("Action1")){
				AnimatorClipInfo[] clipInfos=ani.GetCurrentAnimatorClipInfo(0);
				for(int i=0;i<clipInfos.Length;i++){
					if(clipInfos[i].clip!=null&&clipInfos[i].clip.name.Contains(GameManagerEx.actionAssetRootFolderName)){
						actionAnimPath=clipInfos[i].clip.name;
						break;
					}
				}
			}
			if(ani.layerCount>1){
				AnimatorStateInfo faceState=ani.GetCurrentAnimatorStateInfo(1);
				string[] faceNames=GameManagerEx.instance.allFaceActionStateNamesArray;
				for(int i=0;i<faceNames.Length;i++){
					if(faceState.IsName(faceNames[i])){
						faceAnimName=faceNames[i];
						break;
					}
				}
			}
		}

		VectorLine line=GameManagerEx.instance.findLineRenderByName(obj.name);
		if(line!=null&&line.points3!=null&&line.points3.Count>=2){
			Vector3 end=line.points3[line.points3.Count-1];
			px=end.x;
			py=end.y;
			pz=end.z;
		}
	}
}
