namespace GameP.Controller
{
    /// <summary>
    /// The photo-upload panel's controller. AwakeUp has nothing to set up: no panel of it is made.
    /// </summary>
    public class UpPhotoPanel
    {
        private static UpPhotoPanel _instance;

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
        }
    }
}
