/*
 * Ways Chartboost can treat the status bar, counted from zero.
 */
namespace ChartboostSDK
{
	public enum CBStatusBarBehavior
	{
		Ignore = 0,
		RespectButtons,
		Respect,
	}
}
