namespace Shared.Scripts.Services.pribevex
{
	/// <summary>
	/// Holds a parsed reply; the runtime type of the value picks what the reply is parsed into.
	/// </summary>
	public interface IBaseResponse
	{
		object BaseResponse { get; set; }
	}
}
