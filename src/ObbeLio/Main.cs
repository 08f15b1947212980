using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Starts the app's framework: registers the managers, resets the data, reads the start-up
    /// settings and then loads the base models. UpdateEx ticks the timers on the change-equip page.
    /// </summary>
    public class Main : MonoBehaviour
    {
        private TimerManager timerManager;

        // Start, not Awake: the base-model load may finish at once and report to
        // GameManagerEx.instance, which is set in its Awake.
        void Start()
        {
            timerManager = new TimerManager();
            AlbumCameraManager albumCameraManager = gameObject.AddComponent<AlbumCameraManager>();
            AppFacade.Instance.AddManager("CharacterManager", new CharacterManager());
            AppFacade.Instance.AddManager("AnimatorManager", new AnimatorManager(this));
            AppFacade.Instance.AddManager("ResourceManager", new ResourceManager());
            AppFacade.Instance.AddManager("PanelManager", new PanelManager());
            AppFacade.Instance.AddManager("NetManager", new NetManager());
            AppFacade.Instance.AddManager("TimerManager", timerManager);
            AppFacade.Instance.AddManager("AlbumCameraManager", albumCameraManager);

            new InitializationStruct();
            InitializeJson.Instance.InitializationInfoJson(delegate (InitializeRoot root)
            {
                GameController.Instance.OnInitOK();
            });
        }

        public void UpdateEx()
        {
            if (timerManager != null)
            {
                timerManager.OnUpdate();
            }
        }
    }
}
