/*
 * Sets up the commands that GameController.OnInitOK relies on. Init registers the InitEventList
 * types as multi-event commands and maps five character dispatch names to their command classes.
 * InitEventList names the types whose completion marks startup as done.
 */
using UnityEngine;
using System.Collections.Generic;
using ObbeLio;
using GameP;
using GameP.Controller;

namespace ObbeLio
{
    public class GameCtrlManager
    {
        private static GameCtrlManager _instance;
        public static GameCtrlManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameCtrlManager();
                }
                return GameCtrlManager._instance;
            }
        }

        public GameCtrlManager() { }

        /// <summary>
        /// 初始化檢測的類型列表
        /// </summary>
        public List<System.Type> InitEventList
        {
            get
            {
                // A new list is built on every access and holds only BaseModelCtrl, so each
                // ToArray call returns its own one-element array.
                List<System.Type> enventList = new List<System.Type>();
                enventList.Add(typeof(BaseModelCtrl));  //BaseModelCtrl是GameController所用的的某個Command
                return enventList;
            }
        }

        /// <summary>
        /// This must run before any registered name is sent; OnInitOK calls it after waking the
        /// panels.
        /// </summary>
        public void Init()
        { 
            AppFacade.Instance.RegisterMultiEventCommand(this.InitEventList.ToArray()); 
            AppFacade.Instance.RegisterCommand("DispatchCharactCreate", typeof(CharacterCreate));
            AppFacade.Instance.RegisterCommand("DispatchCharactSkinHead", typeof(CharacterSkinHead));
            AppFacade.Instance.RegisterCommand("DispatchCharactAsset", typeof(CharacterAsset));
            AppFacade.Instance.RegisterCommand("DispatchCharactHairGlass", typeof(CharacterHairGlass));
            AppFacade.Instance.RegisterCommand("DispatchCharactAnim", typeof(CharacterAnim));

        }
         
    }
}
