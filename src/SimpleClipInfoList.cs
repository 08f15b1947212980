/*
 * Flattens one GameObject's state at a moment into serializable floats and a string: world
 * position, world rotation as raw quaternion components, local scale, animator state and time, and
 * particle time. SimpleClipInfoList wraps a list of SimpleClipInfo records, each giving a clip's
 * name, cover, file and scene paths, use time and frame count.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ObjectInfoPerFrame
{
	public float px;
	public float py;
	public float pz;
	public float rx;
	public float ry;
	public float rz;
	public float rw;
	public float sx;
	public float sy;
	public float sz;
	public string animName=string.Empty;
	public float animTime;
	public float faceAnimTime;
	/// <summary>
	/// -1 marks that no live particle system was found.
	/// </summary>
	public float specialTime=-1.0f;
	public float specialTimeOffset;

	/// <summary>
	/// A null obj leaves every field at its default, so animName stays empty and specialTime stays
	/// -1.
	/// </summary>
	public ObjectInfoPerFrame(GameObject obj)
	{
		if(obj!=null){
			Animator ani=obj.GetComponent<Animator>();
			if(ani!=null&&ani.runtimeAnimatorController!=null){
				AnimatorStateInfo animatorStateInfo=ani.GetCurrentAnimatorStateInfo(0);
				// Any state other than these two is recorded as "Action1", whatever its real name.
				if(animatorStateInfo.IsName("Idle")){
					animName="Idle";
				}else if(animatorStateInfo.IsName("Human_welcom")){
					animName="Human_welcom";
				}else{
					animName="Action1";
				}
				// normalizedTime counts loops in its integer part; for example, 2.25 means a
				// quarter of the way through the third pass.
				animTime=animatorStateInfo.normalizedTime;

				// faceAnimTime comes from layer 1; with only one layer it stays 0 and a device log
				// is sent.
				if(ani.layerCount>1){
					AnimatorStateInfo animatorStateInfoFace=ani.GetCurrentAnimatorStateInfo(1);
					faceAnimTime=animatorStateInfoFace.normalizedTime;
				}else{
					GameManagerEx.instance.sendDeviceMsgManager.sendDeviceLog(obj.name+"animatorController 只有一层，应该有两层");
				}
			}

			ParticleSystem sys=obj.GetComponentInChildren<ParticleSystem>();
			// IsAlive(true) also checks child systems, so specialTime is recorded while any of
			// them still has particles.
			if(sys!=null&&sys.IsAlive(true)){
				specialTime=sys.time;
			}

			Vector3 pos=obj.transform.position;
			px=pos.x;
			py=pos.y;
			pz=pos.z;

			Quaternion rot=obj.transform.rotation;

			rx=rot.x;
			ry=rot.y;
			rz=rot.z;
			rw=rot.w;

			// Scale is local while position and rotation are world values.
			Vector3 scale=obj.transform.localScale;
			sx=scale.x;
			sy=scale.y;
			sz=scale.z;
		}

	}

}


[System.Serializable]
public class SimpleClipInfoList
{
	public List<SimpleClipInfo> simpleClipInfoList;
	public SimpleClipInfoList(){
		simpleClipInfoList=new List<SimpleClipInfo>();
	}
}
[System.Serializable]
public class SimpleClipInfo
{
	public int frameCount;
	public string filePath;
	public string clipName;
	public float useTime;
	public string coverPath;
	public string scenePath;

	public SimpleClipInfo(string clipName,string coverPath,string filePath,float useTime,int frameCount,string scenePath){
		this.clipName=clipName;
		this.coverPath=coverPath;
		this.filePath=filePath;
		this.useTime=useTime;
		this.frameCount=frameCount;
		this.scenePath=scenePath;
	}

}
