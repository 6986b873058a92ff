/*
 * Keeps a local mirror of remote files, addressed by raw name and stored on disk under storage
 * names, and brings that mirror in line with remote descriptors. A descriptor is a JSON map from
 * raw name to storage name; descriptorDict holds one per category, and every read goes from raw
 * name to storage name to a file under the storage path. Init creates the directories, loads the
 * streaming-assets list and then runs StartUpFromLocal, in that order, before posting an
 * init-finished event. A sync request runs as a staged coroutine: PrepareContext, then
 * ContinueCurrentRequest moves the stage through descriptor gathering, storage download, optional
 * redundant deletion and finishing. Before each step it checks the request's workflow hooks and
 * the shared gotError flag.
 */
using Network;
using Newtonsoft.Json;
using proto_structs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using UnityEngine;

public class FileMirror
{
    /// <summary>
    /// Appended to every storage name and descriptor file name. For example, a descriptor value
    /// "abc_120.rd" becomes the storage file "abc_120.rd.dat".
    /// </summary>
    public const string COMMON_EXTENSION = ".dat";
    /// <summary>
    /// Splits descriptor file names into prefix, optional realm id and md5, and splits storage
    /// names into md5 and size. Realm ids that contain this character would yield more than three
    /// parts and are never matched when descriptors are searched.
    /// </summary>
    public const char FILE_NAME_SEPERATOR = '_';
    /// <summary>
    /// A JSON list of file paths, read from streaming assets during init and searched when a local
    /// descriptor fails its integrity check.
    /// </summary>
    public const string ANDROID_LIST = "android_streaming_assets_list.cfg";
    protected FileMgr fileMgr;
    protected PathResolver pathResolver;
    /// <summary>
    /// Categories whose descriptors carry no realm id. DescriptorPrefix returns only the hash for
    /// these, and StartUpFromLocal loads only these at startup.
    /// </summary>
    private static List<FileMirrorDef.FileCategory> realmIrrelevant = new List<FileMirrorDef.FileCategory> { FileMirrorDef.FileCategory.ASSET_BUNDLE, FileMirrorDef.FileCategory.OTHER };

    /// <summary>
    /// Keyed by category alone, so a second descriptor of the same category replaces the first even
    /// when the realm ids differ.
    /// </summary>
    private Dictionary<FileMirrorDef.FileCategory, Descriptor> descriptorDict = new Dictionary<FileMirrorDef.FileCategory, Descriptor>();
    private List<string> androidStreamingFilePaths = new List<string>();

    public FileMirror(FileMgr fileMgr, PathResolver pathResolver)
    {
        this.fileMgr = fileMgr;
        this.pathResolver = pathResolver;
    }

    #region About mirror file accessments

    /// <summary>
    /// Returns the part of the storage name before the first separator. Lookup failure is asserted,
    /// both in Transfer2Storage and here.
    /// </summary>
    public string GetMD5(string name)
    {
        string value = Transfer2Storage(name);
        Utils.AssertNotNull(string.IsNullOrEmpty(value) == false);
        string[] components = value.Split(FILE_NAME_SEPERATOR);
        return components[0];
    }

    /// <summary>
    /// The first lookup passes false so that an unknown name returns false without raising the
    /// not-found assertion.
    /// </summary>
    public bool IsMirrorFileExist(string name)
    {
        string storageName = Transfer2Storage(name, false);
        if (string.IsNullOrEmpty(storageName))
            return false;
        return IsMirrorFileExist_Internal(Transfer2Storage(name));
    }

    private bool IsMirrorFileExist_Internal(string storageName)
    {
        // Checks the storage directory and the streaming-assets copy. ParseDescriptorContent also
        // uses this to decide which files need downloading.
        return fileMgr.IsFileExist(pathResolver.StorageFilePath(storageName)) | FileExist_StreamingAssets(storageName);
    }

    /// <summary>
    /// The storage copy is tried first and the streaming-assets copy only if the storage file is
    /// absent. The encoding argument is not passed on to the read.
    /// </summary>
    public string ReadMirrorFileAsText(string name, Encoding ec = null)
    {
        string storageName = Transfer2Storage(name);
        string text = null;
        if (ReadAsText_Storage(storageName, out text) || ReadAsText_StreamingAssets(storageName, out text))
            return text;
        Utils.Assert(false);
        return null;
    }

    public byte[] ReadMirrorFileAsBinary(string name)
    {
        string storageName = Transfer2Storage(name);
        byte[] buffer = null;
        if (ReadAsBinary_Storage(storageName, out buffer) || ReadAsBinary_StreamingAssets(storageName, out buffer))
            return buffer;
        Utils.Assert(false);
        return null;
    }

    public FileStream ReadMirrorFileStream(string name)
    {
        string storageName = Transfer2Storage(name);
        FileStream fs = null;
        if (ReadAsFileStream_Storage(storageName, out fs) || ReadAsFileStream_StreamingAssets(storageName, out fs))
            return fs;
        Utils.Assert(false);
        return null;
    }

