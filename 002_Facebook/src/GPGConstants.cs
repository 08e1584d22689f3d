/// <summary>
/// Constant string ids for five achievements, plus the Android package name. Because they are
/// const, they can be used in switch cases and attribute arguments.
/// </summary>
public static class GPGConstants 
{
	public const string achievement_first_star = "YOUR_ACHIEVEMENT_ID_FIRST_STAR";
	public const string achievement_3_devices = "YOUR_ACHIEVEMENT_ID_3_DEVICES";
	public const string achievement_30_gold_levels = "YOUR_ACHIEVEMENT_ID_30_GOLD_LEVELS";
	public const string achievement_first_critic = "YOUR_ACHIEVEMENT_ID_FIRST_CRITIC";
	public const string package_name = "org.elnotor.puzzle";
	public const string achievement_3_recipes = "YOUR_ACHIEVEMENT_ID_3_RECIPES";
}
