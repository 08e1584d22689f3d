using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the game as Unity would: builds the start scene and runs frames until the start
    /// sequence hands over to the first screen. The server address comes from the first argument
    /// or PUZZLE_SERVER (default 127.0.0.1:4530); the data folder from UNITY_PERSISTENT_DATA_PATH.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string server = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("PUZZLE_SERVER") ?? StartScene.DefaultServer;
            bool hadProfile = File.Exists(ProfileWrapper.FilePath);
            Console.WriteLine("Data folder: " + Application.persistentDataPath + ", server: " + server);

            StartScene.Build(server);
            bool reached = StartScene.Run(3000);

            Console.WriteLine("Balance version: " + BalanceWrapper.Inst.Version);
            if (UnityEngine.Object.FindObjectOfType<UpdateGameWindow>() != null)
            {
                Console.WriteLine("Stopped at the update window: this build is older than the balance's minimum " + BalanceWrapper.Inst.MinBundle);
                StartScene.Stop();
                return 0;
            }
            Console.WriteLine("Profile: " + ProfileWrapper.Inst.UniqueUserId + (hadProfile ? " (loaded)" : " (new)"));
            // The server hands out the account id at the first login; without one the game ran offline.
            Console.WriteLine("Login: " + (ProfileWrapper.Inst.Id > 0 ? "account " + ProfileWrapper.Inst.Id : "offline"));
            Console.WriteLine("Game state: " + (reached ? GameManager.Inst.State.ToString() : "not reached"));
            StartScene.Stop();
            return reached ? 0 : 1;
        }
    }
}
