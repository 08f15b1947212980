/*
 * Builds in code the main scene that GameManagerEx needs, then boots it. It finds the checkout
 * root and sets the screen, platform and data paths on Application. It creates the GameManager
 * object with its components, and the MakeVideoScene and ChangeEquipScene trees. It writes each
 * created object or component into the matching public field of the manager. Engine.Boot is called
 * last, after every object exists and every field is set.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using ObbeLio;

// The part of the Unity player: the main scene's objects, built in code with what the inspector
// fields and the name lookups of the scripts need, and the player settings.
public static class HostScene
{
    /// <summary>The checkout's root: the folder that holds Assets/ and src/.</summary>
    public static string RepoRoot()
    {
        // Starts at the running program's folder and walks up one parent at a time. For example,
        // bin/Debug/net under the checkout climbs until it reaches the folder that has both Assets
        // and src.
        string dir = AppContext.BaseDirectory;
        while (dir != null && !(Directory.Exists(Path.Combine(dir, "Assets")) && Directory.Exists(Path.Combine(dir, "src"))))
        {
            // GetDirectoryName returns null above the filesystem root, which ends the loop.
            dir = Path.GetDirectoryName(dir);
        }
        // When no ancestor has both folders, the working directory is used instead.
        return dir ?? Directory.GetCurrentDirectory();
    }

    /// <summary>Sets what the player would set, builds the scene and runs Awake; the first Tick runs Start.</summary>
    public static GameManagerEx Build(string persistentDataPath)
    {
        Screen.width = 1920;
        Screen.height = 1080;
        Application.platform = RuntimePlatform.Android;
        Application.dataPath = Path.Combine(RepoRoot(), "Assets");
        Application.persistentDataPath = persistentDataPath;
        // Does nothing when the folder already exists.
        Directory.CreateDirectory(persistentDataPath);

        GameObject manager = new GameObject("GameManager");
        manager.AddComponent<SendDeviceMsgManager>();
        GameManagerEx gm = manager.AddComponent<GameManagerEx>();
        // Reads back the SendDeviceMsgManager added above rather than keeping the value
        // AddComponent returned.
        gm.sendDeviceMsgManager = manager.GetComponent<SendDeviceMsgManager>();
        gm.recordManager = manager.AddComponent<RecordManager>();
        gm.faceManager = manager.AddComponent<Main>();
        // Program sends every unrecognised console command to an object by this exact name, so the
        // name must stay as it is.
        new GameObject("RecieveDeviceMsgManager").AddComponent<RecieveDeviceMsgManager>();

        GameObject makeVideo = new GameObject("MakeVideoScene");
        gm.makeVideoLevelScene = makeVideo;
        gm.parentTrans = Child(makeVideo, "Root").transform;
        gm.parentTransNotActive = Child(makeVideo, "NotActive").transform;
        gm.objInitPos2d = Child(makeVideo, "InitPos2d");
        gm.objInitPos2d.transform.position = new Vector3(0, -3, 0);
        gm.objInitPos2d.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
        gm.objInitPos2dGuide = Child(makeVideo, "InitPos2dGuide");
        gm.objInitPos2dGuide.transform.position = new Vector3(3, -3, 0);
        gm.objInitPos2dGuide.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);

        gm.camera2dObj = Child(makeVideo, "Camera2d");
        gm.camera2dObj.transform.position = new Vector3(0, 0, -10);
        // An orthographic size of 5 shows 10 world units of height. On the 1920x1080 screen set
        // above, that is about 17.8 units of width.
        gm.camera2d = gm.camera2dObj.AddComponent<Camera>();
        gm.camera2d.orthographic = true;
        gm.camera2d.orthographicSize = 5;
        gm.camera2dObj.AddComponent<Skybox>().material = new Material(Shader.Find("Skybox/6 Sided"));
        gm.camera2dObj.AddComponent<BlurEffect>().enabled = false;

        gm.myUiCamera = Child(makeVideo, "UICamera").AddComponent<Camera>();
        GameObject canvas = Child(makeVideo, "Canvas");
        gm.myCanvas = canvas.AddComponent<Canvas>();
        // The reference resolution matches the screen size set at the start of Build.
        canvas.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1920, 1080);
        gm.wordsTextBottom = Words(canvas, "WordsBottom");
        gm.wordsTextMiddle = Words(canvas, "WordsMiddle");

        gm.defaultSceneTex = new Texture2D(4, 4);
        gm.pathTexture = new Texture2D(1, 1);
        gm.arrowTexture = new Texture2D(1, 1);
        gm.recordVideoRenderTextrue = new RenderTexture(1280, 720, 24, RenderTextureFormat.ARGB32);

        GameObject changeEquip = new GameObject("ChangeEquipScene");
        gm.changeEquipLevelScene = changeEquip;
        GameObject camera = Child(changeEquip, "camera");
        camera.transform.position = new Vector3(0, 1.5f, -3);
        gm.changeEquipCamera = camera.AddComponent<Camera>();
        gm.changeEquipCamera.fieldOfView = 60;
        Child(changeEquip, "ChangeEquipBornPos").transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
        // Deactivated only after its children are made, so MakeVideoScene is the only one of the
        // two scenes active at boot.
        changeEquip.SetActive(false);

        // These two objects get no components; they exist only under their names.
        new GameObject("GuiCamera");
        new GameObject("ButtonCanvas");

        // Runs after every field above is filled.
        Engine.Boot();
        return gm;
    }

    /// <summary>
    /// The parent is left at the origin, so a child's world position and rotation equal its local
    /// ones.
    /// </summary>
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Makes a 40-point Text with an Outline offset one unit right and one down.
    /// </summary>
    static Text Words(GameObject canvas, string name)
    {
        GameObject go = Child(canvas, name);
        Text text = go.AddComponent<Text>();
        text.fontSize = 40;
        go.AddComponent<Outline>().effectDistance = new Vector2(1, -1);
        return text;
    }
}
