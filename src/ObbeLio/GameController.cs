/*
 * Runs the startup sequence after initialization: wakes the view panels, has GameCtrlManager
 * register commands, sends and then removes the five character dispatch commands, and queues and
 * sends the InitEventList types as multi-event commands. EventIsOver checks each finished type
 * against the named queue and, once the "InitEventList" check returns true, tells the device
 * manager that initialization is complete.
 */
using UnityEngine;
using ObbeLio;
using GameP;
using GameP.Controller;

namespace ObbeLio
{
    public class GameController
    {
        static GameController _instance;

        public static GameController Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameController();
                }
                return GameController._instance;
            }
        }

        public GameController() { } 

        //所有初始化完成
        public void OnInitOK()
        {
            // The panels' handlers must be registered before any panel is created.
            InitViewPanels();

            // This must come before the sends below, because Init registers the dispatch names and
            // event types.
            GameCtrlManager.Instance.Init();  

            AppFacade.Instance.SendMessageCommand("DispatchCharactCreate", null);
            AppFacade.Instance.SendMessageCommand("DispatchCharactSkinHead", null);
            AppFacade.Instance.SendMessageCommand("DispatchCharactAsset", null);
            AppFacade.Instance.SendMessageCommand("DispatchCharactHairGlass", null);
            AppFacade.Instance.SendMessageCommand("DispatchCharactAnim", null);
            // Each command is removed right after its one send, so sending them again would first
            // need Init to run again.
            AppFacade.Instance.RemoveCommand("DispatchCharactCreate");
            AppFacade.Instance.RemoveCommand("DispatchCharactSkinHead");
            AppFacade.Instance.RemoveCommand("DispatchCharactAsset");
            AppFacade.Instance.RemoveCommand("DispatchCharactHairGlass");
            AppFacade.Instance.RemoveCommand("DispatchCharactAnim");

             
            // The queue is filled before the events are sent, so EventIsOver can look finished
            // types up under this name.
            Util.AddQueueType<System.Type>("InitEventList", GameCtrlManager.Instance.InitEventList.ToArray());
            AppFacade.Instance.SendMultiEventCommand(GameCtrlManager.Instance.InitEventList.ToArray());
            AppFacade.Instance.RemoveMultiEventCommand(GameCtrlManager.Instance.InitEventList.ToArray());
             
        }

        void InitViewPanels()
        {
            ShowFacePanel.Instance.AwakeUp();
            ModelListPanel.Instance.AwakeUp();
            UpPhotoPanel.Instance.AwakeUp();
            GeneratePhotoPanel.Instance.AwakeUp();
        }

        //每個事件，預先處理工作是否完成
        public void EventIsOver(string typeName, System.Type commandType)
        {
            bool isOKAll = false; 
            isOKAll = Util.GetQueueType<System.Type>(typeName, commandType);
            if (isOKAll)
            { 
                switch (typeName)
                {
                    // Only this queue name triggers an action; other names pass the check with no
                    // effect.
                    case "InitEventList":
                        GameManagerEx.instance.sendDeviceMsgManager.notifyDeviceInitComplte();
                        break; 
                } 
            }
        }
         
    }
}
