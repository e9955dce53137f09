// Stand-ins for small outside libraries: TextMesh Pro's text label and font asset, DragonBones'
// animation player, and Odin Inspector's Required attribute (an editor check, nothing at run time).
using System;
using UnityEngine;

namespace TMPro
{
	public class TMP_FontAsset : UnityEngine.Object { }

	public class TextMeshProUGUI : Behaviour
	{
		public string text { get; set; } = string.Empty;
		public TMP_FontAsset font { get; set; }
	}
}

namespace Sirenix.OdinInspector
{
	[AttributeUsage(AttributeTargets.Field)]
	public class RequiredAttribute : Attribute { }
}

namespace DragonBones
{
	/// <summary>Stand-in for a skeletal animation player: it only keeps what it was told to play.</summary>
	public class Animation
	{
		public bool isPlaying { get; private set; }

		public void Play(string animationName, int playTimes) => isPlaying = true;

		public void Stop() => isPlaying = false;
	}

	public class UnityArmatureComponent : MonoBehaviour
	{
		public Animation dbanimation { get; } = new Animation();
	}
}
