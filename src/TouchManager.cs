/*
 * Turns raw touch input into scene edits each time UpdateEx is called: selecting, dragging,
 * long-pressing and pinch-scaling actors, rotating the camera or the selected actor, and drawing
 * movement paths. UpdateEx reads the current camera and control mode from GameManagerEx and routes
 * to at most one handler per call. The normal-mode handler is a small state machine kept in
 * OperateType across frames. A Began touch on an actor sets Click; a 10-pixel move turns it into
 * Drag; holding past longClickTime ends it as a long press; and a second finger can switch it to
 * Scale. The touch start position and time, the drag offset, the scaled actor and the last finger
 * distance are the state carried between frames.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using Vectrosity;

public class TouchManager : MonoBehaviour
{
    /// <summary>
    /// Integer codes stored in OperateType to track the current gesture from one frame to the next.
    /// </summary>
    private static int OperateType_None = 0; //没有操作
    private static int OperateType_Drag = 1; //拖动
    private static int OperateType_Rotate = 2; //旋转视角
    private static int OperateType_DrawLineRender = 3; //画出路径
    private static int OperateType_Click = 4; //点击
    private static int OperateType_LongClick = 5; //长按
    private static int OperateType_Scale = 6; //缩放

    public float rotateSpeed = 0.5f;

    /// <summary>
    /// Seconds a Click must last before it becomes a long press. With 0.5, a finger held still from
    /// t=2.0 fires at the first Moved or Stationary frame at or after t=2.5.
    /// </summary>
    public float longClickTime = 0.5f;

    /// <summary>
    /// Degrees of yaw per pixel of horizontal finger movement in rotate-model mode.
    /// </summary>
    public float modelRotateSpeed = 1;

    private int OperateType = OperateType_None; // 操作类型 

    /// <summary>
    /// Actor being pinch-scaled. It is set when a two-finger start hits an actor, or taken from
    /// selectActor on the first move frame if it is still null.
    /// </summary>
    private GameObject scaleActor;

    /// <summary>
    /// Finger distance from the previous scale frame. Each frame's factor is relative to it, so
    /// successive factors compound.
    /// </summary>
    private float lastScaleDist = 0.0f;

    /// <summary>
    /// Screen position of the Began that entered Click; the 10-pixel drag threshold is measured
    /// from it.
    /// </summary>
    private Vector2 touchBeginPos;

    /// <summary>
    /// Time.time of that Began; the long-press timer counts from it.
    /// </summary>
    private float touchBeginTime;

    /// <summary>
    /// World-space XY offset from the finger to the actor in 2D drags, so the actor keeps its
    /// position relative to the finger instead of jumping its pivot to it.
    /// </summary>
    private Vector2 touchOffset2d;

    // general update
    private void controlNormal(Camera camera, GameManagerEx gameManager)
    {
        // Read once per call, so a selection made in this frame's Began branch only affects the
        // Moved and long-press checks from the next frame on.
        GameObject actor = gameManager.selectActor;

        if (Input.touchCount == 1)
        {
            // 在移动、静止 并且当前点击的是人物
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(0).phase == TouchPhase.Stationary)
            {
                // Checked before the phase branches below. Once it fires, OperateType is None, so
                // the same touch can no longer start a drag or count as a tap. Its Ended then
                // shows the delete icon with true instead.
                if (actor != null && OperateType == OperateType_Click)
                {
                    if (Time.time - touchBeginTime >= longClickTime)
                    {
                        gameManager.toggleAllActorCollider(true);

                        OperateType = OperateType_None;

                        gameManager.modelBeginRotateRot = actor.transform.rotation;

                        // 单指长按触发
                        gameManager.showDeleteActorIcon(true, Input.GetTouch(0));
                        gameManager.showActorOptView();
                    }
                }
            }

            // 手指触摸屏幕
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // 鼠标位置射线 原点相机在场景的位置 方向：从场景相机与鼠标位置决定
                Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);

                // 声明一个结构体表示射线碰撞信息
                RaycastHit hit;

                // 判断射线碰撞器 
                if (Physics.Raycast(ray, out hit, 1000))
                {
                    // A hit counts only if its collider's name resolves to an actor; hits on the
                    // ground or other objects leave the gesture state unchanged.
                    bool canTouch = false;
                    GameObject realActor = gameManager.findActorByName(hit.collider.name);
                    if (realActor != null)
                    {
                        canTouch = true;
                    }

                    {
                        if (canTouch == true)
                        {
                            // 按下时的位置
                            touchBeginPos = Input.GetTouch(0).position;
                            touchBeginTime = Time.time;

                            // Selects the GameObject that carries the hit collider, not the object
                            // returned by findActorByName.
                            gameManager.selectActor = hit.collider.gameObject;

                            OperateType = OperateType_Click;



                            // 单指才触发删除人物功能
                            gameManager.showDeleteActorIcon(false, Input.GetTouch(0));
                        }
                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                // 移动模型位置
                if (actor != null)
                {
                    if (OperateType == OperateType_Click)
                    {
                        // 当前位置
                        Vector2 pos = Input.GetTouch(0).position;
                        // A 10-pixel move turns the tap into a drag. A start of (100,100) moving
                        // to (106,108) is exactly 10 and drags, while (105,105), about 7.1 away,
                        // stays a Click.
                        if (Vector2.Distance(touchBeginPos, pos) >= 10f)
                        {
                            OperateType = OperateType_Drag;

							// Offset example: an actor at x=2 with the finger at world x=1.5
							// stores 0.5, so when the finger later reaches x=3 the actor moves to
							// 3.5.
							Vector3 touchClickWorldPos = camera.ScreenToWorldPoint(pos);
							touchOffset2d = new Vector2(actor.transform.position.x - touchClickWorldPos.x, actor.transform.position.y - touchClickWorldPos.y);
                        }
                    }
                    else if (OperateType == OperateType_Drag)
                    {
                        if (gameManager.sceneType == SceneType_.SceneType3D)
                        {
                            // Actor colliders are toggled off for the 3D drag and back on when the
                            // touch ends. Only hits on objects whose name contains "ground" move
                            // the actor, which is placed at the hit point; frames whose ray misses
                            // the ground leave it where it is.
                            gameManager.toggleAllActorCollider(false);
                            // 使用射线监测触屏点到人物之间的碰撞信息
                            Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);

                            // 实例化RaycastHit
                            // 该实例用来保存射线与物体相交的信息
                            RaycastHit hit;

                            // 判断射线于物体是否相交碰撞
                            // 当碰撞到地板时 地板编辑锁定
                            if (Physics.Raycast(ray, out hit, 1000) && hit.collider.name.Contains("ground"))
                            {
                                actor.transform.position = hit.point;

                                // The first point of the actor's path line follows the actor, and
                                // the line is redrawn with the current camera.
                                VectorLine line = gameManager.findLineRenderByName(actor.name);
                                if (line != null)
                                {
                                    line.points3[0] = actor.transform.position;
                                    VectorLine.SetCamera3D(camera);
                                    line.Draw3D();
                                }
                            }
                        }
                        else
                        {
                            Vector3 touchClickWorldPos = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
							// Keeps the actor's own z, so a 2D drag changes only x and y.
							actor.transform.position = new Vector3(touchClickWorldPos.x + touchOffset2d.x, touchClickWorldPos.y + touchOffset2d.y, actor.transform.position.z);

                            // Same path-start update as in the 3D branch.
                            VectorLine line = gameManager.findLineRenderByName(actor.name);
                            if (line != null)
                            {
                                line.points3[0] = actor.transform.position;
                                VectorLine.SetCamera3D(camera);
                                line.Draw3D();
                            }
                        }

                        //单指才触发删除人物图标显示和隐藏
                        gameManager.showDeleteActorIcon(false, Input.GetTouch(0));

                    }
                }
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                //单指才会触发人物动作
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // A touch that ends still in Click is a tap and adds an action to the selected
                    // actor. Any other state, including after a drag or long press, passes true to
                    // the delete-icon logic. A Canceled touch does neither.
                    if (OperateType == OperateType_Click)
                    {
                        RecieveDeviceMsgManager.instance.addActionForSelectActor();
                    }
                    else
                    {
                        //触摸结束时，如果删除人物图标可见，进行通知android删除人物操作
                        gameManager.showDeleteActorIcon(true, Input.GetTouch(0));
                    }
                }

                // Runs for both Ended and Canceled, restoring colliders and leaving no gesture
                // active for the next touch.
                gameManager.toggleAllActorCollider(true);

                OperateType = OperateType_None;
            }
        }



        // 两个手指触摸屏幕
        else if (Input.touchCount >= 2)
        {
            //两个手指触摸屏幕相当于双指缩放
            if (Input.touchCount == 2)
            {
                // When either finger begins, finger 0 is raycast first and finger 1 only if finger
                // 0 missed an actor. If neither hits an actor, OperateType is left unchanged and
                // no scale actor is set.
                if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    gameManager.toggleAllActorCollider(true);
                    gameManager.showDeleteActorIcon(true, Input.GetTouch(0));


                    // 是否触摸在人体模型上
                    bool isTouchOnActor = false;

                    // 手指0
                    Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);

                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit, 1000))
                    {
                        // 通过碰撞物名字找到人物
                        GameObject hitActor = gameManager.findActorByName(hit.collider.name);

                        if (hitActor != null)
                        {
                            OperateType = OperateType_Scale;
                            scaleActor = hit.collider.gameObject;
                            lastScaleDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                            isTouchOnActor = true;
                        }
                    }

                    if (isTouchOnActor == false)
                    {
                        // 手指1
                        ray = camera.ScreenPointToRay(Input.GetTouch(1).position);

                        RaycastHit hit1;

                        if (Physics.Raycast(ray, out hit1, 1000))
                        {
                            // 通过碰撞物名字找到人物
                            GameObject hitActor1 = gameManager.findActorByName(hit1.collider.name);

                            if (hitActor1 != null)
                            {
                                OperateType = OperateType_Scale;
                                scaleActor = hit1.collider.gameObject;
                                lastScaleDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                            }
                        }
                    }
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Canceled || Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Canceled || Input.GetTouch(1).phase == TouchPhase.Ended)
                {
                    // Lifting either of the two fingers ends scaling and clears its state.
                    OperateType = OperateType_None;
                    scaleActor = null;
                    lastScaleDist = 0;
                }
                else if (OperateType == OperateType_Click || OperateType == OperateType_Drag)
                {
                    // Reached when a single-finger Click or Drag is still active on a later
                    // two-finger frame, because the two-finger Began hit no actor. scaleActor is
                    // not set here and is filled from selectActor on the next move.
                    gameManager.toggleAllActorCollider(true);
                    gameManager.showDeleteActorIcon(true, Input.GetTouch(0));

                    OperateType = OperateType_Scale;

                    lastScaleDist = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                }
            }

            //双指缩放移动
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                // This block also runs with more than two fingers down, using only the first two.
                if (scaleActor == null)
                {
                    scaleActor = gameManager.selectActor;
                }

                if (OperateType == OperateType_Scale && scaleActor != null)
                {
                    // Scale example: fingers 200 px apart last frame and 250 px now give a factor
                    // of 1.25, applied uniformly to all axes of the current local scale.
                    float dis = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
                    float scaleFactor = dis / lastScaleDist;
                    lastScaleDist = dis;
                    scaleActor.transform.localScale = scaleActor.transform.localScale * scaleFactor;
                }
            }
        }
    }

    /// <summary>
    /// 控制相机旋转
    /// </summary>
    /// <param name="camera">用于转换点击事件转换到世界坐标的相机</param>
    private void controlCameraRotate(Camera camera)
    {
        // Only finger 0 is used, and each move rotates about one axis, chosen by the larger
        // component of its delta.
        if (Input.touchCount >= 1)
        {
            // 手指触摸屏幕
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector2 delta = Input.GetTouch(0).deltaPosition;
                //大于0向右滑 小于0向左滑 大于零向上滑 小于零向下滑
                if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y))
                {
                    // Rotation is in the camera's local space at 0.3 degrees per pixel. A delta of
                    // (10, 3) yaws by -3 degrees, while (2, -8) pitches by -2.4 degrees.
                    camera.transform.Rotate(0, -delta.x * 0.3f, 0);
                }
                else
                {
                    camera.transform.Rotate(delta.y * 0.3f, 0, 0);
                }
            }
        }
    }

    /// <summary>
    /// 控制模型旋转
    /// </summary>
    /// <param name="camera">用于转换点击事件转换到世界坐标的相机</param>
    private void controlRotateModel(Camera camera, GameManagerEx gameManager)
    {
        if (Input.touchCount >= 1)
        {
            GameObject actor = gameManager.selectActor;
            if (actor != null)
            {
                // 手指触摸屏幕
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    // Rotates about the actor's local y axis; vertical movement is ignored. With
                    // modelRotateSpeed 1, a delta.x of 12 pixels turns it by -12 degrees.
                    Vector2 delta = Input.GetTouch(0).deltaPosition;
                    //大于0向右滑 小于0向左滑 大于零向上滑 小于零向下滑
                    actor.transform.Rotate(0, -delta.x * modelRotateSpeed, 0);
                }
            }
        }
    }

    /// <summary>
    /// 绘制移动路径
    /// </summary>
    /// <param name="camera">用于转换点击事件转换到世界坐标的相机</param>
    private void controlMovePath(Camera camera, GameManagerEx gameManager)
    {
        //单手触摸屏幕
        if (Input.touchCount >= 1)
        {
            // selectActor is passed to drawLineRender as the path owner, and the 2D branch also
            // reads its z. In 3D, frames whose ray misses the ground add no point.
            GameObject actor = gameManager.selectActor;

            //3D场景
            //3d场景因为两个面板拼接在一起，所以带有碰撞体的地板位置是错的，因此要使用射线
            if (gameManager.sceneType == SceneType_.SceneType3D)
            {
                //鼠标位置射线 原点相机在场景的位置 方向：从场景相机与鼠标位置决定
                Ray ray = camera.ScreenPointToRay(Input.GetTouch(0).position);

                //声明一个结构体表示射线碰撞信息
                RaycastHit hit;

                // 射线照到地板上面时
                if (Physics.Raycast(ray, out hit, 1000) && hit.collider.name.Contains("ground"))
                {
                    // 手指触摸屏幕
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        // 手指第一次触摸时 启用路径绘画模块
                        gameManager.drawLineRender(hit.point, true, actor);
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        // 手指按下时 持续绘画
                        gameManager.drawLineRender(hit.point, false, actor);
                    }
                }
            }
            else
            {
                // The 2D branch needs no ground hit: every Began or Moved frame sends the finger's
                // world x and y with the actor's z.
                Vector3 worldPosition = camera.ScreenToWorldPoint(Input.GetTouch(0).position);
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    gameManager.drawLineRender(new Vector3(worldPosition.x, worldPosition.y, actor.transform.position.z), true, actor);
                }
                else if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    gameManager.drawLineRender(new Vector3(worldPosition.x, worldPosition.y, actor.transform.position.z), false, actor);
                }
            }
        }
    }

    /// <summary>
    /// Public per-call entry point; all touch handling is skipped while canTouch is false.
    /// </summary>
    public void UpdateEx()
    {
        // 获取单例
        GameManagerEx gameManager = GameManagerEx.instance;

        Camera camera = gameManager.getCurCamera();

        // Without a camera there is no screen-to-world conversion, so the call returns early.
        if (camera == null || gameManager == null)
        {
            return;

        }

        if (gameManager.canTouch)
        {
            if (gameManager.controlType == ControlType_.ControlTypeNomalMode)
            {
				this.controlNormal(camera, gameManager);
            }
            else if (gameManager.controlType == ControlType_.ControlTypeCameraMode)
            {
                controlCameraRotate(camera);
            }
            else if (gameManager.controlType == ControlType_.ControlTypeRotateMode)
            {
                controlRotateModel(camera, gameManager);
            }
            else if (gameManager.controlType == ControlType_.ControlTypeMovePathMode)
            {
                controlMovePath(camera, gameManager);
            }

            //头顶图标变化统一写在一个方法里面
            if (Input.touchCount > 0)
            {
                // Head-top icons are refreshed on any call with a touch present, whatever the
                // mode.
                gameManager.changeHeadTop();
            }
        }
    }

}
