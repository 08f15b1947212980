/*
 * Drives the avatar change-equip page end to end through Run.Send messages and single-material
 * events. The checks cover the built avatars, the DataStruct caches and the ordered outgoing calls
 * in Run.Calls. Start boots the program, writes two face packs on disk and switches to page 3.
 * Dispose deletes those folders and the icon folder, then ends the run. Most tests first send
 * ShowAvatar with a pack path and a gender suffix, then reach the avatar through Avatar, keyed by
 * that path. Engine.Tick lets queued part-change steps run before the assertions.
 */
using System;
using System.IO;
using System.Linq;
using ObbeLio;
using UnityEngine;
using Xunit;

/// <summary>The change-equip (avatar) page and the rules it rests on.</summary>
public class AvatarTests : IDisposable
{
    /// <summary>
    /// Bone path from the rig root to the head. The default description stores it as the hair's
    /// hang path, and the hair test looks for the hair object under this transform.
    /// </summary>
    const string HeadPath = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Spine2/Bip001 Neck/Bip001 Head";
    /// <summary>
    /// Lies under the program's root folder. It is one of the folders Dispose removes recursively,
    /// so an icon written by one test is gone before the next.
    /// </summary>
    static readonly string IconDir = Path.Combine(GameManagerEx.FolderRootPath, "avatar_tests");
    /// <summary>
    /// Set by Start. female and male hold the full pack folder paths, which also serve as the
    /// avatar keys in every DataStruct dictionary the tests read.
    /// </summary>
    GameManagerEx gm;
    string female, male;

    /// <summary>Starts the program, makes a female and a male face pack (no description yet) and goes to the
    /// change-equip page unless told otherwise.</summary>
    void Start(bool changeEquip = true)
    {
        // The returned manager is kept so tests can reach LoadingCharacter, curAllActors,
        // parentTrans and objInitPos2d.
        gm = Run.Start();
        // The packs use different skin widths, 16 and 24, so reading the diffuse texture's width
        // tells which pack's skin reached an avatar.
        female = Pack("avatar_test_f", 16);
        male = Pack("avatar_test_m", 24);
        if (changeEquip)
        {
            // Page 3 is the change-equip page. ChooseActorOfAFacePackAddsTheAvatarToTheFilm passes
            // false and stays on the film page instead.
            Run.Send("switchFragment", "3");
        }
        // Drops the calls made by start-up and the page switch, so every call list asserted later
        // holds only the test's own actions.
        Run.Calls.Clear();
    }

