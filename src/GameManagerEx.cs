#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using Vectrosity;
using ObbeLio;
using ICSharpCode.SharpZipLib.Core;
public class GameManagerEx : MonoBehaviour
{
    /// <summary>
    /// 单例
    /// </summary>
    [HideInInspector]
    public static GameManagerEx  instance;    
    /// <summary>
    /// 人物缓存池
    /// </summary>
    [HideInInspector]
    public List<GameObject> actorPool;
    /// <summary>
    /// 场景缓存池
    /// </summary>
    [HideInInspector]
    public List<SceneObjects> scenePool;
    /// <summary>
    /// 特效缓存池
    /// </summary>
    [HideInInspector]
    public List<GameObject> specialPool;
    /// <summary>
    /// 动作缓存池
    /// </summary>
    [HideInInspector]
    public List<AnimationClip> animationPool;
    /// <summary>
    /// 默认的2d场景资源
    /// </summary>
    public Texture2D defaultSceneTex;
    /// <summary>
    /// 所有人物的移动指示线
    /// </summary>
    [HideInInspector]
    public List<VectorLine> allVectorLines;
    /// <summary>
    /// 当前场景中的所有人物
    /// </summary>
    [HideInInspector]
    public List<GameObject> curAllActors;
    /// <summary>
    /// 当前场景
    /// </summary>
    [HideInInspector]
    public SceneObjects curScene;
    /// <summary>
    /// 当前特效
    /// </summary>
    [HideInInspector]
    public GameObject curSpecial;

    public const float recordTotalTime = 5 * 60; //录制视频最大时长5分钟
    public const int frameRate = 30;
    public const bool isDebug = false;
    public const float cameraMoveSpeed = 1f / 15;
    public const int screenWidthRate = 16;
    public const int screenHeightRate = 9;
    public const string originActionName = "Salute";
    public const string defaultActionName = "Idle";
    public const string intrestingActionName = "Human_welcom";
    public const string defaultSceneName = "defaultScene";
    private static int MAX_ACTOR_COUNT = int.MaxValue;
    private static int MAX_SCENE_COUNT = int.MaxValue;
    private static int MAX_SCENE_COUNT_3D = 3;
    private static int MAX_CONTROLLER_COUNT = int.MaxValue;
    private static int MAX_SPECIAL_COUNT = int.MaxValue;
    /// <summary>
    /// 人物资源保存目录
    /// </summary>
    private static string actorAssetRootFolderName = "player";
    private static string actorAssetPhotoModelFolderName = "FacePack";
    /// <summary>
    /// 特效资源保存目录
    /// </summary>
    private static string specialAssetRootFolderName = "special";
    /// <summary>
    /// 动作资源保存目录
    /// </summary>
    public static string actionAssetRootFolderName = "action";
    public static string FolderRootPath
    {
        get
        {
            string path = string.Empty;
            path = "/mnt/sdcard/.ralvatia/";
            path = Path.Combine(path, "face3d");
            return path;
        }
    }
    public static string FileRootPath
    {
        get
        {
            return "file://" + FolderRootPath;
        }
    }

    [HideInInspector]
    public string fileSavePathRoot
    {
        get
        {
            return Application.persistentDataPath;
        }
    }
    [HideInInspector]
    string ResourcePath(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        
        return Path.Combine(FileRootPath, path);
    }
    
    /// <summary>
    /// 录制视频用的渲染纹理
    /// </summary>
    public RenderTexture recordVideoRenderTextrue;
    /// <summary>
    /// 当前镜头场景类型：2d或者3d
    /// </summary>
    [HideInInspector]
    public int sceneType;
    
    /// <summary>
    /// 当前编辑状态：相机模式、隐藏文字等
    /// </summary>
    [HideInInspector]
    public int controlType;
    /// <summary>
    /// 相机类型
    /// </summary>
    [HideInInspector]
    public int cameraType;
    /// <summary>
    /// 文字的上中下位置
    /// </summary>
    [HideInInspector]
    public int wordsTextPos;
    /// <summary>
    /// 当前编辑状态：在制作镜头界面，编辑具体某个镜头界面，替换人物界面
    /// </summary>
    [HideInInspector]
    public int curPageType;
    /// <summary>
    /// 相机对着的gameObject
    /// </summary>
    [HideInInspector]
    public GameObject gameObjCameraFollow;
    /// <summary>
    /// 需要跟随相机，相机和gameObjCameraFollow的初始偏移
    /// </summary>
    [HideInInspector]
    public Vector3 cameraGameObjOffsetPos;
    /// <summary>
    /// 电影项目名称
    /// </summary>
    [HideInInspector]
    public string filmProjectName;
    /// <summary>
    /// 视频名称
    /// </summary>
    [HideInInspector]
    public string filmName;
    /// <summary>
    /// 整个视频所有片段信息
    /// </summary>
    [HideInInspector]
    public SimpleClipInfoList simpleClipInfos;
    /// <summary>
    /// 编辑前整个视频所有片段信息备份
    /// </summary>
    [HideInInspector]
    public SimpleClipInfoList copySimpleClipInfos;

    /// <summary>
    /// 整个视频所有片段原始信息
    /// </summary>
    [HideInInspector]
    public List<ClipInfo> clipInfoList;
    /// <summary>
    /// 编辑前整个视频所有片段原始信息备份
    /// </summary>
    [HideInInspector]
    public List<ClipInfo> copyClipInfoList;
    /// <summary>
    /// 电影项目总文件名 "info.txt"
    /// </summary>
    [HideInInspector]
    public string filmSimpleInfoFileName;
    /// <summary>
    /// 进入某个子片段的编辑界面， 此界面需要编辑的子片段信息
    /// </summary>
    [HideInInspector]
    public ClipInfo currentClipInfo;
    /// <summary>
    /// 临时保存clip信息
    /// </summary>
    [HideInInspector]
    public ClipInfo saveClipInfo;
    /// <summary>
    /// 当前的子片段的索引
    /// </summary>
    [HideInInspector]
    public int clipIndex;
    /// <summary>
    /// 文件管理器
    /// </summary>
    [HideInInspector]
    public FileManager fileManager;
    public SendDeviceMsgManager sendDeviceMsgManager;
    [HideInInspector]
    public HeadTopManager headTopManager;
    /// <summary>
    /// 主场景的所有的物体的根节点
    /// </summary>
    public Transform parentTrans;
   

    /// <summary>
    /// 收集放在其他缓存层的物体
    /// </summary>
    public Transform parentTransNotActive;
    /// <summary>
    /// 主场景中的2d镜头，素材的初始化位置
    /// </summary>
    public GameObject objInitPos2d;
    /// <summary>
    /// 主场景中的2d镜头，新手教程素材的初始化位置
    /// </summary>
    public GameObject objInitPos2dGuide;
    /// <summary>
    /// 主场景中显示素材位置的2d镜头辅助物体
    /// </summary>
    public GameObject camera2dObj;
    /// <summary>
    /// 主场景中2d相机
    /// </summary>
    public Camera camera2d;
    /// <summary>
    /// 主场景中的UI相机
    /// </summary>
    public Camera myUiCamera;
    /// <summary>
    /// 主场景中的标注
    /// </summary>
    public Canvas myCanvas;
    /// <summary>
    /// 主场景显示文字
    /// </summary>
    public Text wordsTextBottom;
    //播放视频的文字组件
    public Text wordsTextMiddle;
    [HideInInspector]
    public int originTextSize;
    [HideInInspector]
    public float canvasRefrenceResolutionWdith;
    [HideInInspector]
    public float canvasRefrenceResolutionHeight;
    [HideInInspector]
    public float originTextOutlineOffsetY;
    [HideInInspector]
    public float originTextOutlineOffsetX;
    /// <summary>
    /// 当前控制显示文字的文字组件
    /// </summary>
    [HideInInspector]
    public Text curWordsText;
    /// <summary>
    /// 录制视频中
    /// </summary>
    [HideInInspector]
    public bool isRecordVideo;
    /// <summary>
    /// 是否允许触摸
    /// </summary>
    [HideInInspector]
    public bool canTouch;
    /// <summary>
    /// 是否显示自己对应的头部指示箭头
    /// </summary>
    [HideInInspector]
    public bool showTopHead;
    /// <summary>
    /// 显示线是否正在录制线
    /// </summary>
    [HideInInspector]
    public bool showVectorLine;
    /// <summary>
    /// 触摸管理
    /// </summary>
    [HideInInspector]
    public TouchManager touchManager;
    /// <summary>
    /// 录制管理
    /// </summary>
    public RecordManager recordManager;
    /// <summary>
    /// 面部管理
    /// </summary>
    public Main faceManager;
    /// <summary>
    /// 开始录制到现在的时间
    /// </summary>
    [HideInInspector]
    public float recordTime;
    /// <summary>
    /// 正在录制动作
    /// </summary>
    [HideInInspector]
    public bool isAction;
    /// <summary>
    /// 当前播放中
    /// </summary>
    [HideInInspector]
    public bool isReplay;
    /// <summary>
    /// 回看当前帧
    /// </summary>
    [HideInInspector]
    public int replayFrameIndex;
    /// <summary>
    /// 播放当前镜头总体
    /// </summary>
    [HideInInspector]
    public int curReplayClipIndex;
    /// <summary>
    /// 当前选中的角色，射线高亮显示
    /// </summary>
    [HideInInspector]
    public GameObject selectActor;
    /// <summary>
    /// 箭头图片
    /// </summary>
    public Texture2D pathTexture;
    /// <summary>
    /// 箭头图片2
    /// </summary>
    public Texture2D arrowTexture;
    /// <summary>
    /// 编辑相机前的相机位置
    /// </summary>
    [HideInInspector]
    public Vector3 cameraBeforeEditPos;
    /// <summary>
    /// 编辑相机前的相机旋转
    /// </summary>
    [HideInInspector]
    public Quaternion cameraBeforeEditRot;
    [HideInInspector]
    public Quaternion modelBeginRotateRot;

    

    public GameObject makeVideoLevelScene;
    
    public GameObject changeEquipLevelScene;

    public Camera changeEquipCamera;
    private float rateWhenRecordVideo = frameRate;
    void Awake() {
        instance = this;
        Application.targetFrameRate = frameRate;
        controlType = ControlType_.ControlTypeNomalMode;
        cameraType = CameraType_.CameraTypeFix;
        curPageType = PageType_.PageTypeMakeVideo;
        actorPool = new List<GameObject>();
        scenePool = new List<SceneObjects>();
        animationPool = new List<AnimationClip>();
        specialPool = new List<GameObject>();
        curAllActors = new List<GameObject>();
        allVectorLines = new List<VectorLine>();
        clipInfoList = new List<ClipInfo>();
        copyClipInfoList = new List<ClipInfo>();
        curScene = null;
        gameObjCameraFollow = null;
        selectActor = null;
        isReplay = false;
        isAction = false;
        isRecordVideo = false;
        showVectorLine = true;
        canTouch = true;
        showTopHead = true;
        setTextPosAndWords(WordsTextPos_.WordsTextPosBottom, string.Empty);
        touchManager = new TouchManager();
        headTopManager = new HeadTopManager();
        SetFilmInfo();
        originTextSize = wordsTextBottom.fontSize;
        canvasRefrenceResolutionWdith = myCanvas.GetComponent<CanvasScaler>().referenceResolution.x;
        canvasRefrenceResolutionHeight = myCanvas.GetComponent<CanvasScaler>().referenceResolution.y;
        Outline outlineB = wordsTextBottom.gameObject.GetComponent<Outline>();
        originTextOutlineOffsetY = outlineB.effectDistance.y;
        originTextOutlineOffsetX = outlineB.effectDistance.x;
        allFaceActionStateNamesArray = new string[] {
            "Human_idle",
            "Human_smile",
            "Human_laugh",
            "Human_cry",
            "Human_angry",
            "Human_terrified",
            "Human_despise",
            "Human_forced",
            "Human_mischief",
            "Human_dumbfounded",
            "Human_talk"
        };

    }
    void Start() {
        SetDefaultScene();
        resetCameraType();
        resetCameraAdjust();
        deleteAllActor();
        deleteCurSpecial();
    }

