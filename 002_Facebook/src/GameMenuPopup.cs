/*
 * Runs the in-game settings menu. Show reads the music and sound mute states, the game state and
 * the social login state, and sets the toggles, icon tints, visible buttons and avatar from them.
 * The toggle handlers write mute flags back to the players and the saved settings. Login switches
 * between login and logout inside a connectivity check. The quit button closes this menu first and
 * reopens it when the quit popup closes with a result. ShowProblemWindow builds a support mailto
 * link whose body carries device and build details.
 */
using System;
using System.Collections.Generic;
using PygmyMonkey.AdvancedBuilder;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Text = UnityEngine.UI.Text;


public class GameMenuPopup : Popup
{
	[SerializeField]
	private Toggle m_music;
	[SerializeField]
	private Toggle m_sfx;
	[SerializeField]
	private Image m_fbIcon;
	[SerializeField]
	private GameObject m_fbButton;
	[SerializeField]
	private GameObject m_fbGroup;
	[SerializeField]
	private Text m_fbButtonText;
	[SerializeField]
	private GameObject m_gameQuitButton;

	[SerializeField]
	private List<Image> m_musicIcons = new List<Image>();

	[SerializeField]
	private List<Image> m_sfxIcons = new List<Image>();

	/// <summary>
	/// Holds the sprite the icon had at Awake, so the icon can go back to it after logout or a
	/// failed login.
	/// </summary>
	private Sprite m_defAvatar;

	protected override void Awake()
	{
		base.Awake();
		// Must run before Show or Login replaces the icon sprite; otherwise the fallback would be
		// an avatar.
		m_defAvatar = m_fbIcon.sprite;
	}
	public override void Show()
	{
		base.Show();

		// A toggle that is on means muted, so isOn mirrors the player's mute flag directly, not
		// its inverse.
		m_music.isOn = MusicManager.Inst.MusicPlayer.mute;
		m_sfx.isOn = MusicManager.Inst.SfxPlayer.mute;

		// Muted channels dim their icons to half alpha, and audible channels show them at full
		// alpha.
		m_musicIcons.ForEach(c => c.color = m_music.isOn ? new Color(1, 1, 1, .5f) : new Color(1, 1, 1, 1));
		m_sfxIcons.ForEach(c => c.color = m_sfx.isOn ? new Color(1, 1, 1, .5f) : new Color(1, 1, 1, 1));

		bool isAllowReset = true;
		// With isAllowReset set to true, the cleared-levels check does not change the result, so
		// the button shows exactly when the state is Chuzzles.
		m_gameQuitButton.SetActive(GameManager.Inst.State == GameState.Chuzzles && (ProfileWrapper.Inst.Levels.AllCleared || isAllowReset));

		// The social button and group link show in every state except Chuzzles, the opposite of
		// the quit button.
		m_fbButton.SetActive(GameManager.Inst.State != GameState.Chuzzles);
		m_fbGroup.SetActive(GameManager.Inst.State != GameState.Chuzzles);

		m_fbButtonText.text = LocalizationManager.Instance.GetString(MainManager.Inst.SocialManager.Network.IsLoggedIn ? "logout" : "login");
		if (MainManager.Inst.SocialManager.Network.IsLoggedIn)
		{
			// The avatar arrives through a callback, so the icon keeps its current sprite until
			// the texture is delivered.
			MainManager.Inst.SocialManager.Network.Me.AvatarRequest(tex =>
			{
				// The sprite covers the whole texture, with its pivot at the center.
				m_fbIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			});
		}
		else
		{
			m_fbIcon.sprite = m_defAvatar;
		}
	}

	public void Music()
	{
		Interface.Inst.GenerateActionEvent("Music", "Click", "Checkbox", "SettingsWindow");

		// The mute flag follows the toggle, but the saved setting stores the inverse, so a toggle
		// that is on saves IsOnMusic as false.
		MusicManager.Inst.MusicPlayer.mute = m_music.isOn;
		ProfileWrapper.Inst.GameSettings.IsOnMusic = !m_music.isOn;

		m_musicIcons.ForEach(c => c.color = m_music.isOn ? new Color(1, 1, 1, .5f) : new Color(1, 1, 1, 1));
	}

	public void Sfx()
	{
		Interface.Inst.GenerateActionEvent("Sound", "Click", "Checkbox", "SettingsWindow");

		// Sound effects are muted through the manager's SetSfxMute, not by writing the player's
		// mute flag as Music does.
		MusicManager.Inst.SetSfxMute(m_sfx.isOn);
		ProfileWrapper.Inst.GameSettings.IsOnSfx = !m_sfx.isOn;

        m_sfxIcons.ForEach(c => c.color = m_sfx.isOn ? new Color(1, 1, 1, .5f) : new Color(1, 1, 1, 1));
    }

