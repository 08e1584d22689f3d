using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Host;
using PuzzleServer;
using UnityEngine;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The game's start, run through Host's start scene as `dotnet run --project Host` runs it.
    /// </summary>
    [Collection("Engine")]
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this runs before every test and clears
        /// files left by earlier runs.
        /// </summary>
        public StartTests()
        {
            EngineHost.Reset();
            DeleteFiles();
        }

        public void Dispose()
        {
            DeleteFiles();
        }

        // The profile's path is fixed when ProfileWrapper is first used, so its files are named.
        private static void DeleteFiles()
        {
            // A balance.json in persistent data takes the place of the built-in balance, as the
            // update-window test shows.
            foreach (string file in new[] { ProfileWrapper.FilePath, ProfileWrapper.FilePathRsv, Path.Combine(Application.persistentDataPath, "balance.json") })
            {
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        private static bool Start(string server)
        {
            EngineHost.Reset();
            StartScene.Build(server);
            return StartScene.Run(3000);
        }

        private static string NoServer()
        {
            // Port 0 gets a free port. Stopping the listener at once leaves an address where
            // nothing answers, which forces an offline start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "127.0.0.1:" + port;
        }

        [Fact]
        public void FirstStartMakesAnAccountAndTheNextStartLogsInToIt()
        {
            Server server = PuzzleServer.Program.Start(0);
            try
            {
                Assert.True(Start("127.0.0.1:" + server.Port));
                Assert.Equal(GameState.Cafe, GameManager.Inst.State);
                int account = ProfileWrapper.Inst.Id;
                string user = ProfileWrapper.Inst.UniqueUserId;
                // A positive Id means the server made an account. Offline, the Id stays -1.
                Assert.True(account > 0);

                StartScene.Stop();
                // The profile is written after Stop, so this waits up to 100 × 50 ms = 5 s for the
                // file to hold the new Id. The match expects the indented form "Id": N, with a
                // space and a comma.
                for (int i = 0; i < 100 && !File.ReadAllText(ProfileWrapper.FilePath).Contains("\"Id\": " + account + ","); i++)
                {
                    Thread.Sleep(50);
                }

                Assert.True(Start("127.0.0.1:" + server.Port));
                Assert.Equal(user, ProfileWrapper.Inst.UniqueUserId);
                Assert.Equal(account, ProfileWrapper.Inst.Id);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void WithTheServerDownTheGameStartsOfflineOnTheDefaultBalance()
        {
            Assert.True(Start(NoServer()));

            Assert.Equal(GameState.Cafe, GameManager.Inst.State);
            Assert.Equal(-1, ProfileWrapper.Inst.Id);
            // Version 1 is the built-in balance, because no server supplied one.
            Assert.Equal(1UL, BalanceWrapper.Inst.Version);
        }

        [Fact]
        public void ABalanceNeedingANewerBuildStopsAtTheUpdateWindow()
        {
            // MinBundle 99.99.99 makes this build too old. The replace changes nothing unless the
            // built-in text reads exactly "00.00.00".
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "balance.json"), Resources.Load<TextAsset>("Balance").text.Replace("\"MinBundle\": \"00.00.00\"", "\"MinBundle\": \"99.99.99\""));

            Assert.True(Start(NoServer()));

            Assert.NotNull(UnityEngine.Object.FindObjectOfType<UpdateGameWindow>());
            // Start stops at the window, so the state stays None.
            Assert.Equal(GameState.None, GameManager.Inst.State);
        }
    }
}
