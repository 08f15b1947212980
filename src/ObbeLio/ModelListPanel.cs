/*
 * Binds the ModelListPanel singleton to a UI GameObject that arrives through an event. AwakeUp
 * registers handler for "EventModelListPanel". When that event fires, handler takes the GameObject
 * from the event parameters and stores it and its transform. InitPanel then finds the buttons and
 * grid by child path and publishes them in static fields. AwakeUp has to be called for any of this
 * to happen.
 */
using UnityEngine;


namespace ObbeLio
{
    public class ModelListPanel
    {
        private static ModelListPanel _instance;
        private Transform transform;
        public static GameObject obj;

        public static UnityEngine.GameObject BtnTakePhotos;
        public static UnityEngine.GameObject BtnAlbum;
        public static UnityEngine.GameObject BtnClose;
        public static UnityEngine.Transform gridParent;
        public static UnityEngine.UI.ToggleGroup gridParentGroup;


        public ModelListPanel()
        {

        }

        public static ModelListPanel Instance
        {
            get
            {
                // Created on first access; later reads return the same object.
                if (_instance == null)
                {
                    _instance = new ModelListPanel();
                }
                return _instance;
            }
        }

        public void AwakeUp()
        {

            AppFacade.Instance.RegisterEventCommand("EventModelListPanel", handler);
        }
        private void handler(UEvent evn)
        {
            // If eventParams is not a GameObject, the cast gives null and the next line throws.
            obj = evn.eventParams as GameObject;
            transform = obj.transform;
            InitPanel();
            Debug.Log("LuaPromptPanel handler--->>" + evn.eventParams);
        }
        private void InitPanel()
        {

            // FindChild resolves a path relative to the stored transform; a missing child gives
            // null, so .gameObject throws.
            BtnTakePhotos = transform.FindChild("btnTakePhoto").gameObject;
            BtnAlbum = transform.FindChild("btnAlbum").gameObject;
            BtnClose = transform.FindChild("btnClose").gameObject;
            gridParent = transform.FindChild("ScrollView/Grid");
            // GetComponent yields null if Grid carries no ToggleGroup.
            gridParentGroup = gridParent.GetComponent<UnityEngine.UI.ToggleGroup>();


        }
        private void OnDestroy()
        {
            Debug.Log("OnDestroy---->>>");
        }
    }

}
