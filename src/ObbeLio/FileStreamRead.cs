using System.IO;

namespace ObbeLio
{
    /// <summary>
    /// File access for the avatar code. FileBinaryReader keeps its stream open until Close.
    /// </summary>
    public class FileStreamRead
    {
        private FileStream stream;

        public BinaryReader FileBinaryReader(string path)
        {
            Close();
            stream = new FileStream(path, FileMode.Open, FileAccess.Read);
            return new BinaryReader(stream);
        }

        public void Close()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }

        public byte[] GetByteFromPath(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Appends one line, creating the file when it is missing.
        /// </summary>
        public void CreateFile(string path, string line)
        {
            File.AppendAllText(path, line + "\n");
        }

        /// <summary>
        /// Writes the whole file, replacing what was there.
        /// </summary>
        public void WriteTxtInfo(string text, string path)
        {
            File.WriteAllText(path, text);
        }
    }
}
