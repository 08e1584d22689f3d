/*
 * Status codes for a purchase, with fixed numeric values from 0 to 2.
 */
namespace Network.Puzzle.Types
{
	public enum PurchaseStatus
	{
		Processing = 0,
		NeedClarification = 1,
		Confirmed = 2
	}
}
