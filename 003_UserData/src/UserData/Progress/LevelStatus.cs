/*
 * Level states in order NotAvailable, Visible, Available, Cleard; NotAvailable is the default.
 */
namespace UserData.Progress
{
    public enum LevelStatus
    {
        NotAvailable,
        Visible,
        Available,
        Cleard
    }
}
