/*
 * Holds the overlays placed on the mask canvas: a cloth-change mask, wait icons keyed by their
 * parent's name, and one rotating wait icon. Execute only reports to GameController that the
 * "InitEventList" step is over for this type. Each open handler destroys the instance it last
 * created before it instantiates a new one. As a result, at most one mask, one rotate icon and one
 * wait icon per name are alive at a time. The close handlers destroy what the matching open
 * handler stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace ObbeLio
{
    public class MaskCanvasPanelCtrl : ControllerCommand
    {

        /// <summary>
        /// Prefab that MaskClothPanel keeps from the first loaded object; OpenClothMask clones it.
        /// </summary>
        GameObject goMaskChangeClothPrefab;
        GameObject goMaskChangeCloth;

        /// <summary>
        /// Canvas that parents the mask and the rotate icon; OpenRotateIcon does nothing while it
        /// is null.
        /// </summary>
        GameObject goMaskCanvasParent;

        GameObject goMessageBoxPrefab;
        GameObject goMessageBox;

        GameObject goRotateIcon;

        /// <summary>
        /// Static and keyed by the parent's name, so wait icons can be closed by name from any
        /// sender; a second icon under the same name replaces the first.
        /// </summary>
        public static Dictionary<string, GameObject> waitIconDic = new Dictionary<string, GameObject>();

        public override void Execute(IMessage message)
        {
            Debug.Log("MaskCanvasPanel.Awake--->>");
            // Passes the field, not a created panel, because OnCreate only signals completion and
            // ignores its argument.
            OnCreate(goMaskCanvasParent);
        }

        private void handlerCloseLoadStartPanel(UEvent evn)
        {
            // Removes only its own subscription and does nothing else.
            AppFacade.Instance.RemoveEventCommand("EventDelMaskCanvasCustom", handlerCloseLoadStartPanel);
        }

        private void OnCreate(GameObject obj)
        {
            GameController.Instance.EventIsOver("InitEventList", typeof(MaskCanvasPanelCtrl));
        }

        void MaskClothPanel(UnityEngine.Object[] objs)
        {
            // A null load result leaves the earlier prefab in place.
            if (objs == null)
            {
                return;
            }
            goMaskChangeClothPrefab = objs[0] as GameObject;
        }

        void OpenClothMask(UEvent evn)
        {
            Debug.Log("实例化了挡板");
            // Needs goMaskChangeClothPrefab set by MaskClothPanel first; otherwise Instantiate
            // gets null. A mask still open is replaced, not left behind.
            GameObject.Destroy(goMaskChangeCloth);
            goMaskChangeCloth = GameObject.Instantiate(goMaskChangeClothPrefab);
            goMaskChangeCloth.name = goMaskChangeClothPrefab.name;

            RectTransform rtMaskChange = goMaskChangeCloth.GetComponent<RectTransform>();

            goMaskChangeCloth.transform.SetParent(goMaskCanvasParent.transform);

            // Zero localPosition and sizeDelta with unit scale make the mask match its parent's
            // rect, assuming the prefab's anchors stretch.
            rtMaskChange.localPosition = Vector3.zero;
            rtMaskChange.sizeDelta = Vector2.zero;
            rtMaskChange.localScale = Vector3.one;
        }

        void CloseClothMask(UEvent evn)
        {
            Debug.Log("执行了换装遮挡取消");
            GameObject.Destroy(goMaskChangeCloth);
        }
      
        void OpenWaitIcon(UEvent evn)
        {
            Debug.Log("执行添加遮罩的方法");
            // The prefab arrives through a callback, so the event's parameter is read inside it,
            // when the load completes.
            ResManager.LoadPrefab("ModelList", new string[] { "WaitIconPanel" },
                (UnityEngine.Object[] objs) =>
                {
                    if (objs == null)
                    {
                        return;
                    }
                    GameObject goWaitIconPrefab = objs[0] as GameObject;
                    // The event parameter must be the GameObject that will hold the icon; any
                    // other type makes this null and no icon is made.
                    GameObject goWaitParent = evn.eventParams as GameObject;

                    if (goWaitParent != null && goWaitIconPrefab != null)
                    {
                        GameObject goClone = GameObject.Instantiate(goWaitIconPrefab);
                        // Naming the clone after its parent gives CloseWaitIcon a key to find it
                        // by, for example a parent named "Grid" gives the key "Grid".
                        goClone.name = goWaitParent.name;
                        goClone.transform.SetParent(goWaitParent.transform);
                        goClone.transform.localScale = Vector3.one;
                        goClone.transform.localPosition = Vector3.zero;
                        // A clone already stored under this name is destroyed before the new one
                        // takes its key.
                        if (waitIconDic.ContainsKey(goClone.name))
                        {
                            GameObject.Destroy(waitIconDic[goClone.name]);
                        }
                        waitIconDic[goClone.name] = goClone;
                    }
                });
        }

        void OpenRotateIcon(UEvent evn)
        {
            // Loaded from Resources on each open; goRotateIcon holds only the last clone, so a
            // second open before a close destroys the first one.
            GameObject goRotateIconSource = (GameObject)Resources.Load("RotateWait/RotateIcon", typeof(GameObject));
            if (goRotateIconSource != null && goMaskCanvasParent != null)
            {
                GameObject.Destroy(goRotateIcon);
                goRotateIcon = GameObject.Instantiate(goRotateIconSource);
                goRotateIcon.SetActive(true);
                goRotateIcon.transform.SetParent(goMaskCanvasParent.transform);
                goRotateIcon.transform.localPosition = Vector3.zero;
                goRotateIcon.transform.localScale = Vector3.one;
                // Fixed size in canvas units, independent of the parent's rect.
                goRotateIcon.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 1136);
            }
        }

        void CloseRotateIcon(UEvent evn)
        {
            // Destroy on an already destroyed or null icon does nothing, so repeated closes are
            // harmless.
            GameObject.Destroy(goRotateIcon);
        }

        void CloseWaitIcon(UEvent evn)
        {
            // Expects the parent's name as the event parameter, the same key OpenWaitIcon stored;
            // a null parameter throws here.
            string getCloseValue = evn.eventParams.ToString();
            if (waitIconDic.ContainsKey(getCloseValue))
            {
                GameObject.Destroy(waitIconDic[getCloseValue]);
                // Removing the entry lets a later open under the same name start without an old
                // clone to destroy.
                waitIconDic.Remove(getCloseValue);
            }
        }
    }
}
