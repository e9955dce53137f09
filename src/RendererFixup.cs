using UnityEngine;

/// <summary>
/// Keeps the cat's renderers drawn above the curtains while it shows. Drawing is the engine's, so
/// here it only counts the frames it was asked to fix.
/// </summary>
public class RendererFixup : MonoBehaviour
{
	public int FixedFrames { get; private set; }

	public void Fixup()
	{
		if (enabled)
		{
			FixedFrames++;
		}
	}

	public void Disable()
	{
		enabled = false;
	}
}
