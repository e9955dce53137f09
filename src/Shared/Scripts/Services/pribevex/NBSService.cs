/*
 * Client for a backend reached through service discovery. It fetches a service registry from the
 * root API, then sets up OAuth online when an auth service is listed and offline otherwise. If no
 * device credentials are stored, it registers a random device id and password, saves them in
 * PlayerPrefs, reloads the credentials and then logs the device in. Every API call goes through
 * APIRequest, which signs the request and retries once after a 401 by invalidating the token.
 * Typed and JSON request objects supply the service, path, method and parameters, receive the
 * parsed response, and then run their own post-processing.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using BestHTTP;
using CatGame.Scripts.Logic;
using CatGame.Scripts.Services;
using JMExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Shared.Scripts.Services.pribevex
{

    public class NBSService : AsyncService, INBSService
    {
        [Inject] private CoroutineRunner _runner;
        [Inject] private NBSConnectionList _connections;
        /// <summary>
        /// Null until LoadRoutine creates it. PlayerId returns an empty string while it is null.
        /// </summary>
        private NBSOAuth _oauth;
        /// <summary>
        /// Starts empty, so lookups made before discovery find no services; ServiceDiscoveryRoutine
        /// replaces it.
        /// </summary>
        private ServiceRegistry services = new ServiceRegistry();

        public string PlayerId => _oauth != null ? _oauth.Token.pid : String.Empty;

        //Warning caller should set header content type
        private HTTPRequest CreateRequest(Uri url, HTTPMethods method)
        {
            return new HTTPRequest(url, method);
        }

        /// <summary>
        /// JsonUtility writes this as a "device" object holding "did" and "password", which is the
        /// body the signup call posts.
        /// </summary>
        [System.Serializable]
        private class DeviceSignup
        {
            [System.Serializable]
            public class Device
            {
                public string did;
                public string password;
            }

            public Device device;
        }


        /// <summary>
        /// Only data.pid is read from the signup reply.
        /// </summary>
        [System.Serializable]
        private class DeviceSignupResponse
        {
            [System.Serializable]
            public class Data
            {
                public string did;
                public string pid;
            }

            public Data data;
        }

        /// <summary>
        /// Reads the default connection on every access rather than caching it.
        /// </summary>
        private NBSConnectionData ConnectionData
        {
            get { return _connections.GetDefault(); }
        }

        /// <summary>
        /// Builds 12 characters from the 21-character alphabet, one cryptographic random 32-bit
        /// value per character taken modulo 21. For example, the value 100 gives index 100 % 21 =
        /// 16, which is the character '2'.
        /// </summary>
        static string GenerateRandString()
        {
            const string chars = "cmnpsdfghkqwrxzv23457";
            string passwordStr = string.Empty;

            using (var rng = new RNGCryptoServiceProvider())
            {
                var buffer = new byte[4];
                for (int i = 0; i < 12; i++)
                {
                    rng.GetBytes(buffer);
                    int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)chars.Length);
                    passwordStr = passwordStr + chars[index];
                }
            }

            return passwordStr;
        }


        /// <summary>
        /// Returns the UTF-8 bytes of JsonUtility's JSON for the object. The caller sets the
        /// content-type header itself.
        /// </summary>
        byte[] encodeBody<T>(T toEncode)
        {
            string body = JsonUtility.ToJson(toEncode);
            return System.Text.Encoding.UTF8.GetBytes(body);
        }

        IEnumerator DeviceSignupRoutine()
        {
            string deviceId = GenerateRandString();
            string devicePass = GenerateRandString();

            var request = CreateRequest(APIPath("auth", "/devices"), HTTPMethods.Post);
            request.AddHeader("content-type", "application/json");

            request.RawData = encodeBody(new DeviceSignup()
            {
                device = new DeviceSignup.Device()
                {
                    did = deviceId,
                    password = devicePass
                }
            }); //Must follow POST arg order

            // Sent through APIRequest, so the signup is itself signed by the OAuth client.
            yield return APIRequest(request);

            var resp = request.Response;
            // Only 201 counts as success. Any other status, or no response at all, leaves
            // PlayerPrefs untouched.
            if (resp != null && resp.StatusCode == 201)
            {
                var signup = UnwrapResponseT<DeviceSignupResponse>(resp);
                //Save Credentials

                PlayerPrefs.SetString("pid", signup.data.pid);
                PlayerPrefs.SetString("device_id", deviceId);
                PlayerPrefs.SetString("device_password", devicePass);

                if (CatGameGlobalSettings.NBSLogs)
                {
                    Debug.Log("#NBS# Device registration complete");
                    Debug.Log($"#NBS# PlayerId:   {signup.data.pid}");
                    Debug.Log($"#NBS# DeviceId:   {deviceId}");
                }
            }
            else
            {
                if (CatGameGlobalSettings.NBSLogs)
                {
                    Debug.Log("#NBS# Device registration failed");
                    Debug.Log("#NBS# " + resp?.DataAsText);
                }
            }

            // Reloaded whether or not signup succeeded, because LoadRoutine checks
            // HasDeviceCredentials right after this returns.
            _oauth.LoadCredentials();
        }

        IEnumerator ServiceDiscoveryRoutine()
        {
            // Sent directly rather than through APIRequest, because no OAuth client exists yet
            // during the first discovery.
            var discoverReq = new HTTPRequest(RootAPIPath("/services/1"), HTTPMethods.Get);
            yield return discoverReq.Send();

            var resp = discoverReq.Response;
            // No response means a connection failure, and services keeps whatever value it already
            // had.
            if (resp == null)
            {
                Debug.LogWarning("#NBS#Connection error logging into NorvoZo");
                yield break;
            }

            if (resp != null && resp.StatusCode == 200)
            {
                services = JsonUtility.FromJson<ServiceRegistry>(discoverReq.Response.DataAsText);
                foreach (ServiceInfo service in services.services)
                {
                    Debug.Log($"#NBS# Name:     {service.name}");
                    Debug.Log($"#NBS# URL:   {service.url}");
                    Debug.Log($"#NBS# Status:   {service.Status}");
                    Debug.Log($"#NBS# Availability:   {service.PercentAvailable}");
                    Debug.Log($"#NBS# --------------------------------------------");
                }
            }
            else
            {
                // Any non-200 reply resets the registry to an empty one before LoadRoutine checks
                // HasServices.
                services = new ServiceRegistry();
                Debug.LogWarning("#NBS#Error retrieving services: " + resp.StatusCode + " " + resp.DataAsText);
            }
        }

        private static int CountOccurences(string needle, string haystack)
        {
            return (haystack.Length - haystack.Replace(needle, string.Empty).Length) / needle.Length;
        }

        private bool ValidateServiceURL(string urlStr)
        {
            if (CountOccurences("//", urlStr) != 1 || CountOccurences("api", urlStr) != 1)
            {
                Debug.LogError("URL looks invalid: " + urlStr);
                return false;
            }
            return true;
        }

        public Uri RootAPIPath(string path)
        {
            string url = ConnectionData.URL + "/api" + path;
            ValidateServiceURL(url);
            return new Uri(url);
        }

        public bool ServiceAvailable(string service)
        {
            return services.ServiceAvailable(service);
        }

        /// <summary>
        /// An unavailable service is only logged, and the registry is still indexed by that name.
        /// The method returns null when the built URL fails validation.
        /// </summary>
        public Uri APIPath(string service, string path)
        {
            if (!services.ServiceAvailable(service))
            {
                Debug.LogError("Service not available: " + service);
            }

            string url = services[service].url + path;
            if (!ValidateServiceURL(url))
            {
                return null;
            }

            return new Uri(url);
        }


        protected override IEnumerator LoadRoutine()
        {
            if (CatGameGlobalSettings.NBSLogs)
            {
                Debug.Log("#NBS# Initializing NBS with: ");
                Debug.Log("#NBS# -------------------------------------");
                Debug.Log($"#NBS# URL:          {ConnectionData.URL}");
                Debug.Log($"#NBS# ClientId:     {ConnectionData.ClientId}");
                Debug.Log("#NBS# -------------------------------------");
            }

            // Discovery has to finish first, because both the offline decision and the auth URL
            // come from the registry.
            yield return ServiceDiscoveryRoutine();

            // With no registry, loading ends with offline OAuth and no signup or login.
            if (!services.HasServices)
            {
                _oauth = NBSOAuth.CreateOffline();
                _oauth.LoadCredentials();
                yield break;
            }

            if (!services.ServiceAvailable("auth"))
            {
                Debug.LogWarning("#NBS# Required service missing: auth");
                _oauth = NBSOAuth.CreateOffline();
                _oauth.LoadCredentials();
                yield break;
            }

            _oauth = NBSOAuth.CreateOnline(APIPath("auth", "/auth"), 
                ConnectionData.ClientId, ConnectionData.ClientSecret);
            _oauth.LoadCredentials();
            
            // Signup runs only when no credentials are stored. The check repeats below because
            // signup can fail.
            if (!_oauth.HasDeviceCredentials)
                yield return DeviceSignupRoutine();

            if (!_oauth.HasDeviceCredentials)
            {
                if (CatGameGlobalSettings.NBSLogs)
                {
                    Debug.LogWarning("#NBS# Failed to register new device"); 
                }
                yield break;
            }

            // A failed login is only logged and loading still ends normally, so dependent services
            // go on without a valid token.
            yield return _oauth.DeviceLoginRoutine();
            if (!_oauth.HasValidPrivateToken)
            {
                if (CatGameGlobalSettings.NBSLogs)
                {
                    Debug.Log("#NBS#No valid auth token retrieved during initialization");
                }
                yield break;
            }

            if (CatGameGlobalSettings.NBSLogs)
            {
                Debug.Log("#NBS#Finished initialising NorvoZo");
            }
        }

        public INBSOAuth OAuth => _oauth;

        /// <summary>
        /// Sends at most twice. A 401 invalidates the token, and the loop signs and sends again;
        /// any other status, or no response, ends it. For example, 401 then 200 gives two sends and
        /// keeps the 200, while two 401s leave the second 401 as the response. If signing fails,
        /// the request is never sent.
        /// </summary>
        private IEnumerator APIRequest(HTTPRequest request)
        {
            int tryCount = 0;
            while (tryCount < 2)
            {

                var signResult = new NBSOAuthSignResponse();
                yield return _oauth.SignRequestRoutine(signResult, request);
                if (signResult.Result == NBSOAuthSignResponse.eResult.Fail)
                {
                    yield break;
                }

                yield return request.Send();

                if (request.Response == null || request.Response.StatusCode != 401)
                {
                    yield break;
                }

                _oauth.Invalidate();
                ++tryCount;
            }
        }

        /// <summary>
        /// Returns null when there is no response or the status falls outside 200–299; otherwise
        /// JsonUtility parses the body into responseType.
        /// </summary>
        private object UnwrapResponse(HTTPResponse response, System.Type responseType)
        {
            //Connection issue error
            if (response == null)
            {
                Debug.LogWarning("#NBS#Connection error to NorvoZo");
                return null;
            }

            if (CatGameGlobalSettings.NBSRequestLogs)
            {
                Debug.Log(response.DataAsText);
            }
            if (response.StatusCode >= 200 && response.StatusCode < 300)
            {
                return JsonUtility.FromJson(response.DataAsText, responseType);
            }
            else
            {
                Debug.LogWarning("#NBS#API Error NorvoZo: " + response.StatusCode + " " + response.DataAsText);
                return null;
            }
        }

        private T UnwrapResponseT<T>(HTTPResponse response)
        {
            return (T)UnwrapResponse(response, typeof(T));
        }



        /// <summary>
        /// The request object also holds its response. The runtime type of BaseResponse picks the
        /// type to parse into, and BaseResponse is then overwritten with the result, which may be
        /// null. PostRequestRoutine still runs afterwards with the raw response.
        /// </summary>
        public IEnumerator RequestRoutine<T>(T genRequest) where T : IBaseResponse, IBaseRequest
        {
            var req = CreateRequest(APIPath(genRequest.APIService, genRequest.APIPath), genRequest.Method);
            genRequest.ApplyParameters(req);
            yield return APIRequest(req);
            genRequest.BaseResponse = UnwrapResponse(req.Response, genRequest.BaseResponse.GetType());
            yield return genRequest.PostRequestRoutine(req.Response, this);
        }

        public void RunRequest<T>(T genRequest) where T : IBaseResponse, IBaseRequest
        {
            // Runs fire-and-forget on the shared runner; callers read the results off genRequest
            // once it finishes.
            _runner.Run(RequestRoutine(genRequest));
        }

        public IEnumerator JsonRequestRoutine(JsonResponse jsonRequest)
        {
            var req = CreateRequest(APIPath(jsonRequest.APIService, jsonRequest.APIPath), jsonRequest.Method);
            jsonRequest.ApplyParameters(req);

            yield return APIRequest(req);
            try
            {
                // With no response, reading DataAsText throws into this catch as well, so Response
                // ends up as an empty JObject.
                jsonRequest.Response = JObject.Parse(req.Response.DataAsText);
            }
            catch (Exception e)
            {
                Debug.Log("Failed to parse JSON response: " + e);
                jsonRequest.Response = new JObject();
            }
            yield return jsonRequest.PostRequestRoutine(req.Response, this);
        }

        public void RunJsonRequest(JsonResponse jsonRequest)
        {
            _runner.Run(JsonRequestRoutine(jsonRequest));
        }
    }
}
