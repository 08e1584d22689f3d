using UserData.Settings;

namespace UI.Extensions
{
    public static class UILevelExtensions
    {
        /// <summary>
        /// The level number the player sees. For a fair level it is its place in the fair's chain,
        /// to which callers append "/count".
        /// </summary>
        public static string GetLevelNumber(this LevelConfig cfg, object x = null)
        {
            return cfg.Number.ToString();
        }
    }
}
