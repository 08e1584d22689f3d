/*
 * Two visitor states; Spawned is zero, so it is the default.
 */
namespace UserData.Progress
{
    public enum VisitorStatus
    {
        Spawned,
        Hidden
    }
}
