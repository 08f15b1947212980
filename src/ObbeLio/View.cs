using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Base of the app's components that use the managers.
    /// </summary>
    public class View : MonoBehaviour
    {
        protected AnimatorManager AnimManager
        {
            get { return AppFacade.Instance.GetManager<AnimatorManager>("AnimatorManager"); }
        }
    }
}
