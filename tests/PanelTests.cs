/*
 * Tests the model list and photo panels, start-up reporting, zip extraction and texture helpers,
 * each run under the Run harness that Dispose ends. FacePack copies the program's Assets into the
 * test's data folder and registers two models there, so the panels read and write only that copy.
 * Send registers a command type, sends the command with its body, ticks one frame and finds the
 * panel by its hierarchy path, returning null once the panel is gone. Click routes a click through
 * the panel's ListenerBehaviour and ticks so the effects are visible. Zip builds an archive from
 * entry names, where a trailing "/" makes a folder entry and every other entry holds "text of "
 * plus its name.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ObbeLio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests : IDisposable
{
    public void Dispose() => Run.End();

    /// <summary>
    /// Points the program at a copy of Assets/ in the test's data folder and lists two models in its
    /// FacePack.txt, each with its camera image (JPG) and model image (PNG); returns the FacePack folder.
    /// </summary>
    static string FacePack()
    {
        string from = Application.dataPath;
        // Copies every file under dataPath, keeping its relative path, then points dataPath at the
        // copy so the test's writes never touch the source assets.
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(Run.Data, "Assets", Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        Application.dataPath = Path.Combine(Run.Data, "Assets");
        string pack = Util.GetRelativeAssetPath() + "AssetData/FacePack/";
        // Each pair is "photo,model": the model's folder gets a JPG named after the photo and a
        // PNG named after the model, and the pair is added as a line of FacePack.txt;
        // WriteAllBytes creates no folders, so each model folder must already be in the copied
        // assets.
        foreach (string model in new[] { "photo1,default_female", "photo2,TSK-WEU-IRVSZLYJ-OCQ" })
        {
            string[] names = model.Split(',');
            File.WriteAllBytes(pack + names[1] + "/" + names[0] + ".jpg", new Texture2D(6, 8).EncodeToJPG(75));
            File.WriteAllBytes(pack + names[1] + "/" + names[1] + ".png", new Texture2D(4, 4).EncodeToPNG());
            File.AppendAllText(pack + "FacePack.txt", model + "\n");
        }
        return pack;
    }

    static GameObject Send(string command, Type type, string body, string panel)
    {
        // The command type is registered before the send, so the send reaches it.
        AppFacade.Instance.RegisterCommand(command, type);
        AppFacade.Instance.SendMessageCommand(command, body);
        Engine.Tick();
        return GameObject.Find(panel);
    }

    static void Click(GameObject panel, GameObject item)
    {
        // Clicks are delivered through the panel's listener instead of by input, then one frame is
        // ticked.
        panel.GetComponent<ListenerBehaviour>().Click(item);
        Engine.Tick();
    }

    static string Zip(params string[] entries)
    {
        string zip = Path.Combine(Run.Data, "pack.zip");
        // File.Delete does not throw when the file is missing, so every call starts a new archive.
        File.Delete(zip);
        using (ZipArchive archive = ZipFile.Open(zip, ZipArchiveMode.Create))
        {
            foreach (string name in entries)
            {
                ZipArchiveEntry entry = archive.CreateEntry(name);
                // Folder entries, the names ending in "/", get no content.
                if (!name.EndsWith("/"))
                {
                    using (StreamWriter w = new StreamWriter(entry.Open())) w.Write("text of " + name);
                }
            }
        }
        return zip;
    }

    [Fact]
    public void ModelListListsTheModelsStartsTheClickedOneTurnsAFinishedDownloadIntoAnItemAndCloses()
    {
        GameManagerEx gm = Run.Start();
        string pack = FacePack();
        // A download that finished before the panel opened: the model's files are there.
        Directory.CreateDirectory(pack + "newmodel");
        File.Copy(pack + "default_female/skinImg.jpg", pack + "newmodel/skinImg.jpg");
        AppFacade.Instance.GetManager<NetManager>("NetManager").GetDownLoadEvent().Add("newmodel,f");
        DataStruct.AlubmCameraImage = new Texture2D(5, 5);

        GameObject panel = Send("ModelListPanelCtrl", typeof(ModelListPanelCtrl), null, "ButtonCanvas/ModelListPanel");

        Transform grid = panel.transform.Find("ScrollView/Grid");
        // Items follow the order of FacePack.txt, then the finished download becomes a third item.
        Assert.Equal(new[] { "default_female_Item", "TSK-WEU-IRVSZLYJ-OCQ_Item", "newmodel_Item" },
            Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).name));
        // The first item shows the photo1 JPG, and the second item's own image is the 4x4 PNG.
        Assert.Equal("photo1", grid.GetChild(0).Find("CharacterImage").GetComponent<RawImage>().texture.name);
        Assert.Equal(4, grid.GetChild(1).GetComponent<RawImage>().texture.width);
        foreach (string model in new[] { "default_female", "TSK-WEU-IRVSZLYJ-OCQ" })
        {
            GameObject item = grid.Find(model + "_Item").gameObject;
            // Switching a toggle on and clicking it loads that model under parentTransNotActive.
            item.GetComponent<Toggle>().isOn = true;
            Click(panel, item);
            Assert.NotNull(gm.parentTransNotActive.Find(model));
        }
        // Turning the download into an item writes the model's PNG, exactly one new JPG besides
        // the skin image, and a description whose base model is female, from the "f" in the event;
        // the model is added to FacePack.txt and the pending event list ends up empty.
        string[] written = Directory.GetFiles(pack + "newmodel").Select(Path.GetFileName).ToArray();
        Assert.Contains("newmodel.png", written);
        Assert.Single(written, f => f.EndsWith(".jpg") && f != "skinImg.jpg");
        Assert.Contains("\"baseModelName\":\"female\"", File.ReadAllText(pack + "newmodel/newmodel.txt"));
        Assert.EndsWith(",newmodel\n", File.ReadAllText(pack + "FacePack.txt"));
        Assert.Empty(AppFacade.Instance.GetManager<NetManager>("NetManager").GetDownLoadEvent());

        // The close button destroys the panel.
        Click(panel, panel.transform.Find("btnClose").gameObject);
        Assert.Null(GameObject.Find("ButtonCanvas/ModelListPanel"));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void AModelWithoutItsDescriptionFileSwitchesItsToggleOffAndOneWithoutItsImageIsLeftOut()
    {
        Run.Start();
        string pack = FacePack();
        // default_female loses its description file and the other model loses its PNG.
        File.Delete(pack + "default_female/default_female.txt");
        File.Delete(pack + "TSK-WEU-IRVSZLYJ-OCQ/TSK-WEU-IRVSZLYJ-OCQ.png");
        bool started = false;
        AppFacade.Instance.RegisterEventCommand("EventStartUpCharacter", e => started = true);
        GameObject panel = Send("ModelListPanelCtrl", typeof(ModelListPanelCtrl), null, "ButtonCanvas/ModelListPanel");

        // The model without its PNG gets no item, leaving one.
        Assert.Equal(1, panel.transform.Find("ScrollView/Grid").childCount);
        Toggle toggle = panel.transform.Find("ScrollView/Grid/default_female_Item").GetComponent<Toggle>();
        toggle.isOn = true;
        // Clicking the model without a description switches its toggle back off, raises no
        // start-up event, and logs that the path is missing.
        Click(panel, toggle.gameObject);

        Assert.False(toggle.isOn);
        Assert.False(started);
        Assert.Contains("path not Existence", Run.Log.ToString());
    }

    [Fact]
    public void GeneratePhotoShowsThePhotoAndGenderSubmitsItAndReturnOrCloseDestroysIt()
    {
        Run.Start();
        DataStruct.AlubmCameraImage = new Texture2D(5, 5);
        string submitted = "";
        AppFacade.Instance.RegisterEventCommand("EventSubmitRequsetModel", e => submitted += e.eventParams);
        // Each run gives a body of gender letter, first message and second message, separated by
        // commas, and the button that ends the run.
        foreach (string[] run in new[] { new[] { "f,Hello,Ready", "btnReturn" }, new[] { "m,Hi there,Go", "btnClose" } })
        {
            GameObject panel = Send("GeneratePhotoPanelCtrl", typeof(GeneratePhotoPanelCtrl), run[0], "ButtonCanvas/GeneratePhotoPanel");

            Assert.Same(DataStruct.AlubmCameraImage, panel.transform.Find("imageBG2").GetComponent<RawImage>().texture);
            // Substring(2) drops the gender letter and its comma, leaving the two messages joined
            // by a comma.
            Assert.Equal(run[0].Substring(2), panel.transform.Find("txtMessage1").GetComponent<Text>().text + "," + panel.transform.Find("txtMessage2").GetComponent<Text>().text);
            Assert.Equal(run[0][0] == 'f', panel.transform.Find("btnGenderF").GetComponent<Toggle>().isOn);
            Assert.Equal(run[0][0] == 'm', panel.transform.Find("btnGenderM").GetComponent<Toggle>().isOn);
            // Generate submits the gender letter, so the two runs together submit "fm".
            Click(panel, panel.transform.Find("btnGenerate").gameObject);
            Click(panel, panel.transform.Find(run[1]).gameObject);
            Assert.Null(GameObject.Find("ButtonCanvas/GeneratePhotoPanel"));
        }
        Assert.Equal("fm", submitted);
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void BackImageAndMaskCanvasReportToTheStartUpCheck()
    {
        Run.Start();
        Type[] types = { typeof(BackImagePanelCtrl), typeof(MaskCanvasPanelCtrl) };
        // Both panel types are queued for start-up, and each sends one event of its own below.
        Util.AddQueueType<Type>("InitEventList", types);
        AppFacade.Instance.RegisterMultiEventCommand(types);
        int before = Run.Calls.Count(c => c == "activity.unityInitComplte()");

        AppFacade.Instance.SendMultiEventCommand(new[] { types[0] });
        Assert.NotNull(GameObject.Find("GuiCamera/BackImagePanel"));
        // With one panel up the start-up call is not made; it is made once, and only once, after
        // the second.
        Assert.Equal(before, Run.Calls.Count(c => c == "activity.unityInitComplte()"));
        AppFacade.Instance.SendMultiEventCommand(new[] { types[1] });
        Assert.Equal(before + 1, Run.Calls.Count(c => c == "activity.unityInitComplte()"));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }

    [Fact]
    public void DecompressPutsTheFilesAndFoldersUnderTheTargetAndLogsAMissingZip()
    {
        Run.Start();
        string target = Path.Combine(Run.Data, "out");

        // Extracts files, nested files and folder entries, including an empty folder, into the
        // target.
        UnitsZip.DecompressToDirectory(target, Zip("a.txt", "sub/", "sub/b.txt", "deep/er/c.txt", "empty/"));
        // A missing archive is logged with its path, and the call does not throw.
        UnitsZip.DecompressToDirectory(target, Path.Combine(Run.Data, "none.zip"));

        Assert.Equal("text of sub/b.txt", File.ReadAllText(Path.Combine(target, "sub/b.txt")));
        Assert.Equal("text of deep/er/c.txt", File.ReadAllText(Path.Combine(target, "deep/er/c.txt")));
        Assert.True(File.Exists(Path.Combine(target, "a.txt")));
        Assert.True(Directory.Exists(Path.Combine(target, "empty")));
        Assert.Contains("Zip不存在: " + Path.Combine(Run.Data, "none.zip"), Run.Log.ToString());
    }

    [Fact]
    public void AZipEntryThatClimbsOutOfTheTargetIsSkipped()
    {
        Run.Start();
        string target = Path.Combine(Run.Data, "out");

        // Entries whose path climbs out of the target with "../" are skipped, while the remaining
        // entry is still extracted.
        UnitsZip.DecompressToDirectory(target, Zip("../evil.txt", "../out2/x.txt", "ok.txt"));

        Assert.True(File.Exists(Path.Combine(target, "ok.txt")));
        Assert.False(File.Exists(Path.Combine(Run.Data, "evil.txt")));
        Assert.False(Directory.Exists(Path.Combine(Run.Data, "out2")));
    }

    [Fact]
    public void LoadTextureReadsPngAndJpgAndTheScreenshotIsAPngOfTheRectsSize()
    {
        GameManagerEx gm = Run.Start();
        File.WriteAllBytes(Path.Combine(Run.Data, "a.png"), new Texture2D(3, 2).EncodeToPNG());
        File.WriteAllBytes(Path.Combine(Run.Data, "b.jpg"), new Texture2D(5, 4).EncodeToJPG(75));
        string shot = Path.Combine(Run.Data, "shot.png");
        // Puts an older file at the screenshot path so the check below shows it gets replaced by a
        // PNG.
        File.WriteAllText(shot, "an older file");
        TextureProcessing processing = new TextureProcessing();

        Texture2D png = processing.LoadTexture(Path.Combine(Run.Data, "a.png"));
        Texture2D jpg = processing.LoadTexture(Path.Combine(Run.Data, "b.jpg"));
        // The capture runs as a coroutine on the manager and finishes within the one tick that
        // follows.
        gm.StartCoroutine(processing.ClothCaptureScreenshot(shot, new Rect(0, 0, 64.7f, 32)));
        Engine.Tick();

        Assert.Equal((3, 2), (png.width, png.height));
        Assert.Equal((5, 4), (jpg.width, jpg.height));
        // Loading a path that does not exist returns null.
        Assert.Null(processing.LoadTexture(Path.Combine(Run.Data, "none.png")));
        byte[] bytes = File.ReadAllBytes(shot);
        // Bytes 1 to 3 of a PNG signature spell "PNG", and the IHDR width and height are
        // big-endian at offsets 16 and 20; the 64.7 px rect gives a width of 64.
        Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(bytes, 1, 3));
        Assert.Equal((64, 32), (BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20))));
        Assert.DoesNotContain("exception", Run.Log.ToString());
    }
}
