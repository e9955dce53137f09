namespace JMExtensions
{
	public static class SceneManagerExt
	{
		/// <summary>
		/// A scene is named after the type of its root component.
		/// </summary>
		public static string GetSceneName<T>()
		{
			return typeof(T).Name;
		}
	}
}
