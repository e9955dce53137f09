/*
 * Posts a token from the "facebook" service as form fields to /me/fb, with confirm_switch always
 * set to "true". NBSService parses the reply into the empty ResponseData and then runs
 * PostRequestRoutine. A 401 that survives APIRequest's retry gets one more token invalidation
 * here.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using CatGame.Scripts.Logic;
using CatGame.Scripts.Services;
using Newtonsoft.Json;
using Shared.Scripts.Services.pribevex.Core;

namespace Shared.Scripts.Services.pribevex.Requests
{
    public class FBLoginRequest : BaseResponseT<FBLoginRequest.ResponseData>, IBaseRequest
    {
        public static readonly string ServiceName = "facebook";
        public FBLoginRequest(string token)
        {
            this.token = token;
        }

        public void ApplyParameters(HTTPRequest request)
        {
            // A null token throws here, because ToString is called on it.
            request.AddField("token", token.ToString());
            request.AddField("confirm_switch", "true");
        }

        public IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs)
        {
            if (resp != null)
            {
                // A 401 reaches this point only when both of APIRequest's attempts returned 401,
                // so the token is invalidated again.
                if (resp.StatusCode == 401)
                {
                    nbs.OAuth.Invalidate();
                }
            }
            yield break;
        }

        public string token { get; private set; }
        public string APIService
        {
            get { return ServiceName; }
        }
        public string APIPath
        {
            get { return "/me/fb"; }
        }
        public HTTPMethods Method
        {
            get { return HTTPMethods.Post; }
        }

        [System.Serializable]
        public class ResponseData
        {
        }
    }
}
