using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameData.Progress;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;
using World;

/// <summary>
/// Drives the devices of the current café of the World model: ticks their timers every frame,
/// dispatches clicks on device objects and window slots by object name, and opens the café windows
/// of Cafe_UI (built from the café scene) and the random-box window.
/// </summary>
public class DeviceCtrl : MonoBehaviour
{
    /// <summary>
    /// Exchange slot names in the order Cafe_UI lists them, which is the order of the offers.
    /// </summary>
    private static readonly string[] s_exchangeSlots = { "CHANGE_3", "CHANGE_4", "CHANGE_1", "CHANGE_2" };

    private static DeviceCtrl s_instance;

    private Cafe_UI m_ui;
    private Action m_onAllowed;
    private bool m_randomBoxPaid;

    public static DeviceCtrl I
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("DeviceCtrl").AddComponent<DeviceCtrl>();
                DontDestroyOnLoad(s_instance.gameObject);
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Built from the café scene's canvas on first use, and again once that canvas is gone.
    /// </summary>
    private Cafe_UI UI
    {
        get
        {
            if (m_ui == null || m_ui.RewardWnd == null)
            {
                m_ui = new Cafe_UI();
            }
            return m_ui;
        }
    }

    private static World.Cafe Current
    {
        get { return GlobalStatus.I.GetCurrentCafe; }
    }

    private void Update()
    {
        World.Cafe cafe = Current;
        if (cafe == null)
        {
            return;
        }

        cafe.InnerCheck();
        cafe.Update(Time.deltaTime);

        // A critic level refused by Check starts as soon as its requirements are met.
        if (m_onAllowed != null && cafe.CurrentCritic != null && cafe.CurrentCritic.Completed)
        {
            Action onAllowed = m_onAllowed;
            m_onAllowed = null;
            UI.DevWnd.SetActive(false);
            onAllowed();
        }

        if (m_ui != null && m_ui.RewardWnd != null)
        {
            Refresh(cafe);
        }
    }

    /// <summary>
    /// A critic level (one listed in the café's critic requirements) can be played only when its
    /// requirements are met; otherwise the requirement window opens and onAllowed runs later.
    /// </summary>
    public bool Check(int level, Action onAllowed)
    {
        World.Cafe cafe = Current;
        CriticRq request;
        if (cafe == null || !cafe.CriticList.TryGetValue(level, out request))
        {
            return true;
        }

        cafe.CurrentCritic = request;
        if (request.Completed)
        {
            return true;
        }

        m_onAllowed = onAllowed;
        UI.DevWnd.SetActive(true);
        Refresh(cafe);
        return false;
    }

    public void Interaction(string objectName)
    {
        World.Cafe cafe = Current;
        string name = objectName.Replace("(Clone)", string.Empty);
        int slot = name.Length > 0 && char.IsDigit(name[name.Length - 1]) ? name[name.Length - 1] - '0' : -1;

        switch (name)
        {
            case "cashbox":
                if (cafe.CashDevice.Damaged)
                {
                    UI.RepairWnd.SetActive(true);
                }
                else if (cafe.CashDevice.Ready)
                {
                    cafe.CashDevice.GetCash();
                    UI.ShowNewRes(new QRec(Currency.Coins, 1));
                }
                break;
            case "REPAIR_WND":
                cafe.CashDevice.Repair();
                UI.RepairWnd.SetActive(false);
                break;
            case "music_device":
                UI.PlayWnd.SetActive(true);
                break;
            case "coffee_mashine":
                UI.BonusWnd.SetActive(true);
                break;
            case "exchange":
                UI.ExchangeWnd.SetActive(true);
                break;
            case "NEW_BT_ADD":
                (UI.BonusWnd.activeSelf ? cafe.Bonuses.Level : cafe.Exchange.Level).TryUpgrade();
                break;
            default:
                if (name.StartsWith("BONUS_"))
                {
                    cafe.Bonuses.Bonuses.First(b => b.Key == name).Interact();
                }
                else if (name.StartsWith("CHANGE_"))
                {
                    cafe.Exchange.Current.Table[Array.IndexOf(s_exchangeSlots, name)].Perform();
                }
                else if (name.StartsWith("ITEM_"))
                {
                    ChooseDailyReward(cafe.DBonus, slot);
                }
                else if (name.StartsWith("GAME_"))
                {
                    PlayGame(cafe.Games[slot - 1]);
                }
                else
                {
                    Item randomBox = ProfileWrapper.Inst.Items.GetItems<RandomBoxDevice>().FirstOrDefault(i => i.Config.Name == name);
                    if (randomBox != null)
                    {
                        ShowRandomBox((RandomBoxDevice)randomBox);
                    }
                }
                break;
        }

        GlobalStatus.I.Save();
        if (m_ui != null && m_ui.RewardWnd != null)
        {
            Refresh(cafe);
        }
    }

