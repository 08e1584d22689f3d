/// <summary>
/// Marks a row of the postbox window: a friend's message, a real gift or a watch prize.
/// </summary>
public interface IPostWindowMessageElement
{
}