    void OnDestroy() {
        instance = null;
    }
    void SetDefaultScene() {
        cacheDefaultScene();
        StartCoroutine(addScene(defaultSceneName, SceneType_.SceneType2D));
    }
    public string getFilmFolder() {
        return filmFolderPath + filmProjectName;
    }
    public string getFilmSimpleInfoPath() {
        return getFilmFolder() + filmSimpleInfoFileName;
    }
    public string getFilmClipPath() {
        return getFilmFolder() + "/" + getClipName();
    }
    public string getClipName() {
        return "clip" + clipIndex.ToString() + ".txt";
    }
    public string getFilmClipCoverPath() {
        return getFilmFolder() + "/clipCover" + clipIndex.ToString() + ".jpg";
    }
    /// <summary>
    /// 电影项目文件位置根目录
    /// </summary>
    [HideInInspector]
    public string filmFolderPath {
        get {
            return fileSavePathRoot + "/Films/";
        }
    }
    void SetFilmInfo() {
        if (fileManager == null) {
            fileManager = new FileManager();
        }
        filmProjectName = "film_" + Utils.ConvertDateTimeInt();
        simpleClipInfos = new SimpleClipInfoList();
        copySimpleClipInfos = new SimpleClipInfoList();
        filmSimpleInfoFileName = "/info.txt";
        fileManager.checkAndCreateFolder(getFilmFolder());
        currentClipInfo = null;
        saveClipInfo = null;
        clipIndex = 0;
    }
    void saveFilmSimpleInfo(string info) {
        fileManager.writeTextToFile(info, getFilmSimpleInfoPath());
    }
    public int getTotalFrameCount() {
        int frameCount = 0;
        foreach (SimpleClipInfo simpleClipInfo in simpleClipInfos.simpleClipInfoList) {
            frameCount += simpleClipInfo.frameCount;
        }
        return frameCount;
    }

