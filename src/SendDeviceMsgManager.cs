/*
 * Forwards events from the Unity scene to the Android host through JNI calls. Awake resolves three
 * handles in a chain: the UnityPlayer class, its current activity, and that activity's
 * makeVideoFragment field. OnDestroy disposes all three. Activity-wide messages go to the activity
 * handle, covering loading dialogs, guide messages, drafts, errors and fragment switching.
 * Page-specific messages go to the fragment handle and are sent only when GameManagerEx reports
 * the matching page type. Every Java call is guarded by a null check on its handle, so if a lookup
 * in Awake fails, those messages are dropped.
 */
using UnityEngine;
using System;
using ICSharpCode.SharpZipLib.Zip;

public class SendDeviceMsgManager : MonoBehaviour
{
    // 和java代码通信	
    private AndroidJavaClass jc;
    /// <summary>
    /// Fragment handle; the target of page-specific calls, each of which is also guarded by a
    /// page-type check.
    /// </summary>
    private AndroidJavaObject jo;
    /// <summary>
    /// Activity handle; the target of the calls that are sent whatever page is showing.
    /// </summary>
    private AndroidJavaObject ajo;

    /// <summary>
    /// The setters let other code replace a handle; OnDestroy disposes whatever is held at that
    /// time.
    /// </summary>
    public AndroidJavaClass Jc { get{ return jc; } set{ jc = value; } }
    public AndroidJavaObject Jo { get{ return jo; } set{ jo = value; } }
    public AndroidJavaObject Ajo { get{ return ajo; } set{ ajo = value; } }

    /// <summary>
    /// False while GameManagerEx has no instance, so page-gated messages are dropped before the
    /// game manager exists. The three page properties differ only in the PageType_ value compared.
    /// </summary>
    private bool isPageOfMakeVideo
    {
        get
        {
            return GameManagerEx.instance != null &&
            GameManagerEx.instance.curPageType == PageType_.PageTypeMakeVideo;
        }
    }

    private bool isPageOfEditVideo
    {
        get
        {
            return GameManagerEx.instance != null &&
            GameManagerEx.instance.curPageType == PageType_.PageTypeEditVideo;
        }
    }

    private bool isPageOfChangeEquip
    {
        get
        {
            return GameManagerEx.instance != null &&
            GameManagerEx.instance.curPageType == PageType_.PageTypeChangeEquip;
        }
    }

    /// <summary>
    /// Releases the JNI references and clears the fields, so any later message hits the null guards
    /// and is skipped.
    /// </summary>
    public void OnDestroy()
    {
        if (jc != null) jc.Dispose();
        if (ajo != null) ajo.Dispose();
        if (jo != null) jo.Dispose();

        jc = null;
        ajo = null;
        jo = null;
    }

    // Use this for initialization
    void Awake ()
    {
        // The three lookups depend on each other, so an exception stops the chain partway. Fields
        // resolved before the failure keep their values and later ones stay null. For example, a
        // failing makeVideoFragment read leaves jc and ajo set but jo null, so only activity-level
        // messages still reach Android.
        try
        {
			jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");  
			ajo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			// The field is read once here, so jo keeps referring to the object the activity held
			// at Awake time.
			jo = ajo.Get<AndroidJavaObject>("makeVideoFragment");
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}	
    }
   
   // 开始解压
    public void StartExtractResource()
    {
        Debug.Log("=================================开始解压===================================");
    }

    // 完成解压
    public void FinishExtractResource()
    {
		Debug.Log("=================================完成解压===================================");
    }

