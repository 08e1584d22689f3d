/*
 * Popup that shows the local profile next to a conflicting one so the player can choose between
 * them. It has two wordings, save conflict and account conflict, which differ only in the
 * localization keys used for the header and the two text labels. Each public Show method sets
 * those texts and then fills both ProfileInfo columns through the private Show. ReplaceClick
 * closes with a positive result, so the caller's callback receives true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GameData.Progress;

public class ProfileConflictWindow : SystemUI.Popup
{
    /// <summary>
    /// Serializable group of labels for one profile column. Init copies the coin and key amounts,
    /// the save date and the level number into these labels.
    /// </summary>
    [Serializable]
    public class ProfileInfo
    {
        [SerializeField]
        private Text m_name = null;
        [SerializeField]
        private Text m_saveDate = null;
        [SerializeField]
        private Text m_coinsCount = null;
        [SerializeField]
        private Text m_keysCount = null;
        [SerializeField]
        private Text m_levelNamber = null;

        public void Init(Profile profile1, string name, DateTime lastSave)
        {
            // A null name leaves the label text set in the editor untouched, and the
            // current-profile column relies on this.
            if (name != null)
                this.m_name.text = name;
            this.m_saveDate.text = lastSave.ToShortDateString();
            this.m_coinsCount.text = profile1.Wallet[UserData.Settings.Currency.Coins].ToString();
            this.m_keysCount.text = profile1.Wallet[UserData.Settings.Currency.Keys].ToString();
            // CurrentIndex is zero-based, so index 0 displays as level 1.
            this.m_levelNamber.text = (profile1.Levels.CurrentIndex + 1).ToString();
        }
    }

    [SerializeField]
    private Text m_header = null;
    [SerializeField]
    private Text m_text1 = null;
    [SerializeField]
    private Text m_text2 = null;

    /// <summary>
    /// These fields hold localization keys, not display text, and they can be overridden in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private string m_conflictAccountHeader = "conflict_account_header";
    [SerializeField]
    private string m_conflictAccountText1 = "conflict_account_text1";
    [SerializeField]
    private string m_conflictAccountText2 = "conflict_account_text2";

    [SerializeField]
    private string m_conflictSaveHeader = "conflict_save_header";
    [SerializeField]
    private string m_conflictSaveText1 = "conflict_save_text1";
    [SerializeField]
    private string m_conflictSaveText2 = "conflict_save_text2";

    [SerializeField]
    private ProfileInfo m_currentProfile = new ProfileInfo();
    [SerializeField]
    private ProfileInfo m_otherProfile = new ProfileInfo();

    public void ShowConflictSave(Profile profile1, Profile conflicted, string device, DateTime lastSave)
    {
        this.m_header.text = LocalizationManager.Instance.GetString(this.m_conflictSaveHeader);
        this.m_text1.text = LocalizationManager.Instance.GetString(this.m_conflictSaveText1);
        this.m_text2.text = LocalizationManager.Instance.GetString(this.m_conflictSaveText2);
        this.Show(profile1, conflicted, device, lastSave);
    }

    public void ShowConflictAccount(Profile profile1, Profile conflicted, string device, DateTime lastSave)
    {
        this.m_header.text = LocalizationManager.Instance.GetString(this.m_conflictAccountHeader);
        this.m_text1.text = LocalizationManager.Instance.GetString(this.m_conflictAccountText1);
        this.m_text2.text = LocalizationManager.Instance.GetString(this.m_conflictAccountText2);
        this.Show(profile1, conflicted, device, lastSave);
    }

    private void Show(Profile profile1, Profile conflicted, string device, DateTime lastSave)
    {
        // The local column is dated today, and the other column shows the device name and the
        // given save time.
        this.m_currentProfile.Init(profile1, null, DateTime.Now);
        this.m_otherProfile.Init(conflicted, device, lastSave);
    }

    public void ReplaceClick()
    {
        this.HideOk();
    }
}
