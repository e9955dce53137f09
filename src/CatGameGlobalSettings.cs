/// <summary>
/// Game-wide switches and limits. RemoteConfigService copies remote config values onto these
/// public static fields by name, so each name is also a remote config key.
/// </summary>
public class CatGameGlobalSettings
{
	// Version gate: a build below these minimums is sent to the update screen.
	public static int LowestMajorVersion = 0;
	public static int LowestMinorVersion = 0;

	// Debug modes.
	public static bool RunTutorial = false;
	public static bool AITest = false;
	public static bool AITestNoUI = true;
	public static bool AutoPlay = false;
	public static bool ForceScoreSubmission = false;
	public static int NumAIPlayers = 2;
	public static int NumAIGames = 10;

	// Log switches.
	public static bool NBSLogs = true;
	public static bool NBSRequestLogs = false;
	public static bool RemoteSettingsLogs = true;
	public static bool LocalisationLogs = true;
	public static bool SceneManagerLogs = true;
}