    /// <summary>
    /// Fills the open café windows from the model.
    /// </summary>
    private void Refresh(World.Cafe cafe)
    {
        if (m_ui.BonusWnd.activeSelf)
        {
            m_ui.BonusUpgrade.transform.parent.gameObject.SetActive(!cafe.Bonuses.Level.UpgradeTop);
            for (int i = 0; i < m_ui.BGroup.Count; i++)
            {
                // One slot works per device level: level 0 has the first bonus only.
                m_ui.BGroup[i].SetState(cafe.Bonuses[i]);
                if (i > cafe.Bonuses.Level.Current)
                {
                    m_ui.BGroup[i].Block();
                }
                else
                {
                    m_ui.BGroup[i].Unblock();
                }
            }
        }

        if (m_ui.ExchangeWnd.activeSelf)
        {
            m_ui.ExchangeUpgrade.transform.parent.gameObject.SetActive(!cafe.Exchange.Level.UpgradeTop);
            m_ui.ExchangeExt.SetActive(cafe.Exchange.Level.Current > 0);
            for (int i = 0; i < m_ui.EGroup.Count; i++)
            {
                m_ui.EGroup[i].SetRec(cafe.Exchange.Current.Table[i]);
            }
        }

        if (m_ui.PlayWnd.activeSelf)
        {
            for (int i = 0; i < m_ui.GGroup.Count; i++)
            {
                m_ui.GGroup[i].SetVals(cafe.Games[i]);
                m_ui.GGroup[i].SetTimer(cafe.Games.Remains);
            }
        }

        if (m_ui.DevWnd.activeSelf && cafe.CurrentCritic != null)
        {
            List<CriticRq.CriticRec> records = cafe.CurrentCritic.Records;
            for (int i = 0; i < m_ui.CGroup.Count; i++)
            {
                if (i < records.Count)
                {
                    m_ui.CGroup[i].SetUp(records[i]);
                }
                else
                {
                    m_ui.CGroup[i].Disable();
                }
            }
        }
    }

    /// <summary>
    /// A mini-game of the music device not yet won: its requirement is paid to play its level, and
    /// GameManager reports the result to the games.
    /// </summary>
    private void PlayGame(World.GameState game)
    {
        if (game.CState == World.GameState.State.Played || game.CState == World.GameState.State.Depleted)
        {
            return;
        }
        if (!ProfileWrapper.TryResRem(game.RqToGather))
        {
            ShowNoEnoughMoneyWindow();
            return;
        }

        game.Start();
        UI.PlayWnd.SetActive(false);
        GameManager.Inst.StartChuzzles(ProfileWrapper.Inst.Levels[game.LevelId], null, "music_device");
    }

    /// <summary>
    /// The daily bonus is claimed by choosing one of its rewards.
    /// </summary>
    public void GetDailyBonus()
    {
        Daily daily = Current.DBonus;
        UI.DailyWnd.SetActive(true);
        for (int i = 0; i < UI.DGroup.Count; i++)
        {
            UI.DGroup[i].SetVals(Cafe_UI.IcoStorage.GetRes(daily.Rewards[i].Type), daily.Rewards[i].Count.ToString());
        }
    }

    private void ChooseDailyReward(Daily daily, int index)
    {
        if (!daily.Ready || !daily.Enabled)
        {
            return;
        }

        daily.ChooseReward(index);
        UI.DailyWnd.SetActive(false);
        UI.ShowNewRes(daily.Rewards[index]);
    }

