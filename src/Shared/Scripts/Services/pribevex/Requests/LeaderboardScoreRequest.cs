/*
 * Posts one level score to /event/levelscore on the "leaderboards" service. Json.NET serialises
 * the whole PlayerScoreDetails object into a single "score" form field. The reply is parsed into
 * an empty ResponseData, and there is no post-processing.
 */
using System.Collections;
using BestHTTP;
using CatGame.Scripts.Logic;
using CatGame.Scripts.Services;
using Newtonsoft.Json;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Requests
{
    public class LeaderboardScoreRequest : BaseResponseT<LeaderboardScoreRequest.ResponseData>, IBaseRequest
    {
        public LeaderboardScoreRequest(PlayerScoreDetails score)
        {
            Score = score;
        }

        public void ApplyParameters(HTTPRequest request)
        {
            request.AddField("score", JsonConvert.SerializeObject(Score));
        }

        /// <summary>
        /// Set once in the constructor and read only when the parameters are applied.
        /// </summary>
        public PlayerScoreDetails Score { get; private set; }

        public IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs)
        {
            yield break;
        }

        public string APIService
        {
            get { return "leaderboards"; }
        }

        public string APIPath
        {
            get { return "/event/levelscore"; }
        }

        public HTTPMethods Method
        {
            get { return HTTPMethods.Post; }
        }

        public class ResponseData
        {
        }
    }
}
