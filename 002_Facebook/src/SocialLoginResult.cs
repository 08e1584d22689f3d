/// <summary>
/// Login outcome: success, success that needs a reload, or failure.
/// </summary>
public enum SocialLoginResult
{
	Success,
	SuccessWithReload,
	Failed
}