    public void ShowGetRewardWindow(GeneralReward reward, string source)
    {
        QRec[] resources = new[] { reward.CoinsForStar, reward.KeysForStar, reward.DiamondsForStar }
            .Where(m => m.Count != 0)
            .Select(m => new QRec(m.Type, m.Count))
            .ToArray();

        UI.ShowNewRes(resources);
        foreach (QRec resource in resources)
        {
            PuzzleAnalyticsManager.Inst.RewardGain(resource.Type.ToString(), "Currency", resource.Count, source);
        }
    }

    public void ShowNoEnoughMoneyWindow()
    {
        Interface.Inst.GameShop.Show();
    }

    public void ShowGetExchangeWindow(Currency type, int count, Action onClose)
    {
        UI.ShowNewRes(new QRec(type, count));
        StartCoroutine(WaitRewardWindowClosed(onClose));
    }

    /// <summary>
    /// The bonus is credited and shown in the first slot of the reward window.
    /// </summary>
    public void ShowGetBonusWindow(BonusType type, Action onClosed)
    {
        ProfileWrapper.Inst.Bonuses.AddBonus(type, 1);
        ProfileWrapper.Save();

        UI.ShowNewRes();
        Transform slot = UI.RewardWnd.transform.FindChild("RWD_0");
        slot.gameObject.SetActive(true);
        slot.FindChild("ICO").GetComponent<Image>().sprite = Interface.Inst.Icons.GetSprite(type);
        slot.FindChild("TXT").GetComponent<Text>().text = "1";
        StartCoroutine(WaitRewardWindowClosed(onClosed));
    }

    /// <summary>
    /// The reward window closes itself on a click outside it.
    /// </summary>
    private IEnumerator WaitRewardWindowClosed(Action onClosed)
    {
        while (UI.RewardWnd.activeSelf)
        {
            yield return null;
        }
        Core.Utility.ActionUtility.SafeInvoke(onClosed);
    }

    #region Random box

    private void ShowRandomBox(RandomBoxDevice device)
    {
        RandomBoxDeviceWindow window = Interface.Inst.RandomBoxDeviceWindow;
        device.OnTick -= window.OnTickHandler;
        device.OnTick += window.OnTickHandler;
        window.OnMoneyPaid -= OnRandomBoxPaid;
        window.OnMoneyPaid += OnRandomBoxPaid;
        window.OnCompleteClick -= OnRandomBoxPrize;
        window.OnCompleteClick += OnRandomBoxPrize;

        window.Show();
        window.SetValues(device.IsAvailable, device.Config.MovePrice);
    }

    /// <summary>
    /// Raised for an attempt bought with coins or a video.
    /// </summary>
    private void OnRandomBoxPaid()
    {
        m_randomBoxPaid = true;
    }

    /// <summary>
    /// Credits the prize, named either by a bonus type or by a BubbleGumContentType; a free attempt
    /// starts the device's wait.
    /// </summary>
    private void OnRandomBoxPrize(RandomBoxDeviceContentConfigValue prize)
    {
        var device = (RandomBoxDevice)ProfileWrapper.Inst.Items.GetItems<RandomBoxDevice>().First();
        if (!m_randomBoxPaid)
        {
            device.JustPlayed();
        }
        m_randomBoxPaid = false;

        BonusType bonus;
        if (Enum.TryParse(prize.ContentType, out bonus))
        {
            ProfileWrapper.Inst.Bonuses.AddBonus(bonus, prize.ContentCount);
        }
        else
        {
            switch ((BubbleGumContentType)Enum.Parse(typeof(BubbleGumContentType), prize.ContentType))
            {
                case BubbleGumContentType.Keys:
                    ProfileWrapper.Inst.Wallet[Currency.Keys] += prize.ContentCount;
                    break;
                case BubbleGumContentType.Money:
                    ProfileWrapper.Inst.Wallet[Currency.Coins] += prize.ContentCount;
                    break;
                case BubbleGumContentType.Life:
                    ProfileWrapper.Inst.Lives.AddLives(LiveType.RandomBox, prize.ContentCount);
                    break;
                case BubbleGumContentType.Invulnerability:
                    ProfileWrapper.Inst.Lives.AddInvulnerability(prize.ContentCount);
                    break;
                case BubbleGumContentType.FreeAttempt:
                    device.Reset();
                    break;
            }
        }
        ProfileWrapper.Save();
    }

    #endregion
}
