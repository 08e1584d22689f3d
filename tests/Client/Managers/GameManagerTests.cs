/*
 * Checks that a Profile loaded with GameManager has its lives timer driven by GameManager frames,
 * and that OnUpdate sees each frame's delta.
 */
using System;
using GameData.Progress;
using UnityEngine;
using Xunit;

namespace Tests.Client.Managers
{
    [Collection("Engine")]
    public class GameManagerTests
    {
        [Fact]
        public void ProfileLivesTimerRunsOnGameManagerFrames()
        {
            EngineHost.Reset();
            GameManager manager = GameManager.Inst;
            float ticked = 0f;
            manager.OnUpdate += delta => ticked += delta;
            var balance = BalanceWrapper.Inst;
            Profile profile = Profile.Load(null, balance, manager);
            profile.Lives.RemoveLive();
            // The interval has just run out, so the next tick brings the life back.
            profile.Lives.LastLiveSpawned = DateTime.Now - balance.Settings.General.LiveRespawnIntervasl - TimeSpan.FromSeconds(1);

            EngineHost.Frame();
            EngineHost.Frame();

            // Two frames add two FrameStep deltas, compared to five decimal places; within them
            // the overdue life is restored, bringing lives back to the maximum.
            Assert.Equal(2 * EngineHost.FrameStep, ticked, 5);
            Assert.Equal(balance.Settings.General.LivesMax, profile.Lives.CurrectNumber);
        }
    }
}
