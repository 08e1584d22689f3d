// Stands in for the Unity engine's Application, SceneManager and the device services (Screen, Input, SystemInfo, Caching, WWW): plain values read from the machine; there is no screen, touch or key device.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Unity gives the player's own per-app data folder; here the path comes from EngineHost,
        /// which uses a path set by the host, the UNITY_PERSISTENT_DATA_PATH variable, or a folder
        /// under the temp directory, and creates it on each read.
        /// </summary>
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        // Loading a scene only records its name.
        public static string loadedLevelName { get; private set; } = "";
        public static void LoadLevel(string name) { loadedLevelName = name; }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// The machine's real connection is never checked, so this always reports a local network.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string bundleIdentifier => "com.example.puzzlecafe";
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only English and Russian are mapped, and every other UI culture gives Unknown,
                // where Unity names many more languages.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        // No browser here: the URL is printed.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        // The host decides when to stop: the request is printed.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        internal static void Reset()
        {
            loadedLevelName = "";
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity's read-only width and height, these can be set, and EngineHost.Reset puts
        /// these defaults back.
        /// </summary>
        internal const int DefaultWidth = 720, DefaultHeight = 1280;
        public static int width { get; set; } = DefaultWidth;
        public static int height { get; set; } = DefaultHeight;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }

    // No touch screen, mouse or keyboard: nothing is ever pressed.
    public static class Input
    {
        public static Touch[] touches => new Touch[0];
        public static Vector3 mousePosition => Vector3.zero;
        public static bool anyKeyDown => false;
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None = 0, Escape = 27, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271 }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum NPOTSupport { None, Restricted, Full }

    // What the machine says; there is no graphics device, so its values are the empty ones.
    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unity builds this per platform; here it is an MD5 of the machine name as
                // lowercase hex, so two machines with the same name share it.
                using (MD5 md5 = MD5.Create())
                    return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "").ToLowerInvariant();
            }
        }

        public static string deviceModel
        {
            get
            {
                const string productName = "/sys/class/dmi/id/product_name";
                string model = File.Exists(productName) ? File.ReadAllText(productName).Trim() : "";
                return model.Length > 0 ? model : RuntimeInformation.OSArchitecture + " PC";
            }
        }

        public static string deviceName => Environment.MachineName;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL";
        public static int graphicsShaderLevel => 0;
        public static bool graphicsMultiThreaded => false;
        public static int maxTextureSize => 0;
        public static bool supportsShadows => false;
        public static bool supportsRenderTextures => false;
        public static bool supportsRenderToCubemap => false;
        public static bool supportsImageEffects => false;
        public static bool supports3DTextures => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsInstancing => false;
        public static bool supportsSparseTextures => false;
        public static int supportedRenderTargetCount => 0;
        public static int supportsStencil => 0;
        public static NPOTSupport npotSupport => NPOTSupport.None;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;
    }

    // Nothing is downloaded, so there is no cache to clean.
    public static class Caching
    {
        /// <summary>
        /// Reports success without clearing anything.
        /// </summary>
        public static bool CleanCache() { return true; }
    }

    public class WWW
    {
        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Application.loadedLevelName }; }
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
    }
}
