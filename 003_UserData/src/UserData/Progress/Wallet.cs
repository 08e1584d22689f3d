/*
 * Holds one Money entry per currency and reports count changes through a single
 * OnMoneyCountChanged event. GetMoney finds an entry, or creates, stores and subscribes a new one,
 * so the indexer, balance checks and removals all create missing currencies on demand.
 * InternalInitialize reattaches the handler to entries loaded into Moneys. Removal checks the
 * balance first and throws when it is short, leaving the count unchanged.
 */
using System.Collections.Generic;
using GameData.Progress;
using UnityEngine;
using UserData.Settings;

namespace UserData.Progress
{
    public class Wallet
    {
        #region public events
        public event System.Action<Currency, int> OnMoneyCountChanged; 
        #endregion

        #region public properties
        public List<Money> Moneys { get; set; }
        /// <summary>
        /// Превью получение кол-ва валюты
        /// </summary>
        public int this[Currency currency]
        {
            get { return GetMoney(currency).Count; }
            // Writes the count directly with no balance check.
            set { GetMoney(currency).Count = value; }
        } 
        #endregion

        #region constructors
        public Wallet()
        {
            Moneys = new List<Money>();
        } 
        #endregion

        #region internal methods
        internal void InternalInitialize()
        {
            // Loaded Money entries need their handlers reattached; without this their changes are
            // not reported. Entries made by GetMoney already have it, so it is not attached twice.
            Moneys.ForEach(c => { c.OnMoneyCountChanged -= OnMoneyChangedHandler; c.OnMoneyCountChanged += OnMoneyChangedHandler; });
        }
        internal Money GetMoney(Currency currency)
        {
            var money = Moneys.Find(c => c.Type == currency);
            if (money == null)
            {
                money = new Money(currency);
                Moneys.Add(money);
                money.OnMoneyCountChanged += OnMoneyChangedHandler;
            }

            return money;
        } 
        #endregion

        #region private methods

        /// <summary>
        /// Forwards a Money change as its currency plus the amount Money reported.
        /// </summary>
        private void OnMoneyChangedHandler(Money money, int amount)
        {
            Core.Utility.ActionUtility.SafeInvoke(OnMoneyCountChanged, money.Type, amount);
        }
        #endregion


        /// <summary>
        /// Checking an unseen currency creates its entry as a side effect.
        /// </summary>
        public bool HasMoneyForPrice(Currency currency, int price)
        {
            return GetMoney(currency).Count >= price;
        }

        public bool HasMoneyForPrice(Money price)
        {
            return GetMoney(price.Type).Count >= price.Count;
        }

        /// <summary>
        /// Example: 50 coins and a price of 30 leaves 20; a price of 60 throws and leaves 50.
        /// </summary>
        public void RemoveMoney(Money money)
        {
            var targetWalletMoney = GetMoney(money.Type);
            if(targetWalletMoney.Count < money.Count)
            {
                throw new System.Exception("Not enough money!");
            }
            else
            {
                targetWalletMoney.Count -= money.Count;
            }
        }

        public void RemoveMoney(Currency currency, int money)
        {
            var targetWalletMoney = GetMoney(currency);
            if (targetWalletMoney.Count < money)
            {
                throw new System.Exception("Not enough money!");
            }
            targetWalletMoney.Count -= money;
        }
    }
}