    /// <summary>A face pack as the code reads it: the skin picture and the vertex files (eyes 6, teeth 8, tongue 4
    /// vertices; eyes and lower teeth end with a bone position).</summary>
    static string Pack(string name, int skinWidth)
    {
        // The pack sits in AssetData/FacePack under the relative asset path, the same prefix the
        // default description records as skinMideoPath.
        string dir = Util.GetRelativeAssetPath() + "AssetData/FacePack/" + name;
        Directory.CreateDirectory(dir);
        // The picture's content does not matter; its width is the only thing read back.
        File.WriteAllBytes(dir + "/skinImg.jpg", new Texture2D(skinWidth, 8).EncodeToJPG(75));
        // Each tuple gives part name, vertex count, and whether three extra floats for a bone
        // position follow the vertices.
        foreach (var (part, count, bone) in new[] { ("eyeL", 6, true), ("eyeR", 6, true), ("teethUpper", 8, false), ("teethLower", 8, true), ("tongue", 4, false) })
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(dir + "/Bin" + part + "ObjOrder.txt")))
            {
                // Layout is a 16-bit vertex count, then three floats per vertex, then three more
                // when the bone flag is set. For an eye with 6 vertices that is 3*6+3 = 21 floats;
                // for the tongue, 3*4 = 12.
                w.Write((short)count);
                for (int i = 0; i < 3 * count + (bone ? 3 : 0); i++) w.Write(i * 0.5f);
            }
        }
        // The full folder path is returned because the code under test uses it both to load the
        // pack and as the avatar key.
        return dir;
    }

    public void Dispose()
    {
        // The null check covers a test that failed before Start assigned the pack paths.
        foreach (string dir in new[] { female, male, IconDir })
        {
            if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
        }
        Run.End();
    }

    /// <summary>
    /// The key is the pack path given to ShowAvatar, or the shipped name for a default avatar.
    /// </summary>
    static GameObject Avatar(string key) => DataStruct.CharacterStructDic[key].CharacterObj;

    /// <summary>
    /// Raises the single-material event directly. The arguments are avatar key, part type and
    /// material name; an empty name resets that part.
    /// </summary>
    static void AvatarEvent(params string[] args) =>
        AppFacade.Instance.SendEventCommand(new UEvent("EventStartUpSingleMaterials", args));

    [Fact]
    public void ShowAvatarBuildsTheAvatarFromItsFacePackAtTheBornPosition()
    {
        Start();
        // Moving the born-position marker off the origin lets the avatar's position be told apart
        // from a default placement.
        GameObject.Find("ChangeEquipScene/ChangeEquipBornPos").transform.position = new Vector3(0.5f, 0, 1);

        // The message argument is the pack path, then the gender after '&'.
        Run.Send("ShowAvatar", female + "&f");

        // The pack had no description, so showing it writes one named after the pack folder.
        Assert.True(File.Exists(female + "/avatar_test_f.txt"));
        GameObject avatar = Avatar(female);
        Assert.Equal("ChangeEquipScene", avatar.transform.parent.name);
        Assert.Equal(new Vector3(0.5f, 0, 1), avatar.transform.position);
        Assert.Equal(16, avatar.transform.Find("skin").GetComponent<Renderer>().sharedMaterial.GetTexture("_diffuse").width);
        Assert.True(avatar.transform.Find("f1_suit_01_top").gameObject.activeSelf);
        Assert.True(avatar.transform.Find("f1_suit_01_skirt").gameObject.activeSelf);
        Assert.Equal("BaseWomanController", avatar.GetComponent<Animator>().runtimeAnimatorController.name);
        // A finished build asks the page for face beauty values once.
        Assert.Equal(new[] { "changeEquipFragment.getFaceBeautyData(0, 0.5)" }, Run.Calls);

        // An empty path: the shipped default avatars, first the male one, then the female one.
        Run.Send("ShowAvatar", "&f");
        // The list holds only the new name, so the pack's avatar is no longer listed once the
        // default one is shown.
        Assert.Equal(new[] { "TSK-WEU-IRVSZLYJ-OCQ" }, DataStruct.GetJsonCharacterNameList);
        Assert.NotNull(Avatar("TSK-WEU-IRVSZLYJ-OCQ").transform.Find("m1_suit_01_shirt"));
        Run.Send("ShowAvatar", "&f");
        Assert.Equal(new[] { "default_female" }, DataStruct.GetJsonCharacterNameList);
        Assert.Equal("BaseWomanController", Avatar("default_female").GetComponent<Animator>().runtimeAnimatorController.name);
        // Three ShowAvatar builds give three face beauty requests.
        Assert.Equal(3, Run.Calls.Count);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ChangeItemRebuildsTheAvatarInThatSuitWhileTheLoadingDialogShows()
    {
        Start();
        Run.Send("ShowAvatar", male + "&m");
        Run.Calls.Clear();

        // ChangeItem names a whole suit. A female suit is accepted on the male avatar, and the
        // choice is recorded per avatar key in AllSuitDic.
        Run.Send("ChangeItem", "f1_suit_01");

        Transform avatar = Avatar(male).transform;
        Assert.False(avatar.Find("m1_suit_01_shirt").gameObject.activeSelf);
        Assert.True(avatar.Find("f1_suit_01_top").gameObject.activeSelf);
        Assert.Equal("f1_suit_01", DataStruct.AllSuitDic[male]);
        // The loading dialog brackets the rebuild: it is shown first and dismissed after the face
        // beauty request that ends the build.
        Assert.Equal(new[] { "activity.showLoadingDialog()", "changeEquipFragment.getFaceBeautyData(0, 0.5)", "activity.dismissLoadingDialog()" }, Run.Calls);

        // A rebuild that has not ended (here held open by a listener, as a slow device would) keeps the dialog
        // up for 10 s, then gives up with a toast.
        AppFacade.Instance.RegisterEventCommand("EventChangeItem", e => gm.LoadingCharacter = true);
        Run.Calls.Clear();
        Run.Send("ChangeItem", "m1_suit_01");
        // 300 ticks fall short of the time limit; 30 more pass it.
        Engine.Tick(300);
        Assert.DoesNotContain("activity.dismissLoadingDialog()", Run.Calls);
        Engine.Tick(30);
        // Skip(2) passes over the first two calls of the rebuild. The timeout then adds the toast
        // and the dismissal, in that order.
        Assert.Equal(new[] { "changeEquipFragment.showToastHint(换装失败)", "activity.dismissLoadingDialog()" }, Run.Calls.Skip(2));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void FaceBeautyValuesSetTheSkinAndTheAnimationPausesAndResumes()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        Material skin = Avatar(female).transform.Find("skin").GetComponent<Renderer>().sharedMaterial;
        Animator animator = Avatar(female).GetComponent<Animator>();

        // Each message is index & value; indexes 1, 2 and 3 carry 0.6, 0.3 and 0.9. The shader
        // values asserted below are not the raw inputs.
        Run.Send("recieveFaceBeautyData", "1&0.6");
        Run.Send("recieveFaceBeautyData", "2&0.3");
        Run.Send("recieveFaceBeautyData", "3&0.9");

        Assert.Equal(0.8f, skin.GetFloat("_emission"), 5);
        Assert.Equal(0.7f, skin.GetFloat("_gloss"), 5);
        // Pause and resume act on the avatar Animator's speed, 0 and 1.
        Run.Send("pauseFaceModelAnim");
        Assert.Equal(0, animator.speed);
        Run.Send("resumeFaceModelAnim");
        Assert.Equal(1, animator.speed);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void SaveFaceModelIconRewritesTheDescriptionAndWritesASquareIcon()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        // The suit change and the beauty value come before the save, so the rewritten description
        // has to carry both.
        Run.Send("ChangeItem", "m1_suit_01");
        Run.Send("recieveFaceBeautyData", "1&0.6");
        Directory.CreateDirectory(IconDir);
        Run.Calls.Clear();

        // The test expects this path to resolve to the avatar_tests folder under
        // GameManagerEx.FolderRootPath, where the icon is read back.
        string iconPath = "/storage/emulated/0/.ralvatia/face3d/avatar_tests/icon.jpg";
        Run.Send("saveFaceModelIcon", iconPath);

        CharacterAppearance saved = JsonUtility.FromJson<CharacterAppearanceList>(File.ReadAllText(female + "/avatar_test_f.txt")).characterlist[0];
        Assert.Equal("m1_suit_01", saved.suitdetail.baseMatName);
        // The bright value 0.8 comes from the single index-1 message of 0.6. The mopi value reads
        // 0.5 although no message set it.
        Assert.Equal(0.8f, saved.skindetail.brightValue, 5);
        Assert.Equal(0.5f, saved.skindetail.mopiValue, 5);
        Texture2D icon = new Texture2D(1, 1);
        Assert.True(icon.LoadImage(File.ReadAllBytes(IconDir + "/icon.jpg")));
        // The icon is square, 540 on each side.
        Assert.Equal((540, 540), (icon.width, icon.height));
        // The completion call echoes the requested path unchanged.
        Assert.Equal(new[] { "changeEquipFragment.saveFaceModelIconComplete(" + iconPath + ")" }, Run.Calls);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void RemoveCharacterDestroysTheAvatarAndClearsItsCaches()
    {
        Start();
        Run.Send("ShowAvatar", male + "&m");
        GameObject avatar = Avatar(male);

        Run.Send("removeCharacter");

        // Unity overloads == so a destroyed object compares equal to null while the C# reference
        // remains. Assert.Null would not see the destruction.
        Assert.True(avatar == null);
        Assert.Empty(DataStruct.GetJsonCharacterNameList);
        Assert.Empty(DataStruct.CharacterStructDic);
        // Every cache keyed by the pack path has to lose the key, not just the avatar dictionary.
        Assert.False(DataStruct.AllSuitDic.ContainsKey(male) || DataStruct.AllSuitMatObjsDic.ContainsKey(male) || DataStruct.CharactPathDic.ContainsKey(male));
        // CharacterManager keeps the avatar and its hips bone per key, and both lookups have to
        // come back null.
        CharacterManager characters = AppFacade.Instance.GetManager<CharacterManager>("CharacterManager");
        Assert.Null(characters.Get(male));
        Assert.Null(characters.GetHips(male));

        // Nothing cached is left over: the same pack builds a new avatar, skin and suit included.
        Run.Send("ShowAvatar", male + "&m");
        // A width of 24 shows the male skin was loaded again from the pack after removal.
        Assert.Equal(24, Avatar(male).transform.Find("skin").GetComponent<Renderer>().sharedMaterial.GetTexture("_diffuse").width);
        Assert.True(Avatar(male).transform.Find("m1_suit_01_shirt").gameObject.activeSelf);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ADragTurnsTheAvatarAndAMaterialChangeTurnsItBack()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        Transform avatar = Avatar(female).transform;

        // The touch starts at the centre of a 1920 by 1080 screen, where the test expects the
        // avatar at its born position.
        Input.SetTouches(new Touch(TouchPhase.Began, new Vector2(960, 540), Vector2.zero));
        Engine.Tick();
        // A 40-pixel drag to the right turns the avatar -16 degrees about the up axis, which is
        // -0.4 degrees per pixel.
        Input.SetTouches(new Touch(TouchPhase.Moved, new Vector2(1000, 540), new Vector2(40, 0)));
        Engine.Tick();
        // Only the rotation's y component is compared, to four decimal places.
        Assert.Equal(Quaternion.AngleAxis(-16, Vector3.up).y, avatar.rotation.y, 4);
        // A drag beside the avatar does not turn it.
        Input.SetTouches(new Touch(TouchPhase.Moved, new Vector2(1500, 540), new Vector2(40, 0)));
        Engine.Tick();
        Assert.Equal(Quaternion.AngleAxis(-16, Vector3.up).y, avatar.rotation.y, 4);

        // A single-material change puts the rotation back to zero.
        AvatarEvent(female, "suit", "m1_suit_01");
        Assert.Equal(0, avatar.rotation.y);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ChooseActorOfAFacePackAddsTheAvatarToTheFilm()
    {
        // Stays on the film page. chooseActor then takes a pack path and adds that avatar as an
        // actor.
        Start(false);

        Run.Send("chooseActor", male);

        // Single also checks that the film holds exactly one actor.
        GameObject actor = gm.curAllActors.Single();
        Assert.Equal(male, actor.name);
        Assert.Same(gm.parentTrans, actor.transform.parent);
        Assert.Equal(gm.objInitPos2d.transform.position, actor.transform.position);
        // The new actor starts in the Human_welcom state on layer 0.
        Assert.True(actor.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Human_welcom"));
        Assert.True(actor.transform.Find("m1_suit_01_trousers").gameObject.activeSelf);
        // Expected order: dialog shown, voice played for the actor, head marker hidden, dialog
        // dismissed, then the guide message for after an actor is chosen.
        Assert.Equal(new[] { "activity.showLoadingDialog()", "makeVideoFragment.playIntrestingVoice(" + male + ")", "makeVideoFragment.hideHeadTop()",
            "activity.dismissLoadingDialog()", "activity.recieveGuideMsg(GUIDE_TYPE_AfterSelectActor)" }, Run.Calls);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void SingleMaterialsChangeOnePartAndTheHairHangsUnderTheHead()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        GameObject avatar = Avatar(female);
        Run.Calls.Clear();

        AvatarEvent(female, "hair", "f1_hair_01");
        // Twenty ticks let the part change's steps finish before the next one is sent.
        Engine.Tick(20);
        AvatarEvent(female, "glass", "f1_glass_01");
        Engine.Tick(20);
        BaseClothMatItem glass = DataStruct.CharacterStructDic[female].glassBaseConfig;
        // The default description gives glasses no hang path: they stay where they were made.
        Assert.Equal(("f1_glass_01", ""), (glass.baseMatName, glass.baseMatConfig));
        AvatarEvent(female, "suit", "m1_suit_01");
        Engine.Tick(20);

        // Read after all three changes, so the hair has to still hang under the head once the suit
        // is changed.
        Transform head = avatar.transform.Find(HeadPath);
        Assert.NotNull(head.Find("f1_hair_01"));
        // The glasses are found by name anywhere in the scene, since they are not hung under a
        // bone.
        Assert.NotNull(GameObject.Find("f1_glass_01"));
        Assert.True(avatar.transform.Find("m1_suit_01_shirt").gameObject.activeSelf);
        Assert.False(avatar.transform.Find("f1_suit_01_top").gameObject.activeSelf);
        Assert.Equal("m1_suit_01", DataStruct.CharacterStructDic[female].suitBaseConfig.baseMatName);
        // Each finished part change makes one face beauty request.
        Assert.Equal(Enumerable.Repeat("changeEquipFragment.getFaceBeautyData(0, 0.5)", 3), Run.Calls);

        // No material name resets the part: the hair goes.
        AvatarEvent(female, "hair", "");
        Engine.Tick(20);
        // The hair object stays under the head but is deactivated, and one more face beauty
        // request follows.
        Assert.False(head.Find("f1_hair_01").gameObject.activeSelf);
        Assert.Equal(4, Run.Calls.Count);

        // Another avatar given the same hair starts from the hair's own mesh, not from the reshaped one.
        Run.Send("ShowAvatar", male + "&m");
        AvatarEvent(male, "hair", "f1_hair_01");
        Engine.Tick(20);
        // HairGlassVector3Dic keys join the avatar key and the material name with an underscore.
        Assert.Equal(DataStruct.HairGlassVector3Dic[female + "_f1_hair_01"].Values, DataStruct.HairGlassVector3Dic[male + "_f1_hair_01"].Values);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void StepQueuesCompleteOnceForEachRequest()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        // The pack's description loses its list, while the avatar stands: a part change and a new ShowAvatar each
        // finish once, and the standing avatar stays the current one.
        File.WriteAllText(female + "/avatar_test_f.txt", "{\"characterlist\":[]}");
        Run.Calls.Clear();

        AvatarEvent(female, "suit", "m1_suit_01");
        Engine.Tick(20);
        // The part change against a description with an empty list still ends with exactly one
        // call.
        Assert.Single(Run.Calls);

        Run.Send("ShowAvatar", female + "&f");
        // The new ShowAvatar adds exactly one call.
        Assert.Equal(2, Run.Calls.Count);
        // Nothing is listed, so the standing avatar keeps its place as the only name.
        Assert.Equal(new[] { female }, DataStruct.GetJsonCharacterNameList);
        Run.Send("pauseFaceModelAnim");
        // Pause still reaches the standing avatar, so it is still the current one.
        Assert.Equal(0, Avatar(female).GetComponent<Animator>().speed);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ARequestIsDroppedWhileABuildRuns()
    {
        Start();
        Run.Send("ShowAvatar", female + "&f");
        Run.Calls.Clear();

        // The part change waits for the reset pose (0.5 s) before it builds; a ShowAvatar meanwhile is dropped.
        AvatarEvent(female, "hair", "f1_hair_01");
        // Sent before any tick, while the part change is still waiting, so it is dropped rather
        // than queued.
        Run.Send("ShowAvatar", male + "&m");
        Engine.Tick(20);
        Assert.Equal(new[] { female }, DataStruct.GetJsonCharacterNameList);
        // The single call is the part change's face beauty request; the dropped ShowAvatar added
        // nothing.
        Assert.Single(Run.Calls);

        // The same request goes through once the build has ended.
        Run.Send("ShowAvatar", male + "&m");
        Assert.Equal(new[] { male }, DataStruct.GetJsonCharacterNameList);
        Assert.Equal(2, Run.Calls.Count);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void ARequestThatBuildsNothingLetsTheNextOneThrough()
    {
        Start();
        File.WriteAllText(female + "/avatar_test_f.txt", "{\"characterlist\":[]}");

        // A description that lists no avatar, then a part change for an avatar that is not loaded.
        Run.Send("ShowAvatar", female + "&f");
        AvatarEvent("nobody", "hair", "f1_hair_01");
        // If either earlier request had left a build marked as running, this one would be dropped
        // as in the previous test.
        Run.Send("ShowAvatar", male + "&m");
        Assert.Equal(new[] { male }, DataStruct.GetJsonCharacterNameList);
        Assert.NotNull(Avatar(male));

        // A part type that no step knows.
        AvatarEvent(male, "shoes", "f1_hair_01");
        Engine.Tick(20);
        // A ShowAvatar after the unknown part type has to go through and build the shipped male
        // avatar.
        Run.Send("ShowAvatar", "&f");
        Assert.Equal(new[] { "TSK-WEU-IRVSZLYJ-OCQ" }, DataStruct.GetJsonCharacterNameList);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void TheDefaultDescriptionDependsOnTheGender()
    {
        Start();

        Run.Send("ShowAvatar", female + "&f");
        // Sent without a gender suffix; the written description gets the male defaults.
        Run.Send("ShowAvatar", male);

        // Builds the exact JSON text, field order included, so any change to how the description
        // is serialised fails here.
        string Expected(string model, string name, string anim, string suit, string mask) =>
            "{\"characterlist\":[{\"character\":{\"baseModelName\":\"" + model + "\",\"skinMideoPath\":\"AssetData/FacePack/" + name +
            "\",\"characterAnimName\":\"" + anim + "\"},\"suitdetail\":{\"baseMatName\":\"" + suit + "\",\"baseMatConfig\":\"" + mask +
            "\",\"baseMatAnim\":\"\"},\"hairdetail\":{\"baseMatName\":\"\",\"baseMatConfig\":\"" + HeadPath +
            "\",\"baseMatAnim\":\"\"},\"glassdetail\":{\"baseMatName\":\"\",\"baseMatConfig\":\"\",\"baseMatAnim\":\"\"},\"skindetail\":{\"brightValue\":0,\"mopiValue\":0}}]}";
        // The female default wears f1_suit_01 with the config 111, while the male suit's config is
        // empty. Both store the head path as the hair hang path and zero skin values.
        Assert.Equal(Expected("female", "avatar_test_f", "f1_anim_stand01", "f1_suit_01", "111"), File.ReadAllText(female + "/avatar_test_f.txt"));
        Assert.Equal(Expected("male", "avatar_test_m", "m1_anim_stand01", "m1_suit_01", ""), File.ReadAllText(male + "/avatar_test_m.txt"));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }
}
