using DragonBones;
using UnityEngine;

/// <summary>
/// The cat that dances on the curtains while a scene loads.
/// </summary>
public class TitleCatAnim : MonoBehaviour
{
	public UnityArmatureComponent anim;
	public RendererFixup rendererFixup;

	public void PlayLoop()
	{
		rendererFixup.enabled = true;
		anim.dbanimation.Play("loop", 0);
	}
}
