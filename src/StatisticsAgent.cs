/*
 * Collects request and operation samples into named components and posts them to the log server as
 * one JSON form field. CheckPost does nothing while an upload is running. Otherwise it gives each
 * component the milliseconds since startTime, keeps only the non-empty components, adds the device
 * model and resolution, and starts an HttpWebUploadFormTask. Samples that arrive during an upload
 * are also copied into temp components. After an "ok" reply, those temp samples replace the main
 * metrics and startTime moves forward.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System;

public class StatisticsAgent
{
    private class AgentJsonData
    {
        public class Agent
        {
            public string m { get; set; }
            public string r { get; set; }
        }

        public AgentJsonData()
        {
            agent = new Agent();
            com = new List<StatisticsComponent>();
        }

        public Agent agent { get; set; }
        public List<StatisticsComponent> com { get; set; }
    }

    public string host = string.Empty;
    public string version = string.Empty;
    public string deviceModel = string.Empty;
    public int screenWidth;
    public int screenHeight;
    
    /// <summary>
    /// TickCount wraps around as an int, but the later unchecked subtraction still gives the right
    /// elapsed milliseconds for spans under about 24.8 days.
    /// </summary>
    private int startTime = System.Environment.TickCount;

    public StatisticsComponent componentRequest = new StatisticsComponent("Req");
    public StatisticsComponent componentHttp = new StatisticsComponent("Http");
    public StatisticsComponent componentOperation = new StatisticsComponent("Op");

    // 上传log临时队列
    public StatisticsComponent componentRequestTemp = new StatisticsComponent("RequestsTemp");
    public StatisticsComponent componentHttpTemp = new StatisticsComponent("HttpTemp");
    public StatisticsComponent componentOperationTemp = new StatisticsComponent("OperationTemp");

    private HttpWebUploadFormTask uploadTask;

    public void AddRequestSample(string[] tags, ulong elapstime)
    {
        componentRequest.AddSample(tags, elapstime);
        // The JSON was serialized before the upload began, so these samples are not in it. After
        // an "ok" reply, they become the new main metrics.
        if (uploadTask != null && uploadTask.State == HttpUploadTask.UploadStatus.Uploading)
        {
            componentRequestTemp.AddSample(tags, elapstime);
        }
    }

    public void AddOperationSample(string[] tags)
    {
        componentOperation.AddSample(tags, 0);
        if (uploadTask != null && uploadTask.State == HttpUploadTask.UploadStatus.Uploading)
        {
            componentOperationTemp.AddSample(tags, 0);
        }
    }

    public void CheckPost()
    {
        if (uploadTask != null && uploadTask.State == HttpUploadTask.UploadStatus.Uploading)
        {
            return;
        }

        int endTime = System.Environment.TickCount;
        componentRequest.duration = endTime - startTime;

        componentHttp.duration = endTime - startTime;
        componentOperation.duration = endTime - startTime;
        AgentJsonData jsondata = new AgentJsonData();

        jsondata.agent.m = deviceModel;
        // For example, a width of 1920 and a height of 1080 give "1920,1080".
        jsondata.agent.r = string.Format("{0},{1}", screenWidth, screenHeight);

        // Empty components are left out. When all of them are empty, nothing is posted and
        // startTime is not reset, so the next duration covers the longer span.
        if (componentRequest.metrics.Count > 0)
            jsondata.com.Add(componentRequest);
        if (componentHttp.metrics.Count > 0)
            jsondata.com.Add(componentHttp);
        if (componentOperation.metrics.Count > 0)
            jsondata.com.Add(componentOperation);

        if (jsondata.com.Count > 0)
        {
            string jsonstr = JsonConvert.SerializeObject(jsondata);
            string url = @"http://" + App.ProxyMgr.ApplicationProxy.LogServerIp + "/post_relics";

            Dictionary<string, string> postdata = new Dictionary<string, string>();
	        postdata.Add("relic", jsonstr);
	        uploadTask = new HttpWebUploadFormTask (url, postdata, OnGetServerResponse);
	        App.TaskMgr.Exec(uploadTask.Exec());
        }
    }

    public void OnGetServerResponse(byte[] rawBytes)
    {
        // The response body is decoded as UTF-8 and compared exactly with "ok".
        string errnum = System.Text.Encoding.UTF8.GetString(rawBytes);

        // 服务器已经收到消息，准备下一个时间段
        if (errnum.Equals("ok"))
        {
            // The temp dictionaries are captured and the temps are replaced with new components
            // before the Clear calls below. Without this, those calls would empty the dictionaries
            // just handed to the main components.
            var req = componentRequestTemp.metrics; var http = componentHttpTemp.metrics; var op = componentOperationTemp.metrics;
            componentRequestTemp = new StatisticsComponent("RequestsTemp"); componentHttpTemp = new StatisticsComponent("HttpTemp"); componentOperationTemp = new StatisticsComponent("OperationTemp");
            // The swap into the main components is queued as a main-thread task, and startTime is
            // taken at the moment that task runs.
            App.TaskMgr.AddMainThreadTasks(()=>
                {
                    int endTime = System.Environment.TickCount;
                    componentRequest.metrics = req;
                    componentHttp.metrics = http;
                    componentOperation.metrics = op;
                    startTime = endTime;
                });
        }

        // On any reply other than "ok", the temp samples are dropped. The main components keep
        // everything, so the next post sends the earlier samples again together with the new ones.
        componentRequestTemp.Clear();
        componentHttpTemp.Clear();
        componentOperationTemp.Clear();
    }
}
