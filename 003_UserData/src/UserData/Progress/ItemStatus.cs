/*
 * Item states, from NotAvailable at zero through Available, Bought and Obsolete.
 */
namespace UserData.Progress
{
    public enum ItemStatus
    {
        NotAvailable,
        Available,
        Bought,
        Obsolete
    }
}