    public ClipInfo readDataFromFile(string filePath) {
        string readJson = fileManager.readTextFromFile(filePath);
        return JsonUtility.FromJson<ClipInfo>(readJson);
    }
    void saveJsonToFile(string fileName, string jsonStr) {
        fileManager.checkAndCreateFolder(getFilmFolder());
        fileManager.writeTextToFile(jsonStr, getFilmFolder()+"/"+fileName);
        SimpleClipInfo cloneSimpleClipInfo = null;
        for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
            SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[i];
            if (simpleClipInfo.clipName == fileName) {
                cloneSimpleClipInfo = simpleClipInfo;
                break;
            }
        }
        if (cloneSimpleClipInfo != null) {
            cloneSimpleClipInfo.frameCount = currentClipInfo.frameCount;
            cloneSimpleClipInfo.useTime = 1f / Application.targetFrameRate * cloneSimpleClipInfo.frameCount;
        }
        saveFilmSimpleInfo(JsonUtility.ToJson(simpleClipInfos));
    }
    public Transform GetTransform(string name) {
        Transform tempTransform = null;
        foreach (Transform transform in parentTrans) {
            if (transform.name == name) {
                tempTransform = transform;
                break;
            }
        }
        return tempTransform;
    }
    public void prepareClip(ClipInfo videoInfo) {
        if (videoInfo != null) {
            StartCoroutine(addScene(videoInfo.sceneName, videoInfo.sceneType));
            
            List<GameObject> needDeleteActors = new List<GameObject>();
            for (int i = 0; i < curAllActors.Count; i++) {
                GameObject actor = curAllActors[i];
                bool needDelete = true;
                for (int j = 0; j < videoInfo.objectInfos.Count; j++) {
                    string name = videoInfo.objectInfos[j].name;
                    if (name == actor.name) {
                        needDelete = false;
                        break;
                    }
                }
                if (needDelete) {
                    needDeleteActors.Add(actor);
                }
            }
            for (int i = 0; i < needDeleteActors.Count; i++) {
                GameObject actor = needDeleteActors[i];
                sendDeviceMsgManager.sendDeviceLog("刪除用不到的人物 ========" + actor.name);
                deleteActor(actor);
            }
            needDeleteActors.Clear();
            bool hasSpecial = false;
            for (int j = 0; j < videoInfo.objectInfos.Count; j++) {
                ObjectInfo objectInfo = videoInfo.objectInfos[j];
                ObjectInfoPerFrame firstFrameInfo = objectInfo.frameInfos[0];
                sendDeviceMsgManager.sendDeviceLog("人物或特效 ========" + objectInfo.name);
                if (objectInfo.name.Contains(actorAssetRootFolderName) || objectInfo.name.Contains(actorAssetPhotoModelFolderName)) {
                    addActor(objectInfo.name);
                } else if (objectInfo.name.Contains(specialAssetRootFolderName)) {
                    hasSpecial = true;
                    addSpecial(objectInfo.name);
                }

                playClip(objectInfo, firstFrameInfo, false);
            }
            if (!hasSpecial) {
                deleteCurSpecial();
            }
        }
    }
    public void setTextPosAndWords(int textPos, string words) {
        wordsTextPos = textPos;
        if (textPos == WordsTextPos_.WordsTextPosBottom) {
            curWordsText = wordsTextBottom;
            wordsTextMiddle.gameObject.SetActive(false);
            sendDeviceMsgManager.sendDeviceLog("文字显示在下面");
        } else if (textPos == WordsTextPos_.WordsTextPosMiddle) {
            curWordsText = wordsTextMiddle;
            wordsTextBottom.gameObject.SetActive(false);
            sendDeviceMsgManager.sendDeviceLog("文字显示在中部");
        }

        curWordsText.text = words;
        curWordsText.gameObject.SetActive(true);

    }
    /// <summary>
    /// 进入却换控制模式，记录当前相机的位置信息；离开则恢复
    /// </summary>
    /// <param name="type">控制类型</param>
    public void changeControlType(int type) {
        if (type == controlType) {
            return;
        }
        if (type == ControlType_.ControlTypeCameraMode) {
            if (sceneType == SceneType_.SceneType2D) {
                return;
            } else if (sceneType == SceneType_.SceneType3D) {
                Camera curCamera = getCurCamera();
                if (curCamera != null) {
                    cameraBeforeEditPos = curCamera.transform.position;
                    cameraBeforeEditRot = curCamera.transform.rotation;
                }
            }
        }
        if (type == ControlType_.ControlTypeMovePathMode) {
            toggleAllActorCollider(false);
        } else {
            toggleAllActorCollider(true);
        }
        setControlType(type);
       
    }
    public void setControlType(int type) {
        controlType = type;
        changeHeadTop();
    }

    public void setPageType(int pageType) {
        curPageType = pageType;
    }

    public void chooseFollowCameraActor() {
        gameObjCameraFollow = null;
        checkFollowActor();
    }

    public void chooseCameraType(int type) {
        if (cameraType == type) {//同类型
            return;
        }
        if (sceneType == SceneType_.SceneType2D) {
            return;//2d场景
        }
        if (type == CameraType_.CameraTypeFollow && curAllActors.Count == 0) {
            sendDeviceMsgManager.sendToastHint("场景至少有一个人物才能选择相机跟随模式");
            return;//人物没有一个
        }
        cameraType = type;
        checkFollowActor();


    }
    /// <summary>
    /// 参数发生变化时
    /// </summary>
    public void resetCameraType() {
        cameraType = CameraType_.CameraTypeFix;
        sendDeviceMsgManager.sendResetCameraPos();
    }
    /// <summary>
    /// 3d场景才启动，参数发生变化时
    /// 
    /// </summary>
    public void resetCameraAdjust() {
        sendDeviceMsgManager.showCameraAdajust(sceneType == SceneType_.SceneType3D);
    }
    public void getClipList() {
        sendDeviceMsgManager.sendClipList();
    }

    public void cancelRecordVideo() {
        isRecordVideo = false;
    }
    public void setShowHeadTop(bool show) {
        showTopHead = show;
        if (!showTopHead && sendDeviceMsgManager != null) {
            sendDeviceMsgManager.hideHeadTop();
        } else {
            changeHeadTop();
        }
    }
    /* 生成视频：逐帧渲染所有镜头到渲染纹理，并把每一帧发送到安卓端编码
     */
    public IEnumerator recordVideo() {
        if (clipInfoList.Count == 0) {
            sendDeviceMsgManager.sendToastHint("请录制至少一个镜头");
            yield break;
        } else {
            isRecordVideo = true;
            rateWhenRecordVideo = frameRate;
            setAllVectorLineVisiblility(false);
            setShowHeadTop(false);
            canTouch = false;
            sendDeviceMsgManager.noticeBeginRecordVideo();

            int width = recordVideoRenderTextrue.width;
            int height = recordVideoRenderTextrue.height;
            wordsTextMiddle.fontSize = (int)(originTextSize * width * 1.0f / Screen.width);
            wordsTextBottom.fontSize = wordsTextMiddle.fontSize;


            Outline outLineB = wordsTextBottom.gameObject.GetComponent<Outline>();
            Outline outLineM = wordsTextMiddle.gameObject.GetComponent<Outline>();
            outLineB.effectDistance = new Vector2(originTextOutlineOffsetX, originTextOutlineOffsetY * width * 1.0f / Screen.width);
            outLineM.effectDistance = outLineB.effectDistance;

            int totalFrameCount = getTotalFrameCount();
            int frameIndex = 0;
            Camera camera = null;
            for (int i = 0; i < clipInfoList.Count; i++) {
                ClipInfo clipInfo = clipInfoList[i];
                setTextPosAndWords(clipInfo.wordsPos, clipInfo.words);
                prepareClip(clipInfo);
                camera = getCurCamera();
                if (camera == null) {//没有相机可以渲染？
                    continue;
                }
                camera.targetTexture = recordVideoRenderTextrue;
                myUiCamera.targetTexture = recordVideoRenderTextrue;
                for (int frameInfoIndex = 0; frameInfoIndex < clipInfo.frameCount; frameInfoIndex++) {
                    //设置当前帧
                    for (int k = 0; k < clipInfo.objectInfos.Count; k++) {
                        ObjectInfo objectInfo = clipInfo.objectInfos[k];
                        ObjectInfoPerFrame frameInfo = objectInfo.frameInfos[frameInfoIndex];
                        playClip(objectInfo, frameInfo, true);
                        if (!isRecordVideo) {
                            break;
                        }
                    }
                    if (isRecordVideo) {//录制视频解码上行代码可能会设置为false
                        yield return new WaitForEndOfFrame();
                        //视频截图,H264编码
                        frameIndex++;
                        sendDeviceMsgManager.recordOneFrame((int)recordVideoRenderTextrue.GetNativeTexturePtr(), width, height, (int)(100f * frameIndex / totalFrameCount), frameRate);
                    }
                    if (!isRecordVideo) {//录制视频解码上行代码可能会设置为false
                        break;
                    }
                }
                camera.targetTexture = null;
                if (!isRecordVideo) {//录制视频解码上行代码可能会设置为false
                    break;
                }
            }
            //经过发送当前帧到安卓处理，isRecordVideo又可以设置为false
            if (isRecordVideo) {
                sendDeviceMsgManager.recordVideoComplete();
            } else {
                sendDeviceMsgManager.noticeCancelRecordVideo();
            }

            //防止渲染纹理成为当前渲染纹理,否则有bug
            RenderTexture.active = null;
            myUiCamera.targetTexture = null;
            wordsTextMiddle.fontSize = originTextSize;
            wordsTextBottom.fontSize = originTextSize;
            outLineB.effectDistance = new Vector2(originTextOutlineOffsetX, originTextOutlineOffsetY);
            outLineM.effectDistance = outLineB.effectDistance;
            isRecordVideo = false;
            setShowHeadTop(true);
            canTouch = true;
            setAllVectorLineVisiblility(true);
            replayComplete();
            loadLastFrame();
        }
        
    }
    public void resumeSceneByClipInfoAndFrameIndex(ClipInfo clipInfo, int frameIndex) {
        if (clipInfo != null) {
            setTextPosAndWords(clipInfo.wordsPos, clipInfo.words);
            prepareClip(clipInfo);
            for (int i = 0; i < clipInfo.objectInfos.Count; i++) {
                ObjectInfo objectInfo = clipInfo.objectInfos[i];
                ObjectInfoPerFrame frameInfo = objectInfo.frameInfos[frameIndex];
                playClip(objectInfo, frameInfo, false);
                if (showVectorLine && objectInfo.px != -1) {
                    drawLineRender(new Vector3(objectInfo.px, objectInfo.py, objectInfo.pz), true, findActorByName(objectInfo.name));
                }
            }
            cameraType = clipInfo.cameraType;
            if (clipInfo.followActorName != string.Empty) {
                gameObjCameraFollow = findActorByName(clipInfo.followActorName);
            } else {
                gameObjCameraFollow = null;
            }
            if (clipInfo.selectActorName != string.Empty) {
                selectActor = findActorByName(clipInfo.selectActorName);
            } else {
                selectActor = null;
            }
        }

    }
    public void replayComplete() {
        
        for (int i = 0; i < parentTrans.childCount; i++) {
            Animator animator = parentTrans.GetChild(i).gameObject.GetComponent<Animator>();
            if (animator != null) {
                animator.speed = 0;
            }
        }
        if (curSpecial != null) {
            ParticleSystem p = curSpecial.GetComponentInChildren<ParticleSystem>();
            if (p != null) {
                p.Pause();
            }
        }
        sendDeviceMsgManager.replayEnd();
    }
    public void loadFrameByClipNameAndIndex(string clipName, int frameIndex, bool replayEnd) {
        if (replayEnd) {
            sendDeviceMsgManager.sendDeviceLog("loadFrameByClipNameAndIndex================ ");
        }
        isReplay = false;
        if (replayEnd) {
            replayComplete();
        }
        
        for (int i = 0; i < allVectorLines.Count; i++) {
            VectorLine vectorLine = allVectorLines[i];
            VectorLine.Destroy(ref vectorLine);
        }
        allVectorLines.Clear();
        for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
            SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[i];
            if (simpleClipInfo.clipName == clipName) {
                
                ClipInfo clipInfo = clipInfoList[i];
                resumeSceneByClipInfoAndFrameIndex(clipInfo, frameIndex);
                break;
            }
        }
    }
    public void loadFirstFrame() {
        if (simpleClipInfos.simpleClipInfoList.Count != 0) {
            SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[0];
            loadFrameByClipNameAndIndex(simpleClipInfo.clipName, 0, true);
        }
    }
    public void loadLastFrame() {
        if (simpleClipInfos.simpleClipInfoList.Count != 0) {
            SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[simpleClipInfos.simpleClipInfoList.Count - 1];
            loadFrameByClipNameAndIndex(simpleClipInfo.clipName, simpleClipInfo.frameCount - 1, true);
        }
    }
    public void playClip(ObjectInfo objectInfo, ObjectInfoPerFrame frameInfo, bool bPlaySpecial) {
        //可播放的针对当前帧的数据, 设置物体transform，动画片段   无人物和特效
        Transform transform = GetTransform(objectInfo.name);
        if (transform != null) {
            transform.localScale = new Vector3(frameInfo.sx, frameInfo.sy, frameInfo.sz);
            transform.position = new Vector3(frameInfo.px, frameInfo.py, frameInfo.pz);
            transform.rotation = new Quaternion(frameInfo.rx, frameInfo.ry, frameInfo.rz, frameInfo.rw);
            Animator animator = transform.gameObject.GetComponent<Animator>();
            if (animator != null) {
                if (frameInfo.animName == defaultActionName ||
                    frameInfo.animName == intrestingActionName) {//播放默认动作和有趣的动作
                    playDefaultAction(frameInfo.animName, transform.gameObject, frameInfo.animTime, objectInfo.faceAnimName, frameInfo.faceAnimTime);
                } else {//播放做过替换的动作
                    playAction(objectInfo.actionAnimPath, transform.gameObject, objectInfo.faceAnimName, frameInfo.animTime, frameInfo.faceAnimTime, false, false);
                }
                
            }
            float oldTimeScale = Time.timeScale;
            //这里是粒子播放的核心，控制粒子播放速度：需借助暂停游戏然后对粒子模拟
            //粒子模拟前，需要告知粒子暂停了，可以位置强制播放：Simulate第三个参数为true
            Time.timeScale = 0;
            ParticleSystem ps = transform.gameObject.GetComponentInChildren<ParticleSystem>();
            if (ps != null && Time.timeScale == 0 && frameInfo.specialTime != -1) {
                if (bPlaySpecial) {
                    if (ps.IsAlive()) {//当粒子播放完毕时，不用强制模拟
                        float step = 1f / frameRate;
                        ps.Simulate(step, true, false);
                    }else{
                        ps.Simulate(frameInfo.specialTime, true, true);
                    }

                }else{
                    ps.Simulate(frameInfo.specialTime, true, true);
                }
            }
            
            Time.timeScale = oldTimeScale;
        }
    }
    public void checkFollowActor() {
        if (curPageType == PageType_.PageTypeMakeVideo) {
            if (cameraType == CameraType_.CameraTypeFollow) {
                if (gameObjCameraFollow != null) {//不变其实不用算相对位置

                } else if (selectActor != null) {
                    gameObjCameraFollow = selectActor;
                } else if (curAllActors.Count > 0) {
                    gameObjCameraFollow = curAllActors[0];
                }
                if (gameObjCameraFollow != null) {
                    Camera camera = getCurCamera();
                    if (camera != null) {
                        cameraGameObjOffsetPos = camera.transform.position - gameObjCameraFollow.transform.position;
                    } else {
                        cameraGameObjOffsetPos = new Vector3(0, 0, 0);
                    }
                }
            } else {
                gameObjCameraFollow = null;
            }
        } else {
            gameObjCameraFollow = null;
        }
    }
    public Camera getCurCamera() {
        if (curPageType == PageType_.PageTypeMakeVideo || curPageType == PageType_.PageTypeEditVideo) {
            if (curScene == null) {
                return null;
            } else {
                if (sceneType == SceneType_.SceneType2D) {
                    return camera2d;
                } else {
                    return curScene.camera;
                }
            }
        } else if (curPageType == PageType_.PageTypeChangeEquip) {
            return changeEquipCamera;
        } else {
            return null;
        }
    }
    public void deleteAllActor() {
        for (int i = 0; i < curAllActors.Count; i++) {
            GameObject actor = findCacheActorByName(curAllActors[i].name);
            if (actor != null) {
                //当删除的人物属于可缓存的人物时
                curAllActors[i].SetActive(false);
                curAllActors[i].transform.parent = parentTransNotActive;
            } else {
                Destroy(curAllActors[i]);
            }
        }
        curAllActors.Clear();
        for (int i = 0; i < allVectorLines.Count; i++) {
            VectorLine vectorLine = allVectorLines[i];
            VectorLine.Destroy(ref vectorLine);
        }
        allVectorLines.Clear();
        gameObjCameraFollow = null;
        selectActor = null;

        changeHeadTop();
        clearMemory();
        
    }
    void clearMemory() {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
    public void deleteCurSpecial() {
        if (curSpecial == null) {
            return;
        }
        GameObject special = findCacheSpecialByName(curSpecial.name);
        if (special != null) {
            //当删除的特效属于可缓存的物品时
            special.transform.parent = parentTransNotActive;
            special.SetActive(false);
            curSpecial = null;
        } else {
            Destroy(curSpecial);
            curSpecial = null;
            clearMemory();
        }
    }
    public void deleteActor(GameObject actor) {
        if (actor != null) {
            VectorLine vectorLine = findLineRenderByName(actor.name);
            if (vectorLine != null) {
                allVectorLines.Remove(vectorLine);
                VectorLine.Destroy(ref vectorLine);
            }
            if (gameObjCameraFollow == actor) {
                gameObjCameraFollow = null;
            }
            if (selectActor == actor) {
                selectActor = null;
            }
            curAllActors.Remove(actor);
            checkFollowActor();
            changeHeadTop();
            GameObject item = findCacheActorByName(actor.name);
            if (item != null) {
                //当删除的人物属于可缓存的物品时
                actor.SetActive(false);
                actor.transform.parent = parentTransNotActive;
            } else {
                Destroy(actor);
                actor = null;
                clearMemory();
            }
        }
    }
    public void releaseUnuseResource() {
        //释放掉场景、人物、动作、特效等资源
        List<SceneObjects> releaseSceneObjects = new List<SceneObjects>();
        for (int i = 0; i < scenePool.Count; i++) {
            
            bool isUseful = false;
            if (curScene != null && scenePool[i].name == curScene.name) {
                isUseful = true;
            } else {
                for (int j = 0; j < clipInfoList.Count; j++) {
                    ClipInfo clipInfo = clipInfoList[j];
                    if (clipInfo.sceneName == scenePool[i].name) {
                        isUseful = true;
                        break;
                    }
                }
            }
            if (!isUseful) {//不被使用的话
                releaseSceneObjects.Add(scenePool[i]);
            }
        }
        for (int i = 0; i < releaseSceneObjects.Count; i++) {
            sendDeviceMsgManager.sendDeviceLog( "================销毁场景=================="+releaseSceneObjects[i].name);
            scenePool.Remove(releaseSceneObjects[i]);
            releaseSceneObjects[i].destoryObjects();
        }
        releaseSceneObjects.Clear();
        releaseSceneObjects = null;

        List<GameObject> releaseActors = new List<GameObject>();
        for (int i = 0; i < actorPool.Count; i++) {
            bool isUseful = false;

            for (int j = 0; j < curAllActors.Count; j++) {
                if (curAllActors[j].name == actorPool[i].name) {
                    isUseful = true;
                    break;
                }
            }
            if (!isUseful) {
                for (int j = 0; j < clipInfoList.Count; j++) {
                    ClipInfo clipInfo = clipInfoList[j];
                    for (int k = 0; k < clipInfo.objectInfos.Count; k++) {
                        ObjectInfo objectInfo = clipInfo.objectInfos[k];
                        if (objectInfo.name == actorPool[i].name) {
                            isUseful = true;
                            break;
                        }
                    }
                    if (isUseful) {
                        break;
                    }
                }
            }
            if (!isUseful) {//不被使用的话
                releaseActors.Add(actorPool[i]);
            }
        }
        for (int i = 0; i < releaseActors.Count; i++) {
            sendDeviceMsgManager.sendDeviceLog("================销毁人物==================" + releaseActors[i].name);
            actorPool.Remove(releaseActors[i]);
            Destroy(releaseActors[i]);
        }
        releaseActors.Clear();
        releaseActors = null;

        List<AnimationClip> releaseAnims = new List<AnimationClip>();
        for (int i = 0; i <animationPool.Count; i++) {
            bool isUseful = false;
            
            for (int j = 0; j < curAllActors.Count; j++) {
                Animator anim = curAllActors[j].GetComponent<Animator>();
                if (anim != null) {
                    RuntimeAnimatorController crontroller = anim.runtimeAnimatorController;
                    if (crontroller != null && crontroller.animationClips != null) {//不一定非得有动作
                        for (int k = 0; k < crontroller.animationClips.Length; k++) {
                            if (crontroller.animationClips[k].name == animationPool[i].name) {
                                isUseful = true;
                                break;
                            }
                        }
                    }
                    
                }
                if (isUseful) {
                    break;
                }
            }
            if (!isUseful) {
                for (int j = 0; j < clipInfoList.Count; j++) {
                    ClipInfo clipInfo = clipInfoList[j];
                    for (int k = 0; k < clipInfo.objectInfos.Count; k++) {
                        ObjectInfo objectInfo = clipInfo.objectInfos[k];
                        if (objectInfo.actionAnimPath == animationPool[i].name) {
                            isUseful = true;
                            break;
                        }
                    }
                    if (isUseful) {
                        break;
                    }
                }
            }
            if (!isUseful) {
                releaseAnims.Add(animationPool[i]);
            }
        }
        for (int i = 0; i < releaseAnims.Count; i++) {
            sendDeviceMsgManager.sendDeviceLog("================销毁动作==================" + releaseAnims[i].name);
            animationPool.Remove(releaseAnims[i]);
        }
        releaseAnims.Clear();
        releaseAnims = null;

        List<GameObject> releaseSpecials = new List<GameObject>();
        for (int i = 0; i < specialPool.Count; i++) {
            bool isUseful = false;
            if (curSpecial != null && specialPool[i].name == curSpecial.name) {
                isUseful = true;
            } else {
            
                for (int j = 0; j < clipInfoList.Count; j++) {
                    ClipInfo clipInfo = clipInfoList[j];
                    if (clipInfo.specialName == specialPool[i].name) {
                        isUseful = true;
                        break;
                    }
                }
            }
            if (!isUseful) {//不被使用的话
                releaseSpecials.Add(specialPool[i]);
            }
        }
        for (int i = 0; i < releaseSpecials.Count; i++) {
            sendDeviceMsgManager.sendDeviceLog("================销毁特效==================" + releaseSpecials[i].name);
            specialPool.Remove(releaseSpecials[i]);
            Destroy(releaseSpecials[i]);
        }
        releaseSpecials.Clear();
        releaseSpecials = null;

        clearMemory();
    }
    public void showActorOptView() {
        if (selectActor == null) {
            return;
        }
        bool isfollowCamera = cameraType == CameraType_.CameraTypeFollow;
        bool isSetMovePath = false;
        VectorLine flyLine = findLineRenderByName(selectActor.name);
        if (flyLine != null) {//飞行线
            isSetMovePath = true;
        }
        sendDeviceMsgManager.showActorOptView(isfollowCamera, isSetMovePath);
    }
    /// <summary>
    /// 删除最后一个片段
    /// </summary>
    public void deleteLastClip() {
        List<SimpleClipInfo> simpleClipInfoList = simpleClipInfos.simpleClipInfoList;
        if (simpleClipInfoList.Count >= 1) {
            deleteClip(simpleClipInfoList[simpleClipInfoList.Count - 1].clipName);
            sendDeviceMsgManager.setClipIndex(simpleClipInfos.simpleClipInfoList.Count, true);
            float totalTime = 0;
            for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
                totalTime += simpleClipInfos.simpleClipInfoList[i].useTime;
            }
            sendDeviceMsgManager.noticeUpdateProgess(totalTime);
            sendSaveToDraft(false);
            loadLastFrame();
        }
        setShowHeadTop(true);
    }
    /// <summary>
    /// 切换界面：制作界面、镜头编辑界面、换装界面
    /// </summary>
    /// <param name="pageType"></param>
    public IEnumerator switchFragment(int pageType) {
        curPageType = pageType;
        if (pageType == PageType_.PageTypeMakeVideo) {
            makeVideoLevelScene.SetActive(true);
            changeEquipLevelScene.SetActive(false);
            //切换fragment
            sendDeviceMsgManager.Jo.Dispose();
            sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject>("makeVideoFragment");

            //正确重置参数
            canTouch = true;
            //显示线
            showVectorLine = true;
            isReplay = false;
            sendDeviceMsgManager.setClipIndex(simpleClipInfos.simpleClipInfoList.Count, true);
            float totalTime = 0;
            for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
                totalTime += simpleClipInfos.simpleClipInfoList[i].useTime;
            }
            sendDeviceMsgManager.noticeUpdateProgess(totalTime);
            resumeSceneByClipInfoAndFrameIndex(saveClipInfo, 0);
            setShowHeadTop(true);

            yield return new WaitForEndOfFrame();
            sendDeviceMsgManager.switchFragmentComplete();
        } else if (pageType == PageType_.PageTypeEditVideo) {
            makeVideoLevelScene.SetActive(true);
            changeEquipLevelScene.SetActive(false);
            //保存镜头信息
            saveClipInfo = new ClipInfo(curWordsText.text, curScene.name, curSpecial == null ? string.Empty : curSpecial.name,
                wordsTextPos, sceneType, cameraType, gameObjCameraFollow == null ? string.Empty : gameObjCameraFollow.name, selectActor == null ? string.Empty : selectActor.name);
            
            recordManager.recordObjectsInfo(2);
            sendDeviceMsgManager.hideHeadTop();
            //记录以前的片段信息
            copyClipInfoList.Clear();
            for (int i = 0; i < clipInfoList.Count; i++) {
                copyClipInfoList.Add(clipInfoList[i]);
            }
            copySimpleClipInfos.simpleClipInfoList.Clear();
            for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
                copySimpleClipInfos.simpleClipInfoList.Add(simpleClipInfos.simpleClipInfoList[i]);
            }
            //切换fragment
            sendDeviceMsgManager.Jo.Dispose();
            sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject>("editClipFragment");
            canTouch = false;
            setShowHeadTop(false);
            showVectorLine = false;
            isReplay = false;
            loadFirstFrame();
            yield return new WaitForEndOfFrame();
            sendDeviceMsgManager.switchFragmentComplete();
        } else if (pageType == PageType_.PageTypeChangeEquip) {
            makeVideoLevelScene.SetActive(false);
            changeEquipLevelScene.SetActive(true);
            
            //切换fragment
            sendDeviceMsgManager.Jo.Dispose();
            sendDeviceMsgManager.Jo = sendDeviceMsgManager.Ajo.Get<AndroidJavaObject>("changeEquipFragment");
            

            yield return new WaitForEndOfFrame();
            sendDeviceMsgManager.switchFragmentComplete();
        }
    }
    void setAllVectorLineVisiblility(bool show) {
        Camera curCamera = getCurCamera();
        if (curCamera == null) {
            return;
        }
        VectorLine.SetCamera3D(curCamera);
        for (int i = 0; i < allVectorLines.Count; i++) {
            allVectorLines[i].active = show;
            allVectorLines[i].Draw3D();
        }
        showVectorLine = show;
    }
    public float getVideoLength() {
        float totalTime = 0;
        for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
            totalTime += simpleClipInfos.simpleClipInfoList[i].useTime;
        }
        return totalTime;
    }
    public void getVideoInfo() {
        sendDeviceMsgManager.noticeUpdateProgess(getVideoLength());
        sendDeviceMsgManager.setClipIndex(simpleClipInfos.simpleClipInfoList.Count, true);
    }

    public void movePathEnd() {
        if (selectActor != null) {
            selectActor.GetComponent<Collider>().enabled = true;
        }
        setControlType(ControlType_.ControlTypeNomalMode);
        sendDeviceMsgManager.showCameraAdajust(sceneType == SceneType_.SceneType3D);
    }
    public void ratateEnd(string isOk) {
        setControlType(ControlType_.ControlTypeNomalMode);
        if (isOk == "cancel" && selectActor != null) {
            selectActor.transform.rotation = modelBeginRotateRot;
        }
        sendDeviceMsgManager.showCameraAdajust(sceneType == SceneType_.SceneType3D);
    }
    
    public void cameraMove(string moveDir) {
        if (sceneType == SceneType_.SceneType3D) {
            Camera camera = getCurCamera();
            if (camera == null) {
                return;
            }
            Transform transform = camera.transform;
            if (moveDir.Contains(CameraMoveDir_.left)) {
                transform.position += -transform.right * cameraMoveSpeed;
            }
            if (moveDir.Contains(CameraMoveDir_.right)) {
                transform.position += transform.right * cameraMoveSpeed;
            }
            if (moveDir.Contains(CameraMoveDir_.up)) {
                transform.position += transform.up * cameraMoveSpeed;
            }
            if (moveDir.Contains(CameraMoveDir_.bottom)) {
                transform.position += -transform.up * cameraMoveSpeed;
            }
            if (moveDir.Contains(CameraMoveDir_.far)) {
                transform.position += -transform.forward * cameraMoveSpeed;
            }
            if (moveDir.Contains(CameraMoveDir_.close)) {
                transform.position += transform.forward * cameraMoveSpeed;
            }
            changeHeadTop();
        }
    }
    /// <summary>
    /// 删除片段时充许取消
    /// </summary>
    /// <param name="clipName"></param>
    public void deleteClipPossibleCancel(string clipName) {
        List<SimpleClipInfo> simpleClipInfoList = simpleClipInfos.simpleClipInfoList;
        for (int i = 0; i < simpleClipInfoList.Count; i++) {
            if (simpleClipInfoList[i].clipName == clipName) {
                simpleClipInfoList.RemoveAt(i);
                //镜头编辑中删除，所以未来信息等可能需要删除
                clipInfoList.RemoveAt(i);
                sendDeviceMsgManager.sendClipList();
                loadFirstFrame();
                break;
            }
        }
    }

    public void swapClipPosssibleCancel(int from, int to) {
        SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[from];
        simpleClipInfos.simpleClipInfoList.RemoveAt(from);
        simpleClipInfos.simpleClipInfoList.Insert(to, simpleClipInfo);
        ClipInfo clipInfo = clipInfoList[from];
        clipInfoList.RemoveAt(from);
        clipInfoList.Insert(to, clipInfo);
        sendDeviceMsgManager.sendClipList();
    }
    public void deleteClip(string clipName) {
        List<SimpleClipInfo> simpleClipInfoList = simpleClipInfos.simpleClipInfoList;
        for (int i = 0; i < simpleClipInfoList.Count; i++) {
            if (simpleClipInfoList[i].clipName == clipName) {
                //2D镜头删除不再需要获得焦点
                setControlType(ControlType_.ControlTypeNomalMode);
                string filePath = simpleClipInfoList[i].filePath;
                fileManager.deleteFile(filePath);
                string coverPath = simpleClipInfoList[i].coverPath;
                fileManager.deleteFile(coverPath);

                string scenePath = simpleClipInfoList[i].scenePath;
                if (checkIs2dTempSceneResource(scenePath)) {
                    fileManager.deleteFile(scenePath);
                    sendDeviceMsgManager.sendDeviceLog("删除了场景图片" + scenePath);
                } else {
                    sendDeviceMsgManager.sendDeviceLog("此场景资源不能删除" + scenePath);
                }




                simpleClipInfoList.RemoveAt(i);
                clipInfoList.RemoveAt(i);
                string json = JsonUtility.ToJson(simpleClipInfos);
                saveFilmSimpleInfo(json);
                
                loadFirstFrame();
                break;
            }
        }
    }
    bool checkIs2dTempSceneResource(string scenePath) {
        if (scenePath != null && scenePath != string.Empty) {
            if (scenePath.EndsWith(".jpg") || scenePath.EndsWith(".png")) {
                if (scenePath.Contains("tempimage")) {
                    List<SimpleClipInfo> simpleClipInfoList = simpleClipInfos.simpleClipInfoList;
                    int c = 0;
                    for (int i = 0; i < simpleClipInfoList.Count; i++) {
                        if (scenePath == simpleClipInfoList[i].scenePath) {
                            c++;
                        }
                    }
                    if (c <= 1) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    public IEnumerator beginAction() {
        if (isAction) {
            sendDeviceMsgManager.sendToastHint("正在录制");
            yield break;
        } else if (getVideoLength() >= recordTotalTime) {
            sendDeviceMsgManager.sendToastHint("录制时间达到最大值，不能继续录制");
            yield break;
        }
        movePathEnd();
        sendDeviceMsgManager.noticeBeginAction();
        clipIndex++;


        string curSceneResourcePath = string.Empty;
        if (curScene != null) {
            if (curScene.name != defaultSceneName) {
                curSceneResourcePath = Path.Combine(FolderRootPath, curScene.name);
            } else {
                curSceneResourcePath = defaultSceneName;
            }
        }

        SimpleClipInfo simpleClipInfo = new SimpleClipInfo(getClipName(), getFilmClipCoverPath(), getFilmFolder() + "/" + getClipName(), 0, 0, curSceneResourcePath);

        simpleClipInfos.simpleClipInfoList.Add(simpleClipInfo);

        sendDeviceMsgManager.setClipIndex(simpleClipInfos.simpleClipInfoList.Count, false);

        recordTime = 0;
        isAction = true;
        setAllVectorLineVisiblility(false);
        setShowHeadTop(false);
        checkFollowActor();
        for (int i = 0; i < curAllActors.Count; i++) {
            Animator animator = curAllActors[i].GetComponent<Animator>();
            if (animator != null) {
                animator.applyRootMotion = true;
                animator.speed = 1;
                for (int j = 0; j < allVectorLines.Count; j++) {
                    VectorLine vectorLine = allVectorLines[j];
                    GameObject actor = curAllActors[i];
                    if (vectorLine.name == actor.name) {
                        if (vectorLine.points3 != null && vectorLine.points3.Count == 2) {
                            if (!vectorLine.points3[0].Equals(vectorLine.points3[1])) {
                                actor.tag = "play";
                                animator.applyRootMotion = sceneType == SceneType_.SceneType3D;
                            } else {
                                actor.tag = "not_play";
                                playDefaultAction(defaultActionName, actor, 0, null, 0);
                            }
                        }
                        break;
                    }
                }

            }
            

        }
        for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count - 1; i++) {// 不加回看的
            recordTime += simpleClipInfos.simpleClipInfoList[i].useTime;
        }
        if (curSpecial != null) {
            ParticleSystem ps = curSpecial.GetComponentInChildren<ParticleSystem>();
            if (ps != null) {
                ps.Play();
            }
        }
          //保存第0帧信息  当前场景名_文字 : _当前视频名称_clipName ;scene_文字 content_curScene_time888

        currentClipInfo = new ClipInfo(curWordsText.text, curScene.name, curSpecial == null ? string.Empty : curSpecial.name,
            wordsTextPos, sceneType, cameraType, 
            gameObjCameraFollow == null ? string.Empty : gameObjCameraFollow.name, 
            selectActor == null ? string.Empty : selectActor.name);

        clipInfoList.Add(currentClipInfo);
        yield return new WaitForEndOfFrame();//这时锚点才计算出来
        //使用屏幕截图截取指定位置与大小的屏幕截图 传入指定图片路径
        int coverWidth = Screen.width / 3;
        int coverHeight = (int)(coverWidth * 1.0f / screenWidthRate * screenHeightRate);
        captureCamera(new Rect(0, 0, coverWidth, coverHeight), simpleClipInfo.coverPath);
    }
    public void setFilmName(string filmName) {
        this.filmName = filmName;
    }
    public void replay(string clipName) {
        for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
            if (simpleClipInfos.simpleClipInfoList[i].clipName == clipName) {
                resumeSceneByClipInfoAndFrameIndex(clipInfoList[i], 0);
                isReplay = true;
                replayFrameIndex = 0;
                curReplayClipIndex = i;
                sendCurSelClip();
                recordManager.replayFrameIndex = 0;
                recordManager.replayTimes = 0;
                break;
            }
        }
       
    }
    public void checkReplayEnd() {
        curReplayClipIndex++;
        if (curReplayClipIndex < clipInfoList.Count) {
            sendCurSelClip();
            resumeSceneByClipInfoAndFrameIndex(clipInfoList[curReplayClipIndex], 0);
            isReplay = true;
            replayFrameIndex = 0;
        } else {
            isReplay = false;
            replayComplete();
        }
    }
    private void sendCurSelClip() {
        if (simpleClipInfos != null && simpleClipInfos.simpleClipInfoList != null && simpleClipInfos.simpleClipInfoList.Count > curReplayClipIndex)
            sendDeviceMsgManager.sendCurSelClip(simpleClipInfos.simpleClipInfoList[curReplayClipIndex].clipName, curReplayClipIndex);
        else
            sendDeviceMsgManager.sendDeviceLog("sendCurSelClip error");
    }
    public void stopAction() {
        if (isAction) {
            sendDeviceMsgManager.stopAction();
            //保存镜头信息

            string json = JsonUtility.ToJson(currentClipInfo);
            saveJsonToFile(getClipName(), json);

            for (int i = 0; i < parentTrans.childCount; i++) {
                Animator animator = parentTrans.GetChild(i).gameObject.GetComponent<Animator>();
                if (animator != null) {
                    animator.speed = 0;
                }
            }
           
            if (curSpecial != null) {
                ParticleSystem p = curSpecial.GetComponentInChildren<ParticleSystem>();
                if (p != null) {
                    p.Pause();
                }
            }
            isAction = false;
            setAllVectorLineVisiblility(true);

            updateAllVectorLine();
            setShowHeadTop(true);

            currentClipInfo = null;
            sendSaveToDraft(false);
        }
    }
    public void updateAllVectorLine() {
        for (int i = 0; i < allVectorLines.Count; i++) {
            for (int j = 0; j < curAllActors.Count; j++) {
                VectorLine vectorLine = allVectorLines[i];
                GameObject actor = curAllActors[j];
                if (vectorLine.name == actor.name) {
                    if (vectorLine.points3 != null && vectorLine.points3.Count == 2) {
                        if (actor.tag == "play") {
                            actor.tag = "not_play";
                            vectorLine.points3[0] = actor.transform.position;
                        } else {
                            vectorLine.points3[0] = actor.transform.position;
                            vectorLine.points3[1] = actor.transform.position;
                        }

                    }
                    vectorLine.Draw3D();
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 截屏相机的内容分辨率为rect的分辨率
    /// </summary>
    /// <param name="rect"></param>
    void captureCamera(Rect rect, string fileName) {
        //获取截图之前的相机
        Camera recordCamera = getCurCamera();
        if (recordCamera == null) {
            return;
        }
        RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 24, RenderTextureFormat.ARGB32);
        //设置渲染纹理
        recordCamera.targetTexture = rt;
        myUiCamera.targetTexture = rt;
        recordCamera.Render();
        myUiCamera.Render();
        //设置当前对象为活动的渲染纹理
        RenderTexture.active = rt;
        //设置贴图
        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(rect, 0, 0);
        screenShot.Apply();
        //重设相机
        recordCamera.targetTexture = null;
        myUiCamera.targetTexture = null;
        RenderTexture.active = null;
        //编辑JPG图片格式
        byte[] bytes = screenShot.EncodeToJPG(90);
        //保存图片
        System.IO.File.WriteAllBytes(fileName, bytes);
        Destroy(rt);
        Destroy(screenShot);
    }
    /// <summary>
    /// 把截图保存为JPG图片
    /// </summary>
    void captureCameraWhenGenerateVideo(Texture2D screenShot,  string fileName) {
        //编辑JPG图片格式
        byte[] bytes = screenShot.EncodeToJPG(90);
        //保存图片
        System.IO.File.WriteAllBytes(fileName, bytes);
    }
    public IEnumerator cacheActor(string path) {
        GameObject actor = findCacheActorByName(path);
        if (actor == null) {
            if (actorPool.Count >= MAX_ACTOR_COUNT) {
                GameObject obj = actorPool[0];
                actorPool.RemoveAt(0);
                GameObject actor1 = findActorByName(path);
                if (actor1 == null) {
                    Destroy(obj);
                    obj = null;
                    clearMemory();
                }

            }
            if (path.Contains(actorAssetPhotoModelFolderName)) {
                LoadingCharacter = true;
                RecieveDeviceMsgManager.instance.ShowAvatar(path);
                if (path.Contains(actorAssetPhotoModelFolderName)) {
                    float time = 0f;
                    while (loadingCharacter) {
                        yield return new WaitForSeconds(.2f);
                        time += 0.2f;
                        if (time > 10) {
                            break;
                        }
                    }
                }
            } else {
                WWW www = new WWW(ResourcePath(path));
                yield return www;
                if (www.error == null) {
                    AssetBundle assetBundle = www.assetBundle;
                    GameObject actorPrefab = assetBundle.LoadAsset("actor") as GameObject;
                    if (actorPrefab != null) {
                        actor = GameObject.Instantiate(actorPrefab);
                        actor.name = path;
                        actor.SetActive(false);
                        actor.transform.parent = parentTransNotActive;
                        actorPool.Add(actor);
                        sendDeviceMsgManager.sendDeviceLog("================缓存人物==================" + actor.name);
                    } else {
                        sendDeviceMsgManager.sendToastHint("加载人物失败");
                    }
                    assetBundle.Unload(false);
                }
            }
        }

    }
    public void addActor(string path, bool playIntrestingAction, bool isGuideActor) {
        GameObject actor = findActorByName(path);
        if (actor == null) {
            GameObject cacheActor = findCacheActorByName(path);
            if (cacheActor != null) {
                curAllActors.Add(cacheActor);
                //对象池中的物体激活
                cacheActor.SetActive(true);
                cacheActor.transform.parent = parentTrans;
                if (curScene != null) {
                    if (curScene.sceneType == SceneType_.SceneType3D) {
                        cacheActor.transform.position = curScene.bornPosObj.transform.position;
                        cacheActor.transform.rotation = curScene.bornPosObj.transform.rotation;
                        cacheActor.transform.localScale = new Vector3(1f, 1f, 1f);
                    } else {
                        if (isGuideActor) {
                            cacheActor.transform.position = objInitPos2dGuide.transform.position;
                            cacheActor.transform.rotation = objInitPos2dGuide.transform.rotation;
                            cacheActor.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                        } else {
                            cacheActor.transform.position = objInitPos2d.transform.position;
                            cacheActor.transform.rotation = objInitPos2d.transform.rotation;
                            cacheActor.transform.localScale = new Vector3(1f, 1f, 1f);
                        }
                        
                    }
                }

                if (playIntrestingAction) {
                    sendDeviceMsgManager.playIntrestingVoice(path);
                    Animator animator = cacheActor.GetComponent<Animator>();
                    if (animator != null) {
                        animator.speed = 1;
                        animator.Play(intrestingActionName, 0, 0);
                    }
                }
                sendDeviceMsgManager.sendDeviceLog("================添加人物==================" + cacheActor.name);
                checkFollowActor();
                changeHeadTop();
            } else {
                sendDeviceMsgManager.sendToastHint("添加人物失败");
            }
        }
    }
    public void addActor(string path) {
        addActor(path, false, false);
    }
    
    public void AddTestActor()
    {
    }
    public void ChangeScene()
    {
        AppFacade.Instance.UnLoad();
        SceneManager.LoadScene("Scenes/AvatarScene");
    }

    public bool LoadingCharacter { get { return loadingCharacter; } set { loadingCharacter = value; } }
    bool loadingCharacter;
    public IEnumerator chooseActor(string path) {
        yield return StartCoroutine(chooseActor(path,false));
        
    }
    public IEnumerator chooseActor(string path, bool isGuideActor) {
        sendDeviceMsgManager.showLoadingDialog();
        yield return StartCoroutine(cacheActor(path));
        addActor(path, true, isGuideActor);
        releaseUnuseResource();
        sendDeviceMsgManager.dismissLoadingDialog();
        if (!isGuideActor) {
            sendDeviceMsgManager.sendGuideMessage(GuideType_.GUIDE_TYPE_AfterSelectActor);
        } else {
            sendDeviceMsgManager.sendGuideMessage(GuideType_.GUIDE_TYPE_Woshifumo);
        }
        
    }
    public IEnumerator cacheSpecial(string path, string specialName) {
        GameObject sObj = findCacheSpecialByName(path + "&" + specialName);
        if (sObj == null) {
            if (specialPool.Count >= MAX_SPECIAL_COUNT) {
                GameObject special = specialPool[0];
                specialPool.RemoveAt(0);
                if (curSpecial.name != special.name) {
                    Destroy(special);
                    special = null;
                    clearMemory();
                }
            }
            sendDeviceMsgManager.sendDeviceLog( "特效全路径 : " + path);
            WWW www = new WWW(ResourcePath(path));
            yield return www;
            if (www.error == null) {
                AssetBundle assetBundle = www.assetBundle;
                GameObject specialPrefab = assetBundle.LoadAsset(specialName) as GameObject;
                if (specialPrefab != null) {
                    sObj = GameObject.Instantiate(specialPrefab);
                    sObj.name = path + "&" + specialName;
                    specialPool.Add(sObj);
                     sendDeviceMsgManager.sendDeviceLog("================缓存特效==================" + sObj.name);

                    sObj.SetActive(false);
                    sObj.transform.parent = parentTransNotActive;
                } else {
                    sendDeviceMsgManager.sendToastHint("加载特效失败");
                }
                assetBundle.Unload(false);
            }
        }
        if (sObj != null) {
            ParticleSystem ps = sObj.GetComponentInChildren<ParticleSystem>();
            if (ps != null) {
                if (!ps.loop) {//如果是非循环的粒子特效：放在开始位置
                    ps.time = 0;
                }
            }
        }
    }
    public void addSpecial(string path) {
        if (curSpecial == null || curSpecial.name != path) {
            if (curSpecial != null) {
                GameObject cacheSpecial = findCacheSpecialByName(curSpecial.name);
                if (cacheSpecial != null) {
                    //当前的是可缓存特效的话
                    curSpecial.transform.parent = parentTransNotActive;
                    curSpecial.SetActive(false);
                } else {
                    //当前的不是可缓存的特效
                    Destroy(curSpecial);
                    curSpecial = null;
                    clearMemory();
                }

            }
            GameObject sObj = findCacheSpecialByName(path);
            if (sObj != null) {
                curSpecial = sObj;
                curSpecial.SetActive(true);
                curSpecial.transform.parent = parentTrans;
                if (curScene != null && curScene.sceneType == SceneType_.SceneType3D) {
                    curSpecial.transform.position = curScene.bornPosObj.transform.position;
                } else {
                    curSpecial.transform.localPosition = Vector3.zero;
                }
                ParticleSystem ps = curSpecial.GetComponentInChildren<ParticleSystem>();
                if (ps != null) {//加载的粒子都是默认配置，
                    ps.Pause();
                }
            } else {
                sendDeviceMsgManager.sendToastHint("添加特效失败");
            }
        }
    }

    public IEnumerator chooseSpecial(string path, string spcialName) {
        sendDeviceMsgManager.showLoadingDialog();
        yield return StartCoroutine(cacheSpecial(path, spcialName));
        addSpecial(path + "&" + spcialName);
        releaseUnuseResource();
        sendDeviceMsgManager.dismissLoadingDialog();
    }
    public void cacheDefaultScene() {
        SceneObjects sObj = new SceneObjects(defaultSceneName, SceneType_.SceneType2D);
        scenePool.Add(sObj);
        sObj.setActive(false);
        sObj.setParent(parentTransNotActive);
    }
    public IEnumerator cacheScene(string path, int sceneType) {
        SceneObjects sObj = findCacheSceneByName(path);
        if (sObj == null) {
            if (scenePool.Count >= MAX_SCENE_COUNT) {
                SceneObjects scene = scenePool[0];
                scenePool.RemoveAt(0);
                if (curScene.name != scene.name) {
                    scene.destoryObjects();
                    scene = null;
                    clearMemory();
                }
            }
            if (File.Exists(Path.Combine(FolderRootPath, path)))
            {
                WWW www = new WWW(ResourcePath(path));
                yield return www;
                if (www.error == null) {
                    if (sceneType == SceneType_.SceneType3D) {
                        AssetBundle assetBundle = www.assetBundle;
                        GameObject parentPrefab = assetBundle.LoadAsset("Scene") as GameObject;
                        if (parentPrefab != null) {
                            GameObject parentObj = GameObject.Instantiate(parentPrefab);
                            Transform sceneTrans = parentObj.transform.FindChild("Model");
                            Transform cameraTrans = parentObj.transform.FindChild("Camera");
                            Transform groundTrans = parentObj.transform.FindChild("ground");
                            Transform borPosTrans = parentObj.transform.FindChild("Bornpos");
                            if (sceneTrans != null && cameraTrans != null && groundTrans != null && borPosTrans != null) {
                                GameObject sceneObj = sceneTrans.gameObject;
                                GameObject cameraObj = cameraTrans.gameObject;
                                GameObject groundObj = groundTrans.gameObject;
                                GameObject borPosObj = borPosTrans.gameObject;
                                borPosObj.SetActive(false);
                                sObj = new SceneObjects(path, cameraObj, borPosObj, groundObj, sceneObj, sceneType);
                                scenePool.Add(sObj);
                                sendDeviceMsgManager.sendDeviceLog("================缓存3d场景==================" + sObj.name);
                                sObj.setActive(false);
                                sObj.setParent(parentTransNotActive);
                            } else {
                                sendDeviceMsgManager.sendToastHint("加载场景失败");
                            }
                        } else {
                            sendDeviceMsgManager.sendToastHint("加载场景失败");
                        }
                        assetBundle.Unload(false);
                    } else if (sceneType == SceneType_.SceneType2D) {
                        sObj = new SceneObjects(path, sceneType);
                        scenePool.Add(sObj);
                       sendDeviceMsgManager.sendDeviceLog("================缓存2d场景==================" + sObj.name);
                        sObj.setActive(false);
                        sObj.setParent(parentTransNotActive);
                    }
                }
            }
        }
    }
    public IEnumerator addScene(string path, int sceneType) {
        if (curScene == null || curScene.name != path) {
            if (curScene != null) {
                SceneObjects cacheScene = findCacheSceneByName(curScene.name);
                if (cacheScene != null) {//如果是3d场景是SceneObejcts那改变对象池中的是否激活建议和修改parent
                    curScene.setParent(parentTransNotActive);
                    curScene.setActive(false);
                } else {
                    curScene.destoryObjects();
                    curScene = null;
                    clearMemory();
                }
            }
            SceneObjects sObj = findCacheSceneByName(path);
            if (sObj != null) {
                this.sceneType = sceneType;
                curScene = sObj;
                curScene.setActive(true);
                curScene.setParent(parentTrans);
                sendDeviceMsgManager.sendDeviceLog("================添加场景==================" + sObj.name);
                if (sObj.sceneType == SceneType_.SceneType2D) {
                    Skybox skyBox = camera2dObj.GetComponent<Skybox>();
                    Material material = skyBox.material;
                    if (sObj.name == defaultSceneName) {
                        //默认场景图片资源
                        material.SetTexture("_FrontTex", defaultSceneTex);
                    } else {
                        WWW www = new WWW(ResourcePath(sObj.name));
                        yield return www;
                        if (www.error == null) {
                            material.SetTexture("_FrontTex", www.texture);
                        }
                    }
                }
                changeHeadTop();
            }else {
                sendDeviceMsgManager.sendToastHint("添加场景失败");
            }
        }


    }


    public IEnumerator chooseScene(string path, int sceneType) {
        if (!sceneExceedMax(sceneType, path)) {
            sendDeviceMsgManager.showLoadingDialog();
            yield return StartCoroutine(cacheScene(path, sceneType));
            //每次选择之后默认选选择相场景机FIX模式
            StartCoroutine(addScene(path, sceneType));
            resetCameraType();
            resetCameraAdjust();
            deleteAllActor();
            deleteCurSpecial();
            changeControlType(ControlType_.ControlTypeNomalMode);
            releaseUnuseResource();
            sendDeviceMsgManager.dismissLoadingDialog();
        }
    }
    bool sceneExceedMax(int sceneType, string scenePath) {
        if (sceneType == SceneType_.SceneType2D) {
            return false;
        }
        ArrayList arrayList = new ArrayList();
        for (int i = 0; i < clipInfoList.Count; i++) {
            ClipInfo clipInfo = clipInfoList[i];
            if (clipInfo.sceneType == SceneType_.SceneType3D) {
                if (!arrayList.Contains(clipInfo.sceneName)) {
                    arrayList.Add(clipInfo.sceneName);
                }
            }
        }
        if (arrayList.Count >= MAX_SCENE_COUNT_3D) {
            if (!arrayList.Contains(scenePath)) {//选择的场景不属于已经选择过的场景
                sendDeviceMsgManager.sendToastHint("使用的3D场景数量不能超过3个");
                return true;
            }
        }
        return false;
    }
    public void playDefaultAction(string animName, GameObject actor, float actionPlayTime, string faceActionName, float faceActionPlayTime) {
        if (actor != null) {
            Animator controller = actor.GetComponent<Animator>();
            if (controller != null && controller.runtimeAnimatorController != null) {
                controller.Play(animName, 0, actionPlayTime);
                if (faceActionName != null && controller.layerCount > 1) {
                    controller.Play(faceActionName, 1, faceActionPlayTime);
                }
            }
        }
        
    }
    public IEnumerator cacheAction(string actionPath, string assetName) {
        AnimationClip animationClip = findCacheAnimationClipByName(actionPath + "&" + assetName);
        if (animationClip == null) {
            if (animationPool.Count >= MAX_CONTROLLER_COUNT) {
                animationPool.RemoveAt(0);
            }

            WWW www = new WWW(ResourcePath(actionPath));
            yield return www;
            if (www.error == null) {
                AssetBundle assetBundle = www.assetBundle;
                animationClip = assetBundle.LoadAsset(assetName) as AnimationClip;
                if (animationClip != null) {
                    animationClip.name = actionPath + "&" + assetName;
                    animationPool.Add(animationClip);
                    sendDeviceMsgManager.sendDeviceLog("================缓存动作==================" + actionPath);
                } else {
                    sendDeviceMsgManager.sendDeviceLog("================缓存动作失败==================" + actionPath + ";" + assetName);
                }
                assetBundle.Unload(false);
            }
        }
    }
    public void playAction(string actionPath, GameObject actor, string faceActionName, float actionPlayTime, float faceActionPlayTime, 
       bool showHeadTop, bool isMoveAction) {
        AnimationClip acClip = findCacheAnimationClipByName(actionPath);
      
        if (actor != null && acClip != null) {
            Animator animator = actor.GetComponent<Animator>();
            if (animator != null) {
                animator.speed = 0;//默认播放到镜头的任意一个动作一帧的位置,需要覆写Action动作
                RuntimeAnimatorController controller = animator.runtimeAnimatorController;
                if (controller != null) {
                    animator.speed = 0;
                    bool isExist = false;
                    for (int i = 0; i < controller.animationClips.Length; i++) {
                        if (controller.animationClips[i].name == actionPath) {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist) {
                        // 创建一个 AnimatorOverrideController 类型的变量
                        // 传递 runtimeAnimatorController 作为要覆盖的动画控制器对象
                        // 然后设置覆盖为 "new_clip"  
                        AnimatorOverrideController myOverrideController = new AnimatorOverrideController();
                        myOverrideController.runtimeAnimatorController = controller;
                        //保存动作的
                        for (int i = 0; i < myOverrideController.clips.Length; i++) {
                            if (myOverrideController.clips[i].originalClip == null) {
                                continue;
                            }
                            var clipName = myOverrideController.clips[i].originalClip.name;

                            if (clipName==originActionName) {
                                myOverrideController[originActionName] = acClip;//动作播放的关键
                                sendDeviceMsgManager.sendDeviceLog("================替换动作==================" + actionPath);
                                break;
                            } else if (clipName.Contains(actionAssetRootFolderName)) {//对预制动作的替换方法
                                myOverrideController[clipName] = acClip;//动作播放的关键
                                sendDeviceMsgManager.sendDeviceLog("================替换动作1==================" + actionPath);
                                break;
                            }
                        }
                        animator.runtimeAnimatorController = myOverrideController;
                    }//如果已经加载过了，就不用生成新的控制器啦
                    animator.Play("Action1", 0, actionPlayTime);
                    sendDeviceMsgManager.sendDeviceLog("===========speed============"+animator.speed);
                    sendDeviceMsgManager.sendDeviceLog("================播放动作==================" + actionPath);
                    //头顶指示线复位
                    if (showHeadTop) {
                        if (isMoveAction) {
                            setControlType(ControlType_.ControlTypeMovePathMode);
                            actor.GetComponent<Collider>().enabled = false;
                            VectorLine vectorLine = findLineRenderByName(actor.name);
                            if (vectorLine == null) {
                                drawLineRender(actor.transform.position, true, actor);
                            }

                        } else {
                            actor.GetComponent<Collider>().enabled = true;
                            VectorLine vectorLine = findLineRenderByName(actor.name);
                            if (vectorLine != null) {
                                allVectorLines.Remove(vectorLine);
                                VectorLine.Destroy(ref vectorLine);
                                
                            }
                        }
                    }

                    if (faceActionName != null && animator.layerCount > 1) {
                        animator.Play(faceActionName, 1, faceActionPlayTime);
                        //切换动作状态
                        sendDeviceMsgManager.sendDeviceLog( "===============播放表情动作："+faceActionName);
                    }

                    
                    
                } else {
                    sendDeviceMsgManager.sendDeviceLog("人物Animator组件上没有预制controller");
                }
            } else {
                sendDeviceMsgManager.sendDeviceLog("人物没有Animator组件");
            }
        } else {
            sendDeviceMsgManager.sendDeviceLog("添加动作失败:actorName_" + (actor == null ? string.Empty : actor.name) + "actionPath_" + actionPath);
        }
    }


    public IEnumerator chooseAction(string actionPath, string assetName, GameObject actor, string faceActionName, float actionPlayTime, float faceActionPlayTime,
        bool showHeadTop, bool isMoveAction) {
        sendDeviceMsgManager.showLoadingDialog();
        if (actor == null && curAllActors.Count > 0) {
            actor = curAllActors[curAllActors.Count - 1];
        }
        yield return StartCoroutine(cacheAction(actionPath, assetName));
        playAction(actionPath + "&" + assetName, actor, faceActionName, actionPlayTime, faceActionPlayTime, showHeadTop, isMoveAction);

        releaseUnuseResource();
        sendDeviceMsgManager.dismissLoadingDialog();
        setShowHeadTop(true);
        if (isMoveAction) {
            sendDeviceMsgManager.sendGuideMessage(GuideType_.GUIDE_TYPE_SetMovePath);
        } else {
            sendDeviceMsgManager.sendGuideMessage(GuideType_.GUIDE_TYPE_Action);
        }
    }
    /// <summary>
    /// 画出或者延长物体的指示线
    /// </summary>
    /// <param name="endPos">世界坐标</param>
    /// <param name="isAdd">是否继续添加点，默认只有两个点</param>
    /// <param name="actor"></param>
    public void drawLineRender(Vector3 endPos, bool isAdd, GameObject actor) {
        if (actor == null) {
            return;
        }
        Camera curCamera = getCurCamera();
        if (curCamera == null) {
            return;
        }
        VectorLine vectorLine = findLineRenderByName(actor.name);
        if (vectorLine == null) {
            List<Vector3> linePointsList = new List<Vector3>();
            linePointsList.Add(actor.transform.position);
            vectorLine = new VectorLine("ArrowLine", linePointsList, pathTexture, 10, LineType.Continuous, Joins.Weld);
            vectorLine.useViewportCoords = true;
            vectorLine.name = actor.name;
            vectorLine.textureScale = 5f;
            actor.tag = "not_play";
            allVectorLines.Add(vectorLine);
        }
        //绘制到该对象上
        VectorLine.SetCamera3D(curCamera);
        if (isAdd && vectorLine.points3.Count < 2) {
            vectorLine.points3.Add(endPos);
        } else {
            vectorLine.points3[vectorLine.points3.Count - 1] = endPos;
        }

        vectorLine.Draw3D();
        if (vectorLine.points3.Count == 2) {
            setActorRotationWhenDrawLine(endPos, actor);
        }


    }

    public void setActorRotationWhenDrawLine(Vector3 endPos, GameObject actor){
        if (sceneType == SceneType_.SceneType3D) {
            actor.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(endPos - actor.transform.position));
        } else {
            Vector3 v = new Vector3(endPos.x - actor.transform.position.x, endPos.y - actor.transform.position.y, 0);//这个标准方向是y轴的正方向
            float angle = Vector3.Angle(v, Vector3.up);
            if (endPos.x - actor.transform.position.x < 0) {
                angle = 360 - angle;
            }
            actor.transform.rotation = Quaternion.AngleAxis(angle, Vector3.up);
        }
    }
    public void showDeleteActorIcon(bool isDelete, Touch touch) {
        if (selectActor == null) {
            return;
        }
        Vector2 vector2 = touch.position;
        sendDeviceMsgManager.showDeleteActorIcon(isDelete, vector2.x, Screen.height - vector2.y);
    }
    public void toggleAllActorCollider(bool isOpen) {
        for (int i = 0; i < curAllActors.Count; i++) {
            if (curAllActors[i].GetComponent<CapsuleCollider>() != null) {
                curAllActors[i].GetComponent<CapsuleCollider>().enabled = isOpen;
            }
        }
    }
    public GameObject findActorByName(string name) {
        for (int i = 0; i < curAllActors.Count; i++) {
            if (curAllActors[i].name == name) {
                return curAllActors[i];
            }
        }
        return null;
    }
    public GameObject findCacheActorByName(string name) {
        for (int i = 0; i < actorPool.Count; i++) {
            if (actorPool[i].name == name) {
                return actorPool[i];
            }
        }
        return null;
    }
    public SceneObjects findCacheSceneByName(string name) {
        for (int i = 0; i < scenePool.Count; i++) {
            if (scenePool[i].name == name) {
                return scenePool[i];
            }
        }
        return null;
    }
    public GameObject findCacheSpecialByName(string name) {
        for (int i = 0; i < specialPool.Count; i++) {
            if (specialPool[i].name == name) {
                return specialPool[i];
            }
        }
        return null;
    }
    public VectorLine findLineRenderByName(string name) {
        for (int i = 0; i < allVectorLines.Count; i++) {
            if (allVectorLines[i].name == name) {
                return allVectorLines[i];
            }
        }
        return null;
    }
    public void removeLineRenderByName(string name) {
        for (int i = 0; i < allVectorLines.Count; i++) {
            if (allVectorLines[i].name == name) {
                allVectorLines.RemoveAt(i);
                return;
            }
        }
      
    }
    public AnimationClip findCacheAnimationClipByName(string name) {
        for (int i = 0; i < animationPool.Count; i++) {
            if (animationPool[i].name == name) {
                return animationPool[i];
            }
        }
        return null;
    }
    /// <summary>
    /// 退出编辑时：确认保存时beSure为“1”；取消保存时beSure为“0”
    /// </summary>
    /// <param name="beSure"></param>
    public void endEditClip(string beSure) {
        if (beSure == "0") {
            simpleClipInfos.simpleClipInfoList.Clear();
            for (int i = 0; i < copySimpleClipInfos.simpleClipInfoList.Count; i++) {
                simpleClipInfos.simpleClipInfoList.Add(copySimpleClipInfos.simpleClipInfoList[i]);
            }
            copySimpleClipInfos.simpleClipInfoList.Clear();
            clipInfoList.Clear();
            for (int i = 0; i < copyClipInfoList.Count; i++) {
                clipInfoList.Add(copyClipInfoList[i]);
            }
            copyClipInfoList.Clear();
            sendDeviceMsgManager.sendToastHint("取消编辑");
        } else if (beSure == "1") {
            for (int i = 0; i < copySimpleClipInfos.simpleClipInfoList.Count; i++) {//之前载入的片段没了需要删除掉
                bool needDelete = true;
                SimpleClipInfo tempSimpleClipInfo = copySimpleClipInfos.simpleClipInfoList[i];
                for (int j = 0; j < simpleClipInfos.simpleClipInfoList.Count; j++) {
                    if (simpleClipInfos.simpleClipInfoList[j].clipName == tempSimpleClipInfo.clipName) {
                        needDelete = false;
                        break;
                    }
                }
                if (needDelete) {
                    fileManager.deleteFile(tempSimpleClipInfo.filePath);
                    fileManager.deleteFile(tempSimpleClipInfo.coverPath);

                    string scenePath = tempSimpleClipInfo.scenePath;
                    if (checkIs2dTempSceneResource(scenePath)) {
                        fileManager.deleteFile(scenePath);
                        sendDeviceMsgManager.sendDeviceLog("删除了场景图片" + scenePath);
                    } else {
                        sendDeviceMsgManager.sendDeviceLog("此场景资源不能删除" + scenePath);
                    }
                }
            }
            string json = JsonUtility.ToJson(simpleClipInfos);
            saveFilmSimpleInfo(json);
            sendSaveToDraft(false);
        }
        sendDeviceMsgManager.endEditClip();
    }
    /// <summary>
    /// 保存到草稿箱，showHitWord为true时没有镜头会提示
    /// </summary>
    /// <param name="showHitWord"></param>
    public void sendSaveToDraft(bool showHitWord) {
        if (isAction) {
            sendDeviceMsgManager.sendToastHint("正在录制不能保存到草稿箱");
            return;
        }
        if (isRecordVideo) {
            sendDeviceMsgManager.sendToastHint("正在生成视频不能保存到草稿箱");
            return;
        }
        SaveDraftData saveDraftData = new SaveDraftData();
        saveDraftData.allUse2DImages = new List<string>();
        if (simpleClipInfos.simpleClipInfoList.Count > 0) {
            saveDraftData.draftIcon = simpleClipInfos.simpleClipInfoList[0].coverPath;
            for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
                SimpleClipInfo simpleClipInfo = simpleClipInfos.simpleClipInfoList[i];
                if (checkIs2dTempSceneResource(simpleClipInfo.scenePath)) {
                    saveDraftData.allUse2DImages.Add(simpleClipInfo.scenePath);
                }
            }
        } else {
            saveDraftData.draftIcon = string.Empty;
            if (showHitWord) {
                sendDeviceMsgManager.sendToastHint("没有录制镜头，无法保存到草稿箱");
            }
            return;
        }

        saveDraftData.videoLength = getVideoLength().ToString("0.0");
        saveDraftData.videoPath = getFilmFolder();
        saveDraftData.makeTime = Utils.ConvertDateTimeInt().ToString();//视频制作时间获取
        sendDeviceMsgManager.sendSaveToDraft(saveDraftData, showHitWord);
    }
    public IEnumerator resumeFromDraft(string filmFolderPath) {
        sendDeviceMsgManager.showLoadingDialog();
        string[] strs = filmFolderPath.Split('/');
        filmProjectName = strs[strs.Length - 1];
        bool resumeOk = true;

        string jsonStr = fileManager.readTextFromFile(getFilmSimpleInfoPath());
        if (jsonStr == null) {
            sendDeviceMsgManager.showErrorDialog("数据丢失，恢复草稿失败", true);
            resumeOk = false;
        } else {
            simpleClipInfos = JsonUtility.FromJson<SimpleClipInfoList>(jsonStr);
            if (simpleClipInfos == null) {
                resumeOk = false;
                sendDeviceMsgManager.showErrorDialog("数据丢失，恢复草稿失败", true);
            } else {
                for (int i = 0; i < simpleClipInfos.simpleClipInfoList.Count; i++) {
                    string clipFilePath = simpleClipInfos.simpleClipInfoList[i].filePath;
                    string jsonStr2 = fileManager.readTextFromFile(clipFilePath);
                    if (jsonStr2 != null) {
                        ClipInfo ci = JsonUtility.FromJson<ClipInfo>(jsonStr2);
                        if (ci != null) {
                            clipInfoList.Add(ci);
                        } else {
                            resumeOk = false;
                            sendDeviceMsgManager.showErrorDialog("数据丢失，恢复草稿失败", true);
                            break;
                        }
                        if(ci.sceneName== defaultSceneName || File.Exists(Path.Combine(FolderRootPath, ci.sceneName))) {
                            //在据点池中创建场景
                            if (ci.sceneName != defaultSceneName) {
                                yield return StartCoroutine(cacheScene(ci.sceneName, ci.sceneType));
                            }
                            for (int j = 0; j < ci.objectInfos.Count; j++) {
                                if (ci.objectInfos[j].name.Contains(actorAssetRootFolderName)) {
                                    if (File.Exists(Path.Combine(FolderRootPath, ci.objectInfos[j].name))) {
                                        yield return StartCoroutine(cacheActor(ci.objectInfos[j].name));
                                    } else {
                                        resumeOk = false;
                                        sendDeviceMsgManager.showErrorDialog("人物文件" + ci.objectInfos[j].name + "丢失，恢复草稿失败", true);
                                        break;
                                    }


                                } else if (ci.objectInfos[j].name.Contains(actorAssetPhotoModelFolderName)) {
                                    if (Directory.Exists(ci.objectInfos[j].name)) {
                                            yield return StartCoroutine(cacheActor(ci.objectInfos[j].name));
                                        
                                    } else {
                                        resumeOk = false;
                                        sendDeviceMsgManager.showErrorDialog("人物文件" + ci.objectInfos[j].name + "丢失，恢复草稿失败", true);
                                        break;
                                    }
                                }
                                if (ci.objectInfos[j].actionAnimPath != string.Empty && ci.objectInfos[j].actionAnimPath.Contains(actionAssetRootFolderName)) {
                                    if ( ci.objectInfos[j].actionAnimPath.Split('&').Length>=2) {
                                        string actionAssetPath = ci.objectInfos[j].actionAnimPath.Split('&')[0];
                                        string actionAssetName = ci.objectInfos[j].actionAnimPath.Split('&')[1];
                                        if (File.Exists(Path.Combine(FolderRootPath, actionAssetPath))) {
                                            yield return StartCoroutine(cacheAction(actionAssetPath, actionAssetName));
                                        } else {
                                            resumeOk = false;
                                            sendDeviceMsgManager.showErrorDialog("动作文件" + actionAssetPath + "丢失，恢复草稿失败", true);
                                            break;
                                        }
                                    } else {
                                        sendDeviceMsgManager.sendDeviceLog("动作:" + ci.objectInfos[j].actionAnimPath);
                                    }
                                    


                                   
                                }
                                if (ci.objectInfos[j].name.Contains(specialAssetRootFolderName)) {
                                    string specialAssetPath = ci.objectInfos[j].name.Split('&')[0];
                                    string specialAssetName = ci.objectInfos[j].name.Split('&')[1];
                                    if (File.Exists(Path.Combine(FolderRootPath, specialAssetPath))) {
                                        yield return StartCoroutine(cacheSpecial(specialAssetPath, specialAssetName));
                                    } else {
                                        resumeOk = false;
                                        sendDeviceMsgManager.showErrorDialog("特效文件" + specialAssetPath + "丢失，恢复草稿失败", true);
                                        break;
                                    }
                                }
                            }
                        } else {
                            resumeOk = false;
                            sendDeviceMsgManager.showErrorDialog("场景文件" + ci.sceneName + "丢失，恢复草稿失败", true);
                            break;
                        }
                        if (!resumeOk) {
                            break;
                        }
                    } else {
                        resumeOk = false;
                        sendDeviceMsgManager.showErrorDialog("数据丢失，恢复草稿失败", true);
                        break;
                    }
                }
                if (resumeOk) {
                    getVideoInfo();
                    // The next clip takes the number after the highest one kept; the count would
                    // give a kept clip's number again once an earlier clip was deleted.
                    clipIndex = 0;
                    foreach (SimpleClipInfo simpleClipInfo in simpleClipInfos.simpleClipInfoList) {
                        clipIndex = Math.Max(clipIndex, int.Parse(simpleClipInfo.clipName.Replace("clip", string.Empty).Replace(".txt", string.Empty)));
                    }
                    if (clipInfoList.Count != 0) {
                        loadLastFrame();
                    }
                    
                    sendDeviceMsgManager.sendToastHint("恢复草稿成功");
                }
            }
        }
       
        sendDeviceMsgManager.dismissLoadingDialog();
    }


    public void changeHeadTop() {
        if (sendDeviceMsgManager == null) {
            return;
        }
        if (showTopHead) {
            Camera nowCamera = getCurCamera();
            if (nowCamera == null) {
                return;
            }
            if (selectActor != null) {
                Vector3 topWorldPos = selectActor.transform.Find("topPos").position;
                Vector3 topScreenPos = nowCamera.WorldToScreenPoint(topWorldPos);
                if (controlType != ControlType_.ControlTypeRotateMode && controlType != ControlType_.ControlTypeMovePathMode) {
                    if (sceneType == SceneType_.SceneType3D) {
                        sendDeviceMsgManager.showHeadArrow(topScreenPos.x, topScreenPos.y, true);
                    } else {
                        sendDeviceMsgManager.showHeadArrow(topScreenPos.x, topScreenPos.y, false);
                    }
                } else {
                    if (controlType == ControlType_.ControlTypeMovePathMode) {
                        sendDeviceMsgManager.beginMovePathMode(topScreenPos.x, topScreenPos.y);
                    } else if (controlType == ControlType_.ControlTypeRotateMode) {
                        sendDeviceMsgManager.beginRotateMode(topScreenPos.x, topScreenPos.y);
                    }
                    sendDeviceMsgManager.hideHeadArrow();
                }

            } else {
                sendDeviceMsgManager.hideHeadTop();
            }
        } else {
            sendDeviceMsgManager.hideHeadTop();
        }
    }
    /// <summary>
    /// 相机调整完成，取消时恢复调整前的相机位置
    /// </summary>
    /// <param name="param"></param>
    public void setCameraComplete(string param) {
        if (param == "ok") {
        } else if (param == "cancel") {
            Camera curCamear = getCurCamera();
            if (curCamear != null) {
                curCamear.transform.position = cameraBeforeEditPos;
                curCamear.transform.rotation = cameraBeforeEditRot;
            }
        }
        changeControlType(ControlType_.ControlTypeNomalMode);
    }
    public static string getAssetPath() {
        if (Application.platform == RuntimePlatform.Android) {
            return "jar:file://" + Application.dataPath + "!/" + "assets/";
        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
            return Application.dataPath + "/Raw/";
        } else {
            return "file://" + Application.dataPath + "/StreamingAssets/";
        }
        
    }

    public IEnumerator saveFaceModelIcon(string iconPath) {
        //截取图片时机
        
            Rect rect = new Rect(0, 0,  Screen.width / 2 , Screen.height /2);
            RenderTexture rt = new RenderTexture((int)rect.width, (int)rect.height, 24, RenderTextureFormat.ARGB32);
            rt.antiAliasing = 4;
            //设置渲染纹理
            changeEquipCamera.targetTexture = rt;
            yield return new WaitForEndOfFrame();
            //设置当前对象为活动的渲染纹理
            RenderTexture.active = rt;
            //设置贴图
            Texture2D screenShot = new Texture2D((int)rect.height, (int)rect.height, TextureFormat.ARGB32, false);
            screenShot.ReadPixels(new Rect((int)((rect.width- rect.height)/2), 0, rect.height, rect.height), 0, 0);
            screenShot.Apply();
            //重设相机
            changeEquipCamera.targetTexture = null;
            RenderTexture.active = null;
            //编辑JPG图片格式
            byte[] bytes = screenShot.EncodeToJPG(95);
            //保存图片
        string path = string.Empty;
        int index = iconPath.IndexOf(".ralvatia");
        path = "/mnt/sdcard/" + iconPath.Substring(index);
        if (File.Exists(path)) {
            File.Delete(path);
        }
        File.WriteAllBytes(path, bytes);
            Destroy(rt);
            Destroy(screenShot);
       
        
        sendDeviceMsgManager.saveFaceModelIconComplete(iconPath);
        
    }




    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape) && Application.platform == RuntimePlatform.Android) {
            sendDeviceMsgManager.goBack();
        }
        if (curPageType == PageType_.PageTypeEditVideo || curPageType == PageType_.PageTypeMakeVideo) {
            if (!isRecordVideo) {
                touchManager.UpdateEx();
                headTopManager.UpdateEx();
            } else {
                rateWhenRecordVideo = 1f / Time.deltaTime;
            }
        } else if (curPageType == PageType_.PageTypeChangeEquip) {
            faceManager.UpdateEx();
        }
        
    }
    /// <summary>
    /// 重置主场景
    /// </summary>
    public void ResetMainScene() {
        RemoveCurrentFilmPath();
        controlType = ControlType_.ControlTypeNomalMode;
        cameraType = CameraType_.CameraTypeFix;
        curPageType = PageType_.PageTypeMakeVideo;
        deleteAllActor();
        deleteCurSpecial();
        curAllActors.Clear();
        foreach (GameObject actor in actorPool) {
            Destroy(actor);
        }
        actorPool.Clear();
        foreach (SceneObjects scene in scenePool) {
            scene.destoryObjects();
        }
        scenePool.Clear();
        clipInfoList.Clear();
        curScene = null;
        gameObjCameraFollow = null;
        selectActor = null;
        SetFilmInfo();
        isReplay = false;
        isAction = false;
        isRecordVideo = false;
        showVectorLine = true;
        canTouch = true;
        showTopHead = true;
        setTextPosAndWords(WordsTextPos_.WordsTextPosBottom, string.Empty);
        SetDefaultScene();
    }

    /// <summary>
    /// 删除最近编辑的电影文件夹信息
    /// </summary>
    private bool RemoveCurrentFilmPath() {
        bool result = false;
        string folder = getFilmFolder();
        if (!string.IsNullOrEmpty(folder)) {
            if (fileManager.IsDirectoryEmpty(folder)) {
                try {
                    Directory.Delete(folder);
                    result = true;
                } catch (Exception ex) {
                    sendDeviceMsgManager.sendDeviceLog("删除制作文件夹失败: " + ex.ToString());
                }
            }
        }
        return result;
    }
    /// <summary>
    /// 进入换装界面的时候需要的资源
    /// </summary>
    [HideInInspector]
    public string[] allFaceActionStateNamesArray;
    /// <summary>
    /// 替换人物接口
    /// </summary>

    public void AddCustomPerson(List<string> characters) {
        
        sendDeviceMsgManager.sendDeviceLog("===============AddCustomPerson===================");

        Vector3 pos = Vector3.zero;
        if (curPageType == PageType_.PageTypeChangeEquip)
        {
            pos = GameObject.Find("ChangeEquipScene/ChangeEquipBornPos").transform.position;
            AppFacade.Instance.SendEventCommand(new UEvent("EventCharactMove", "true", null));
        }
        else
        {
            AppFacade.Instance.SendEventCommand(new UEvent("EventCharactMove", "false", null));
        }

        foreach (var item in characters)
        {
            sendDeviceMsgManager.sendDeviceLog("++++++++++++" + item + "++++++++++++");
            GameObject character = DataStruct.CharacterStructDic[item].CharacterObj;
            if (character == null)
                continue;
            if (curPageType == PageType_.PageTypeChangeEquip){
                character.transform.position = pos;
                character.transform.parent = GameObject.Find("ChangeEquipScene").transform;
                character.SetActive(true);
                Transform skin = character.transform.FindChild("skin");
                sendDeviceMsgManager.sendFaceBeautyData(skin);
            }
            else {
                character.name = item;
                character.SetActive(false);
                character.transform.parent = parentTransNotActive;
                actorPool.Add(character);
                character.transform.localScale = new Vector3(1, 1, 1);
            }
            Animator animator = character.GetComponent<Animator>();
            if (animator != null) {
                animator.speed = 1;
            }
            Renderer renderer = character.GetComponent<Renderer>();
            if (renderer != null) {
                renderer.enabled = true;
            }
        }

        if (curPageType != PageType_.PageTypeChangeEquip) {
            clearList();
        }
        loadingCharacter = false;
    }
    public void removeCharacter() {
        if (DataStruct.GetJsonCharacterNameList != null && DataStruct.CharacterStructDic != null)
        {
            for (int i = 0; i < DataStruct.GetJsonCharacterNameList.Count; i++)
            {
                CharacterStruct curChar = DataStruct.CharacterStructDic[DataStruct.GetJsonCharacterNameList[i].ToString()];
                if (curChar != null && curChar.CharacterObj != null)
                {
                    if (DataStruct.AllSuitMatObjsDic != null)
                    {
                        DataStruct.AllSuitMatObjsDic.Remove(curChar.CharacterObj.name);
                    }
                    Destroy(curChar.CharacterObj);
                }
            }
        }
        clearList();
        clearMemory();
    }

    //换装
    public IEnumerator changeItem(string assetName)
    {
        sendDeviceMsgManager.showLoadingDialog();
        sendDeviceMsgManager.sendDeviceLog(string.Empty);

        string characterName = null, tabName = null, matName = string.Empty;
        characterName = DataStruct.GetJsonCharacterNameList[0].ToString();
        tabName = "suit";
        matName = assetName;
        LoadingCharacter = true;
       
        DataStruct.CharacterStructDic[characterName].suitBaseConfig.baseMatName = matName;
        
        AppFacade.Instance.SendEventCommand(new UEvent("EventChangeItem", new string[] { characterName, tabName, matName }, null));

        float time = 0f;
        while (LoadingCharacter) {
            yield return new WaitForSeconds(.2f);
            time += 0.2f;
            if (time > 10) {
                sendDeviceMsgManager.sendToastHint("换装失败");
                break;
            }
        }
        sendDeviceMsgManager.dismissLoadingDialog();
    }
    public void clearList()
    {
        CharacterManager characterManager = AppFacade.Instance.GetManager<CharacterManager>("CharacterManager");

        for (int i = 0; i < DataStruct.GetJsonCharacterNameList.Count; i++)
        {
            var characterStruct = DataStruct.CharacterStructDic[DataStruct.GetJsonCharacterNameList[i].ToString()];
            var name = characterStruct.CharacterObj.name;

            DataStruct.AllSuitMatObjsDic.Remove(name);
            DataStruct.AllSuitDic.Remove(name);

            DataStruct.AllHairMatObjsDic.Remove(name);
            DataStruct.AllHairDic.Remove(name);

            DataStruct.AllGlassMatObjsDic.Remove(name);
            DataStruct.AllGlassDic.Remove(name);

            DataStruct.AllAnimDic.Remove(name);
            
            
            if (characterManager != null)
            {
                characterManager.removeObjByName(name);
                characterManager.removeHips(name);
            }
            DataStruct.CharactPathDic.Remove(name);
        }

    
        DataStruct.CharacterStructDic.Clear();
        DataStruct.GetJsonCharacterNameList.Clear();
    }
}
