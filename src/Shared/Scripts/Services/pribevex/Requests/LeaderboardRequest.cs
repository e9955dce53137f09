/*
 * Fetches friends or global leaderboard entries from the "leaderboards" service using a GET with
 * no parameters. The Type given at construction picks the path. The reply is parsed into
 * ResponseData, a list of entries with name, pid, score, rank and img.
 */
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using CatGame.Scripts.Services;
using Newtonsoft.Json;
using Shared.Scripts.Services.pribevex.Core;
using UnityEngine;

namespace Shared.Scripts.Services.pribevex.Requests
{
    public class LeaderboardRequest : BaseResponseT<LeaderboardRequest.ResponseData>, IBaseRequest
    {
        /// <summary>
        /// This is the nested Type enum below, not System.Type.
        /// </summary>
        private Type type;

        public LeaderboardRequest(Type type)
        {
            this.type = type;
        }

        public void ApplyParameters(HTTPRequest request)
        {
        }

        public IEnumerator PostRequestRoutine(HTTPResponse response, INBSService nbs)
        {
            /* Do Nothing */
            yield break;
        }

        public string APIPath
        {
            get
            {
                // Any value outside the two members, such as (Type)5, throws InvalidLeaderboard
                // when the path is read. NBSService reads it before it creates the request.
                switch (type)
                {
                    case Type.Friends:
                        return "/leaderboard/friends";
                    case Type.Global:
                        return "/leaderboard/global";
                    default:
                        throw new InvalidLeaderboard();
                }
            }
        }

        public string APIService
        {
            get { return "leaderboards"; }
        }

        public HTTPMethods Method
        {
            get { return HTTPMethods.Get; }
        }

        public enum Type
        {
            Friends,
            Global
        }

        public class InvalidLeaderboard : System.Exception
        {
        }

        /// <summary>
        /// The fields are public and the class is [Serializable] so that JsonUtility can fill them
        /// from the reply.
        /// </summary>
        [System.Serializable]
        public class Entry
        {
            public string name;
            public string pid;
            public int score;
            public int rank;
            public string img;
        }

        [System.Serializable]
        public class ResponseData
        {
            public List<Entry> entries;
        }
    }
}
