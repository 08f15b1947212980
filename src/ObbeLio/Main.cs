using UnityEngine;

namespace ObbeLio
{
    /// <summary>
    /// Starts the app's framework: registers the managers, resets the data, reads the start-up
    /// settings and then loads the base models.
    /// </summary>
    public class Main : MonoBehaviour
    {
        // Start, not Awake: the base-model load may finish at once and report to
        // GameManagerEx.instance, which is set in its Awake.
        void Start()
        {
            AlbumCameraManager albumCameraManager = gameObject.AddComponent<AlbumCameraManager>();
            AppFacade.Instance.AddManager("CharacterManager", new CharacterManager());
            AppFacade.Instance.AddManager("AnimatorManager", new AnimatorManager(this));
            AppFacade.Instance.AddManager("ResourceManager", new ResourceManager());
            AppFacade.Instance.AddManager("PanelManager", new PanelManager());
            AppFacade.Instance.AddManager("NetManager", new NetManager());
            AppFacade.Instance.AddManager("AlbumCameraManager", albumCameraManager);

            new InitializationStruct();
            InitializeJson.Instance.InitializationInfoJson(delegate (InitializeRoot root)
            {
                GameController.Instance.OnInitOK();
            });
        }

        public void UpdateEx()
        {
        }
    }
}
