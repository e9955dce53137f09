/// <summary>
/// A message from a UI control to the scenes, such as a changed setting.
/// </summary>
public interface IGameMessage
{
}

public interface IGameMessageHandler
{
	/// <summary>
	/// True when the message was handled here.
	/// </summary>
	bool HandleMessage(IGameMessage msg);
}
