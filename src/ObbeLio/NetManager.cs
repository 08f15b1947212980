using System.Collections.Generic;

namespace ObbeLio
{
    /// <summary>
    /// The photo request and the list of models still being generated. Each entry is
    /// "modelFolder,gender", e.g. "abc,f".
    /// </summary>
    public class NetManager
    {
        private List<string> downLoadEventList = new List<string>();

        /// <summary>
        /// Starts a photo request. The photo itself comes back from the device through
        /// AlbumCameraManager.CallBack_PickImage_With_Base64.
        /// </summary>
        public void AppInit()
        {
            Util.Log("NetManager.AppInit");
        }

        public List<string> GetDownLoadEvent()
        {
            return downLoadEventList;
        }

        public void RemoveDownLoadEvent(string entry)
        {
            downLoadEventList.Remove(entry);
        }
    }
}
