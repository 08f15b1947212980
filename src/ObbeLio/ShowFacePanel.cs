/*
 * Binds the ShowFacePanel singleton to a UI GameObject sent with the "EventShowFacePanel" event,
 * which AwakeUp registers handler for. handler stores the GameObject and its transform. InitPanel
 * then resolves four tabs with their Text labels, two sliders under skinCare1, and three
 * sub-panels that each have an itemParent with a ToggleGroup. It then hides those sub-panels. The
 * static fields are overwritten each time the event fires, so they point into the most recently
 * received panel.
 */
using UnityEngine;


namespace ObbeLio
{
    public class ShowFacePanel
    {
        private static ShowFacePanel _instance;
        private Transform transform;
        private GameObject obj;

        /// <summary>
        /// Each tabN/texN pair is the TabN child and the Text component at TabN/Text beneath it.
        /// </summary>
        public static UnityEngine.GameObject btnModelList;
        public static UnityEngine.GameObject tab1;
        public static UnityEngine.UI.Text tex1;

        public static UnityEngine.GameObject tab2;
        public static UnityEngine.UI.Text tex2;

        public static UnityEngine.GameObject tab3;
        public static UnityEngine.UI.Text tex3;

        public static UnityEngine.GameObject tab4;
        public static UnityEngine.UI.Text tex4;

        /// <summary>
        /// The item parent for each sub-panel is found at that panel's itemParent child.
        /// </summary>
        public static UnityEngine.GameObject suitItemParent;
        public static UnityEngine.GameObject glassItemParent;
        public static UnityEngine.GameObject hairItemParent;

        /// <summary>
        /// ToggleGroup components read from the matching itemParent objects. Each is null if that
        /// object has none.
        /// </summary>
        public static UnityEngine.UI.ToggleGroup suitItemParentGroup;
        public static UnityEngine.UI.ToggleGroup glassItemParentGroup;
        public static UnityEngine.UI.ToggleGroup hairItemParentGroup;

        public static UnityEngine.GameObject sliderSkinWhite;
        public static UnityEngine.GameObject sliderBuff;

        /// <summary>
        /// The sub-panel roots are kept private; InitPanel uses them only to deactivate them.
        /// </summary>
        private UnityEngine.GameObject suitPanel2;
        private UnityEngine.GameObject glassesPanel3;
        private UnityEngine.GameObject hairPanel4;


        public ShowFacePanel()
        {

        }

        public static ShowFacePanel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ShowFacePanel();
                }
                return _instance;
            }
        }

        public void AwakeUp()
        {
            AppFacade.Instance.RegisterEventCommand("EventShowFacePanel", handler);
        }


        private void handler(UEvent evn)
        {
            // A parameter that is not a GameObject makes obj null, and the transform read then
            // throws.
            obj = evn.eventParams as GameObject;
            transform = obj.transform;
            InitPanel();
            Debug.Log("LuaPromptPanel handler--->>" + evn.eventParams);
        }

        private void InitPanel()
        {
            // Each lookup uses a fixed child path under the received panel. A missing path makes
            // FindChild return null, and the following .gameObject or GetComponent call then
            // throws, stopping the rest of InitPanel.
            btnModelList = transform.FindChild("btnModelList").gameObject;
            tab1 = transform.FindChild("Tab1").gameObject;
            tex1 = transform.FindChild("Tab1/Text").GetComponent<UnityEngine.UI.Text>();
            tab2 = transform.FindChild("Tab2").gameObject;
            tex2 = transform.FindChild("Tab2/Text").GetComponent<UnityEngine.UI.Text>();
            tab3 = transform.FindChild("Tab3").gameObject;
            tex3 = transform.FindChild("Tab3/Text").GetComponent<UnityEngine.UI.Text>();
            tab4 = transform.FindChild("Tab4").gameObject;
            tex4 = transform.FindChild("Tab4/Text").GetComponent<UnityEngine.UI.Text>();
            // Both sliders live under the skinCare1 child, addressed with slash-separated paths.
            sliderSkinWhite = transform.FindChild("skinCare1/sliderSkinWhite").gameObject;
            sliderBuff = transform.FindChild("skinCare1/sliderBuff").gameObject;
            suitPanel2 = transform.FindChild("suitPanel2").gameObject;
            suitItemParent = transform.FindChild("suitPanel2/itemParent").gameObject;
            suitItemParentGroup = suitItemParent.GetComponent<UnityEngine.UI.ToggleGroup>();
            glassesPanel3 = transform.FindChild("glassesPanel3").gameObject;
            glassItemParent = transform.FindChild("glassesPanel3/itemParent").gameObject;
            glassItemParentGroup = glassItemParent.GetComponent<UnityEngine.UI.ToggleGroup>();
            hairPanel4 = transform.FindChild("hairPanel4").gameObject;
            hairItemParent = transform.FindChild("hairPanel4/itemParent").gameObject;
            hairItemParentGroup = hairItemParent.GetComponent<UnityEngine.UI.ToggleGroup>();

            // Hiding runs after every lookup has succeeded. It deactivates the suit, glasses and
            // hair panels and leaves the tabs and sliders as they were.
            suitPanel2.SetActive(false);
            glassesPanel3.SetActive(false);
            hairPanel4.SetActive(false);

        }
        private void OnDestroy()
        {
            Debug.Log("OnDestroy---->>>");
        }
    }

}
