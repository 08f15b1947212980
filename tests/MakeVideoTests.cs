/*
 * Drives the make-video page with the same string messages and touch input a host would send. The
 * Run harness starts a GameManagerEx, delivers messages, and records every outgoing host call in
 * Run.Calls and every log line in Run.Log. A test takes a mark of Run.Calls.Count before an action
 * and inspects only the calls made after it through After, so calls from earlier setup never match
 * by accident. Content that loads over time is sent through Load, which ticks two frames, and each
 * touch helper sets the simulated touches and ticks one frame per phase. Dispose deletes whatever
 * the tests wrote under the fixed root and ends the run, and every test finishes by asserting that
 * the log holds no exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Vectrosity;
using Xunit;

/// <summary>The make-video page driven as the host example drives it.</summary>
public class MakeVideoTests : IDisposable
{
    // Downloads these tests make, under the code's fixed root; messages name them relative to it.
    const string Mine = "makevideo-tests";

    /// <summary>
    /// Creates any missing folders, writes the text, and returns the root-relative name, so
    /// "special/smoke" comes back as "makevideo-tests/special/smoke".
    /// </summary>
    static string Download(string path, string text)
    {
        string file = Path.Combine(GameManagerEx.FolderRootPath, Mine, path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, text);
        return Mine + "/" + path;
    }

    /// <summary>
    /// The Exists check keeps tests that downloaded nothing from throwing; the recursive delete
    /// removes every file a test wrote before the run is ended.
    /// </summary>
    public void Dispose()
    {
        string mine = Path.Combine(GameManagerEx.FolderRootPath, Mine);
        if (Directory.Exists(mine)) Directory.Delete(mine, true);
        Run.End();
    }

    /// <summary>
    /// The shipped room scene's content, read so a test can copy it under new names and get several
    /// distinct 3D scenes with identical contents.
    /// </summary>
    static string Room => File.ReadAllText(Path.Combine(GameManagerEx.FolderRootPath, "scene3d/room"));

    /// <summary>A message whose content loads over the next frames.</summary>
    static void Load(string method, string argument)
    {
        Run.Send(method, argument);
        Engine.Tick(2);
    }

    /// <summary>
    /// Drops the first mark calls, where mark is a Run.Calls.Count taken earlier, leaving only what
    /// the code under test called since then.
    /// </summary>
    static List<string> After(int mark) => Run.Calls.Skip(mark).ToList();

    /// <summary>
    /// Names of the direct children in their sibling order, which the scene tests compare as exact
    /// sequences.
    /// </summary>
    static string[] Children(Transform t) => Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name).ToArray();

    /// <summary>Where the current camera shows a world point (an actor is touched at its middle).</summary>
    static Vector2 ScreenOf(GameManagerEx gm, Vector3 world)
    {
        // WorldToScreenPoint returns pixel x and y, with y counted from the bottom, plus a depth
        // in z that the touch helpers have no use for.
        Vector3 p = gm.getCurCamera().WorldToScreenPoint(world);
        return new Vector2(p.x, p.y);
    }

    static Vector2 ScreenOf(GameManagerEx gm, GameObject actor) => ScreenOf(gm, actor.transform.position + Vector3.up);

    static Vector2 Plus(Vector2 a, float x, float y) => new Vector2(a.x + x, a.y + y);

    /// <summary>
    /// Sets a single touch with the given phase and position and a horizontal delta of dx, then
    /// ticks one frame so the game reads it; the rotate and camera tests pass the delta here
    /// because those modes are checked against it.
    /// </summary>
    static void Finger(TouchPhase phase, Vector2 at, float dx = 0)
    {
        Input.SetTouches(new Touch(phase, at, new Vector2(dx, 0)));
        Engine.Tick();
    }

    /// <summary>
    /// Two touches in the same phase with zero delta, ticked together for one frame, as the
    /// pinch-scaling steps need.
    /// </summary>
    static void Fingers(TouchPhase phase, Vector2 a, Vector2 b)
    {
        Input.SetTouches(new Touch(phase, a, Vector2.zero), new Touch(phase, b, Vector2.zero));
        Engine.Tick();
    }

    /// <summary>
    /// Two frames at one spot, Began then Ended, with no movement in between.
    /// </summary>
    static void Tap(Vector2 at)
    {
        Finger(TouchPhase.Began, at);
        Finger(TouchPhase.Ended, at);
    }

    /// <summary>
    /// Holds the finger for sixteen Stationary frames between Began and Ended, eighteen frames in
    /// all; the long-press checks rely on this hold to get the long-press response.
    /// </summary>
    static void LongPress(Vector2 at)
    {
        Finger(TouchPhase.Began, at);
        for (int i = 0; i < 16; i++) Finger(TouchPhase.Stationary, at);
        Finger(TouchPhase.Ended, at);
    }

    /// <summary>
    /// Passes when the points are closer than the tolerance; on failure the message shows the
    /// actual coordinates.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual, float tolerance = 0.01f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"({actual.x}, {actual.y}, {actual.z})");

    /// <summary>
    /// Checks the state currently playing on the given layer, so layer 0 holds the body clip and
    /// layer 1 the face state in these tests.
    /// </summary>
    static bool Plays(GameObject actor, int layer, string state) => actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(layer).IsName(state);

    /// <summary>
    /// Name of the first clip playing on layer 0; the action tests expect it to be the clip path
    /// and clip name joined by "&amp;".
    /// </summary>
    static string ClipOf(GameObject actor) => actor.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0].clip.name;

    [Fact]
    public void ChooseSceneMakesA3DBundleOrA2DPictureCurrent()
    {
        GameManagerEx gm = Run.Start();

        int mark = Run.Calls.Count;
        // The argument is the scene path, then "&", then the kind; kind 1 loads a 3D bundle whose
        // root objects end up under parentTrans.
        Load("chooseScene", "scene3d/room&1");
        Assert.Equal("scene3d/room", gm.curScene.name);
        Assert.Equal(new[] { "Camera", "Bornpos", "ground", "Model" }, Children(gm.parentTrans));
        Assert.Same(gm.curScene.camera, gm.getCurCamera());
        List<string> calls = After(mark);
        // The whole load sits between showing and dismissing the loading dialog.
        Assert.Equal("activity.showLoadingDialog()", calls.First());
        Assert.Equal("activity.dismissLoadingDialog()", calls.Last());
        Assert.Contains("makeVideoFragment.resetCameraPos(True)", calls);
        Assert.Contains("makeVideoFragment.showCameraAdajust(True)", calls);

        mark = Run.Calls.Count;
        // Kind 2 loads a picture; parentTrans is left with no children, so the 3D content of the
        // previous scene is gone.
        Load("chooseScene", "scene2d/beach.jpg&2");
        Assert.Equal("scene2d/beach.jpg", gm.curScene.name);
        Assert.Empty(Children(gm.parentTrans));
        Assert.Same(gm.camera2d, gm.getCurCamera());
        // The picture becomes the front texture of the 2D camera's skybox.
        Assert.Equal(64, gm.camera2dObj.GetComponent<Skybox>().material.GetTexture("_FrontTex").width);
        calls = After(mark);
        Assert.Contains("makeVideoFragment.resetCameraPos(False)", calls);
        Assert.Contains("makeVideoFragment.showCameraAdajust(False)", calls);
        Assert.Contains("activity.dismissLoadingDialog()", calls);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ChooseActorPutsTheActorAtTheBornPositionWelcoming()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseScene", "scene3d/room&1");

        int mark = Run.Calls.Count;
        // The actor is parented under parentTrans, takes the Bornpos object's position and
        // rotation, and starts on the welcome state.
        Load("chooseActor", "player/girl");
        GameObject girl = gm.findActorByName("player/girl");
        Assert.Same(gm.parentTrans, girl.transform.parent);
        Assert.Equal(gm.curScene.bornPosObj.transform.position, girl.transform.position);
        Assert.Equal(gm.curScene.bornPosObj.transform.rotation, girl.transform.rotation);
        Assert.True(Plays(girl, 0, "Human_welcom"));
        Assert.Equal(new[] { "activity.showLoadingDialog()", "makeVideoFragment.playIntrestingVoice(player/girl)" }, After(mark).Take(2));
        Assert.Equal("activity.recieveGuideMsg(GUIDE_TYPE_AfterSelectActor)", After(mark).Last());

        mark = Run.Calls.Count;
        // Sent twice, yet the actor list ends with one boy, so choosing the same guide actor again
        // adds no duplicate.
        Load("chooseGuideActor", "player/boy");
        Load("chooseGuideActor", "player/boy");
        Assert.Equal(new[] { "player/girl", "player/boy" }, gm.curAllActors.Select(a => a.name));
        Assert.True(Plays(gm.findActorByName("player/boy"), 0, "Human_welcom"));
        Assert.Equal("activity.recieveGuideMsg(GUIDE_TYPE_Woshifumo)", After(mark).Last());

        mark = Run.Calls.Count;
        // A name under the download folder that was never written fails to load; a toast is shown
        // and the actor count stays at 2.
        Load("chooseActor", Mine + "/player/nobody");
        Assert.Contains("makeVideoFragment.showToastHint(添加人物失败)", After(mark));
        Assert.Equal(2, gm.curAllActors.Count);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ChooseActionPlaysTheClipAsAction1AndAMoveActionStartsAPath()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseActor", "player/girl");

        // Nothing is selected, so the action goes to the last actor added.
        int mark = Run.Calls.Count;
        // Fields are clip path, clip name, a 0 or 1 flag, and a face state; flag 0 leaves the
        // control mode normal.
        Load("chooseAction", "action/wave&wave&0&Human_smile");
        GameObject girl = gm.findActorByName("player/girl");
        Assert.True(Plays(girl, 0, "Action1"));
        // The chosen clip is played through the Action1 state, and the face state runs on layer 1.
        Assert.Equal("action/wave&wave", ClipOf(girl));
        Assert.True(Plays(girl, 1, "Human_smile"));
        Assert.Equal(ControlType_.ControlTypeNomalMode, gm.controlType);
        Assert.Equal("activity.recieveGuideMsg(GUIDE_TYPE_Action)", After(mark).Last());

        Load("chooseActor", "player/boy");
        mark = Run.Calls.Count;
        // Flag 1 makes this a move action: the mode switches to move-path, a path starts with both
        // points at the actor's position, and the actor's collider is turned off.
        Load("chooseAction", "action/walk&walk&1&Human_talk");
        GameObject boy = gm.findActorByName("player/boy");
        Assert.Equal("action/walk&walk", ClipOf(boy));
        Assert.True(Plays(boy, 1, "Human_talk"));
        // The girl's clip is unchanged, so with nothing selected the action went only to the boy,
        // the last actor added.
        Assert.Equal("action/wave&wave", ClipOf(girl));
        Assert.Equal(ControlType_.ControlTypeMovePathMode, gm.controlType);
        VectorLine path = gm.findLineRenderByName("player/boy");
        Assert.Equal(new[] { boy.transform.position, boy.transform.position }, path.points3);
        Assert.False(boy.GetComponent<Collider>().enabled);
        Assert.Equal("activity.recieveGuideMsg(GUIDE_TYPE_SetMovePath)", After(mark).Last());
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void TouchSelectsDragsLongPressesAndScalesAnActor()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseScene", "scene3d/room&1");
        Load("chooseActor", "player/girl");
        GameObject girl = gm.findActorByName("player/girl");

        int mark = Run.Calls.Count;
        // A tap at the actor selects it and reports its name with the idle and welcome states.
        Tap(ScreenOf(gm, girl));
        Assert.Same(girl, gm.selectActor);
        Assert.Contains("makeVideoFragment.selectAction(player/girl, Human_idle, Human_welcom)", After(mark));

        // 3D: the actor goes where the finger's ray meets the ground.
        Vector2 at = ScreenOf(gm, girl);
        // Screen point of a ground spot, used as where the drag ends.
        Vector2 ground = ScreenOf(gm, new Vector3(1, 0, 2));
        Finger(TouchPhase.Began, at);
        // The drag is a short 20 px move followed by a jump to the ground point, and the actor
        // must land where the last finger ray meets the ground.
        Finger(TouchPhase.Moved, Plus(at, 20, 0));
        Finger(TouchPhase.Moved, ground);
        Finger(TouchPhase.Ended, ground);
        AssertNear(new Vector3(1, 0, 2), girl.transform.position);
        // The collider is on again once the drag ends.
        Assert.True(girl.GetComponent<Collider>().enabled);

        mark = Run.Calls.Count;
        at = ScreenOf(gm, girl);
        LongPress(at);
        Assert.Contains("makeVideoFragment.showActorOptView(False, False)", After(mark));
        // The host gets y counted from the top, computed as 1080 minus Unity's bottom-up y; for
        // example, a touch at y = 400 is reported as 680.
        Assert.Contains("makeVideoFragment.showDeleteActorIcon(True, " + at.x + ", " + (1080 - at.y) + ")", After(mark));

        // The fingers start 100 px apart and end 200 px apart, and the expected scale is (2, 2,
        // 2), a doubling that matches the ratio of the two spans.
        Fingers(TouchPhase.Began, at, Plus(at, 100, 0));
        Fingers(TouchPhase.Moved, at, Plus(at, 200, 0));
        Fingers(TouchPhase.Ended, at, Plus(at, 200, 0));
        AssertNear(new Vector3(2, 2, 2), girl.transform.localScale);

        // 2D: the actor follows the finger from where the drag began.
        Load("chooseScene", "scene2d/beach.jpg&2");
        Load("chooseActor", "player/boy");
        GameObject boy = gm.findActorByName("player/boy");
        at = ScreenOf(gm, boy);
        Finger(TouchPhase.Began, at);
        Finger(TouchPhase.Moved, Plus(at, 10, 0));
        Finger(TouchPhase.Moved, Plus(at, 310, -100));
        Finger(TouchPhase.Ended, Plus(at, 310, -100));
        // The first Moved frame, 10 px right, is where the drag begins, so the later jump to
        // (+310, -100) moves the boy by (+300, -100) on screen.
        AssertNear(Plus(at, 300, -100), ScreenOf(gm, boy), 0.1f);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void TouchTurnsTheActorOrTheCameraOrDrawsThePathByMode()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseScene", "scene3d/room&1");
        Load("chooseActor", "player/girl");
        GameObject girl = gm.findActorByName("player/girl");
        Vector2 at = ScreenOf(gm, girl);
        // The long press selects the girl, so the rotate mode below acts on her.
        LongPress(at);
        Quaternion before = girl.transform.rotation;

        // Rotate mode: a 90 px drag to the left turns the actor 90 degrees; cancel turns it back, ok keeps it.
        Run.Send("changeControlType", "3");
        Finger(TouchPhase.Moved, Plus(at, -90, 0), -90);
        // Rotations are compared by the vector they produce, because q and -q describe the same
        // turn but are not equal quaternions.
        AssertNear(before * Quaternion.Euler(0, 90, 0) * Vector3.one, girl.transform.rotation * Vector3.one);
        // Cancel restores the exact rotation held before the mode began.
        Run.Send("ratateEnd", "cancel");
        Assert.Equal(before, girl.transform.rotation);
        Run.Send("changeControlType", "3");
        Finger(TouchPhase.Moved, Plus(at, -90, 0), -90);
        // Ok keeps the turn and also returns control to normal mode.
        Run.Send("ratateEnd", "ok");
        AssertNear(before * Quaternion.Euler(0, 90, 0) * Vector3.one, girl.transform.rotation * Vector3.one);
        Assert.Equal(ControlType_.ControlTypeNomalMode, gm.controlType);

        // Camera mode: a 100 px drag to the right turns the camera 30 degrees to the left.
        Camera camera = gm.getCurCamera();
        Quaternion cameraBefore = camera.transform.rotation;
        // Control type 2 is camera mode; a 100 px delta gives a -30 degree yaw, that is -0.3
        // degrees per pixel.
        Run.Send("changeControlType", "2");
        Finger(TouchPhase.Moved, Plus(at, 100, 0), 100);
        Run.Send("setCameraComplete", "ok");
        AssertNear(cameraBefore * Quaternion.Euler(0, -30, 0) * Vector3.one, camera.transform.rotation * Vector3.one);

        // Move-path mode: the finger on the ground sets where the selected actor's path ends.
        Run.Send("changeControlType", "4");
        // The finger begins away from the actor, yet the path's first point stays at the actor and
        // only its end follows the finger.
        Finger(TouchPhase.Began, ScreenOf(gm, new Vector3(2, 0, 3)));
        Finger(TouchPhase.Moved, ScreenOf(gm, new Vector3(-1, 0, 4)));
        Finger(TouchPhase.Ended, ScreenOf(gm, new Vector3(-1, 0, 4)));
        VectorLine path = gm.findLineRenderByName("player/girl");
        // The path keeps exactly two points however many frames the finger moves.
        Assert.Equal(2, path.points3.Count);
        AssertNear(girl.transform.position, path.points3[0]);
        AssertNear(new Vector3(-1, 0, 4), path.points3[1]);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void CameraFollowMoveCancelBlurAndTheGuidedPath()
    {
        GameManagerEx gm = Run.Start();

        // The guide's steps in the default 2D scene: the guide actor gets a walk and a path to a screen point.
        Load("chooseGuideActor", "player/boy");
        Run.Send("addActionForSelectActor");
        Load("chooseAction", "action/walk&walk&1&Human_talk");
        int mark = Run.Calls.Count;
        // The argument is screen x and y joined by "&"; the end is that screen point turned into
        // world space by the 2D camera, with z kept at the actor's depth.
        Run.Send("setMovePathForSelectActor", "1500&300");
        GameObject boy = gm.findActorByName("player/boy");
        Vector3 end = gm.camera2d.ScreenToWorldPoint(new Vector3(1500, 300, 0));
        AssertNear(new Vector3(end.x, end.y, boy.transform.position.z), gm.findLineRenderByName("player/boy").points3[1]);
        // Ending the path returns to normal mode and turns the actor's collider back on.
        Run.Send("movePathEnd");
        Assert.Equal(ControlType_.ControlTypeNomalMode, gm.controlType);
        Assert.True(boy.GetComponent<Collider>().enabled);
        Assert.Equal(new[] { "activity.recieveGuideMsg(GUIDE_TYPE_SetMovePathOk)", "makeVideoFragment.showCameraAdajust(False)", "activity.recieveGuideMsg(GUIDE_TYPE_Action)" },
            After(mark).Where(c => !c.Contains("HeadArrow")));

        Load("chooseScene", "scene3d/room&1");
        mark = Run.Calls.Count;
        // Follow mode (type 2) is refused with only a toast when the scene has no actor.
        Run.Send("chooseCameraType", "2");
        Assert.Equal(new[] { "makeVideoFragment.showToastHint(场景至少有一个人物才能选择相机跟随模式)" }, After(mark));

        Load("chooseActor", "player/girl");
        Load("chooseActor", "player/boy");
        Run.Send("chooseCameraType", "2");
        mark = Run.Calls.Count;
        Run.Send("getCameraType");
        Assert.Equal(new[] { "makeVideoFragment.getCameraType(2)" }, After(mark));
        // Right after follow mode is chosen, the camera follows the first actor added.
        Assert.Same(gm.findActorByName("player/girl"), gm.gameObjCameraFollow);
        Run.Send("addActionForSelectActor");
        // These two messages move the follow target to the boy, the last actor added, since
        // nothing is tapped.
        Run.Send("chooseFollowCameActor");
        Assert.Same(gm.findActorByName("player/boy"), gm.gameObjCameraFollow);

        Camera camera = gm.getCurCamera();
        Vector3 position = camera.transform.position;
        Quaternion rotation = camera.transform.rotation;
        Run.Send("changeControlType", "2");
        // "lu" moves the camera up and to the left by 1/15 of a unit along each of its own axes.
        Run.Send("cameraMove", "lu");
        AssertNear(position + (camera.transform.up - camera.transform.right) * (1f / 15), camera.transform.position, 0.001f);
        // A drag in camera mode turns the camera as well; cancel then undoes both the button move
        // and the turn.
        Finger(TouchPhase.Moved, new Vector2(500, 500), 100);
        Run.Send("setCameraComplete", "cancel");
        Assert.Equal(position, camera.transform.position);
        Assert.Equal(rotation, camera.transform.rotation);

        BlurEffect blur = camera.GetComponent<BlurEffect>();
        // The blur effect is a component on the current camera that the messages switch on and
        // off.
        Run.Send("setCameraEffect", "blur");
        Assert.True(blur.enabled);
        Run.Send("cancleCameraEffect");
        Assert.False(blur.enabled);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void SetWordsShowsTheCaptionAtTheBottomOrInTheMiddle()
    {
        GameManagerEx gm = Run.Start();

        int mark = Run.Calls.Count;
        // Position 1 shows the caption at the bottom; getWordsPos reports the position and the
        // text back through showAddWordsDialog.
        Run.Send("setWords", "1&hello world");
        Run.Send("getWordsPos");
        Assert.Equal("hello world", gm.wordsTextBottom.text);
        Assert.True(gm.wordsTextBottom.gameObject.activeSelf);
        Assert.False(gm.wordsTextMiddle.gameObject.activeSelf);

        // Only the first "&" splits the position from the text, so the text keeps its own "&";
        // position 2 shows it in the middle and hides the bottom one.
        Run.Send("setWords", "2&rain & sun");
        Run.Send("getWordsPos");
        Assert.Equal("rain & sun", gm.wordsTextMiddle.text);
        Assert.True(gm.wordsTextMiddle.gameObject.activeSelf);
        Assert.False(gm.wordsTextBottom.gameObject.activeSelf);
        Assert.Equal(new[] { "makeVideoFragment.showAddWordsDialog(1, hello world)", "makeVideoFragment.showAddWordsDialog(2, rain & sun)" }, After(mark));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ChooseSpecialPutsThePausedEffectUnderTheRoot()
    {
        GameManagerEx gm = Run.Start();
        // Writes a special under the test folder whose content includes a particle system, so the
        // test can check what state it is left in.
        string smoke = Download("special/smoke", "prefab smoke\nsmoke\nsmoke/puff  ParticleSystem duration=2 loop=1 play=1\n");

        int mark = Run.Calls.Count;
        // The special's object is named by the whole argument and is the only child of
        // parentTrans.
        Load("chooseSpecial", "special/fire&fire");
        Assert.Equal(new[] { "special/fire&fire" }, Children(gm.parentTrans));
        Assert.Equal(new[] { "activity.showLoadingDialog()", "activity.dismissLoadingDialog()" }, After(mark));

        // A new special replaces the previous one under the root.
        Load("chooseSpecial", smoke + "&smoke");
        ParticleSystem puff = gm.curSpecial.GetComponentInChildren<ParticleSystem>();
        // After five more frames the particle time is still 0, so the effect is kept paused.
        Engine.Tick(5);
        Assert.Equal(new[] { smoke + "&smoke" }, Children(gm.parentTrans));
        Assert.Equal(0f, puff.time);

        mark = Run.Calls.Count;
        // A special that was never written fails with a toast.
        Load("chooseSpecial", Mine + "/special/none&none");
        Assert.Contains("makeVideoFragment.showToastHint(添加特效失败)", After(mark));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void RecordingAClipWritesItsFramesInfoAndCoverWhileActorsWalkTheirPaths()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseScene", "scene3d/room&1");
        Load("chooseActor", "player/boy");
        GameObject boy = gm.findActorByName("player/boy");
        Vector2 at = ScreenOf(gm, boy);
        // Drags the boy to (-2, 0, 1) before anything is recorded.
        Finger(TouchPhase.Began, at);
        Finger(TouchPhase.Moved, Plus(at, 20, 0));
        Finger(TouchPhase.Moved, ScreenOf(gm, new Vector3(-2, 0, 1)));
        Finger(TouchPhase.Ended, ScreenOf(gm, new Vector3(-2, 0, 1)));
        Load("chooseActor", "player/girl");
        GameObject girl = gm.findActorByName("player/girl");
        // Tapping selects the girl, so the walk action and its path go to her.
        Tap(ScreenOf(gm, girl));
        Load("chooseAction", "action/walk&walk&1&Human_talk");
        // In move-path mode this touch sets where the girl's path ends, at (2, 0, 3).
        Finger(TouchPhase.Began, ScreenOf(gm, new Vector3(2, 0, 3)));
        Finger(TouchPhase.Ended, ScreenOf(gm, new Vector3(2, 0, 3)));
        Run.Send("movePathEnd");
        Run.Send("setWords", "1&take one");

        int mark = Run.Calls.Count;
        Run.Send("beginAction");
        // A second beginAction while recording is expected to produce the recording toast.
        Run.Send("beginAction");
        Engine.Tick(90);
        Run.Send("stopAction");

        List<string> calls = After(mark);
        // noticeStartAction comes right before the clip index is set to 1.
        Assert.Equal("makeVideoFragment.noticeStartAction()", calls[calls.IndexOf("makeVideoFragment.setClipIndex(1, False)") - 1]);
        Assert.Contains("makeVideoFragment.showToastHint(正在录制)", calls);
        // The clip ends with noticeStopAction, then two more calls, the last one saving a draft.
        Assert.Equal("makeVideoFragment.noticeStopAction()", calls[^3]);
        Assert.StartsWith("activity.saveToDraft({", calls[^1]);
        Assert.EndsWith("}, False)", calls[^1]);
        // Counts progress notices reported against a 300 second limit; the check below expects one
        // notice per recorded frame.
        int progress = calls.Count(c => c.StartsWith("makeVideoFragment.noticeUpdateProgess(") && c.EndsWith(", 300)"));

        // The girl walked her path to its end and stands; the boy stayed where he was dragged.
        AssertNear(new Vector3(2, 0, 3), girl.transform.position, 0.1f);
        Assert.True(Plays(girl, 0, "Idle"));
        AssertNear(new Vector3(-2, 0, 1), boy.transform.position);

        string folder = gm.getFilmFolder();
        ClipInfo clip = JsonUtility.FromJson<ClipInfo>(File.ReadAllText(folder + "/clip1.txt"));
        Assert.Equal(92, clip.frameCount);
        Assert.Equal(progress, clip.frameCount);
        Assert.Equal("take one", clip.words);
        // Each clip records the scene's objects and the actors, and each object holds one frame
        // info per recorded frame.
        Assert.Equal(new[] { "Camera", "Bornpos", "ground", "Model", "player/boy", "player/girl" }, clip.objectInfos.Select(o => o.name));
        Assert.All(clip.objectInfos, o => Assert.Equal(clip.frameCount, o.frameInfos.Count));
        ObjectInfo walker = clip.objectInfos.Single(o => o.name == "player/girl");
        Assert.Equal("action/walk&walk", walker.actionAnimPath);
        Assert.Equal("Human_talk", walker.faceAnimName);
        Assert.Equal("Action1", walker.frameInfos[0].animName);
        Assert.Equal("Idle", walker.frameInfos[^1].animName);
        // The cover starts with the JPEG start-of-image marker.
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(folder + "/clipCover1.jpg").Take(2));

        mark = Run.Calls.Count;
        Run.Send("beginAction");
        // Nine ticks give a second clip of 10 frames, and info.txt lists both clips in order.
        Engine.Tick(9);
        Run.Send("stopAction");
        Assert.Contains("makeVideoFragment.setClipIndex(2, False)", After(mark));
        SimpleClipInfoList info = JsonUtility.FromJson<SimpleClipInfoList>(File.ReadAllText(folder + "/info.txt"));
        Assert.Equal(new[] { "clip1.txt", "clip2.txt" }, info.simpleClipInfoList.Select(c => c.clipName));
        Assert.Equal(new[] { 92, 10 }, info.simpleClipInfoList.Select(c => c.frameCount));
        Assert.True(File.Exists(folder + "/clip2.txt") && File.Exists(folder + "/clipCover2.jpg"));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void QueriesAndDeletesReportToAndroid()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseActor", "player/girl");
        Load("chooseGuideActor", "player/boy");
        // Records two clips, one of nine ticks and one of four.
        Run.Send("beginAction");
        Engine.Tick(9);
        Run.Send("stopAction");
        Run.Send("beginAction");
        Engine.Tick(4);
        Run.Send("stopAction");
        string folder = gm.getFilmFolder();

        int mark = Run.Calls.Count;
        Run.Send("getVideoInfo");
        Run.Send("getCurrentScenePath");
        Run.Send("getCurrentAllActorPath");
        Run.Send("getClipList");
        // The four queries answer in order, and the scene path is "defaultScene" because no scene
        // was chosen; the actor paths are joined by "&".
        Assert.Equal(new[] { "makeVideoFragment.noticeUpdateProgess(0.5, 300)", "makeVideoFragment.setClipIndex(2, True)",
            "makeVideoFragment.getCurrentScenePath(defaultScene)", "makeVideoFragment.getCurrentAllActorPath(player/girl&player/boy)" }, After(mark));

        mark = Run.Calls.Count;
        // Deleting the last clip removes its clip and cover files and its entry in info.txt, and
        // the clip index goes back to 1.
        Run.Send("deleteLastClip");
        Assert.Contains("makeVideoFragment.setClipIndex(1, True)", After(mark));
        Assert.False(File.Exists(folder + "/clip2.txt") || File.Exists(folder + "/clipCover2.jpg"));
        Assert.Equal(new[] { "clip1.txt" }, JsonUtility.FromJson<SimpleClipInfoList>(File.ReadAllText(folder + "/info.txt")).simpleClipInfoList.Select(c => c.clipName));

        // The tapped girl is deleted, the remaining actors are just the boy, and nothing is
        // selected.
        Tap(ScreenOf(gm, gm.findActorByName("player/girl")));
        Run.Send("deleteActor");
        mark = Run.Calls.Count;
        Run.Send("getCurrentAllActorPath");
        Assert.Equal(new[] { "makeVideoFragment.getCurrentAllActorPath(player/boy)" }, After(mark));
        Assert.Null(gm.selectActor);

        // The clip list goes to the edit page.
        Run.Send("switchFragment", "2");
        mark = Run.Calls.Count;
        Run.Send("getClipList");
        Assert.Single(After(mark));
        Assert.StartsWith("editClipFragment.getClipList({\"simpleClipInfoList\":[{\"frameCount\":10,", After(mark)[0]);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void AFourthDistinct3DSceneIsRefusedOnceThreeAreUsedInClips()
    {
        GameManagerEx gm = Run.Start();
        // Four scenes with the room's contents but distinct names, each used through its download
        // name.
        string[] scenes = new[] { "a", "b", "c", "d" }.Select(n => Download("scene3d/" + n, Room)).ToArray();
        // A begin and stop with no ticks is enough for a scene to count as used in a clip.
        foreach (string scene in scenes.Take(3))
        {
            Load("chooseScene", scene + "&1");
            Run.Send("beginAction");
            Run.Send("stopAction");
        }

        int mark = Run.Calls.Count;
        // A fourth distinct 3D scene is refused with a toast alone, and the current scene stays
        // the third.
        Load("chooseScene", scenes[3] + "&1");
        Assert.Equal(new[] { "makeVideoFragment.showToastHint(使用的3D场景数量不能超过3个)" }, After(mark));
        Assert.Equal(scenes[2], gm.curScene.name);

        // A 3D scene that is already used can be chosen again, and a 2D picture is not limited.
        Load("chooseScene", scenes[0] + "&1");
        Assert.Equal(scenes[0], gm.curScene.name);
        Load("chooseScene", "scene2d/beach.jpg&2");
        Assert.Equal("scene2d/beach.jpg", gm.curScene.name);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void RecordingStopsAt300SecondsAndNoMoreCanBeRecorded()
    {
        GameManagerEx gm = Run.Start();
        Load("chooseActor", "player/girl");

        Run.Send("beginAction");
        // Runs far past the limit; recording stops by itself with a toast just before
        // noticeStopAction, and the saved clip's time is within 0.05 of 300 seconds.
        Engine.Tick(9010);
        Assert.False(gm.isAction);
        int stop = Run.Calls.IndexOf("makeVideoFragment.noticeStopAction()");
        Assert.Equal("makeVideoFragment.showToastHint(录制时间达到最大值，不能继续录制)", Run.Calls[stop - 1]);
        SimpleClipInfo clip = JsonUtility.FromJson<SimpleClipInfoList>(File.ReadAllText(gm.getFilmFolder() + "/info.txt")).simpleClipInfoList.Single();
        Assert.InRange(clip.useTime, 299.95f, 300.05f);

        int mark = Run.Calls.Count;
        // Once the limit is reached, beginAction gives only the toast and recording does not
        // start.
        Run.Send("beginAction");
        Engine.Tick(5);
        Assert.Equal(new[] { "makeVideoFragment.showToastHint(录制时间达到最大值，不能继续录制)" }, After(mark));
        Assert.False(gm.isAction);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }
}
