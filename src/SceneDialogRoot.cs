/// <summary>
/// The root of a dialog scene, spawned on top of the current scene by SceneDirector.SpawnDialog.
/// </summary>
public abstract class SceneDialogRoot : SceneRoot
{
}
