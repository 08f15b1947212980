/*
 * Records a two-clip film through the message interface, then checks what is built on it: page
 * switching, replay, clip editing, video recording, drafts and resetting the scene. Tests begin
 * with Run.Start and Record, whose fixed script yields clips of 11 and 9 frames; Dispose ends the
 * run. Run.Calls lists outgoing calls in order, so Mark and Since cut out the calls of one step.
 * AssertFrame compares live actors with a stored frame. Run.Start(Run.Data) starts again on the
 * same data folder to bring a draft back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class FilmTests : IDisposable
{
    public void Dispose() => Run.End();

    /// <summary>Two clips in the 3D room: the girl dragged aside and waving, then the boy walking a drawn path by a fire.</summary>
    static void Record()
    {
        // The argument is the scene name and a second value after '&'. This room is the scene
        // later expected back as curScene.
        Run.Send("chooseScene", "scene3d/room&1");
        Engine.Tick(2);
        Run.Send("chooseActor", "player/girl");
        Engine.Tick(2);
        // Starting at 960,595 and moving to 700,560 drags the girl left and up; the Ended touch
        // leaves her there.
        Touch(TouchPhase.Began, 960, 595);
        Touch(TouchPhase.Moved, 900, 595);
        Touch(TouchPhase.Moved, 700, 560);
        Touch(TouchPhase.Ended, 700, 560);
        Run.Send("chooseAction", "action/wave&wave&0&Human_smile");
        Engine.Tick(2);
        Run.Send("beginAction");
        // Ten ticks of recording give the first clip 11 frames, as the assertion at the end of
        // Record checks.
        Engine.Tick(10);
        Run.Send("stopAction");
        Run.Send("chooseActor", "player/boy");
        Engine.Tick(2);
        // A tap at the centre with no drag leaves the boy at his start position.
        Touch(TouchPhase.Began, 960, 595);
        Touch(TouchPhase.Ended, 960, 595);
        Run.Send("chooseAction", "action/walk&walk&1&Human_talk");
        Engine.Tick(2);
        // The walk action takes a drawn path. This tap adds a point at 1300,450, and movePathEnd
        // closes the path.
        Touch(TouchPhase.Began, 1300, 450);
        Touch(TouchPhase.Ended, 1300, 450);
        Run.Send("movePathEnd");
        // The special is recorded with the clip and is expected back as curSpecial after a draft
        // restore.
        Run.Send("chooseSpecial", "special/fire&fire");
        Engine.Tick(2);
        Run.Send("beginAction");
        Engine.Tick(8);
        Run.Send("stopAction");
        // Each clip has one frame more than its recording ticks: 10 ticks give 11 frames and 8
        // give 9.
        Assert.Equal(new[] { 11, 9 }, GameManagerEx.instance.clipInfoList.Select(c => c.frameCount));
    }

    static void Touch(TouchPhase phase, float x, float y)
    {
        // The delta is always zero, so any drag comes from the position change between successive
        // calls.
        Input.SetTouches(new Touch(phase, new Vector2(x, y), Vector2.zero));
        Engine.Tick();
    }

    /// <summary>Sees each Android line as it is printed.</summary>
    sealed class Probe : StringWriter
    {
        readonly System.Action<string> seen;
        public Probe(System.Action<string> seen) { this.seen = seen; }
        /// <summary>
        /// Only WriteLine(string) is redirected; other writes stay in the StringWriter buffer.
        /// </summary>
        public override void WriteLine(string value) => seen(value);
    }

    /// <summary>
    /// Mark takes the current call count, and Since returns the calls made after it as a new list.
    /// </summary>
    static int Mark() => Run.Calls.Count;

    static List<string> Since(int mark) => Run.Calls.Skip(mark).ToList();

    static void NoException() => Assert.DoesNotContain("exception", Run.Log.ToString());

    /// <summary>Every actor stands and plays as the clip's frame k recorded it.</summary>
    static void AssertFrame(GameManagerEx gm, ClipInfo clip, int k)
    {
        // Only entries named player/ are checked; the other recorded objects are skipped.
        foreach (ObjectInfo o in clip.objectInfos.Where(o => o.name.StartsWith("player/")))
        {
            ObjectInfoPerFrame f = o.frameInfos[k];
            Transform t = gm.GetTransform(o.name);
            // Positions and normalized times are compared exactly, with no tolerance.
            Assert.Equal(new Vector3(f.px, f.py, f.pz), t.position);
            Animator animator = t.GetComponent<Animator>();
            // Layer 0 holds the body animation time and layer 1 the face animation time.
            Assert.Equal(f.animTime, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
            Assert.Equal(f.faceAnimTime, animator.GetCurrentAnimatorStateInfo(1).normalizedTime);
        }
    }

    [Fact]
    public void SwitchFragmentShowsThePageAndSendsToItsFragmentOnly()
    {
        GameManagerEx gm = Run.Start();
        Record();

        // Page 2, clip editing, shows the film scene again; the switch also reports that a replay
        // ended.
        Run.Send("switchFragment", "2");
        Engine.Tick();
        Assert.True(gm.makeVideoLevelScene.activeSelf);
        Assert.Equal(new[] { "editClipFragment.replayEnd()", "activity.switchFragmentComplete()" }, Run.Calls.TakeLast(2));
        // After the reset on page 2, getVideoInfo makes no call while getClipList answers
        // editClipFragment.
        Run.Send("resetIntersectObj", "2");
        int mark = Mark();
        Run.Send("getVideoInfo");
        Run.Send("getClipList");
        // Assert.Single checks that only one of the two requests produced a call. Its JSON starts
        // with the first clip's 11 frames.
        Assert.StartsWith("editClipFragment.getClipList({\"simpleClipInfoList\":[{\"frameCount\":11,", Assert.Single(Since(mark)));

        Run.Send("switchFragment", "3");
        Engine.Tick();
        Assert.False(gm.makeVideoLevelScene.activeSelf);
        Assert.True(gm.changeEquipLevelScene.activeSelf);
        Assert.Equal("activity.switchFragmentComplete()", Run.Calls.Last());
        Run.Send("resetIntersectObj", "3");
        mark = Mark();
        Run.Send("getClipList");
        Run.Send("getVideoInfo");
        Input.SetKeyUp(KeyCode.Escape);
        Engine.Tick();
        // On page 3 neither clip request answers, and Escape goes back through changeEquipFragment
        // only.
        Assert.Equal(new[] { "changeEquipFragment.goBack()" }, Since(mark));

        mark = Mark();
        Run.Send("switchFragment", "1");
        Engine.Tick();
        Assert.True(gm.makeVideoLevelScene.activeSelf);
        Assert.False(gm.changeEquipLevelScene.activeSelf);
        // Back on page 1 the fragment is told the clip index 2 with the flag True.
        Assert.Contains("makeVideoFragment.setClipIndex(2, True)", Since(mark));
        Assert.Equal("activity.switchFragmentComplete()", Run.Calls.Last());
        Run.Send("resetIntersectObj", "1");
        mark = Mark();
        Run.Send("getClipList");
        Run.Send("getVideoInfo");
        // On page 1 both requests answer makeVideoFragment.
        Assert.Equal(new[] { "makeVideoFragment.noticeUpdateProgess(0.6666667, 300)", "makeVideoFragment.setClipIndex(2, True)" }, Since(mark));
        NoException();
    }

    [Fact]
    public void ReplayPlaysTheRecordedFramesOnIntoTheNextClip()
    {
        GameManagerEx gm = Run.Start();
        Record();
        Run.Send("switchFragment", "2");
        Engine.Tick();
        List<ClipInfo> clips = gm.clipInfoList.ToList();

        int mark = Mark();
        // The argument names the clip to start from; replay then runs on through the later clips.
        Run.Send("replay", "clip1.txt");
        for (int c = 0; c < clips.Count; c++)
        {
            for (int k = 0; k < clips[c].frameCount; k++)
            {
                // Frame 0 of the first clip is in place as soon as replay is sent. Each later
                // frame needs one tick, and the extra tick after each clip moves to the next clip
                // or ends the replay.
                if (c > 0 || k > 0) Engine.Tick();
                AssertFrame(gm, clips[c], k);
            }
            Engine.Tick();
        }
        // setCurSelClip is sent as each clip starts, and replayEnd after the last one.
        Assert.Equal(new[] { "editClipFragment.setCurSelClip(clip1.txt)", "editClipFragment.setCurSelClip(clip2.txt)", "editClipFragment.replayEnd()" }, Since(mark));
        Assert.False(gm.isReplay);

        mark = Mark();
        // Shows the named clip's first frame without playing it, and still reports replayEnd.
        Run.Send("loadFrameByClipName", "clip2.txt");
        AssertFrame(gm, clips[1], 0);
        // Both actors stay in scene order, girl first.
        Assert.Equal(new[] { "player/girl", "player/boy" }, gm.curAllActors.Select(a => a.name));
        Assert.Equal(new[] { "editClipFragment.replayEnd()" }, Since(mark));
        NoException();
    }

    [Fact]
    public void EditingClipsAndKeepingTheEditDeletesTheDroppedClipsFiles()
    {
        GameManagerEx gm = Run.Start();
        Record();
        string folder = gm.getFilmFolder();
        Run.Send("switchFragment", "2");
        Engine.Tick();

        int mark = Mark();
        // swapClip takes two indexes. Deleting clip1 afterwards leaves only clip2 whichever order
        // they were in.
        Run.Send("swapClip", "0&1");
        Run.Send("deleteClip", "clip1.txt");
        Assert.Equal(new[] { "clip2.txt" }, gm.simpleClipInfos.simpleClipInfoList.Select(s => s.clipName));
        Assert.Equal(9, Assert.Single(gm.clipInfoList).frameCount);
        // The edit so far changes only the lists in memory; the files stay until the edit is kept.
        Assert.True(File.Exists(folder + "/clip1.txt"));
        // A value of 1 keeps the edit. The clip list is sent, the draft is saved, the dropped
        // clip's file and cover are deleted, and info.txt is rewritten.
        Run.Send("editClipEnd", "1");
        List<string> calls = Since(mark);
        Assert.StartsWith("editClipFragment.getClipList({\"simpleClipInfoList\":[{\"frameCount\":9,", calls[0]);
        // saveToDraft is the call just before editClipEnd.
        Assert.Contains("activity.saveToDraft(", calls[calls.Count - 2]);
        Assert.Equal("editClipFragment.editClipEnd()", calls.Last());
        Assert.False(File.Exists(folder + "/clip1.txt"));
        Assert.False(File.Exists(folder + "/clipCover1.jpg"));
        Assert.True(File.Exists(folder + "/clip2.txt"));
        Assert.Equal(JsonUtility.ToJson(gm.simpleClipInfos), File.ReadAllText(folder + "/info.txt"));
        Assert.Equal("clip2.txt", JsonUtility.FromJson<SimpleClipInfoList>(File.ReadAllText(folder + "/info.txt")).simpleClipInfoList.Single().clipName);

        // Restored in a fresh start, the next clip takes a new number and leaves clip2 as it was.
        string kept = File.ReadAllText(folder + "/clip2.txt");
        gm = Run.Start(Run.Data);
        Run.Send("resumeFromDraft", folder);
        Engine.Tick(10);
        Run.Send("beginAction");
        Engine.Tick(3);
        Run.Send("stopAction");
        // Numbering continues after clip2 rather than from the clip count, so the new clip does
        // not overwrite clip2.
        Assert.Equal(new[] { "clip2.txt", "clip3.txt" }, gm.simpleClipInfos.simpleClipInfoList.Select(s => s.clipName));
        Assert.Equal(kept, File.ReadAllText(folder + "/clip2.txt"));
        NoException();
    }

    [Fact]
    public void CancellingTheEditRestoresTheClipLists()
    {
        GameManagerEx gm = Run.Start();
        Record();
        string folder = gm.getFilmFolder();
        string info = File.ReadAllText(folder + "/info.txt");
        List<SimpleClipInfo> simple = gm.simpleClipInfos.simpleClipInfoList.ToList();
        // Copies taken before the edit, to compare against after the cancel.
        List<ClipInfo> clips = gm.clipInfoList.ToList();
        Run.Send("switchFragment", "2");
        Engine.Tick();

        Run.Send("deleteClip", "clip1.txt");
        // A value of 0 cancels: the lists are restored, a toast is shown, and no file is touched.
        Run.Send("editClipEnd", "0");
        // Assert.Equal compares the lists element by element, so the restored lists must hold
        // equal entries in the original order.
        Assert.Equal(simple, gm.simpleClipInfos.simpleClipInfoList);
        Assert.Equal(clips, gm.clipInfoList);
        Assert.Equal(new[] { "editClipFragment.showToastHint(取消编辑)", "editClipFragment.editClipEnd()" }, Run.Calls.TakeLast(2));
        Assert.Equal(info, File.ReadAllText(folder + "/info.txt"));
        Assert.True(File.Exists(folder + "/clip1.txt") && File.Exists(folder + "/clipCover1.jpg"));
        NoException();
    }

    [Fact]
    public void RecordVideoSendsOneFramePerRecordedFrame()
    {
        GameManagerEx gm = Run.Start();
        Run.Send("recordVideo");
        // With no clips, recordVideo only shows a toast.
        Assert.Equal("makeVideoFragment.showToastHint(请录制至少一个镜头)", Run.Calls.Last());
        Record();

        List<Vector3?> boy = new List<Vector3?>();
        // Reads the boy's position each time recordOneFrame is printed. The ?. gives null while no
        // boy exists.
        AndroidJavaObject.Out = new Probe(line => { if (line.Contains(".recordOneFrame(")) boy.Add(gm.GetTransform("player/boy")?.position); });
        int mark = Mark();
        Run.Send("recordVideo");
        Engine.Tick(25);
        ObjectInfo walk = gm.clipInfoList[1].objectInfos.Single(o => o.name == "player/boy");
        // Expected: 11 nulls during the girl's clip, when there is no boy yet, then the boy's 9
        // stored positions, 20 in all.
        Assert.Equal(new Vector3?[11].Concat(walk.frameInfos.Select(f => (Vector3?)new Vector3(f.px, f.py, f.pz))), boy);
        // Drops the head-marker calls, which would otherwise interleave with the frame calls.
        List<string> calls = Since(mark).Where(c => !c.EndsWith("hideHeadTop()") && !c.StartsWith("makeVideoFragment.showHeadArrow")).ToList();
        Assert.Equal("makeVideoFragment.noticeBeginRecordVideo()", calls[0]);
        // Progress is 100*i/20 in integer arithmetic, so frame 1 reports 5 and frame 20 reports
        // 100. The other arguments are the render texture's native pointer, 1280 by 720, and 30.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => "makeVideoFragment.recordOneFrame(" + gm.recordVideoRenderTextrue.GetNativeTexturePtr() + ", 1280, 720, " + 100 * i / 20 + ", 30)"), calls.Skip(1).Take(20));
        Assert.Equal("makeVideoFragment.recordVideoEnd()", calls[21]);
        Assert.Equal(22, calls.Count);
        Assert.False(gm.isRecordVideo);
        Assert.True(gm.canTouch);
        // After recording, the actors stand on the last clip's last frame, index 8 of 9.
        AssertFrame(gm, gm.clipInfoList[1], 8);
        NoException();
    }

    [Fact]
    public void CancellingTheVideoStopsItsFrames()
    {
        GameManagerEx gm = Run.Start();
        Record();

        int mark = Mark();
        Run.Send("recordVideo");
        Engine.Tick(4);
        Run.Send("cancelRecordVideo");
        Engine.Tick(25);
        List<string> calls = Since(mark);
        // Six frames reach the fragment before the cancel stops them, and no end is reported.
        Assert.Equal(6, calls.Count(c => c.StartsWith("makeVideoFragment.recordOneFrame(")));
        Assert.Contains("makeVideoFragment.noticeCancelRecordVideo()", calls);
        Assert.DoesNotContain("makeVideoFragment.recordVideoEnd()", calls);
        Assert.False(gm.isRecordVideo);
        Assert.True(gm.canTouch);

        mark = Mark();
        Run.Send("recordVideo");
        Engine.Tick(25);
        // A recording after a cancel starts over and sends all 20 frames.
        Assert.Equal(20, Since(mark).Count(c => c.StartsWith("makeVideoFragment.recordOneFrame(")));
        Assert.Contains("makeVideoFragment.recordVideoEnd()", Since(mark));
        NoException();
    }

    [Fact]
    public void ADraftComesBackInAFreshStart()
    {
        GameManagerEx gm = Run.Start();
        Run.Send("saveToDraft");
        // With nothing recorded, saving a draft only shows a toast.
        Assert.Equal("makeVideoFragment.showToastHint(没有录制镜头，无法保存到草稿箱)", Run.Calls.Last());
        Record();
        Run.Send("setFilmName", "海边");
        Assert.Equal("海边", gm.filmName);
        Run.Send("saveToDraft");
        string folder = gm.getFilmFolder();
        // The draft JSON lists no 2D images and a length of 0.7, uses the first clip's cover as
        // icon and the film folder as path. The trailing True is the call's second argument.
        Assert.StartsWith("activity.saveToDraft({\"allUse2DImages\":[],\"videoLength\":\"0.7\",\"draftIcon\":\"" + folder + "/clipCover1.jpg\",\"videoPath\":\"" + folder + "\"", Run.Calls.Last());
        Assert.EndsWith(", True)", Run.Calls.Last());
        // ClipInfo objects from two runs are compared through their JSON text.
        List<string> clips = gm.clipInfoList.Select(JsonUtility.ToJson).ToList();
        ClipInfo last = gm.clipInfoList[1];

        gm = Run.Start(Run.Data);
        int mark = Mark();
        Run.Send("resumeFromDraft", folder);
        Engine.Tick(10);
        Assert.Contains("makeVideoFragment.showToastHint(恢复草稿成功)", Since(mark));
        Assert.Equal(clips, gm.clipInfoList.Select(JsonUtility.ToJson));
        Assert.Equal(File.ReadAllText(folder + "/info.txt"), JsonUtility.ToJson(gm.simpleClipInfos));
        Assert.Equal("scene3d/room", gm.curScene.name);
        Assert.Equal("special/fire&fire", gm.curSpecial.name);
        AssertFrame(gm, last, 8);
        // Two clips restored leave the clip index at 2, as after the recording.
        Assert.Equal(2, gm.clipIndex);

        mark = Mark();
        // An empty folder has no info or clip files, so the restore fails with the error hint.
        Directory.CreateDirectory(Run.Data + "/Films/film_1");
        Run.Send("resumeFromDraft", Run.Data + "/Films/film_1");
        Engine.Tick();
        Assert.Contains("activity.reciveErrorHint(数据丢失，恢复草稿失败, True)", Since(mark));
        NoException();
    }

    [Fact]
    public void AMissingClipFileFailsTheRestore()
    {
        GameManagerEx gm = Run.Start();
        Record();
        string folder = gm.getFilmFolder();
        // Removing one clip file is enough to fail the whole restore, with no success toast.
        File.Delete(folder + "/clip2.txt");

        gm = Run.Start(Run.Data);
        int mark = Mark();
        Run.Send("resumeFromDraft", folder);
        Engine.Tick(10);
        Assert.Contains("activity.reciveErrorHint(数据丢失，恢复草稿失败, True)", Since(mark));
        Assert.DoesNotContain("makeVideoFragment.showToastHint(恢复草稿成功)", Since(mark));
        NoException();
    }

    [Fact]
    public void UnloadCurrentSceneStartsANewFilmOnTheDefaultScene()
    {
        GameManagerEx gm = Run.Start();
        Record();

        Run.Send("UnloadCurrentScene");
        // The reset loads the default 2D scene, with the default texture as the sky's front
        // texture.
        Engine.Tick();
        Assert.Equal("defaultScene", gm.curScene.name);
        Assert.Equal(SceneType_.SceneType2D, gm.sceneType);
        Assert.Same(gm.defaultSceneTex, gm.camera2dObj.GetComponent<Skybox>().material.GetTexture("_FrontTex"));
        Assert.Empty(gm.clipInfoList);
        Assert.Empty(gm.simpleClipInfos.simpleClipInfoList);
        Assert.Empty(gm.curAllActors);
        Assert.Equal(0, gm.clipIndex);
        Assert.Equal(0, gm.parentTrans.childCount);
        Assert.Empty(gm.allVectorLines);
        // After the reset there are no clips, so saving a draft only shows the toast again.
        Run.Send("saveToDraft");
        Assert.Equal("makeVideoFragment.showToastHint(没有录制镜头，无法保存到草稿箱)", Run.Calls.Last());

        Run.Send("chooseActor", "player/boy");
        Engine.Tick(2);
        Run.Send("beginAction");
        Engine.Tick(3);
        Run.Send("stopAction");
        // A clip made right after the reset shows it took: no special, only the new actor.
        ClipInfo clip = Assert.Single(gm.clipInfoList);
        Assert.Equal("", clip.specialName);
        Assert.Equal(new[] { "player/boy" }, clip.objectInfos.Select(o => o.name));
        // The boy was never dragged, so every frame stays at the 2D start position.
        Assert.All(clip.objectInfos[0].frameInfos, f => Assert.Equal(gm.objInitPos2d.transform.position, new Vector3(f.px, f.py, f.pz)));
        NoException();
    }
}
