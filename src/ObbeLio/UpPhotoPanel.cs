/*
 * PanelManager.CreatePanel sends this event with the new panel when it builds the panel named
 * UpPhoto. AwakeUp must therefore run before that panel is created, or obj stays null.
 */
using UnityEngine;
using ObbeLio;

namespace GameP.Controller
{
    /// <summary>
    /// Keeps the photo-upload panel when "EventUpPhotoPanel" fires after AwakeUp.
    /// </summary>
    public class UpPhotoPanel
    {
        private static UpPhotoPanel _instance;
        public static GameObject obj;

        public UpPhotoPanel()
        {

        }

        public static UpPhotoPanel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UpPhotoPanel();
                }
                return _instance;
            }
        }

        public void AwakeUp()
        {
            AppFacade.Instance.RegisterEventCommand("EventUpPhotoPanel", handler);
        }

        private void handler(UEvent evn)
        {
            // A parameter that is not a GameObject sets obj to null.
            obj = evn.eventParams as GameObject;
        }
    }
}
