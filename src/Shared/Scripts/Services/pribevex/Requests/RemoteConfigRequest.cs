/*
 * Fetches a named config with a GET to /config/{name} on "config_service", sending the hash of the
 * data already held as an etag header. NBSService's JSON path stores the body in Response, and
 * NewData reports whether the reply counts as fresh.
 */
using System.Collections;
using BestHTTP;
using Newtonsoft.Json;
 
namespace Shared.Scripts.Services.pribevex.Requests 
{
    public class RemoteConfigRequest : JsonResponse
    {
        public static readonly string ServiceName = "config_service";
        public RemoteConfigRequest(string configName, string dataHash)
        {
            ConfigName = configName;
            DataHash = dataHash;
        }
        public override void ApplyParameters(HTTPRequest request)
        {
            // DataHash is sent as-is. A 304 (Not Modified) reply means nothing has changed since
            // that hash.
            request.AddHeader("etag", DataHash);
        }

        public override IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs)
        {
            // Anything other than 304, errors included, counts as new data. No response at all
            // brings none.
            NewData = resp != null && resp.StatusCode != 304;
            yield break;
        }
        public string ConfigName { get; private set; }
        public string DataHash { get; private set; }
        public bool NewData { get; private set; }
        public override string APIService {
            get { return ServiceName; }
        }

        public override string APIPath
        {
            // For example, the config name "game" gives /config/game.
            get { return "/config/" + ConfigName; }
        }
        
        public override HTTPMethods Method
        {
            get { return HTTPMethods.Get; }
        }

    }
}
