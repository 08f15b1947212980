/****
 * Description:用于图片处理的类（作用于Texture2D）
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using UnityEngine.UI;

namespace ObbeLio
{
    public class TextureProcessing
    {
        public TextureProcessing()
        {

        }

        /// <summary>
        /// Decodes an image file into a new Texture2D. The bytes come from FileStreamRead, and
        /// Close runs only when reading and decoding complete without an exception.
        /// </summary>
        public Texture2D LoadTexture(string path)
        {
           
            Texture2D s = null;
            try
            {
                if (Util.FileIsExistence(path))
                {
                    FileStreamRead fileStreamReadImage = new FileStreamRead();
                    // LoadImage replaces the 1x1 size with the decoded image's own width and
                    // height.
                    s = new Texture2D(1, 1);
                    byte[] bytes = null;
                    bytes = fileStreamReadImage.GetByteFromPath(path);
                    // LoadImage returns false when the bytes cannot be decoded as an image. The
                    // method then returns null.
                    if (!s.LoadImage(bytes))
                    {
                        s = null;
                    }
                    else
                    {
                        s.name = string.Empty;
                    }
                    fileStreamReadImage.Close();
                }
                else
                {
                    Util.Log("log.LoadTexture " + path + " is not null");
                }
               
            }
            catch(System.Exception e)
            {
                Util.LogError("log.LoadTexture err " + e);
            }
            // This is null when the file is missing, reading throws or the data is no image.
            return s;
        }


        /// <summary>
        /// Runs as a coroutine, so it only does its work when started with StartCoroutine. Any old
        /// file is deleted first, so the existence check at the end reports on this capture alone.
        /// </summary>
        public IEnumerator ClothCaptureScreenshot(string filePath, Rect rect)
        {
            if (!string.IsNullOrEmpty(filePath))
            {

                if (Util.FileIsExistence(filePath))
                { File.Delete(filePath ); }
                // ReadPixels copies from the current render target, so it waits until the frame
                // has finished rendering.
                yield return new WaitForEndOfFrame();
                // The casts truncate, so a 800.6 by 600.9 rect gives an 800 by 600 texture. RGB24
                // has no alpha channel.
                Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
                screenShot.ReadPixels(rect, 0, 0);
                screenShot.Apply();
                Util.SavePngTexturet(screenShot, filePath);
                // The texture is destroyed once it has been saved, so each capture frees its
                // memory.
                UnityEngine.Object.Destroy(screenShot);
                FileInfo fileInfo = new FileInfo(filePath);
                if (!fileInfo.Exists)
                { Debug.Log("log.图片不存在=========>filePath=" + filePath); }
                else
                { Debug.Log("log.截屏了一张图片=========>filePath=" + filePath); }
            }

        }



    }
}
