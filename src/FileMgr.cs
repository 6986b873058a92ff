using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// File access under the app's writable folder. A relative path is taken under
/// Application.persistentDataPath; a rooted path is used as it is. The absolute flag of the read
/// methods says the path is already absolute.
/// </summary>
public class FileMgr
{
    public string AbsolutePath(string path)
    {
        if (Path.IsPathRooted(path))
            return path;
        return Path.Combine(Application.persistentDataPath, path);
    }

    string Resolve(string path, bool absolute)
    {
        return absolute ? path : AbsolutePath(path);
    }

    public bool IsFileExist(string path)
    {
        return File.Exists(AbsolutePath(path));
    }

    public void CreateDirIfNotExist(string path)
    {
        string abs = AbsolutePath(path);
        if (!Directory.Exists(abs))
            Directory.CreateDirectory(abs);
    }

    public DirectoryInfo GetDirectoryInfo(string path)
    {
        return new DirectoryInfo(AbsolutePath(path));
    }

    public void DeleteIfExist(string path)
    {
        string abs = AbsolutePath(path);
        if (File.Exists(abs))
            File.Delete(abs);
    }

    /// <summary>
    /// Deletes everything inside the folder and keeps the folder.
    /// </summary>
    public void ClearDirectory(string path)
    {
        DirectoryInfo dir = GetDirectoryInfo(path);
        if (!dir.Exists)
            return;
        foreach (FileInfo f in dir.GetFiles())
            f.Delete();
        foreach (DirectoryInfo d in dir.GetDirectories())
            d.Delete(true);
    }

    /// <summary>
    /// ec defaults to UTF-8.
    /// </summary>
    public string ReadAsText(string path, Encoding ec, bool absolute)
    {
        return File.ReadAllText(Resolve(path, absolute), ec ?? Encoding.UTF8);
    }

    public byte[] ReadAsBinary(string path, bool absolute)
    {
        return File.ReadAllBytes(Resolve(path, absolute));
    }

    public FileStream ReadStream(string path, bool absolute)
    {
        return new FileStream(Resolve(path, absolute), FileMode.Open, FileAccess.Read, FileShare.Read);
    }

    /// <summary>
    /// The write methods create the file's folder if needed and replace any old content.
    /// </summary>
    public void WriteBinaryFile(string path, byte[] bytes)
    {
        string abs = AbsolutePath(path);
        EnsureParent(abs);
        File.WriteAllBytes(abs, bytes);
    }

    public void WriteTextFile(string path, string text)
    {
        string abs = AbsolutePath(path);
        EnsureParent(abs);
        File.WriteAllText(abs, text, new UTF8Encoding(false));
    }

    void EnsureParent(string abs)
    {
        string dir = Path.GetDirectoryName(abs);
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            Directory.CreateDirectory(dir);
    }
}
