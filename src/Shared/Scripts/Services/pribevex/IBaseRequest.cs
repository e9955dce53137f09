using System.Collections;
using BestHTTP;

namespace Shared.Scripts.Services.pribevex
{
	/// <summary>
	/// Describes an API call: the service, the path, the method and its parameters, and what is done
	/// with the reply.
	/// </summary>
	public interface IBaseRequest
	{
		string APIService { get; }
		string APIPath { get; }
		HTTPMethods Method { get; }
		void ApplyParameters(HTTPRequest request);
		IEnumerator PostRequestRoutine(HTTPResponse resp, INBSService nbs);
	}
}