     // 录制一帧
    public void recordOneFrame(int texturePtr, int width, int height, int progress, int frameRate)
    {
		// Arguments are passed positionally, so their order, count and types must match the Java
		// recordOneFrame signature; texturePtr travels as a 32-bit int.
		sendDeviceLog("recordOneFrame:" + texturePtr + "," + width + "," + height + "," + progress + "," + frameRate);
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("recordOneFrame", new object[]{texturePtr, width, height, progress, frameRate});
        }
    }

    // 通知unity完成录制视频
    public void recordVideoComplete()
    {
		sendDeviceLog("recordVideoComplete");
		if (isPageOfMakeVideo && jo != null)
        {
            // The Java method is named recordVideoEnd rather than recordVideoComplete; the string
            // must match the Java name exactly or the call fails on the Java side.
            jo.Call("recordVideoEnd", new object[]{});
        }
    }

    //更新进度条
    public void noticeUpdateProgess(float recordTime)
    {
        if (isPageOfMakeVideo)
        {
            // The second argument is the recording limit, so the host receives the pair
            // (recordTime, 300).
	        if (jo != null)
            {
                jo.Call("noticeUpdateProgess", new object[] { recordTime, GameManagerEx.recordTotalTime });
            }

        }
    }

    // 发送剪切列表
    public void sendClipList()
    {
		sendDeviceLog("sendClipList");

        if (isPageOfEditVideo)
        {
            // GameManagerEx.instance is non-null here because isPageOfEditVideo is false when it
            // is null. The clip list is serialized with JsonUtility before the handle check.
            string jsonString = JsonUtility.ToJson(GameManagerEx.instance.simpleClipInfos);
			
			if ( jo != null )
			{
				jo.Call("getClipList", new object[]{jsonString});
			}
        }
    }

    // 选择动作
    public void selectAction(string actorName, string faceActionName, string actionPath)
    {
		sendDeviceLog("selectAction:actorName_" + actorName);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("selectAction", new object[]{actorName, faceActionName, actionPath});
        }
    }

    // 开启旋转模型状态
    public void beginRotateMode(float x, float y)
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("beginRotateMode", new object[]{x, y});
        }
    }

    // 开启画线模型状态
    public void beginMovePathMode(float x, float y)
    {
        if (isPageOfMakeVideo && jo != null)
        {
            // The Java method name is beginMovePathMove, which differs from this C# method's name.
            jo.Call("beginMovePathMove", new object[] { x, y });
        }
    }

    // 显示箭头
    public void showHeadArrow(float x, float y, bool is3d)
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("showHeadArrow", new object[]{x, y, is3d});
        }
    }
    
    //隐藏箭头
    public void hideHeadArrow()
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("hideHeadArrow", new object[]{});
        }
    }

    // 发送后退
    public void goBack()
    {
		sendDeviceLog("goBack");

        // Back navigation, like toast hints, is accepted on all three page types, whereas most
        // other calls require the make-video page.
        if (isPageOfMakeVideo || isPageOfEditVideo || isPageOfChangeEquip)
        {
			if (jo != null)
            {
				jo.Call("goBack", new object[] {});
			}
        }
    }

    // 切换剪辑片段
    public void setClipIndex(int index, bool b)
    {
		sendDeviceLog("setClipIndexindex_" + index + ",b_" + b);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("setClipIndex", new object[]{index, b});
        }
    }

    // 显示弹出层提示消息
    public void sendToastHint(string hitWords)
    {
		sendDeviceLog("sendToastHint:hitWords_" + hitWords);

        if (isPageOfMakeVideo || isPageOfEditVideo || isPageOfChangeEquip)
        {
            if (jo != null)
            {
                jo.Call("showToastHint", new object[] { hitWords });
            }
        }
    }

    // 发送引导消息
    public void sendGuideMessage(GuideType_ guideType)
    {
		sendDeviceLog("sendGuideMessage:guideType" + guideType);

        // Guide messages go to the activity rather than the fragment, so they are sent on any
        // page. The enum is passed as its name string.
        if (ajo != null)
        {
            ajo.Call("recieveGuideMsg", new object[] { guideType.ToString() });
        }
    }

    // 发送场景加载完成
    // success：是否成功
    public void loadSceneComplete(bool success)
    {
		sendDeviceLog("loadSceneComplete:success_" + success);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("loadSceneComplete", new object[] { success });
        }
    }

    // 发送切换fragment
    public void switchFragment(int witch)
    {
		sendDeviceLog("switchFragment:switchFragment_" + witch);

        if (ajo != null)
        {
            // Sent without a page check because it goes to the activity handle.
            ajo.Call("switchFragment", new object[] { witch });
        }
    }

    //显示隐藏删除人物图标（制作视频拖动人物到底部时）
    public void showDeleteActorIcon(bool isDelete, float posX, float posY)
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("showDeleteActorIcon", new object[] { isDelete, posX, posY  });
        }
    }

    // 播放回放结束
    public void replayEnd()
    {
		sendDeviceLog("replayEnd");

        if (isPageOfEditVideo && jo != null)
        {
            jo.Call("replayEnd", new object[] { });
        }
    }

	// 隐藏人物头顶的图标
	public void hideHeadTop()
	{
		sendDeviceLog("hideHeadTop");

		if (isPageOfMakeVideo && jo != null)
		{
			jo.Call("hideHeadTop", new object[] { });
		}
	}

    // 添加文字
    public void showAddWordsDialog()
    {
		sendDeviceLog("showAddWordsDialog");

        if (isPageOfMakeVideo)
        {
            // isPageOfMakeVideo guarantees a non-null instance before these reads. The existing
            // words text is sent together with its position.
            int wordsTextPos = GameManagerEx.instance.wordsTextPos;
		
            //获取之前的文本描述信息
            string wordsTextString = GameManagerEx.instance.curWordsText.text;

            if (jo != null)
            {
                jo.Call("showAddWordsDialog", new object[] { wordsTextPos, wordsTextString });
            }
        }
    }

    //显示调整相机界面
    // show:true 显示  false 隐藏
    public void showCameraAdajust(bool show)
    {
		sendDeviceLog("showCameraAdajust:show_" + show);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("showCameraAdajust", new object[] { show });
        }
    }

    //发送相机类型
    public void sendCameraType()
    {
		sendDeviceLog("sendCameraType");

        if (isPageOfMakeVideo)
        {
            int cameraType = GameManagerEx.instance.cameraType;

            if (jo != null)
            {
                jo.Call("getCameraType", new object[] { cameraType });
            }

        }
    }

    public void sendResetCameraPos()
    {
		sendDeviceLog("sendResetCameraPos");

        if (isPageOfMakeVideo)
        {
            // A flag is sent rather than the scene type itself: true only for SceneType3D, false
            // for every other type.
            bool is3D = GameManagerEx.instance.sceneType == SceneType_.SceneType3D;

            if (jo != null)
            {
                jo.Call("resetCameraPos", new object[] { is3D });
            }

        }
    }

    //显示和隐藏旋转、移动路径按钮
    public void showActorOptView(bool isFollow, bool hasMoveAction)
    {
		sendDeviceLog("showActorOptView:isFollow_" + isFollow + ",hasMoveAction_" + hasMoveAction);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("showActorOptView", new object[] { isFollow, hasMoveAction });
        }
    }

    // 显示加载显示框
    public void showLoadingDialog()
    {
		sendDeviceLog("showLoadingDialog");

        if (ajo != null)
        {
            ajo.Call("showLoadingDialog", new object[] { });
        }
    }

    // 取消加载显示框
    public void dismissLoadingDialog()
    {
		sendDeviceLog("dismissLoadingDialog");

        if (ajo != null)
        {
            ajo.Call("dismissLoadingDialog", new object[] { });
        }
    }
		
	// 发送unity日志到device
	public void sendDeviceLog(string msg)
	{
	}

    // 发送当前场景路径
    public void sendCurrentScenePath()
    {
        // Falls back to an empty string when no scene is set, so Java still receives a string
        // argument.
        string sceneName = GameManagerEx.instance.curScene != null ? GameManagerEx.instance.curScene.name : string.Empty;

        sendDeviceLog("scenePath: " + sceneName);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("getCurrentScenePath", new object[] { sceneName });
        }
    }

    // 发送当前所有模型路径
    public void sendCurrentAllActorPath()
    {
        // Joins actor names with '&' and no trailing separator. For example, actors A, B and C
        // give "A&B&C", one actor gives "A", and an empty list gives an empty string. The string
        // is built even when the page check below then skips the call.
        string allActorName = string.Empty ;
        
		for (int i = 0; i < GameManagerEx.instance.curAllActors.Count; i++)
        {
            allActorName += GameManagerEx.instance.curAllActors[i].name;
            if (i != GameManagerEx.instance.curAllActors.Count - 1)
            {
                allActorName += "&";
            }
        }

        sendDeviceLog("allActorPath:" + allActorName);

        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("getCurrentAllActorPath", new object[] { allActorName });
        }
    }

    public void endEditClip()
    {
        if (isPageOfEditVideo && jo != null)
        {
            jo.Call("editClipEnd", new object[] { });
        }
    }

    // 保存所有序列帧图片成功回调给android端
    // width：帧图片宽度
    // height：帧图片高度
    // totalFrameCount 帧总数
    // videoRate 视频速率 通俗理解为每秒有多少帧图片
    public void saveAllFrameImagesComplete(int width, int height, int totalFrameCount, int videoRate, string folderPath)
    {
    }

    // 保存当前序列帧图片成功回调给android端
    // frameIndex 当前帧序号
    // totalFrameCount 序列帧总数
	public void saveImageIndexOfTotalFrame(int frameIndex, int totalFrameCount)
    {
    }

    public void sendSaveToDraft(SaveDraftData saveDraftData, bool showHitWord)
    {
        if (ajo != null)
        {
            // The draft object is serialized with JsonUtility, so only fields that JsonUtility
            // supports reach Android; showHitWord is passed through unchanged.
            ajo.Call("saveToDraft", new object[] { JsonUtility.ToJson(saveDraftData), showHitWord });
        }
    }

    //  通知设备unity加载完成
    public void notifyDeviceInitComplte()
    {
        if (ajo != null)
        {
            ajo.Call("unityInitComplte", new object[] { });
        }
    }

    //显示错误弹出框
    public void showErrorDialog(string errorMsg, bool bExit)
    {
        if (ajo != null)
        {
            ajo.Call("reciveErrorHint", new object[] { errorMsg, bExit });
        }
    }

    //停止动作，用于点击视频
    public void stopAction()
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("noticeStopAction", new object[] {  });
        }
    }

    //开始动作
    public void noticeBeginAction()
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("noticeStartAction", new object[] { });
        }
    }

    //录制视频开始
    public void noticeBeginRecordVideo()
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("noticeBeginRecordVideo", new object[] { });
        }
    }

    //取消录制视频
    public void noticeCancelRecordVideo()
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("noticeCancelRecordVideo", new object[] { });
        }
    }

    //通知设备保存图标成功
    public void saveFaceModelIconComplete(string iconPath)
    {
        if (isPageOfChangeEquip && jo != null)
        {
            jo.Call("saveFaceModelIconComplete", new object[] { iconPath });
        }
    }

    // 发送场景加载显示文本
    public void sendLoadingSceneText(string text)
    {
        if (ajo != null)
        {
            ajo.Call("setLoadingText", new object[] { text });
        }
    }

    // 通知切换layout完成
    public void switchFragmentComplete()
    {
        // Requires one of the three pages to be active but, unlike the other page-gated calls, is
        // sent to the activity handle.
        if (isPageOfChangeEquip || isPageOfEditVideo || isPageOfMakeVideo)
        {
            if (ajo != null)
            {
                ajo.Call("switchFragmentComplete", new object[] { });
            }
        }
    }

    public void playIntrestingVoice(string path)
    {
        if (isPageOfMakeVideo && jo != null)
        {
            jo.Call("playIntrestingVoice", new object[] { path });
        }
    }

    // 发送脸部美化数据
    public void sendFaceBeautyData(Transform trans)
    {
        if (trans != null)
        {
            // Reads sharedMaterial, so the values come from the material shared by every renderer
            // that uses it.
            Material mat = trans.gameObject.GetComponent<Renderer>().sharedMaterial;

            // 检查资源版本
            if (!mat.HasProperty("_emission") || !mat.HasProperty("_gloss"))
            {
                GameManagerEx.instance.sendDeviceMsgManager.sendToastHint("你所使用的资源版本太老，请关闭应用将face3d文件夹删除，重新打开应用");
                return;
            }

            if (isPageOfChangeEquip)
            {
                // Remaps shader values before sending. Emission 0.5..1 becomes 0..1 (0.75 gives
                // 0.5), and values below 0.5 come out negative. Gloss is inverted, so 0.3 gives
                // 0.7.
                float emissionValue = (mat.GetFloat("_emission") - 0.5f) * 2;
                float glossValue = 1 - mat.GetFloat("_gloss");

                if (jo != null)
                {
                    jo.Call("getFaceBeautyData", new object[] { emissionValue, glossValue });
                }
            }
        }
    }

    // 发送当前编辑剪切名字
    public void sendCurSelClip(string clipName, int index)
    {
        if (isPageOfEditVideo && jo != null)
        {
            jo.Call("setCurSelClip", new object[] { clipName });
        }
    }
}
