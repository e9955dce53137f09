/*
 * Holds a typed response object, created empty at construction, and exposes it untyped through
 * BaseResponse, whose setter casts back to R.
 */
namespace Shared.Scripts.Services.pribevex
{
	public class BaseResponseT<R> : IBaseResponse where R : new()
	{
		protected R response = new R();
		
		public R Response => response;

		public object BaseResponse
		{
			get { return response; }
			set { response = (R)value; }
		}

		public bool HasValidResponse => BaseResponse != null;
	}
}