    private bool ReadAsText_Storage(string storage, out string text)
    {
        string absPath = pathResolver.StorageFilePath(storage);
        bool ret = fileMgr.IsFileExist(absPath);
        text = ret ? fileMgr.ReadAsText(absPath, null, false) : null;
        return ret;
    }

    private bool ReadAsBinary_Storage(string storage, out byte[] buffer)
    {
        string absPath = pathResolver.StorageFilePath(storage);
        bool ret = fileMgr.IsFileExist(absPath);
        buffer = ret ? fileMgr.ReadAsBinary(absPath, false) : null;
        return ret;
    }

    private bool ReadAsFileStream_Storage(string storage, out FileStream fs)
    {
        string absPath = pathResolver.StorageFilePath(storage);
        bool ret = fileMgr.IsFileExist(absPath);
        fs = ret ? fileMgr.ReadStream(absPath, false) : null;
        return ret;
    }

    /// <summary>
    /// Scans each category's mapping and returns the first match, so if a raw name appears in
    /// several categories the result depends on dictionary enumeration order. On a miss it returns
    /// null, and also asserts unless assertExist is false.
    /// </summary>
    private string Transfer2Storage(string name, bool assertExist = true)
    {
        string storage = null;
        foreach (var kvp in descriptorDict)
        {
            if (kvp.Value.storageMapping.TryGetValue(name, out storage))
                return storage;
        }
        if (assertExist)
            Utils.Assert(false, "file not found : " + name);
        return storage;
    }

    #endregion
        
    #region Basic Info & Init

    public void Init()
    {
        App.TaskMgr.Exec(InitCo());
    }

