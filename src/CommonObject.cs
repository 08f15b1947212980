/*
 * Defines groups of public static constants for control, camera, page, text-position, scene and
 * camera-move modes, plus two data holders. SceneObjects bundles up to four GameObjects of one
 * scene so they can be reparented, shown or hidden, and destroyed together. Each of its operations
 * skips null members. SaveDraftData is a plain record of draft fields with an empty constructor.
 */
using UnityEngine;
using System.Collections.Generic;
public class ControlType_{
	/// <summary>
	/// These are mutable static ints rather than consts, so code elsewhere can reassign them at
	/// runtime.
	/// </summary>
	public static int ControlTypeNomalMode=1;
	public static int ControlTypeCameraMode=2;
	public static int ControlTypeRotateMode=3;
	public static int ControlTypeMovePathMode=4;

}

public class CameraType_{
	public static int CameraTypeFix=1;
	public static int CameraTypeFollow=2;
	public static int CameraTypePro=3;

}

public class PageType_{
	public static int PageTypeMakeVideo=1;
	public static int PageTypeEditVideo=2;
	public static int PageTypeChangeEquip=3;
}


public class WordsTextPos_{
	public static int WordsTextPosBottom=1;
	public static int WordsTextPosMiddle=2;
}

public class SceneType_{
	public static int SceneType3D=1;
	public static int SceneType2D=2;
}

public class CameraMoveDir_{
	/// <summary>
	/// Each direction is a single-character string rather than an int, unlike the other constant
	/// groups.
	/// </summary>
	public static string left="l";
	public static string up="u";
	public static string right="r";
	public static string bottom="b";
	public static string far="f";
	public static string close="c";
}

public class SceneObjects{
	public string name;
	public int sceneType;
	public GameObject cameraObj;
	public GameObject bornPosObj;
	public GameObject actorMoveGroundObj;
	public GameObject sceneObj;
	public Camera camera;
	/// <summary>
	/// cameraObj is dereferenced for GetComponent without a check, so it must be non-null here; the
	/// other three objects may be null.
	/// </summary>
	public SceneObjects(string name,GameObject cameraObj,GameObject bornPosObj,GameObject actorMoveGroundObj,GameObject sceneObj,int sceneType)
	{
		this.cameraObj=cameraObj;
		this.bornPosObj=bornPosObj;
		this.actorMoveGroundObj=actorMoveGroundObj;
		this.sceneObj=sceneObj;
		this.name=name;
		camera=cameraObj.GetComponent<Camera>();

		this.sceneType=sceneType;
	}

	/// <summary>
	/// Leaves all GameObjects and camera null, so setParent, setActive and destoryObjects do
	/// nothing on such an instance.
	/// </summary>
	public SceneObjects(string name,int sceneType){
		this.name=name;
		this.sceneType=sceneType;
	}
	/// <summary>
	/// Assigning transform.parent keeps each object's world position and changes only its place in
	/// the hierarchy.
	/// </summary>
	public void setParent(Transform tras){
		if(this.cameraObj!=null){
			this.cameraObj.transform.parent=tras;
		}
		if(this.bornPosObj!=null){
			this.bornPosObj.transform.parent=tras;
		}
		if(this.actorMoveGroundObj!=null){
			this.actorMoveGroundObj.transform.parent=tras;
		}
		if(this.sceneObj!=null){
			this.sceneObj.transform.parent=tras;
		}
	}

	public void setActive(bool active){
		if(this.cameraObj!=null){
			this.cameraObj.SetActive(active);
		}
		if(this.bornPosObj!=null){
			this.bornPosObj.SetActive(active);
		}
		if(this.actorMoveGroundObj!=null){
			this.actorMoveGroundObj.SetActive(active);
		}
		if(this.sceneObj!=null){
			this.sceneObj.SetActive(active);
		}
	}
	/// <summary>
	/// Unity destroys the objects at the end of the frame; clearing the fields makes a second call
	/// a no-op. The camera field is not cleared here.
	/// </summary>
	public void destoryObjects(){
		if(this.cameraObj!=null){
			GameObject.Destroy(this.cameraObj);
			this.cameraObj=null;
		}
		if(this.bornPosObj!=null){
			GameObject.Destroy(this.bornPosObj);
			this.bornPosObj=null;
		}
		if(this.actorMoveGroundObj!=null){
			GameObject.Destroy(this.actorMoveGroundObj);
			this.actorMoveGroundObj=null;
		}
		if(this.sceneObj!=null){
			GameObject.Destroy(this.sceneObj);
			this.sceneObj=null;
		}
	}
}

public class SaveDraftData{
	public List<string> allUse2DImages;
	public string videoLength;
	public string draftIcon;
	public string videoPath;
	public string makeTime;

	/// <summary>
	/// All fields stay at their defaults, so allUse2DImages is null until a caller assigns a list.
	/// </summary>
	public SaveDraftData(){
	}
}
