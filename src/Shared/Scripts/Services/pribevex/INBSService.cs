using System.Collections;

namespace Shared.Scripts.Services.pribevex
{
	/// <summary>
	/// The backend client that signs and sends requests to the online services.
	/// </summary>
	public interface INBSService
	{
		INBSOAuth OAuth { get; }
		string PlayerId { get; }
		bool ServiceAvailable(string service);
		IEnumerator JsonRequestRoutine(JsonResponse jsonRequest);
		IEnumerator RequestRoutine<T>(T genRequest) where T : IBaseResponse, IBaseRequest;
		void RunRequest<T>(T genRequest) where T : IBaseResponse, IBaseRequest;
	}
}
