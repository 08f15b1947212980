using System;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Creates the UI panels from their bundles.
    /// </summary>
    public class PanelManager
    {
        /// <summary>
        /// The active UI root of that name, or null.
        /// </summary>
        public Transform Parent(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go == null)
            {
                return null;
            }
            return go.transform;
        }

        /// <summary>
        /// Instantiates prefab name from bundle name as name + "Panel" under parent, with a
        /// ListenerBehaviour on its root, sends "Event" + name + "Panel" with the panel so its
        /// view fills in, then calls action with it. A missing prefab is logged and nothing is
        /// called.
        /// </summary>
        public void CreatePanel(string name, Transform parent, Action<GameObject> action)
        {
            ResourceManager resManager = AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
            resManager.LoadPrefab(name, new string[] { name }, delegate (UnityEngine.Object[] objs)
            {
                GameObject prefab = objs[0] as GameObject;
                if (prefab == null)
                {
                    Util.LogError("PanelManager: no panel " + name);
                    return;
                }
                GameObject panel = UnityEngine.Object.Instantiate(prefab);
                panel.name = name + "Panel";
                panel.transform.SetParent(parent);
                panel.transform.localScale = Vector3.one;
                panel.transform.localPosition = Vector3.zero;
                if (panel.GetComponent<ListenerBehaviour>() == null)
                {
                    panel.AddComponent<ListenerBehaviour>();
                }
                AppFacade.Instance.SendEventCommand(new UEvent("Event" + name + "Panel", panel));
                if (action != null)
                {
                    action(panel);
                }
            });
        }
    }
}
