namespace Shared.Scripts.Services.pribevex
{
	public interface INBSOAuth
	{
		/// <summary>
		/// Drops the token, so the next signed request logs in again.
		/// </summary>
		void Invalidate();
	}
}
