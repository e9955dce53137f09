using System.Collections;

/// <summary>
/// A scene root that is handed a parameter when its scene is loaded.
/// </summary>
public abstract class SceneRootT<TP> : SceneRoot
{
	public TP Parameter { get; protected set; }

	public IEnumerator SceneInitT(TP param)
	{
		Parameter = param;
		return SceneInit();
	}
}