	public void ChuzzlesQuitClick()
	{
		// This menu is closed with a Cancel result before the quit popup opens, and
		// OnQuitPopupClosed brings it back.
		HideCancel();
		PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.QuitGamePopup, OnQuitPopupClosed);
	}

	private void OnQuitPopupClosed(Popup popup, PopupResult result)
	{
		// Any result other than None, either Ok or Cancel, opens the game menu again. A None close
		// leaves no menu.
		if (result != PopupResult.None)
		{
			PopupManager.Inst.ShowPopup(BalanceWrapper.Inst.Settings.General.PopupSettings.GameMenuPopup);
		}
	}

	public void Login()
	{
		// The whole login or logout step runs inside the connectivity check.
		InternetConnection.CheckAndDo(() =>
		{
			if (MainManager.Inst.SocialManager.Network.IsLoggedIn)
			{
				Interface.Inst.GenerateActionEvent("Logout", "Click", "Button", "SettingsWindow");

				// Logout resets the icon and button text right away. Login waits for the network
				// callback before changing either.
				MainManager.Inst.SocialManager.Logout();
				m_fbIcon.sprite = m_defAvatar;
				m_fbButtonText.text = LocalizationManager.Instance.GetString("login");
			}
			else
			{
				Interface.Inst.GenerateActionEvent("Login", "Click", "Button", "SettingsWindow");
				MainManager.Inst.SocialManager.Login(false, result =>
					{
						if (result == SocialLoginResult.Success)
						{
							MainManager.Inst.SocialManager.Network.Me.AvatarRequest(tex =>
							{
								m_fbIcon.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
							});
						}
						else
						{
							m_fbIcon.sprite = m_defAvatar;
						}
						// Only a Failed result shows "login"; any other result shows "logout".
						m_fbButtonText.text = LocalizationManager.Instance.GetString(result == SocialLoginResult.Failed ? "login" : "logout");
					});
			}
		});
	}

	public void ShowProblemWindow()
	{
		const string emailTo = "support@studio.example";

		string subject = Format("Recipes Passion Help");
		string body = Format(MakeBody());

		// Subject and body are URL-escaped so spaces and line breaks survive inside the mailto
		// query.
		Application.OpenURL("mailto:" + emailTo + "?subject=" + subject + "&body=" + body);
	}

	public void OpenGroup()
	{
		// The group link is looked up in the platform settings under the platform type of the
		// current social network.
		var url = BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].GroupUrl;
		Application.OpenURL(url);
	}

	public override void HideOk()
	{
		Interface.Inst.GenerateActionEvent("Close", "Click", "Button", "SettingsWindow");
		base.HideOk();
	}

	string MakeBody()
	{
		System.Text.StringBuilder body = new System.Text.StringBuilder();

		// Five blank lines come first, leaving room for the user's message above the marked block
		// of diagnostics.
		body.Append("\n\n\n\n\n------DO NOT DELETE------\n");
		body.Append("UTC Time: " + DateTime.UtcNow.ToString("G") + "\n");
		body.Append("Account ID: " + ProfileWrapper.Inst.Id + "\n");
		body.Append("OS: " + SystemInfo.operatingSystem + "\n");
		body.Append("Build Version: " + AppParameters.Get.bundleVersion + "\n");
		body.Append("Build Code: " + AppParameters.Get.bundleCode + "\n");
		body.Append("Balance Version: " + BalanceWrapper.Inst.Version + "\n");
		body.Append("Device Type: " + SystemInfo.deviceType + "\n");
		body.Append("Device Model: " + SystemInfo.deviceModel + "\n");
		body.Append("Device ID: " + SystemInfo.deviceUniqueIdentifier + "\n");
		body.Append("Textures: " + GetTextureFormat() + "\n");
		body.Append("-------------------------");

		return body.ToString();
	}

	private string Format(string url)
	{
		// EscapeURL encodes a space as '+', and mail clients may show that sign literally, so it
		// becomes %20: "a b" becomes "a+b", then "a%20b".
		return WWW.EscapeURL(url).Replace("+", "%20");
	}

	string GetTextureFormat()
	{
		// Always yields "normal non-etc", because GetFormat returns a constant.
		return GetFormat() + " non-etc";
	}

	string GetFormat()
	{
		return "normal";
	}
}
