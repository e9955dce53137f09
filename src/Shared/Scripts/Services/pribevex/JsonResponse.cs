/*
 * Base for requests whose reply is kept as a parsed JSON object. Subclasses name the service, path
 * and HTTP method, add their parameters to the outgoing request and handle the reply.
 * HasValidResponse only reports whether Response has been set.
 */
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using HTTPRequest = BestHTTP.HTTPRequest;
using HTTPResponse = BestHTTP.HTTPResponse;
using HTTPMethods = BestHTTP.HTTPMethods;

namespace Shared.Scripts.Services.pribevex
{
	public abstract class JsonResponse : IBaseRequest
	{
		public JObject Response;

		public bool HasValidResponse => Response != null;

		public abstract string APIService { get; }
		public abstract string APIPath { get; }
		public abstract HTTPMethods Method { get; }
		
		public abstract void ApplyParameters(HTTPRequest request);
		public abstract IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs);
	}
}
