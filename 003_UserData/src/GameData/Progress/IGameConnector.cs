/*
 * Declares a single event that passes a float value to its subscribers.
 */
namespace GameData.Progress
{
    public interface IGameConnector
    {
        event System.Action<float> OnUpdate;
    }
}
