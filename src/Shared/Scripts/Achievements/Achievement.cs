using UnityEngine;

namespace Shared.Scripts.Achievements
{
	public class Achievement
	{
		public readonly string achievementID;

		public Achievement(string id)
		{
			achievementID = id;
			// The art is not here: each icon is a blank placeholder named after its achievement.
			Icon = new Sprite { name = id };
		}

		public Sprite Icon { get; }
	}
}
