using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Sits on a panel's root and holds the click handlers of the panel's controls.
    /// </summary>
    public class ListenerBehaviour : MonoBehaviour
    {
        private Dictionary<GameObject, Action<GameObject>> clickDic = new Dictionary<GameObject, Action<GameObject>>();

        /// <summary>
        /// A click on go calls action(go). A null go is ignored.
        /// </summary>
        public void AddClick(GameObject go, Action<GameObject> action)
        {
            if (go == null)
            {
                return;
            }
            Action<GameObject> current;
            if (clickDic.TryGetValue(go, out current))
            {
                clickDic[go] = current + action;
            }
            else
            {
                clickDic.Add(go, action);
            }
        }

        /// <summary>
        /// A click on go: calls the handlers added for it.
        /// </summary>
        public void Click(GameObject go)
        {
            Action<GameObject> action;
            if (go != null && clickDic.TryGetValue(go, out action))
            {
                action(go);
            }
        }
    }
}
