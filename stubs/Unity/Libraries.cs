// Stand-ins for small outside libraries: TextMesh Pro's text label and font asset, and Odin
// Inspector's Required attribute (an editor check, nothing at run time).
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
