/*
 * Points the persistent data path at a fresh temp folder so the saved balance belongs to this test
 * alone, then checks that Reload uses a readable saved copy and otherwise falls back to the
 * shipped one.
 */
using System;
using System.IO;
using Core.Serialization;
using UnityEngine;
using UserData.Settings;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class BalanceWrapperTests
    {
        [Fact]
        public void ReloadReadsTheSavedBalanceElseTheShippedDefault()
        {
            EngineHost.Reset();
            EngineHost.PersistentDataPath = Path.Combine(Path.GetTempPath(), "balance-" + Guid.NewGuid().ToString("N"));
            try
            {
                BalanceWrapper.Save(Serializer.Serialize(new Balance { Version = 7, MinBundle = "01.02.03" }, true));
                BalanceWrapper.Reload();
                Assert.Equal(7UL, BalanceWrapper.Inst.Version);
                Assert.Equal("01.02.03", BalanceWrapper.Inst.MinBundle);

                // An unreadable saved copy falls back to the default.
                BalanceWrapper.Save("not json");
                BalanceWrapper.Reload();
                Assert.Equal(1UL, BalanceWrapper.Inst.Version);
            }
            finally
            {
                // Clearing the path in finally restores the default for later tests in the Engine
                // collection, even when an assertion fails.
                EngineHost.PersistentDataPath = null;
            }
        }
    }
}
