using System.IO;

/// <summary>
/// Text files of the film folder.
/// </summary>
public class FileManager
{
	public void checkAndCreateFolder(string path){
		if(!Directory.Exists(path)){
			Directory.CreateDirectory(path);
		}
	}

	/// <summary>
	/// Replaces the file's text, creating the file and its folder when missing.
	/// </summary>
	public void writeTextToFile(string text,string path){
		string folder=Path.GetDirectoryName(path);
		if(!string.IsNullOrEmpty(folder)){
			checkAndCreateFolder(folder);
		}
		File.WriteAllText(path,text);
	}

	/// <summary>
	/// Null when the file is missing.
	/// </summary>
	public string readTextFromFile(string path){
		if(!File.Exists(path)){
			return null;
		}
		return File.ReadAllText(path);
	}

	public void deleteFile(string path){
		if(!string.IsNullOrEmpty(path)&&File.Exists(path)){
			File.Delete(path);
		}
	}

	public bool IsDirectoryEmpty(string path){
		if(!Directory.Exists(path)){
			return false;
		}
		return Directory.GetFileSystemEntries(path).Length==0;
	}
}
