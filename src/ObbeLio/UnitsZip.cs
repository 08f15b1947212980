/*
 * Extracts a zip archive into a directory with SharpZipLib. The path overload checks that the
 * archive exists, opens it and passes the stream to the stream overload; a missing archive is only
 * logged. The stream overload walks the entries in order and turns each name into an absolute path
 * under the target directory. Entries that would land outside that directory are skipped. It then
 * creates parent folders, and copies each file entry's data to disk in 2048-byte chunks.
 */
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;


namespace ObbeLio
{ 
    /// <summary>
    /// Zip解压
    /// </summary>
    public static class UnitsZip
    {

        public static void DecompressToDirectory( string targetPath , string zipFilePath)
        {
            if (File.Exists(zipFilePath))
            {
                var fileStreamIn = File.OpenRead(zipFilePath);
                DecompressToDirectory(fileStreamIn, targetPath);
            }
            else
            {
                Util.Log("Zip不存在: " + zipFilePath);
            }
        }
        //解压到指定目录
        public static void DecompressToDirectory(this Stream source, string targetPath)
        {
           
            targetPath = Path.GetFullPath(targetPath);
            // The trailing separator makes the prefix check exact. With a target of /data/out, the
            // path /data/out2/x does not pass, because the base is /data/out/.
            string basePath = targetPath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? targetPath
                : targetPath + Path.DirectorySeparatorChar;
            // Unzip
            ZipEntry theEntry;
            using (ZipInputStream zipInputStream = new ZipInputStream(source)) {
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    string dname;
                    string name = theEntry.Name;
                    // A directory entry that begins with a backslash has every backslash removed.
                    // For example, \assets\ becomes assets.
                    if (theEntry.IsDirectory && theEntry.Name.StartsWith("\\"))
                    {
                        dname = theEntry.Name.Replace("\\", string.Empty);
                    }
                    else
                    {
                        dname = name;
                    }
                    // GetFullPath resolves any .. segments before the check. An entry named
                    // ../evil.txt therefore resolves outside basePath and is skipped.
                    string filePath = Path.GetFullPath(Path.Combine(targetPath, dname));
                    if (!filePath.StartsWith(basePath, System.StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string directoryPath = Path.GetDirectoryName(filePath);
                    // Parents are created for both files and directory entries. A directory entry
                    // such as assets/ resolves to a path ending in a separator, so its directory
                    // name is the assets folder itself.
                    if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                    {
                        Directory.CreateDirectory(directoryPath);
                    }
                    if (theEntry.IsDirectory)
                    {
                        continue;
                    }
                    byte[] data = new byte[2048];

                    using (FileStream streamWriter = File.Create(filePath))
                    {
                        int size;
                        // Read returns 0 at the end of the current entry, so only this entry's
                        // data is copied. File.Create replaces any existing file.
                        while ((size = zipInputStream.Read(data, 0, data.Length)) > 0)
                        {
                            streamWriter.Write(data, 0, size);
                        }
                    }
                }

           
              }
            
        }






    }



}
