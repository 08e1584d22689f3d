using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using World;

namespace Tests.Client.Cafe
{
    /// <summary>
    /// What a café scene holds for the tests: a fresh global map for a new profile, the "Canvas"
    /// objects that Cafe_UI finds by name, the analytics object, and a balance with extra configs.
    /// </summary>
    internal static class CafeScene
    {
        public const string MusicDeviceRecipe =
            "{\"$type\": \"UserData.Settings.RecipeConfig\", \"Id\": 216, \"Name\": \"Music_device\", \"Jewels\": [11, 12, 13, 14], \"Levels\": [101, 102, 103]}";

        /// <summary>
        /// The file GlobalStatus keeps the map in.
        /// </summary>
        public static string MapPath
        {
            get { return (string)typeof(GlobalStatus).GetField("path", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
        }

        /// <summary>
        /// A new profile on the given extra configs, no saved map, and the current café CAFE_1.
        /// </summary>
        public static global::World.Cafe NewMap(params string[] extraConfigs)
        {
            EngineHost.Reset();
            string json = Resources.Load<TextAsset>("Balance").text;
            json = json.Substring(0, json.LastIndexOf(']')) + string.Concat(Array.ConvertAll(extraConfigs, c => "," + c)) + "]}";
            BalanceWrapper.Save(json);
            BalanceWrapper.Reload();
            File.Delete(Application.persistentDataPath + "/balance.json");
            ProfileWrapper.LoadNew();
            File.Delete(MapPath);
            ForgetMap();
            GlobalStatus.I.CurrentCafeKey = "CAFE_1";
            return GlobalStatus.I.GetCurrentCafe;
        }

        /// <summary>
        /// The next GlobalStatus.I reads the map from its file, as a new start of the game does.
        /// </summary>
        public static void ForgetMap()
        {
            typeof(GlobalStatus).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Back to the default balance, for the tests that follow.
        /// </summary>
        public static void DefaultBalance()
        {
            BalanceWrapper.Reload();
        }

        public static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        /// <summary>
        /// The analytics components the main object carries.
        /// </summary>
        public static void Analytics()
        {
            GameObject analytics = EngineHost.RegisterPrefab("test/analytics", typeof(AnalyticsManager), typeof(PuzzleAnalyticsManager));
            UnityEngine.Object.Instantiate(analytics).GetComponent<PuzzleAnalyticsManager>().Init();
        }

        public static void Canvas()
        {
            Transform canvas = Add(null, "Canvas", typeof(Canvas)).transform;
            foreach (string path in new[] { "COIN", "MED", "DIMOND", "button_gray", "button_green", "PLAY_WND/TXT_TIMER" })
            {
                Add(canvas, path, typeof(Image), typeof(Text));
            }
            foreach (string path in new[] { "REPAIR_WND", "PLAY_2_WND", "BONUS_WND/add_new_slot/NEW_BT_ADD", "EXCHANGE_WND/IMG (1)/NEW_BT_ADD", "EXCHANGE_WND/ADD" })
            {
                Add(canvas, path);
            }
            for (int i = 1; i <= 3; i++)
            {
                string bonus = "BONUS_WND/BONUS_" + i;
                Add(canvas, bonus + "/PBAR", typeof(Image));
                Add(canvas, bonus + "/TM", typeof(Text));
                Add(canvas, bonus + "/BTN/TXT", typeof(Text));
                Add(canvas, bonus + "/BTN/IMG (1)");
                Button button = Add(canvas, bonus + "/BTN", typeof(Image), typeof(Button)).GetComponent<Button>();
                button.image = button.GetComponent<Image>();
                string game = "PLAY_WND/GAME_" + i;
                foreach (string path in new[] { "/LBL", "/NEEDED/ITEM_0/ICO", "/NEEDED/ITEM_0/TXT", "/COMPLETE", "/BTN/B", "/BTN/G", "/BTN/TXT", "/ICO", "/REWARD/ITEM_0/ICO", "/REWARD/ITEM_0/TXT", "/REWARD/ITEM_1/ICO", "/REWARD/ITEM_1/TXT" })
                {
                    Add(canvas, game + path, typeof(Image), typeof(Text));
                }
                Add(canvas, "NODEV_WND/CRQ_" + i);
                foreach (string path in new[] { "REWARD_WND/RWD_", "DAILY_WND/ITEM_" })
                {
                    Add(canvas, path + (i - 1) + "/ICO", typeof(Image));
                    Add(canvas, path + (i - 1) + "/TXT", typeof(Text));
                }
            }
            foreach (string change in new[] { "CHANGE_3", "CHANGE_4", "ADD/CHANGE_1", "ADD/CHANGE_2" })
            {
                foreach (string path in new[] { "/normal/ICO_1", "/normal/ICO_2", "/normal/VAL_1", "/normal/VAL_2", "/finished/timer" })
                {
                    Add(canvas, "EXCHANGE_WND/" + change + path, typeof(Image), typeof(Text));
                }
            }
        }

        /// <summary>
        /// The object at path under root (made with the objects on the way when missing), with
        /// the components added.
        /// </summary>
        public static GameObject Add(Transform root, string path, params Type[] components)
        {
            Transform current = root;
            foreach (string name in path.Split('/'))
            {
                Transform child = current != null ? current.Find(name) : null;
                if (child == null)
                {
                    child = new GameObject(name).transform;
                    child.SetParent(current);
                }
                current = child;
            }
            foreach (Type component in components)
            {
                current.gameObject.AddComponent(component);
            }
            return current.gameObject;
        }
    }
}
