/*
 * Gives every command an empty Execute, shortcuts to the managers and a Destroy helper. Each
 * manager property looks its manager up in AppFacade by name on every read. A property returns
 * null before that name is registered, after AppFacade.UnLoad, or when the stored object has
 * another type. Destroy forwards to UnityEngine.Object.Destroy.
 */
namespace ObbeLio
{
    /// <summary>
    /// Base of the commands. A plain class: AppFacade creates one per send and calls Execute.
    /// The properties give the managers that Main registered.
    /// </summary>
    public class ControllerCommand
    {
        public virtual void Execute(IMessage message)
        {
        }

        protected CharacterManager CharacterManager
        {
            get { return AppFacade.Instance.GetManager<CharacterManager>("CharacterManager"); }
        }

        protected AnimatorManager AnimManager
        {
            get { return AppFacade.Instance.GetManager<AnimatorManager>("AnimatorManager"); }
        }

        protected ResourceManager ResManager
        {
            get { return AppFacade.Instance.GetManager<ResourceManager>("ResourceManager"); }
        }

        protected PanelManager PanelManager
        {
            get { return AppFacade.Instance.GetManager<PanelManager>("PanelManager"); }
        }

        protected NetManager NetManager
        {
            get { return AppFacade.Instance.GetManager<NetManager>("NetManager"); }
        }

        /// <summary>
        /// global:: names the AlbumCameraManager type declared outside any namespace, not one
        /// inside ObbeLio.
        /// </summary>
        protected global::AlbumCameraManager AlbumCameraManager
        {
            get { return AppFacade.Instance.GetManager<global::AlbumCameraManager>("AlbumCameraManager"); }
        }

        protected static void Destroy(UnityEngine.Object obj)
        {
            UnityEngine.Object.Destroy(obj);
        }
    }
}
