// Stands in for the native deep-link plugin: the game was not opened through a link, so there is no URL and no value.
namespace ImageManager.Promotion
{
    public static class AndroidDeepLink
    {
        public static string GetURL()
        {
            return null;
        }

        public static string GetValueInString(string key)
        {
            return null;
        }

        public static int GetValueInInt(string key)
        {
            return 0;
        }
    }
}
