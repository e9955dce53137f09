using UnityEngine;

/// <summary>
/// The scene of the players' catteries.
/// </summary>
public class CatteryUIRoot : SceneRoot
{
	[SerializeField]
	private CatteryUI _cattery;
}
