using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Core.Serialization;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The Unity host's part of the start: the start scene's root objects as the scene holds them,
    /// the serialized fields it sets, a blank placeholder for each bundle of the bundle list, and
    /// the frames. Nothing here does the game's work.
    /// </summary>
    public static class StartScene
    {
        public const string DefaultServer = "127.0.0.1:4530";

        public static void Build(string server)
        {
            RegisterBundles();
            GameObject analytics = EngineHost.RegisterPrefab("GoogleAnalytics");

            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem.AddComponent<EventSystem>();
            eventSystem.AddComponent<StandaloneInputModule>();

            GameObject camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            camera.AddComponent<DragTarget>();

            new GameObject("SplashScreen").AddComponent<SplashScreen>();

            GameObject music = new GameObject("MusicManager");
            music.SetActive(false);
            MusicManager musicManager = music.AddComponent<MusicManager>();
            Set(musicManager, "m_musicPlayer", music.AddComponent<AudioSource>());
            Set(musicManager, "m_sfxPlayer", music.AddComponent<AudioSource>());
            music.SetActive(true);

            new GameObject("WatchWrapper").AddComponent<WatchWrapper>();
            new GameObject("Interface").AddComponent<Interface>();

            GameObject main = new GameObject("MainManager");
            main.SetActive(false);
            MainManager mainManager = main.AddComponent<MainManager>();
            Set(mainManager, "m_eventSystem", eventSystem.GetComponent<EventSystem>());
            Set(main.GetComponent<ClientManager>(), "m_remoteServer", server);
            Set(main.GetComponent<AnalyticsManager>(), "m_googleAnaliticsPrefab", analytics);
            main.SetActive(true);
        }

        /// <summary>
        /// A blank placeholder for each bundle of the list: an object carrying the component the
        /// entry names and the engine components its "Components" name, which the code reads from
        /// that object.
        /// </summary>
        public static void RegisterBundles()
        {
            var components = Serializer.Deserialize<BundleComponents>(Resources.Load<TextAsset>("Bundles").text).Bundles.ToDictionary(b => b.Name, b => b.Components);
            foreach (BundleData bundle in BundleContainer.Inst.Bundles)
            {
                var types = new List<Type> { typeof(MainManager).Assembly.GetType(bundle.Type) };
                List<string> names;
                if (components.TryGetValue(bundle.Name, out names) && names != null)
                {
                    types.AddRange(names.Select(name => typeof(GameObject).Assembly.GetType("UnityEngine." + name)));
                }
                EngineHost.RegisterPrefab(bundle.Name.Replace("resources/", ""), types.Where(type => type != null).ToArray());
            }
            // The system window's prefab holds the popups it shows as inactive children.
            GameObject systemUi = Resources.Load<GameObject>("ui/SystemUI");
            var popups = new List<SystemUI.Popup>();
            foreach (Type type in new[] { typeof(UpdateGameWindow), typeof(ProfileConflictWindow), typeof(NewProfileWindow), typeof(AddCoinsWindow) })
            {
                GameObject popup = EngineHost.RegisterPrefab("ui/SystemUI/" + type.Name, type);
                popup.transform.SetParent(systemUi.transform);
                popup.SetActive(false);
                popups.Add((SystemUI.Popup)popup.GetComponent(type));
            }
            Set(systemUi.GetComponent<SystemUI>(), "m_popups", popups);
        }

        /// <summary>
        /// Runs frames in real time until the start has handed over to the first screen (a game
        /// state, or the update window that stops an outdated build) or maxFrames have run.
        /// </summary>
        public static bool Run(int maxFrames)
        {
            // Unity runs its frames in real time: the server answers in real time while the
            // game's own timeouts count frames.
            Stopwatch clock = Stopwatch.StartNew();
            for (int frame = 1; frame <= maxFrames && !Reached(); frame++)
            {
                EngineHost.Frame();
                int ahead = (int)(frame * EngineHost.FrameStep * 1000 - clock.ElapsedMilliseconds);
                if (ahead > 0)
                {
                    Thread.Sleep(ahead);
                }
            }
            return Reached();
        }

        /// <summary>
        /// The player leaves the app and it closes, as a phone does: the game saves on the pause.
        /// </summary>
        public static void Stop()
        {
            EngineHost.Pause(true);
            EngineHost.Quit();
        }

        public static bool Reached()
        {
            return (GameManager.Inst != null && GameManager.Inst.State != GameState.None && GameManager.Inst.State != GameState.Loading) || UnityEngine.Object.FindObjectOfType<UpdateGameWindow>() != null;
        }

        private class BundleComponents
        {
            public List<BundleEntry> Bundles { get; set; }
        }

        private class BundleEntry
        {
            public string Name { get; set; }

            public List<string> Components { get; set; }
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }
    }
}
