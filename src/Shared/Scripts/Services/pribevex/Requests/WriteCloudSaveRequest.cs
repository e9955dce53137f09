/*
 * Uploads a save string to /save/{pid}/{bucket} on the "cloud_save" service, posting the last
 * known etag together with the data. After NBSService parses the JSON reply, PostRequestRoutine
 * sorts the outcome into three results. A 409 returns the server's etag and data as a Conflict. A
 * 200 keeps the local data as the remote copy with the new etag. Anything else, including no
 * response, is Failed.
 */
using System.Collections;
using BestHTTP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Requests
{
    public class WriteCloudSaveRequest : JsonResponse
    {
        public WriteCloudSaveRequest(string bucketName, string localData, string pid, string currentEtag)
        {
            BucketName = bucketName;
            LocalData = localData;
            Pid = pid;
            CurrentETag = currentEtag;
        }

        public enum eResult
        {
            Success,
            Conflict,
            Failed
        }
        public eResult Result {get; private set;}

        public override void ApplyParameters(HTTPRequest request)
        {
            request.AddField("etag", CurrentETag);
            request.AddField("data", LocalData);
        }

        public override IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs)
        {
            // resp?.StatusCode is a nullable int, so a missing response matches neither code and
            // falls through to Failed.
            if (resp?.StatusCode == 409)
            { //Conflict
                // Response is the JObject that NBSService parsed, and it is empty when the body
                // was not JSON.
                RemoteEtag = Response.Value<string>("etag");
                RemoteData = Response.Value<string>("data");
                Result = eResult.Conflict;
            }
            else if (resp?.StatusCode == 200)
            {
                RemoteEtag = Response.Value<string>("etag");
                RemoteData = LocalData;
                Result = eResult.Success;
            }
            else
            {
                // On failure only RemoteData is cleared; RemoteEtag keeps its earlier value.
                RemoteData = null;
                Result = eResult.Failed;
            }
            yield break;
        }
        public string BucketName { get; private set; }
        public string LocalData { get; private set; }
        public string RemoteData { get; private set; }
        public string RemoteEtag { get; private set; }
        public string Pid { get; private set; }
        public string CurrentETag { get; private set; }
        public override string APIService
        {
            get { return "cloud_save"; }
        }
        public override string APIPath
        {
            // For example, pid "p1" and bucket "main" give /save/p1/main.
            get { return "/save/" + Pid + "/" + BucketName; }
        }
        public override HTTPMethods Method
        {
            get { return HTTPMethods.Post; }
        }

    }
}
