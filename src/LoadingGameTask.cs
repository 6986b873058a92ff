/*
 * Runs a file-sync request for the given remote descriptors as a task and posts progress, finish
 * and error events. Error hooks on the request open a confirm popup whose answer either restarts
 * the whole task or aborts the request and quits. A workflow hook can stop the sync after
 * descriptors are gathered to ask whether to download over mobile data. A restart builds a fresh
 * task with the same infos and that prompt turned off, so an accepted download is not asked about
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingGameTask : Task
{
    private List<RemoteDescriptorInfo> infos;
    /// <summary>
    /// Only the copy made by RestartSelf has this cleared, so that run skips the mobile-data
    /// question.
    /// </summary>
    private bool promptWifi = true;
    // Set when the sync stops for the mobile-data prompt: its answer goes on (RestartSelf) or quits.
    private bool prompted;

    public LoadingGameTask(List<RemoteDescriptorInfo> infos)
    {
        Utils.AssertNotNull(infos);
        this.infos = infos;
    }

    public override IEnumerator Exec()
    {
        // log
        App.ProxyMgr.LoadingLogProxy.PostLoginLog(LoadingLogProxy.LoginLogStep.DownLoadStart, string.Empty);
        // sync game resource
        FileSynchronizeRequest syncRequest = new FileSynchronizeRequest();
        syncRequest.remoteInfos.AddRange(infos);
        syncRequest.clearRedundant = true;
        syncRequest.downloadRetryTimes = 3;
        // Hooks are attached before the sync starts, so they are in place for its first error or
        // stage.
        RegisterErrorHooks(syncRequest);
        RegisterWorkflowHooks(syncRequest);
        //进度增加判断
        int value = 0;
        // The callback given with the sync enumerator posts a download-size tip once descriptors
        // are gathered and a download is needed. It then advances a loading progress value.
        AdjointTask syncFileTask = new AdjointTask(App.FileMirror.PerformSyncRequest(syncRequest), () =>
        {
            if (App.FileMirror.HasDescriptorGathered && App.FileMirror.IsNeedDownLoad)
            {

                float per = syncRequest.GetProgress();
                string m = Utils.GetStrFileSize(syncRequest.CurBytesWithLoading);
                string n = Utils.GetStrFileSize(syncRequest.TotalBytes);
                var param1 = new Dictionary<string, object>();
                // The text is current size, a slash, total size, then the percent; per 0.257 gives
                // (int)25.7 = 25.
                param1.Add("download_percentage", m + "/" + n + " " + (int)(per * 100));
                App.EventMgr.Post(EventId.GameLoadingProgressTip, DI18n.T("loading.progress_4", param1));
            }
            // rd.Next(5) adds 0 to 4 per call, capped at 20, so the posted progress stays within
            // 20..40. For example, five steps of 4 reach 40, and later calls hold there.
            System.Random rd = new System.Random();
            value = value + rd.Next(5);
            if (value >= 20)
            {
                value = 20;
            }
            App.EventMgr.Post(EventId.GameLoadingProgress, 20 + value);
        });
        yield return syncFileTask.Exec();
        // On failure only DownLoadError is posted; DownLoadFinish is never posted for that run.
        // A stop for the mobile-data prompt is no failure.
        if (!syncRequest.isSuccess)
        {
            if (!prompted)
                App.EventMgr.Post(EventId.DownLoadError, null);
            yield break;
        }
        App.EventMgr.Post(EventId.DownLoadFinish, null);

    }

    /// <summary>
    /// This task is left as it ended, and the replacement with the same infos is handed to
    /// App.TaskMgr.
    /// </summary>
    private void RestartSelf()
    {
        LoadingGameTask restartTask = new LoadingGameTask(infos);
        restartTask.promptWifi = false;
        App.TaskMgr.Exec(restartTask);
    }
    /// <summary>
    /// The active sync request is aborted before quitting; Application.Quit has no effect in the
    /// editor.
    /// </summary>
    private void AbortAndQuit()
    {
        App.FileMirror.AbortCurrentRequest();
        Application.Quit();
    }
    /// <summary>
    /// Download failures for the descriptor or storage lead to a restart when confirmed, and every
    /// other code here leads to abort and quit. Every handler except FATAL_ERROR appends its param
    /// after a newline.
    /// </summary>
    private void RegisterErrorHooks(FileSynchronizeRequest syncRequest)
    {
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.FATAL_ERROR, delegate(object param)
        {
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_error"), delegate()
            {
                AbortAndQuit();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.DOWNLOAD_DESCRIPTOR_FAILED, delegate(object param)
        {
            // A null param leaves only the newline, because string concatenation treats null as
            // empty.
            string detail = "\n" + param;
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.download_descriptor_failed") + detail, delegate()
            {
                RestartSelf();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.ILLEGAL_DESCRIPTOR_FORMAT, delegate(object param)
        {
            string detail = "\n" + param;
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_illegal_descriptor_format") + detail, delegate()
            {
                AbortAndQuit();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.DOWNLOAD_STORAGE_FAILED, delegate(object param)
        {
            string detail = "\n" + param;
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_download_storage_failed") + detail, delegate()
            {
                RestartSelf();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_NO_PERMISSION, delegate(object param)
        {
            // These file-system handlers call ToString on param, so they expect a non-null detail.
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_filesystem_no_permission") + "\n" + param.ToString(), delegate()
            {
                AbortAndQuit();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_NO_SPACE, delegate(object param)
        {
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_filesystem_no_space") + "\n" + param.ToString(), delegate()
            {
                AbortAndQuit();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.FILESYSTEM_UNKNOWN_ERROR, delegate(object param)
        {
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_filesystem_unknown_error") + "\n" + param.ToString(), delegate()
            {
                AbortAndQuit();
            });
        });
        syncRequest.errorHooks.Add(FileMirrorDef.FileSyncErrorCode.INCONSISTENT_STORAGE_SIZE, delegate(object param)
        {
            // param as string yields null for a non-string detail, which the concatenation then
            // drops.
            App.GUIMgr.OpenStreamConfirm(DI18n.T("popup.loading.fatal_inconsistent_storage_size") + "\n" + (param as string), delegate()
            {
                AbortAndQuit();
            });
        });
    }

    /// <summary>
    /// The hook's return value decides whether the sync goes on after descriptors are gathered:
    /// true continues, and false stops it for the prompt.
    /// </summary>
    private void RegisterWorkflowHooks(FileSynchronizeRequest syncRequest)
    {
        syncRequest.workflowHooks.Add(FileMirror.SyncStage.DESCRIPTOR_GATHERED, delegate()
        {
            if (!promptWifi)
            {
                return true;
            }
            // Only a carrier data connection prompts; a local network connection or no connection
            // lets the sync go on.
            if (Application.internetReachability != NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                return true;
            }
            // Bytes become MB, so 5,242,880 bytes gives 5.00.
            float sizeInMB = (float)syncRequest.TotalBytes / (1024 * 1024);
            var tuple = new Tupple<string, Action, Action>();
            Dictionary<string, object> param = new Dictionary<string, object>();
            string stringDataSize = string.Format("{0:F}", sizeInMB);
            // F keeps two decimals, so 3,000 bytes (0.0029 MB) or an empty download would read
            // 0.00; either is shown as 0.01 instead.
            stringDataSize = (stringDataSize == "0.00") ? "0.01" : stringDataSize;
            param.Add("data_size", stringDataSize);
            tuple.Item1 = DI18n.T("dialog.wifi_check", param);
            // Item2 restarts the task without the prompt, and Item3 aborts the request and quits.
            tuple.Item2 = delegate()
            {
                RestartSelf();
            };
            tuple.Item3 = delegate()
            {
                AbortAndQuit();
            };
            App.GUIMgr.OpenStreamDoubleConfirm(tuple);
            // This is set before returning false so that Exec, seeing the unsuccessful sync, skips
            // posting DownLoadError.
            prompted = true;
            return false;
        });
    }
}