    /// <summary>
    /// The order matters: StartUpFromLocal can fall back on androidStreamingFilePaths, which
    /// TransferStreamingAssets fills in the step before.
    /// </summary>
    public IEnumerator InitCo()
    {
        EnsureFilePaths();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.FileSysCheck);
        yield return TransferStreamingAssets();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.FileSysDecompress);
        StartUpFromLocal();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.FileSysArrange);
        App.EventMgr.Post(EventId.FileMirrorInitFinish);
    }

    public PathResolver PathResolver { get { return pathResolver; } }

    public string RawPath(FileMirrorDef.FileCategory category)
    {
        return fileMgr.AbsolutePath(pathResolver.RawPath(category));
    }

    private void EnsureFilePaths()
    {
        fileMgr.CreateDirIfNotExist(pathResolver.RootPath);
        fileMgr.CreateDirIfNotExist(pathResolver.DescriptorPath);
        fileMgr.CreateDirIfNotExist(pathResolver.StoragePath);
    }

    /// <summary>
    /// For each realm-irrelevant category, it loads the newest local descriptor found in the
    /// descriptor directory and checks that every storage file it maps to exists. If the check
    /// fails, it searches the streaming-assets list for a descriptor name with the same prefix and
    /// rebuilds from that. A category with no descriptor found is left out of descriptorDict.
    /// </summary>
    public void StartUpFromLocal()
    {
        foreach (var category in realmIrrelevant)
        {
            Descriptor descriptor = null;
            string localContent = string.Empty;
            bool gotLocal = false;
            string currentMd5 = string.Empty;

            gotLocal = SearchDescriptor(false, category, string.Empty, out currentMd5, out localContent);

            if (gotLocal == false)
                continue;
            descriptor = CreateDescriptor(category, string.Empty, localContent);
            if (CheckDescripterIntegrity(descriptor) == false)
            {
                // With forceStreamingAssets the md5 comes from the list, but the content is still
                // read from the descriptor directory under that name.
                if (SearchDescriptor(true, category, string.Empty, out currentMd5, out localContent) == false)
                    continue;
                descriptor = CreateDescriptor(category, string.Empty, localContent);
                if (AppEnv.IsDebug)
                    Utils.Assert(CheckDescripterIntegrity(descriptor));
            }
            UpdateDescriptorDict(descriptor);
        }
    }

    /// <summary>
    /// Uses the dictionary indexer, so a missing asset-bundle descriptor or an unknown bundle name
    /// throws KeyNotFoundException instead of returning null.
    /// </summary>
    public string GetAssetBundleFilePath(string bundleName)
    {
        var bundleDescriptor = descriptorDict[FileMirrorDef.FileCategory.ASSET_BUNDLE];
        return Path.Combine(fileMgr.AbsolutePath(pathResolver.StoragePath), bundleDescriptor.storageMapping[bundleName]);
    }

    private void UpdateDescriptorDict(Descriptor d)
    {
        if (descriptorDict.ContainsKey(d.category) == false)
            descriptorDict.Add(d.category, d);
        else
            descriptorDict[d.category] = d;
    }

    /// <summary>
    /// Fails on the first mapped storage name that is found neither in storage nor in streaming
    /// assets. An empty mapping passes.
    /// </summary>
    private bool CheckDescripterIntegrity(Descriptor d)
    {
        foreach (var pair in d.storageMapping)
        {
            if (fileMgr.IsFileExist(pathResolver.StorageFilePath(pair.Value)) == false && FileExist_StreamingAssets(pair.Value) == false)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Takes the first 8 hex characters of the MD5 of the category name. Realm-irrelevant
    /// categories return just those; for the others, realm "7" gives "&lt;8 chars&gt;_7". A
    /// descriptor file is then named prefix, separator, md5, then ".dat".
    /// </summary>
    public static string DescriptorPrefix(FileMirrorDef.FileCategory category, string realmId)
    {
        string prefix = Utils.MD5(category.ToString()).Substring(0, 8);
        if (realmIrrelevant.Contains(category))
            return prefix;
        Utils.Assert(string.IsNullOrEmpty(realmId) == false);
        return prefix + FILE_NAME_SEPERATOR + realmId;
    }

    /// <summary>
    /// The mapping values get COMMON_EXTENSION appended, so they match the names of the storage
    /// files on disk.
    /// </summary>
    private Descriptor CreateDescriptor(FileMirrorDef.FileCategory category, string realmId, string content)
    {
        var d = new Descriptor();
        d.category = category;
        d.realmId = realmId;
        var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
        d.storageMapping = ParseRawDescriptorContent(content);
        return d;
    }

    /// <summary>
    /// Throws if content is not a JSON string-to-string object, or is null. DoDelete relies on this
    /// to detect and delete corrupt descriptors.
    /// </summary>
    private Dictionary<string, string> ParseRawDescriptorContent(string content)
    {
        var parsed = JsonConvert.DeserializeObject<Dictionary<string, string>>(content);
        var ret = new Dictionary<string, string>();
        foreach (var pair in parsed)
        {
            ret.Add(pair.Key, pair.Value + COMMON_EXTENSION);
        }
        return ret;
    }

    /// <summary>
    /// Reads through Unity's WWW from streamingAssetsPath, then calls exactly one of the success or
    /// failure callbacks before disposing the reader.
    /// </summary>
    private IEnumerator LoadFromStreamingAssets(string relativePath, Action<byte[]> sc, Action fc)
    {
        WWW reader = new WWW(Path.Combine(Application.streamingAssetsPath, relativePath));
        yield return reader;
        if (string.IsNullOrEmpty(reader.error))
            sc(reader.bytes);
        else
            fc();
        reader.Dispose();
    }

    /// <summary>
    /// On failure the empty callback leaves androidStreamingFilePaths as it was, an empty list on
    /// first run, so the fallback search in StartUpFromLocal finds nothing.
    /// </summary>
    private IEnumerator TransferStreamingAssets()
    {
        yield return LoadFromStreamingAssets(ANDROID_LIST, (content) =>
        {
            string contentString = System.Text.Encoding.UTF8.GetString(content);
            androidStreamingFilePaths = JsonConvert.DeserializeObject<List<string>>(contentString);
        }, () => { });
    }

    /// <summary>
    /// Only EN and ZS are handled; any other locale throws NotImplementedException when read.
    /// DecompressingStr below follows the same rule.
    /// </summary>
    private string InitingStr
    {
        get
        {
            string text = string.Empty;
            switch (ApplicationProxy.GetLocale())
            {
                case Locale.EN:
                    text = "Initializing data...";
                    break;
                case Locale.ZS:
                    text = "正在初始化数据";
                    break;
                default:
                    throw new NotImplementedException();
            }
            return text;
        }
    }

    private string DecompressingStr
    {
        get
        {
            string text = string.Empty;
            switch (ApplicationProxy.GetLocale())
            {
                case Locale.EN:
                    text = "First initial launch will require some time to decompress the files. Please wait.";
                    break;
                case Locale.ZS:
                    text = "领主大人，首次登录需要几秒钟解压文件，请稍候";
                    break;
                default:
                    throw new NotImplementedException();
            }
            return text;
        }
    }
        
    #endregion

    #region Real work
    /// <summary>
    /// Stages move forward in declaration order. ContinueCurrentRequest pairs each in-progress
    /// stage with the finished stage before it, so both run the same step.
    /// </summary>
    public enum SyncStage
    {
        NONE,
        PREPARED,
        DESCRIPTOR_GATHERING,
        DESCRIPTOR_GATHERED,
        STORAGE_SYNCING,
        STORAGE_SYNCED,
        DELETING_REDUNDANT,
        DONE,
    }
    /// <summary>
    /// Only SafeSwitchStage changes this during a sync, and it does nothing once gotError is set.
    /// AbortCurrentRequest resets it directly.
    /// </summary>
    private SyncStage stage;
    private FileSynchronizeRequest curRequest;
    /// <summary>
    /// Set by OnError and cleared only by PrepareContext. Once set, the next ContinueCurrentRequest
    /// abolishes the request.
    /// </summary>
    private bool gotError;
    private float mDownLoadBeginTiem;
    /// <summary>
    /// On success, md5 and content come from the first descriptor file whose name matches the
    /// prefix. On failure both outputs are empty strings, which PrepareContext then compares
    /// against the remote md5.
    /// </summary>
    private bool SearchDescriptor(bool forceStreamingAssets, FileMirrorDef.FileCategory category, string realmId, out string md5, out string content)
    {
        string prefix = DescriptorPrefix(category, realmId);
        if (SearchDescriptor_Android(forceStreamingAssets, out md5, prefix))
        {
            content = fileMgr.ReadAsText(pathResolver.DescriptorFilePath(FileSystemDescriptorName(prefix, md5)), null, false);
            return true;
        }
        content = string.Empty;
        md5 = string.Empty;
        return false;
    }

    /// <summary>
    /// Names are matched after the extension is removed. Two parts ("prefix_md5") match
    /// realm-irrelevant prefixes, and three parts ("hash_realm_md5") match realm prefixes. Which
    /// file wins when several match depends on the order of the list or of GetFiles.
    /// </summary>
    private bool SearchDescriptor_Android(bool forceStreamingAssets, out string md5, string prefix)
    {
        md5 = string.Empty;
        string fileName;
        string[] components;
        if (forceStreamingAssets)
        {
            foreach (var path in androidStreamingFilePaths)
            {
                fileName = Path.GetFileNameWithoutExtension(path);
                if (fileName.Contains(FILE_NAME_SEPERATOR.ToString()) == false)
                    continue;
                components = fileName.Split(FILE_NAME_SEPERATOR);
                if (components.Length == 2)
                {
                    if (prefix.Equals(components[0]))
                    {
                        md5 = components[1];
                        return true;
                    }
                }
                else if (components.Length == 3)
                {
                    if (prefix.Equals(components[0] + FILE_NAME_SEPERATOR + components[1]))
                    {
                        md5 = components[2];
                        return true;
                    }
                }
            }
            return false;
        }

        var rootDir = fileMgr.GetDirectoryInfo(pathResolver.DescriptorPath);
        foreach (var f in rootDir.GetFiles())
        {
            fileName = Path.GetFileNameWithoutExtension(f.Name);
            if (fileName.Contains(FILE_NAME_SEPERATOR.ToString()) == false)
                continue;
            components = fileName.Split(FILE_NAME_SEPERATOR);
            if (components.Length == 2)
            {
                if (prefix.Equals(components[0]))
                {
                    md5 = components[1];
                    return true;
                }
            }
            else if (components.Length == 3)
            {
                if (prefix.Equals(components[0] + FILE_NAME_SEPERATOR + components[1]))
                {
                    md5 = components[2];
                    return true;
                }
            }
        }
        return false;
    }    

    private bool FileExist_StreamingAssets(string name)
    {
        return false;
    }

    private bool ReadAsText_StreamingAssets(string name, out string text)
    {
        text = null; 
        return false;
    }

    private bool ReadAsBinary_StreamingAssets(string name, out byte[] buffer)
    {
        buffer = null;
        return false;
    }

    private bool ReadAsFileStream_StreamingAssets(string name, out FileStream fs)
    {
        fs = null;
        return false;
    }

    /// <summary>
    /// Freezes the stage after an error, so later stage switches in an aborted step cannot move the
    /// state machine forward.
    /// </summary>
    private void SafeSwitchStage(SyncStage stage)
    {
        if(gotError == false)
            this.stage = stage;
    }

    /// <summary>
    /// Asserts that no other request is active. curRequest is shared state, and two overlapping
    /// requests would overwrite each other's context.
    /// </summary>
    public IEnumerator PerformSyncRequest(FileSynchronizeRequest request)
    {
        Utils.Assert(null == curRequest);
        mDownLoadBeginTiem = Time.realtimeSinceStartup;
        curRequest = request;
        yield return PrepareContext();
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadPrepare);
        yield return ContinueCurrentRequest();
        PostDownLoadTime();
    }
    Dictionary<string, float> mFileDownLoadTime = new Dictionary<string, float>();
    /// <summary>
    /// Builds "name,seconds|name,seconds" from the per-file timings and sends it together with the
    /// total time since the request began. The dictionary is cleared afterwards, so later calls for
    /// the same request post nothing.
    /// </summary>
    private void PostDownLoadTime()
    {
        if (mFileDownLoadTime.Count == 0)
            return;
        StringBuilder sb = new StringBuilder();
        bool isfirst = true;
        foreach (KeyValuePair<string, float> value in mFileDownLoadTime)
        {
            if (!isfirst)
                sb.Append("|");
            sb.Append(value.Key);
            sb.Append(",");
            sb.Append(value.Value.ToString());
            isfirst = false;
        }
        mFileDownLoadTime.Clear();
        App.ProxyMgr.LoadingLogProxy.PostDownLoadLog(sb.ToString(), (Time.realtimeSinceStartup - mDownLoadBeginTiem).ToString());
    }    
    /// <summary>
    /// Each call runs one step for the current stage and then calls itself. The request ends when
    /// the DONE stage finishes it, when an error was flagged, or when a workflow hook returns
    /// false. In the last two cases the request is abolished instead of marked successful.
    /// </summary>
    public IEnumerator ContinueCurrentRequest()
    {
        if (gotError || ShouldForward2NextStage() == false)
        {
            curRequest.Abolish();
            PostDownLoadTime();
            curRequest = null;
            yield break;
        }

        switch (stage)
        {
            case SyncStage.PREPARED:
            case SyncStage.DESCRIPTOR_GATHERING:
                yield return SyncDescriptor();
                // When nothing needs downloading, the stage jumps to STORAGE_SYNCING. The next
                // hook check then uses that stage's hook instead of DESCRIPTOR_GATHERED's, and
                // SyncStorage still runs to write the descriptor files.
                if (curRequest.TotalBytes == 0)
                    SafeSwitchStage(SyncStage.STORAGE_SYNCING);
                yield return ContinueCurrentRequest();
                break;
            case SyncStage.DESCRIPTOR_GATHERED:
            case SyncStage.STORAGE_SYNCING:
                yield return SyncStorage();
                // Without clearRedundant, the deletion step is skipped by going straight to DONE.
                if (curRequest.clearRedundant == false)
                    SafeSwitchStage(SyncStage.DONE);
                yield return ContinueCurrentRequest();
                break;
            case SyncStage.STORAGE_SYNCED:
            case SyncStage.DELETING_REDUNDANT:
                yield return DeleteRedundantStorage();
                yield return ContinueCurrentRequest();
                break;
            case SyncStage.DONE:
                yield return FinishCurrentRequest();
                yield break;
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// True from DESCRIPTOR_GATHERED onward, that is, once remote descriptors have been parsed into
    /// ctx.
    /// </summary>
    public bool HasDescriptorGathered
    {
        get
        {
            bool isDescriptorPrepared = false;
            switch (stage)
            {
                case SyncStage.NONE:
                case SyncStage.PREPARED:
                case SyncStage.DESCRIPTOR_GATHERING:
                    isDescriptorPrepared = false;
                    break;
                case SyncStage.DESCRIPTOR_GATHERED:
                case SyncStage.STORAGE_SYNCING:
                case SyncStage.STORAGE_SYNCED:
                case SyncStage.DELETING_REDUNDANT:
                case SyncStage.DONE:
                    isDescriptorPrepared = true;
                    break;
                default:
                    throw new NotImplementedException();
            }
            return isDescriptorPrepared;
        }
    }

    /// <summary>
    /// Reads ctx from the last PrepareContext, so it reflects the latest parsed request even after
    /// that request has ended.
    /// </summary>
    public bool IsNeedDownLoad
    {
        get
        {
            bool needDownLoad = false;
            for (int i = 0; i < ctx.Count; ++i)
            {
                if (ctx[i].needUpdateThumbs.Count > 0)
                {
                    needDownLoad = true;
                    break;
                }
            }
            return needDownLoad;
        }
    }

    /// <summary>
    /// Only here does descriptorDict receive the synced descriptors, built from each remote
    /// content. A request that was aborted or failed leaves the dictionary unchanged, although
    /// files it already wrote stay on disk.
    /// </summary>
    private IEnumerator FinishCurrentRequest()
    {
        Utils.Assert(null != curRequest);
        curRequest.isSuccess = true;
        curRequest = null;
        foreach (var bd in ctx)
        {
            UpdateDescriptorDict(CreateDescriptor(bd.remoteInfo.category, bd.remoteInfo.realmId, bd.remoteContent));
        }
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadUpdateDescriptor);
        yield break;
    }

    /// <summary>
    /// Sets the stage directly instead of through SafeSwitchStage, so the reset also works after an
    /// error.
    /// </summary>
    public void AbortCurrentRequest()
    {
        if (curRequest != null)
        {
            curRequest.Abolish();
            curRequest = null;
        }
        PostDownLoadTime();
        stage = SyncStage.NONE;
    }

    /// <summary>
    /// Looks up a hook for the current stage only; a stage with no hook always continues.
    /// </summary>
    private bool ShouldForward2NextStage()
    {
        Utils.AssertNotNull(curRequest);
        FileSynchronizeRequest.WorkflowHook hook = null;
        if (curRequest.workflowHooks.TryGetValue(stage, out hook))
        {
            return hook();
        }
        return true;
    }

    /// <summary>
    /// The asserted hook must be registered for every error code that can occur during the request.
    /// The timings collected so far are posted before the hook runs.
    /// </summary>
    private void OnError(FileMirrorDef.FileSyncErrorCode errorCode, object param)
    {
        gotError = true;
        FileSynchronizeRequest.SyncErrorHook hook = null;
        PostDownLoadTime();
        curRequest.errorHooks.TryGetValue(errorCode, out hook);
        Utils.AssertNotNull(hook);
        hook(param);
    }

    private class Descriptor
    {
        public FileMirrorDef.FileCategory category;
        public string realmId;
        //      RawName    Storage
        public Dictionary<string, string> storageMapping = new Dictionary<string, string>();
    }

    /// <summary>
    /// Working state for one remote descriptor in a sync: its remote info, its content (cached
    /// locally or downloaded), the files it lists and the subset that is missing locally.
    /// </summary>
    private class BlackboardData
    {
        public RemoteDescriptorInfo remoteInfo;
        public string remoteContent;
        public string localMD5;
        public List<RemoteFileThumb> remoteThumbs = new List<RemoteFileThumb>();
        public List<RemoteFileThumb> needUpdateThumbs = new List<RemoteFileThumb>();
    }
    
    private List<BlackboardData> ctx = new List<BlackboardData>();

    private class RemoteFileThumb
    {
        public string rawName;
        public string storageName;
        public string url;
        public string remedyUrl;
        public string md5;
        public int size;

        /// <summary>
        /// The URL's last path segment is the storage name. For example, "abc_120.rd" gives md5
        /// "abc", size 120 and the storage name "abc_120.rd.dat". A URL without a separator or with
        /// a non-numeric size throws, and ParseDescriptorContent treats that as a bad descriptor.
        /// </summary>
        public RemoteFileThumb(string rawName, string url, string remedyUrl)
        {
            this.rawName = rawName;
            this.url = url;
            this.remedyUrl = remedyUrl;
            //298390f094f1133b8f80c8f81dab306a_15509.rd
            var uri = new Uri(url);
            storageName = Path.GetFileName(uri.AbsolutePath);
            var components = storageName.Split(FILE_NAME_SEPERATOR);
            md5 = components[0];
            size = int.Parse(components[1]);
            storageName = storageName + COMMON_EXTENSION;
        }
    }

    /// <summary>
    /// Resets the error flag and ctx. When the local descriptor's md5 equals the remote one, its
    /// content is reused, so SyncDescriptor skips the download.
    /// </summary>
    private IEnumerator PrepareContext()
    {
        gotError = false;
        ctx.Clear();

        foreach (var info in curRequest.remoteInfos)
        {
            var bd = new BlackboardData();
            bd.remoteInfo = info;
            string localContent = string.Empty;
            SearchDescriptor(false, bd.remoteInfo.category, bd.remoteInfo.realmId, out bd.localMD5, out localContent);
            if (bd.localMD5 == bd.remoteInfo.md5)
                bd.remoteContent = localContent;
            ctx.Add(bd);
        }
        SafeSwitchStage(SyncStage.PREPARED);

        yield break;
    }

    private IEnumerator SyncDescriptor()
    {
        SafeSwitchStage(SyncStage.DESCRIPTOR_GATHERING);
        foreach (var bd in ctx)
        {
            if (string.IsNullOrEmpty(bd.remoteContent))
            {
                //download descriptor here
                yield return DownloadFromUrl(bd.remoteInfo.url,
                                bd.remoteInfo.descriptorUrlPatcher(bd.remoteInfo.url),
                                FileConfig.retryTimes,
                                (config, results) =>
                {
                    bd.remoteContent = System.Text.Encoding.UTF8.GetString(results[0]);
                    ParseDescriptorContent(bd);
                }, (config) =>
                {
                    OnError(FileMirrorDef.FileSyncErrorCode.DOWNLOAD_DESCRIPTOR_FAILED, bd.remoteInfo.url);
                });
            }
            else
            {
                //locally cached
                ParseDescriptorContent(bd);
            }
        }
        SafeSwitchStage(SyncStage.DESCRIPTOR_GATHERED);
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadPrepare);
    }

    /// <summary>
    /// Empty content is turned into an exception on purpose, so that it takes the same clean-up and
    /// ILLEGAL_DESCRIPTOR_FORMAT path as malformed JSON. Only files missing locally are queued, and
    /// their sizes add to the request's TotalBytes.
    /// </summary>
    private void ParseDescriptorContent(BlackboardData bd)
    {
        Dictionary<string, string> currentDescriptor = null;
        try
        {
            if (string.IsNullOrEmpty(bd.remoteContent))
                throw new Exception();
            currentDescriptor = JsonConvert.DeserializeObject<Dictionary<string, string>>(bd.remoteContent);
            foreach (var p in currentDescriptor)
            {
                var thumb = new RemoteFileThumb(p.Key,
                                                bd.remoteInfo.storageUrlPatcher(p.Key, p.Value),
                                                bd.remoteInfo.remedyStorageUrlPatcher(p.Key, p.Value));
                bd.remoteThumbs.Add(thumb);
                if (IsMirrorFileExist_Internal(thumb.storageName) == false)
                {
                    bd.needUpdateThumbs.Add(thumb);
                    curRequest.TotalBytes += (ulong)thumb.size;
                }
            }
        }
        catch (Exception e)
        {
            DebugLogger.LogException(e);
            bd.remoteContent = string.Empty;
            bd.remoteThumbs.Clear();
            bd.needUpdateThumbs.Clear();
            OnError(FileMirrorDef.FileSyncErrorCode.ILLEGAL_DESCRIPTOR_FORMAT, bd.remoteInfo.url);
        }
    }

    /// <summary>
    /// For each descriptor, files that fail at their main URL are collected and tried once more at
    /// their remedy URL. The descriptor file is written after its storage files, under the name
    /// that SearchDescriptor looks for next time.
    /// </summary>
    private IEnumerator SyncStorage()
    {
        SafeSwitchStage(SyncStage.STORAGE_SYNCING);
        foreach (var bd in ctx)
        {
            List<RemoteFileThumb> remedyThumbs = new List<RemoteFileThumb>();
            foreach (var thumb in bd.needUpdateThumbs)
            {
                yield return DownloadFromUrl(thumb.storageName,
                                thumb.url,
                                FileConfig.retryTimes,
                                (config, results) =>
                                {
                                    var buffer = results[0];
                                    // A size that differs from the size encoded in the storage
                                    // name is reported, and the file is not written.
                                    if (thumb.size != buffer.Length)
                                        OnError(FileMirrorDef.FileSyncErrorCode.INCONSISTENT_STORAGE_SIZE, thumb.storageName);
                                    else
                                    {
                                        FileOperationWrapper(() =>
                                        {
                                            fileMgr.WriteBinaryFile(pathResolver.StorageFilePath(thumb.storageName), buffer);
                                        }, thumb);
                                        // Progress counts only bytes written while no error has
                                        // been flagged.
                                        if (gotError == false)
                                            curRequest.CurrentFinishBytes += (ulong)buffer.Length;
                                    }

                                }, (config) =>
                                {
                                    remedyThumbs.Add(thumb);
                                });
            }

            foreach (var thumb in remedyThumbs)
            {
                yield return DownloadFromUrl(thumb.storageName,
                                thumb.remedyUrl,
                                FileConfig.retryTimes,
                                (remcfg, remresults) =>
                                {
                                    var buffer = remresults[0];
                                    if (thumb.size != buffer.Length)
                                        OnError(FileMirrorDef.FileSyncErrorCode.INCONSISTENT_STORAGE_SIZE, thumb.storageName);
                                    else
                                    {
                                        FileOperationWrapper(() =>
                                        {
                                            fileMgr.WriteBinaryFile(pathResolver.StorageFilePath(thumb.storageName), buffer);
                                        }, thumb);
                                        if(gotError == false)
                                            curRequest.CurrentFinishBytes += (ulong)buffer.Length;
                                    }
                                }, (remcfg) =>
                                {
                                    OnError(FileMirrorDef.FileSyncErrorCode.DOWNLOAD_STORAGE_FAILED, thumb.storageName);
                                });
            }

            FileOperationWrapper(() =>
            {
                fileMgr.WriteTextFile(pathResolver.DescriptorFilePath(FileSystemDescriptorName(DescriptorPrefix(bd.remoteInfo.category, bd.remoteInfo.realmId), bd.remoteInfo.md5)), bd.remoteContent);
            }, bd.remoteInfo.url);
        }
        SafeSwitchStage(SyncStage.STORAGE_SYNCED);
    }

    /// <summary>
    /// Example: prefix "p", md5 "m" gives "p_m.dat".
    /// </summary>
    private string FileSystemDescriptorName(string prefix, string md5)
    {
        return prefix + FILE_NAME_SEPERATOR + md5 + COMMON_EXTENSION;
    }

    /// <summary>
    /// Maps failures of one file operation to sync error codes. Permission exceptions give
    /// NO_PERMISSION, disk-full I/O errors give NO_SPACE, and anything else gives UNKNOWN_ERROR.
    /// </summary>
    private void FileOperationWrapper(Action proc, object errorParam)
    {
        const int disk_full = 0x70;
        const int handle_disk_full = 0x27;
        try
        {
            proc();
        }
        catch (SecurityException)
        {
            OnError(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_NO_PERMISSION, errorParam);
        }
        catch (UnauthorizedAccessException)
        {
            OnError(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_NO_PERMISSION, errorParam);
        }
        catch (IOException e)
        {
            // Keeps the low 16 bits of the exception's HRESULT, the Win32 error code part, and
            // compares them with the two disk-full codes.
            var errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
            if (errorCode == disk_full || errorCode == handle_disk_full)
                OnError(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_NO_SPACE, errorParam);
            else
                OnError(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_UNKNOWN_ERROR, errorParam);
        }
        catch (Exception)
        {
            OnError(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_UNKNOWN_ERROR, errorParam);
        }

    }

    /// <summary>
    /// Splits each descriptor file name and compares only the text before the first separator with
    /// the prefix. Every matching file except uniqueName is deleted after the scan, so the
    /// directory is not changed while it is being listed.
    /// </summary>
    private IEnumerator DeleteObsoleteDescriptor(string prefix, string uniqueName)
    {
        List<string> toRemove = new List<string>();
        var rootDir = fileMgr.GetDirectoryInfo(pathResolver.DescriptorPath);
        foreach (var f in rootDir.GetFiles())
        {
            var name = Path.GetFileName(f.Name);
            var parts = name.Split(FILE_NAME_SEPERATOR);
            if (parts[0] != prefix)
                continue;
            if (name != uniqueName)
                toRemove.Add(name);
        }

        foreach (var n in toRemove)
        {
            fileMgr.DeleteIfExist(pathResolver.DescriptorFilePath(n));
        }
        yield break;
    }

    private IEnumerator DeleteRedundantStorage()
    {
        SafeSwitchStage(SyncStage.DELETING_REDUNDANT);
        yield return DoDelete();
        SafeSwitchStage(SyncStage.DONE);
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadDelete);
    }


    /// <summary>
    /// Gathers every storage name referenced by any descriptor in the descriptor directory, then
    /// deletes all storage files that none of them reference. Descriptors that fail to parse are
    /// deleted and add nothing, so if no descriptor parses, the whole storage directory is cleared.
    /// </summary>
    private IEnumerator DoDelete()
    {
        HashSet<string> validStorages = new HashSet<string>();
        var rootDir = fileMgr.GetDirectoryInfo(pathResolver.DescriptorPath);
        foreach (var descriptorFile in rootDir.GetFiles())
        {
            var content = fileMgr.ReadAsText(pathResolver.DescriptorFilePath(descriptorFile.Name), null, false);
            try
            {
                var d = ParseRawDescriptorContent(content);
                validStorages.UnionWith(d.Values);
            }
            catch (Exception e)
            {
                DebugLogger.LogException(e);
                fileMgr.DeleteIfExist(pathResolver.DescriptorFilePath(descriptorFile.Name));
                continue;
            }
        }

        List<string> toDelete = new List<string>();
        var storageDir = fileMgr.GetDirectoryInfo(pathResolver.StoragePath);
        foreach (var storage in storageDir.GetFiles())
        {
            if (validStorages.Contains(storage.Name) == false)
            {
                toDelete.Add(storage.Name);
            }
        }
        foreach (var t in toDelete)
        {
            fileMgr.DeleteIfExist(pathResolver.StorageFilePath(t));
        }
        yield break;
    }

    /// <summary>
    /// Wraps one single-URL download and yields each frame until a callback has fired. The timing
    /// entry first holds the start time and is then replaced by the elapsed time on success, or
    /// removed on failure. Progress and loading-list updates go to the current request.
    /// </summary>
    private IEnumerator DownloadFromUrl(string fileName, string url, int retry, DownloadConfig.OnDownloadSucceed sc, DownloadConfig.OnDownloadFailed fc)
    {
        var isDownloading = true;
        DownloadConfig dc = new DownloadConfig();
        dc.maxConcurrent = 1;
        dc.retryTimes = retry;
        dc.taskUrls = new List<string>();
        dc.taskUrls.Add(url);
        dc.successCallback = (DownloadConfig cfg, List<byte[]> results) =>
        {
            isDownloading = false;
            mFileDownLoadTime[fileName] = Time.realtimeSinceStartup - mFileDownLoadTime[fileName];
            curRequest.RemoveLoading(url);
            sc(cfg, results);
        };
        dc.failCallback = (DownloadConfig cfg) =>
        {
            isDownloading = false;
            mFileDownLoadTime.Remove(fileName);
            curRequest.RemoveLoading(url);
            fc(cfg);
        };
        dc.progressCallback = (string taskUrl, ulong curSize) =>
        {
            curRequest.UpdateLoadingProgress(taskUrl, curSize);
        };
        // The start time is kept if the key is already present, for example when a remedy download
        // reuses a storage name that is still being timed.
        if (!mFileDownLoadTime.ContainsKey(fileName))
        {
            mFileDownLoadTime[fileName] = Time.realtimeSinceStartup;
        }
        App.DownloadMgr.HttpDownloader.Download(dc);
        while (isDownloading)
            yield return null;
    }

    #endregion
}
