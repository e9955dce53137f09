/// <summary>
/// Told when the application is paused and resumed.
/// </summary>
public interface IApplicationSuspendHandler
{
	void OnSuspend();
	void OnResume();
}
