/*
 * Lists the saved face models as toggle items in a grid and adds a new item for each photo that is
 * turned into a model. Execute subscribes to three events, loads the "AlreadyGenerated" image and
 * reads FacePack.txt into modelT2d, then creates the panel. OnCreate loads the item prefab, and
 * InitPanel builds one item per entry before calling DownLoad. DownLoad re-fires the
 * download-finish event when NetManager still has queued downloads. A picked photo is stored in
 * DataStruct.AlubmCameraImage. "EventUploadPicturesFinish" adds a placeholder item with a spinning
 * icon. "EventUpLoadPicturesDownLoadFinish" writes the model's files and turns the placeholder
 * into a normal item. Clicking an item with a saved info file sends "EventStartUpCharacter".
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ObbeLio
{
    public class ModelListPanelCtrl : ControllerCommand
    {
        /// <summary>
        /// Allows one model in progress at a time: cleared when a placeholder is added and set
        /// again only after the default JSON is written.
        /// </summary>
        public static bool modelCreate = true;             
        private Transform tf;
        private ListenerBehaviour listener;
        private string m_BaseDownloadingURL = string.Empty;
        private static Texture2D AlreadyGenerated = null;                                               //已经生成的图片
        /// <summary>
        /// Name of the pending placeholder item; it is "_Item" while no model is in progress.
        /// </summary>
        private static string BeingGenerated = "_Item";                                                 //正在被生成的图片
        /// <summary>
        /// Static and shared with every instance, and refilled from FacePack.txt on each Execute.
        /// </summary>
        private static List<ModelImageList> modelT2d = new List<ModelImageList>();
        private static GameObject modelListItemObj;
        private static GameObject goModelListPanel;
		private static GameObject goGifTexture;
        public override void Execute(IMessage message)
        {
            Debug.Log("ModelListPanelCtrl.Awake--->>");
            // Every model folder, FacePack.txt and the "AlreadyGenerated" image live under this
            // base path.
            m_BaseDownloadingURL = Util.GetRelativeAssetPath() + "AssetData/FacePack/";
            AppFacade.Instance.RegisterEventCommand("EventModelListPanelListClose", ModelListPanelClickClose);
            AppFacade.Instance.RegisterEventCommand("EventUploadPicturesFinish", UpLoadPicturesFinish);
            AppFacade.Instance.RegisterEventCommand("EventUpLoadPicturesDownLoadFinish", UpLoadPicturesDownLoadFinish);
            // Init needs m_BaseDownloadingURL, so the base path is set before it runs.
            Init();
            // Loaded before the panel is created, so InitPanel already has the entries when the
            // prefab arrives.
            GetRelativeTextureFile();
            var parent = PanelManager.Parent("ButtonCanvas");
            PanelManager.CreatePanel("ModelList", parent, this.OnCreate);
        }

        private void Init()
        {
            // Subscribed on each Init and removed in OnDestroy.
            this.AlbumCameraManager.CallBack_PickImage_With_Base64 += callback_PickImage_With_Base64;
            this.AlbumCameraManager.CallBack_ImageSavedToAlbum += callback_imageSavedToAlbum;
            TextureProcessing textProcessing = new TextureProcessing();
            AlreadyGenerated = textProcessing.LoadTexture(m_BaseDownloadingURL + "AlreadyGenerated.png");
        }

        private void OnCreate(GameObject obj)
        {
            goModelListPanel = obj;
            tf = obj.transform;
            listener = tf.GetComponent<ListenerBehaviour>();
            Debug.Log("OnCreate--->>" + obj.name);
            listener.AddClick(ModelListPanel.BtnTakePhotos, OnClickCamera);
            listener.AddClick(ModelListPanel.BtnAlbum, OnClickAlbum);
            listener.AddClick(ModelListPanel.BtnClose, OnClickClose);

            string[] items = { "ModelListItem" };
            ResManager.LoadPrefab("ModelList", items, this.InitPanel);
        }

        /// <summary>
        /// DownLoad runs on every path through here: after the last item on success, and directly
        /// when loading fails or there are no entries.
        /// </summary>
        private void InitPanel(UnityEngine.Object[] objs)
        {
            if (objs == null)
            {
                DownLoad();
                return;
            }
            modelListItemObj = objs[0] as GameObject;         
            if (Util.BolListValue<ModelImageList>(modelT2d))
            {
                int count = modelT2d.Count;
                Transform tfParent = ModelListPanel.gridParent;
                for (int i = 0; i < count; i++)
                {
                    if (modelListItemObj != null)
                    {
                        // CreateItem calls its action synchronously, so i still holds the current
                        // index and DownLoad runs once, after the final item; with three entries
                        // it runs when i is 2.
                        CreateItem(modelListItemObj, modelT2d[i], tfParent, obj =>
                        {
                            if (i == count - 1)
                            {
                                DownLoad();
                            }
                        });
                    }
                }
            }
            else
            {
                DownLoad();
            }
        }

        /// <summary>
        /// Re-fires the download-finish event when Util.BolListValue accepts NetManager's download
        /// list, so downloads finished while the panel was closed are handled once items exist.
        /// </summary>
        private void DownLoad()
        {
            if (Util.BolListValue<string>(NetManager.GetDownLoadEvent()))
            {
                AppFacade.Instance.SendEventCommand(new UEvent("EventUpLoadPicturesDownLoadFinish"));
            }
        }

        private void CreateItem(GameObject obj, ModelImageList t2d, Transform parent, Action<GameObject> action)
        {
            // The model texture's name is its folder name, so for a folder "modelA" the item is
            // "modelA_Item", which OnItemClick maps back to the folder.
            string CharacterImageName = t2d.ModelImage.name.ToString() + "_Item";
            GameObject itemObj = null;
            itemObj = GameObject.Instantiate(obj);
            itemObj.name = CharacterImageName;
            itemObj.transform.SetParent(parent);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;
            GameObject img = Util.Child(itemObj, "CharacterImage");

            img.GetComponent<RawImage>().texture = t2d.CameraImage;
            itemObj.GetComponent<RawImage>().texture = t2d.ModelImage;
            itemObj.GetComponent<Toggle>().group = ModelListPanel.gridParentGroup;
            // Items whose model name appears in DataStruct.CharacterNameList start switched on.
            if (Util.BolListValue<string>(DataStruct.CharacterNameList) && DataStruct.CharacterNameList.Contains(t2d.ModelImage.name.ToString()))
            {
                itemObj.GetComponent<Toggle>().isOn = true;
            }
            listener.AddClick(itemObj, OnItemClick);
            action(itemObj);
        }

        //点击上传按钮
        private void UpLoadPicturesFinish(UEvent uet)
        {

            // Needs the item prefab, a picked photo and no model in progress; otherwise the event
            // is ignored.
            if (modelListItemObj != null && DataStruct.AlubmCameraImage != null && modelCreate)
            {
                modelCreate = false;
                UpLoadPicturesCreateItem(obj =>
                {

                });
            }
        }

        /// <summary>
        /// Adds a placeholder only when none named BeingGenerated exists; otherwise the action gets
        /// the existing one, and with no grid it gets null.
        /// </summary>
        private void UpLoadPicturesCreateItem(Action<GameObject> action)
        {
            GameObject itemObj = null;
            Transform tf = ModelListPanel.gridParent;
            if (tf == null)
            {
                action(itemObj);
                return;
            }
            GameObject GenerateTestAnimObj = Util.Child(tf, BeingGenerated);
            if (GenerateTestAnimObj == null)
            {
                itemObj = GameObject.Instantiate(modelListItemObj);
                // A timestamp down to the millisecond names the placeholder, and BeingGenerated
                // keeps that name so later steps can find it.
                itemObj.name = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                BeingGenerated = itemObj.name;
                itemObj.transform.SetParent(tf);
                itemObj.transform.localScale = Vector3.one;
                itemObj.transform.localPosition = Vector3.zero;
                GameObject img = Util.Child(itemObj, "CharacterImage");
                img.GetComponent<RawImage>().texture = DataStruct.AlubmCameraImage;
                listener.AddClick(itemObj, OnItemClick);
                // The spinning icon is a child of the placeholder and is kept in goGifTexture so
                // the finish handler can remove it.
                GameObject goGifPrefab = (GameObject)Resources.Load("RotateWait/RotateIcon", typeof(GameObject));
                if (goGifPrefab != null)
                {
                    goGifTexture = GameObject.Instantiate(goGifPrefab);
                    goGifTexture.transform.SetParent(itemObj.transform);
                    goGifTexture.transform.localScale = Vector3.one;
                    goGifTexture.transform.localPosition = Vector3.zero;
                }
         
                action(itemObj);
            }
            else
            {
                action(GenerateTestAnimObj);
            }
        }

        //资源下载成功后调用
        private void UpLoadPicturesDownLoadFinish(UEvent uet)
        {
            Debug.Log("UpLoadPicturesDownLoadFinishUpLoadPicturesDownLoadFinishUpLoadPicturesDownLoadFinish");
            // Returns without changes unless a photo, the AlreadyGenerated image and at least one
            // queued download are all present.
            if (DataStruct.AlubmCameraImage == null || AlreadyGenerated == null || !Util.BolListValue<string>(NetManager.GetDownLoadEvent()))
            {
                return;
            }
            // Only the first queued download is handled per event; an empty entry stops
            // processing.
            string downLoadEvent = NetManager.GetDownLoadEvent()[0].ToString();
            if (downLoadEvent == string.Empty)
            {
                return;
            }
            // Ensures a placeholder exists, either the one made on upload or a new one, before the
            // files are written.
            UpLoadPicturesCreateItem(obj =>
            {

            });
            // Entries are expected as "folder,gender", for example "modelA,f" gives folder
            // "modelA" and gender "f".
            string[] strarr = downLoadEvent.Split(',');
            string modelFileName = strarr[0].ToString();                            //模型文件夹名称
            string gender = strarr[1].ToString();
            string filePath = m_BaseDownloadingURL + modelFileName; 
            // Until skinImg.jpg exists the entry stays queued and the placeholder keeps spinning;
            // a later event retries it.
            if (Util.FileIsExistence(filePath + "/skinImg.jpg"))
            {
                NetManager.RemoveDownLoadEvent(downLoadEvent);
                // The folder then holds modelA.png, the photo as a timestamp-named .jpg and, after
                // the callback, modelA.txt, which are the files GetRelativeTextureFile and
                // OnItemClick read.
                Util.SavePngTexturet(AlreadyGenerated, filePath + "/" + modelFileName + ".png");
                string imageName = System.DateTime.Now.ToString("yyyyMMddHHmmssfff");
                Util.SaveJpgTexturet(DataStruct.AlubmCameraImage, filePath + "/" + imageName + ".jpg");
                FileStreamRead fsd = new FileStreamRead();
                // The line has the same "camera,folder" form that GetRelativeTextureFile parses on
                // the next load.
                fsd.CreateFile(m_BaseDownloadingURL + "FacePack.txt", imageName + "," + modelFileName);
                Transform tf = ModelListPanel.gridParent;

                if (tf != null)
                {
                    GameObject obj = Util.Child(tf, BeingGenerated);
                    if (obj != null)
                    {
                        // The placeholder joins the toggle group only now and takes the
                        // "folder_Item" name, so clicks map it to the new folder.
                        obj.GetComponent<Toggle>().group = ModelListPanel.gridParentGroup;
                        obj.GetComponent<RawImage>().texture = null;
                        obj.GetComponent<RawImage>().texture = AlreadyGenerated;
                        obj.name = modelFileName + "_Item";
                    }

                }

                GameObject.Destroy(goGifTexture);
                // The model counts as finished only inside this callback, after its info file is
                // written, so no new placeholder starts before that point.
                CharacterJson.Instance.DefaultJson(modelFileName, gender, (str) =>
                {
                    string fileMetaDataPath = filePath + "/" + modelFileName + ".txt";
                    fsd.WriteTxtInfo(str, fileMetaDataPath);
                    BeingGenerated = "_Item";
                    modelCreate = true;
                });
            }
        }

        /// <summary>
        /// Removes the pending placeholder if one is found.
        /// </summary>
        private void UpLoadPicturesFail(UEvent Uet)
        {
            Transform tf = ModelListPanel.gridParent;
            GameObject GenerateTestAnimObj = Util.Child(tf, BeingGenerated);
            if (GenerateTestAnimObj)
            {
                GameObject.Destroy(GenerateTestAnimObj);
                return;
            }
        }       

        /// <summary>
        /// Each nonempty line must hold "camera,folder"; for "img1,modelA" it loads modelA/img1.jpg
        /// and modelA/modelA.png. Lines whose images both fail to load are skipped.
        /// </summary>
        private void GetRelativeTextureFile()
        {
            string metadataFileName = m_BaseDownloadingURL + "FacePack.txt";
            if (Util.FileIsExistence(metadataFileName))
            {
                // Rebuilt from file each Execute; lines whose camera or model image fails to load
                // are skipped.
                modelT2d.Clear();
                using (StreamReader sr = new StreamReader(metadataFileName))
                {
                    string line;
                    string cameraImageName = string.Empty;
                    string modelImageName = string.Empty;
                    Texture2D textureCameraImage = null;
                    Texture2D textureModelImage = null;
                    TextureProcessing textProcessing = new TextureProcessing();
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line != string.Empty)
                        {
                            string[] strarr = line.Split(',');
                            cameraImageName = strarr[0].ToString();
                            modelImageName = strarr[1].ToString();
                            Debug.Log("====>m_BaseDownloadingURL=" + m_BaseDownloadingURL);
                            Debug.Log("====>cameraImageName=" + cameraImageName);
                            Debug.Log("====>modelImageName=" + modelImageName);
                            Debug.Log("====>JPG PATH =" + m_BaseDownloadingURL + modelImageName + "/" + cameraImageName + ".jpg");
                            Debug.Log("====>PNG PATH =" + m_BaseDownloadingURL + modelImageName + "/" + modelImageName + ".png");
                            textureCameraImage = textProcessing.LoadTexture(m_BaseDownloadingURL + modelImageName + "/" + cameraImageName + ".jpg");
                            textureModelImage = textProcessing.LoadTexture(m_BaseDownloadingURL + modelImageName + "/" + modelImageName + ".png");
                            if (textureCameraImage != null && textureModelImage != null)
                            {
                                ModelImageList modelImageList = new ModelImageList();
                                // Texture names carry the file names so CreateItem can build item
                                // names and match CharacterNameList.
                                textureCameraImage.name = cameraImageName.ToString();
                                textureModelImage.name = modelImageName.ToString();
                                modelImageList.CameraImage = textureCameraImage;
                                modelImageList.ModelImage = textureModelImage;
                                modelT2d.Add(modelImageList);
                            }
                        }
                    }
                    sr.Close();
                }
            }
        }

        //Item被点击后调用
        private void OnItemClick(GameObject go)
        {
            // Strips "_Item" to get the folder, for example "modelA_Item" gives "modelA" and the
            // path modelA/modelA.txt.
            string modelFileName = go.name.ToString().Replace("_Item", string.Empty).Trim().ToString();
            string filePath = m_BaseDownloadingURL + modelFileName;
            string infoPath = filePath + "/" + modelFileName + ".txt";
            if (Util.FileIsExistence(infoPath))
            {
                // The character starts only when the click leaves the toggle on, sending the
                // folder name and the file's JSON text.
                if (go.GetComponent<Toggle>().isOn == true)
                {
                    string jsonData = Util.GetFileText(infoPath);
                    AppFacade.Instance.SendEventCommand(new UEvent("EventStartUpCharacter", new string[] { modelFileName, jsonData }));
                }
            }
            else
            {
                // Items without an info file, such as a pending placeholder, are switched back
                // off.
                go.GetComponent<Toggle>().isOn = false;
                Util.Log("ModelListPanelCtrl=======》OnItemClick==path not Existence >err path=" + infoPath);
            }
        }

        private void OnClickCamera(GameObject go)
        {
            NetManager.AppInit();
            Debug.Log("OnClick---->>>" + go.name);
            // Clearing the photo makes the upload and download-finish handlers ignore events until
            // a new image is picked.
            DataStruct.AlubmCameraImage = null;           
        }

        private void OnClickAlbum(GameObject obj)
        {
            NetManager.AppInit();
            Debug.Log("OnClick---->>>" + goModelListPanel.name);
            DataStruct.AlubmCameraImage = null;           
        }

        private void OnClickPhotos(GameObject go)
        {
            Debug.Log("OnClick---->>>" + go.name);
            SendToPlatform.iosOpenPhotoLibrary(true);
        }

        private void OnClickSaveToAlbum(GameObject go)
        {
        }
        private void ModelListPanelClickClose(UEvent uet)
        {
            Debug.Log("ModelListPanelClickClose---->>>");
            if (goModelListPanel != null)
            {
                Debug.Log("ModelListPanelClickClose---->>>" + goModelListPanel.name);
                GameObject.Destroy(goModelListPanel);
            }
        }

        private void OnClickClose(GameObject obj)
        {
            Debug.Log("OnClickClose---->>>1");
            AppFacade.Instance.SendEventCommand(new UEvent("EventModelListPanelListClose"));
        }

        void callback_PickImage_With_Base64(string base64)
        {
            // A photo that fails to decode leaves AlubmCameraImage null and sends nothing.
            DataStruct.AlubmCameraImage = global::AlbumCameraManager.Base64StringToTexture2D(base64);
            if (DataStruct.AlubmCameraImage == null)
            {
                return;
            }
            AppFacade.Instance.SendMessageCommand("DispatchUpPhoto");
        }

        void callback_imageSavedToAlbum(string msg)
        {

        }

        void OnDestroy()
        {
            Debug.Log("OnDestroy---->>>");
            // Undoes the subscriptions made in Init, then destroys the panel and the item grid.
            this.AlbumCameraManager.CallBack_PickImage_With_Base64 -= callback_PickImage_With_Base64;
            this.AlbumCameraManager.CallBack_ImageSavedToAlbum -= callback_imageSavedToAlbum;
            GameObject.Destroy(goModelListPanel);
            if (ModelListPanel.gridParent != null)
            {
                GameObject.Destroy(ModelListPanel.gridParent.gameObject);
            }
        }
    }
}
