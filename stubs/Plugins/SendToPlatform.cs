// Stand-in for the iOS photo library plugin (there is no iOS side here): the request is only logged.
using UnityEngine;

public static class SendToPlatform
{
    public static void iosOpenPhotoLibrary(bool allowsEditing)
    {
        Debug.Log("iosOpenPhotoLibrary(" + allowsEditing + ")");
    }
}
