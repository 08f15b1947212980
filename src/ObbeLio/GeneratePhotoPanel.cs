/*
 * Fills a photo-generation panel when the "EventGeneratePhotoPanel" event fires. AwakeUp must run
 * first to register the handler. The handler takes the panel GameObject from the event and keeps
 * its transform. InitPanel then finds child widgets by name, shows DataStruct.AlubmCameraImage,
 * and sets two texts and a gender toggle from a comma-separated message. Widget references are
 * static, so each new panel overwrites the last one's.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ObbeLio
{
    public class GeneratePhotoPanel
    {
        /// <summary>
        /// Set lazily by Instance on first read and returned on every later read.
        /// </summary>
        static GeneratePhotoPanel _instance;
        private Transform transform;
        public static GameObject obj;
        public static GameObject BtnGenerate;
        public static GameObject BtnReturn;
        public static GameObject BtnClose;
        public static Toggle btnGenDerF;
        public static Toggle btnGenDerM;
        public static RawImage ImageCanVas;
        public static Text TxtMessage1;
        public static Text TxtMessage2;
        static Dictionary<string, int> ew;

        public GeneratePhotoPanel() { }
        public static GeneratePhotoPanel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GeneratePhotoPanel();
                }

                return _instance;
            }
        }

        public void AwakeUp()       //  添加分发事件
        {
            // The panel is only filled when this event is dispatched with the panel GameObject as
            // its parameter.
            AppFacade.Instance.RegisterEventCommand("EventGeneratePhotoPanel", handler);
        }


        /// <summary>
        /// 获取面板对象并初始化
        /// </summary>
        private void handler(UEvent evn)
        {
            // The `as` cast gives null when the event parameter is not a GameObject, and the next
            // line would then throw.
            obj = evn.eventParams as GameObject;
            transform = obj.transform;
            InitPanel();
        }

        private void InitPanel()
        {
            // Expects at least three comma-separated parts: gender, first text, second text. For
            // example, "f,Hi,There" turns on the female toggle and shows "Hi" and "There"; fewer
            // parts make msg[1] or msg[2] throw.
            string[] msg = GeneratePhotoPanelCtrl.getMessage.ToString().Split(',');
            TxtMessage1 = transform.FindChild("txtMessage1").GetComponent<Text>();
            TxtMessage2 = transform.FindChild("txtMessage2").GetComponent<Text>();
            ImageCanVas = transform.FindChild("imageBG2").gameObject.GetComponent<RawImage>();
            BtnGenerate = transform.FindChild("btnGenerate").gameObject;
            BtnReturn = transform.FindChild("btnReturn").gameObject;
            BtnClose = transform.FindChild("btnClose").gameObject;
            btnGenDerF = transform.FindChild("btnGenderF").gameObject.GetComponent<Toggle>();
            btnGenDerM = transform.FindChild("btnGenderM").gameObject.GetComponent<Toggle>();

            ImageCanVas.texture = DataStruct.AlubmCameraImage;
            TxtMessage1.text = msg[1].ToString();
            TxtMessage2.text = msg[2].ToString();
            string gender = msg[0].ToString();
            // Any value other than "f" or "m" leaves both toggles as they were.
            switch (gender)
            {
                case "f":
                    btnGenDerF.isOn = true;
                    break;
                case "m":
                    btnGenDerM.isOn = true;
                    break;
            }
        }

    }
}
