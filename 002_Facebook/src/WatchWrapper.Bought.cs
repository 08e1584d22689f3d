using System.Linq;
using UserData.Progress;
using UserData.Settings;

public partial class WatchWrapper
{
	/// <summary>
	/// The player's bought device of the given config type, or null while none is bought.
	/// </summary>
	private static TItem GetBought<TConfig, TItem>()
		where TConfig : ItemConfig
		where TItem : Item
	{
		return ProfileWrapper.Inst.Items.OfType<TItem>(ItemStatus.Bought).FirstOrDefault(a => a.Config is TConfig);
	}
}
