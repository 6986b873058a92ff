/// <summary>
/// Describes one remote descriptor: its category, realm, expected md5 and URL, and the local file
/// name. It also carries optional delegates that can rewrite the descriptor URL and storage URLs.
/// </summary>
public class RemoteDescriptorInfo 
{
    public delegate string DescriptorUrlPatcher(string url);
    public delegate string StorageUrlPatcher(string name, string url);

    public FileMirrorDef.FileCategory category;
    public string realmId;

    public string md5;
    public string url;
    public string fileName;
   
    public DescriptorUrlPatcher descriptorUrlPatcher;
    public StorageUrlPatcher storageUrlPatcher;
    public StorageUrlPatcher remedyStorageUrlPatcher;

    public RemoteDescriptorInfo(FileMirrorDef.FileCategory cat, string url, string md5, string realmId)
    {
        // Utils.Assert checks that url and md5 are neither null nor empty; realmId is not checked.
        Utils.Assert(!string.IsNullOrEmpty(url), string.Empty);
        Utils.Assert(!string.IsNullOrEmpty(md5), string.Empty);

        category = cat;
        this.url = url;
        this.md5 = md5;
        this.realmId = realmId;
        // The file name defaults to the category name, so two descriptors of the same category get
        // the same file name.
        this.fileName = cat.ToString();
    }
}
