/*
 * Creates the "BackImage" panel under the transform PanelManager returns for "GuiCamera", keeps
 * the created object, and reports this controller's part of "InitEventList" to GameController as
 * finished; OnDestroy passes that kept object to Destroy.
 */
using UnityEngine;
using UnityEngine.UI;
namespace ObbeLio
{
    /// <summary>
    /// 背景
    /// </summary>
    public class BackImagePanelCtrl : ControllerCommand
    {
        private GameObject gameobject;
        public override void Execute(IMessage message)
        {
            
            Transform uiRoot = PanelManager.Parent("GuiCamera");
            PanelManager.CreatePanel("BackImage", uiRoot, OnCreate);
        }

        private void OnCreate(GameObject go)
        {
            gameobject = go;
            GameController.Instance.EventIsOver("InitEventList", typeof(BackImagePanelCtrl));
        }
        private void OnDestroy()
        {
            Debug.Log("OnDestroy---->>>");
            Destroy(gameobject);
        }
    }
}
