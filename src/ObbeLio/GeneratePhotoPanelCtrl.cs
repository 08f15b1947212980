/*
 * Opens the "GeneratePhoto" panel under "ButtonCanvas" and wires its three buttons to app events.
 * Execute first closes the rotate icon, stores the message body in the static getMessage,
 * subscribes to "DispatchDestoryObj" and asks PanelManager to build the panel, which calls
 * OnCreate with the new object. The generate button shows the rotate icon and submits a model
 * request tagged "f" or "m". Return destroys the panel directly, while close broadcasts
 * "DispatchDestoryObj" so every subscriber closes. Each Execute adds one subscription, and
 * DestroyCurrObj is where that subscription is removed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObbeLio
{
    public class GeneratePhotoPanelCtrl : ControllerCommand
    {
        private GameObject go;
        private Transform tf;

        private ListenerBehaviour listener;
        public static string getMessage = string.Empty;

        public override void Execute(IMessage message)
        {
            // Hides any rotate icon left by a previous step before this panel appears.
            AppFacade.Instance.SendEventCommand(new UEvent("EventCloseRotateIconCustom"));
            getMessage = string.Empty;
            getMessage = message.Body.ToString();
            Debug.Log("ModelListPanelCtrl.Awake---11111>>" + message.Body.ToString());
            Debug.Log("ModelListPanelCtrl.Awake--->>");
			// Subscribed before the panel is created, so a broadcast arriving during creation
			// still reaches this instance.
			AppFacade.Instance.RegisterEventCommand("DispatchDestoryObj", handlerDestroyObj);
            var parent = PanelManager.Parent("ButtonCanvas");
            PanelManager.CreatePanel("GeneratePhoto", parent, this.OnCreate);
        }

        private void OnCreate(GameObject obj)
        {
            go = obj;
            tf = obj.transform;

            listener = tf.GetComponent<ListenerBehaviour>();
            Debug.Log("OnCreate--->>" + obj.name);
            // BtnGenerate, BtnReturn and BtnClose are static members of GeneratePhotoPanel, so
            // they must be assigned before this callback runs.
            listener.AddClick(GeneratePhotoPanel.BtnGenerate, OnClickMakeSure);
            listener.AddClick(GeneratePhotoPanel.BtnReturn, OnClickReturn);
            listener.AddClick(GeneratePhotoPanel.BtnClose, OnClickClose);
        }

        private void OnClickMakeSure(GameObject go)
        {
            AppFacade.Instance.SendEventCommand(new UEvent("EventOpenRotateIconCustom"));
            Debug.Log("OnClick---->>>" + go.name);
            // The request carries "f" when btnGenDerF is on and "m" in every other case, including
            // when no toggle is on.
            if (GeneratePhotoPanel.btnGenDerF.isOn == true)
            {
                AppFacade.Instance.SendEventCommand(new UEvent("EventSubmitRequsetModel", "f"));
            }
            else
            {
                AppFacade.Instance.SendEventCommand(new UEvent("EventSubmitRequsetModel", "m"));
            }

        }

        private void OnClickReturn(GameObject go)
        {
            DestroyCurrObj();
        }

        private void OnClickClose(GameObject go)
        {
            // Broadcasts instead of destroying directly, so every listener on "DispatchDestoryObj"
            // closes, this panel included via handlerDestroyObj.
            AppFacade.Instance.SendEventCommand(new UEvent("DispatchDestoryObj"));

        }

		private void handlerDestroyObj(UEvent evn)
		{
            DestroyCurrObj();
		}

        private void DestroyCurrObj()
        {
            // Unsubscribing before the destroy means later "DispatchDestoryObj" broadcasts no
            // longer call into this destroyed panel.
            AppFacade.Instance.RemoveEventCommand("DispatchDestoryObj", handlerDestroyObj);
            GameObject.Destroy(go);
        }
    }
}
