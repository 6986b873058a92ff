/*
 * Maps mirror file names to relative locations, with the layout left abstract so another resolver
 * can supply it. The default puts everything under one root folder, with subfolders for
 * descriptors and storage, and a raw folder that has one subfolder per file category. The
 * file-level methods build on the folder-level members, so the layout is defined in one place.
 */
using System.IO;

public abstract class PathResolver 
{
    public abstract string RootPath { get; }
    public abstract string DescriptorPath { get; }
    public abstract string StoragePath { get; }

    public abstract string RawPath(FileMirrorDef.FileCategory category);

    public abstract string DescriptorFilePath(string name);
    public abstract string StorageFilePath(string name);
    public abstract string RawFilePath(FileMirrorDef.FileCategory category, string name);
}

public class DefaultPathResolver : PathResolver
{
    private static string ROOT_PATH= "remote-mirror";
    private static string DESCRIPTOR_PATH = "descriptor";
    private static string STORAGE_PATH = "storage";
    private static string RAW_PATH = "raw";

    public override string RootPath { get { return ROOT_PATH; } }
    public override string DescriptorPath { get { return Path.Combine(ROOT_PATH, DESCRIPTOR_PATH); } }
    public override string StoragePath { get { return Path.Combine(ROOT_PATH, STORAGE_PATH); } }

    /// <summary>
    /// The category folder is the enum member's name lowercased, placed under remote-mirror/raw.
    /// </summary>
    public override string RawPath(FileMirrorDef.FileCategory category) { return Utils.CombinePath(ROOT_PATH, RAW_PATH, category.ToString().ToLower()); }

    /// <summary>
    /// Builds on DescriptorPath, so the file lands in remote-mirror/descriptor.
    /// </summary>
    public override string DescriptorFilePath(string name) { return Utils.CombinePath(DescriptorPath, name); }
    public override string StorageFilePath(string name) { return Utils.CombinePath(StoragePath, name); }
    public override string RawFilePath(FileMirrorDef.FileCategory category, string name) { return Utils.CombinePath(RawPath(category), name); }
}
