// Stands in for PygmyMonkey Advanced Builder's app parameters: the build's version and code, from the settings APP_BUNDLE_VERSION (default "1.0.0") and APP_BUNDLE_CODE (default 1).
namespace PygmyMonkey.AdvancedBuilder
{
    using System;

    public class AppParameters
    {
        private static readonly AppParameters s_instance = new AppParameters();

        private AppParameters()
        {
            string version = Environment.GetEnvironmentVariable("APP_BUNDLE_VERSION");
            bundleVersion = string.IsNullOrEmpty(version) ? "1.0.0" : version;
            int code;
            bundleCode = int.TryParse(Environment.GetEnvironmentVariable("APP_BUNDLE_CODE"), out code) ? code : 1;
        }

        public static AppParameters Get
        {
            get { return s_instance; }
        }

        public string bundleVersion { get; private set; }

        public int bundleCode { get; private set; }
    }
}
