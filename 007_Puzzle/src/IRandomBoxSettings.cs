namespace Puzzle
{
    public interface IRandomBoxSettings
    {
        /// <summary>
        /// -1 when the level has no random box.
        /// </summary>
        int RandomBoxId { get; }
        int RandomBoxLayerCount { get; }
    }
}
