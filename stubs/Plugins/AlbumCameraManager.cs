// Stand-in for the native photo album plugin (there is no album here): the two callbacks the album would
// raise, and the decoding of a base64 picture into a texture.
using System;
using UnityEngine;

public class AlbumCameraManager : MonoBehaviour
{
    public event Action<string> CallBack_PickImage_With_Base64;
    public event Action<string> CallBack_ImageSavedToAlbum;

    public static Texture2D Base64StringToTexture2D(string base64)
    {
        try
        {
            Texture2D tex = new Texture2D(2, 2);
            return tex.LoadImage(Convert.FromBase64String(base64)) ? tex : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
