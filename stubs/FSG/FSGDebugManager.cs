// Stands in for the maker's log-submission client (FSG.Log): posts a support request with the captured log lines.
using System;
using System.Net.Http;
using System.Text;
using FSG.Log.Requests;
using FSG.Log.Responses;
using Newtonsoft.Json;
using UnityEngine;

namespace FSG.Log.Requests
{
    public class LogsServiceSubmissionRequest
    {
        public string projectCode;
        [JsonIgnore] public string serviceURL;
        public string playerId;
        public string playerDisplayName;
        public string subject;
        public string body;
        public string[] logs;
    }
}

namespace FSG.Log.Responses
{
    public class LogsServiceSubmissionResponse
    {
    }
}

namespace FSG.Log
{
    public class FSGDebugManager : FSGSingleton<FSGDebugManager>
    {
        // The address written into the game's service URL; LOG_SERVICE_ADDRESS replaces it.
        private const string FIXED_SERVICE_ADDRESS = "203.0.113.10:7777";

        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// Posts the request as JSON, with the lines FSGDebug has logged, and calls back on the main thread.
        /// </summary>
        public void SendLogs(LogsServiceSubmissionRequest request, Action<LogsServiceSubmissionResponse> onSuccess, Action<string> onError)
        {
            string address = Environment.GetEnvironmentVariable("LOG_SERVICE_ADDRESS");
            string url = request.serviceURL.Replace(FIXED_SERVICE_ADDRESS, string.IsNullOrEmpty(address) ? "127.0.0.1:7777" : address);
            request.logs = FSGDebug.Lines;
            StringContent content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");

            _http.PostAsync(url, content).ContinueWith(task =>
            {
                string error = null;
                if (task.IsFaulted || task.IsCanceled)
                    error = task.Exception != null ? task.Exception.GetBaseException().Message : "timed out";
                else if (!task.Result.IsSuccessStatusCode)
                    error = string.Format("{0} {1}", (int)task.Result.StatusCode, task.Result.ReasonPhrase);

                EngineHost.Post(() =>
                {
                    if (error != null)
                    {
                        FSGDebug.LogErrorFormat("Log submission to {0} failed: {1}", url, error);
                        onError(error);
                    }
                    else
                    {
                        onSuccess(new LogsServiceSubmissionResponse());
                    }
                });
            });
        }
    }
}
