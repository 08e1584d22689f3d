// Part of the server stand-in: everything the server knows, in memory, lost when it stops.
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Types;
using GameData.Progress;
using Network.Puzzle.Types;

namespace PuzzleServer
{
    public class Storage
    {
        public class Account
        {
            public int Id;
            public string Profile;
            public string DeviceId;
            public string DeviceName;
            public DateTime LastSave;
            public PlatformType Platform;
            public string PlatformId;
            public string FullName;
            public readonly List<Gift> Gifts = new List<Gift>();
        }

        public class Item
        {
            public int Id;
            public PlatformType Platform;
            public string From;
            public string To;
            public string Info;
        }

        public class Purchase
        {
            public int AccountId;
            public string Info;
            public PurchaseStatus Status;
        }

        public readonly Dictionary<int, Account> Accounts = new Dictionary<int, Account>();
        /// <summary>
        /// When a friend (by account) may help an account again, keyed by (account, friend).
        /// </summary>
        public readonly Dictionary<(int, int), DateTime> Cooldowns = new Dictionary<(int, int), DateTime>();
        public readonly List<Item> Items = new List<Item>();
        public readonly Dictionary<int, Purchase> Purchases = new Dictionary<int, Purchase>();
        public string Balance;
        public ulong BalanceVersion;

        private int m_lastId;

        /// <summary>
        /// Ids of accounts, items, gifts and purchases, all from one counter, starting at 1.
        /// </summary>
        public int NextId()
        {
            return ++m_lastId;
        }

        public Account FindAccount(int id)
        {
            Account account;
            return Accounts.TryGetValue(id, out account) ? account : null;
        }

        public Account FindLinked(PlatformType platform, string platformId)
        {
            return Accounts.Values.FirstOrDefault(c => c.Platform == platform && c.PlatformId == platformId);
        }
    }
}
