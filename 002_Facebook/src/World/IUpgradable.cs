namespace World
{
	/// <summary>
	/// A café device whose level DeviceLevel.TryUpgrade raises, and whose timers the café ticks.
	/// </summary>
	public interface IUpgradable
	{
		DeviceLevel Level { get; }

		void Update(float deltaT);
	}
}
