/// <summary>
/// The backend environment this build talks to, chosen by a build define: BUILD_PRODUCTION,
/// BUILD_STAGING, or neither for a development build.
/// </summary>
public static class BuildVersion
{
	public enum Environment
	{
		Dev,
		Staging,
		Production
	}

	public static Environment GetEnvironment()
	{
#if BUILD_PRODUCTION
		return Environment.Production;
#elif BUILD_STAGING
		return Environment.Staging;
#else
		return Environment.Dev;
#endif
	}
}
