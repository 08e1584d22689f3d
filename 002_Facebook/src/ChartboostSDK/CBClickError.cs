/*
 * Error codes for a Chartboost ad click, counted from zero.
 */
namespace ChartboostSDK
{
	public enum CBClickError
	{
		UriInvalid	= 0,
		UriUnrecognized,
		AgeGateFailure,
		Internal,
	}
}
