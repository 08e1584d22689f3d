/*
 * Shows one postbox entry built from a list of social items, treating the whole list as one entry
 * whose kind comes from its first item. Init fills the description and sender text, shows up to
 * three friend avatars, and picks the icon and button label by that type. OkButtonClick then
 * grants, sends or opens what the type calls for, with amounts scaled by the list size. It raises
 * the receive-item event, except for InviteGift, and fires OnAction with the same list.
 * CancelButtonClick only fires OnAction. OkButtonClick reads the first item, so it relies on Init
 * having been given a non-empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Utility;
using GameData.Progress;
using static GameData.Progress.Wear;
using Network.Core;
using Network.Puzzle;
using Network.Puzzle.Types;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

/// <summary>
/// Компонент области сообщений (в почтовом ящике)
/// </summary>
public class PostboxWindowMessageElement : MonoBehaviour, IPostWindowMessageElement {
    
    /// <summary>
    /// список сообщений (собираются в одну запись)
    /// </summary>
    private List<SocialItem> m_list;

    /// <summary>
    /// Ссылка на текстовую область с описанием
    /// </summary>
    [SerializeField]
    private Text m_description;
    
    /// <summary>
    /// Ссылка на текстовую область с поля "От"
    /// </summary>
    [SerializeField]
    private Text m_fromField;

    /// <summary>
    /// Ссылка на текстовую область с текстом кнопки
    /// </summary>
    [SerializeField]
    private Text m_buttonText;

    /// <summary>
    /// ссылка на кнопку закрытия
    /// </summary>
    [SerializeField]
    private GameObject m_cancelButton;

    /// <summary>
    /// Ссылка на сгенерированые аватары друзей
    /// </summary>
    [SerializeField]
    private List<Image> m_friendAvatars;
    
    /// <summary>
    /// Ссылка на компонент с текстом номера уровня для смещенного счета
    /// </summary>
    [SerializeField]
    private Text m_levelNumberField;

    /// <summary>
    /// Ссылка на область изображения с иконкой
    /// </summary>
    [SerializeField]
    private Image m_icon;

    /// <summary>
    /// Ссылка на спрайт запроса жизней
    /// </summary>
    [SerializeField]
    private Sprite m_lifeRequestSprite;
    
    /// <summary>
    /// Ссылка на спрайт ответа на запрос жизней
    /// </summary>
    [SerializeField]
    private Sprite m_lifeSprite;

    /// <summary>
    /// Ссылка на спрайт подарка добаить бонус
    /// </summary>
    [SerializeField]
    private Sprite m_addBonusSprite;
    
    /// <summary>
    /// Ссылка на спрайт подарка из яйца
    /// </summary>
    [SerializeField]
    private Sprite m_eggSprite;
    
    /// <summary>
    /// Ссылка на спрайт подарка с благодарностями
    /// </summary>
    [SerializeField]
    private Sprite m_thanksSprite;

    /// <summary>
    /// Ссылка на спрайт сообщения об обгоне
    /// </summary>
    [SerializeField]
    private Sprite m_overtakeSprite;

    /// <summary>
    /// Ссылка на спрайт пригласительного пакета
    /// </summary>
    [SerializeField]
    private Sprite m_inviteGiftSprite;
    
    /// <summary>
    /// Ссылка на спрайт в ответ на запрос жизней
    /// </summary>
    [SerializeField]
    private Sprite m_lifeThankSprite;

    /// <summary>
    /// Номер уровня из сообщения об обгоне
    /// </summary>
    private int m_levelNumber = -1;

    /// <summary>
    /// Событие готовности
    /// </summary>
    public event Action<List<SocialItem>> OnAction;  
    
    /// <summary>
    /// метод инициализации
    /// </summary>
    public void Init(List<SocialItem> list) {

        // The list is stored before the empty check, so the click handlers later pass this same
        // list reference to OnAction.
        m_list = list;

        // With an empty list, nothing is touched: the text, avatars, icon and button keep whatever
        // state the element already had.
        if (m_list.Count == 0) {
            return;
        }
  
        // Replaces a missing serialized list with an empty one, so the hide loop below can iterate
        // it.
        if (m_friendAvatars == null) {
            m_friendAvatars = new List<Image>();
        }
        
        if (m_list[0].Type == SocialItemType.Overtake) {
            // The pattern takes digits inside square brackets, followed by the rest of the message
            // to its end, which must contain no '~'. For example, "abc[42]hi" gives number "42".
            // The parsed value is kept in m_levelNumber for the level lookup in OkButtonClick.
            Match match = Regex.Match(m_list[0].Message, @"\[(?<number>[0-9]+)\](?<message>[^~]*$)");
            m_levelNumber = int.Parse(match.Groups["number"].Value);
            m_description.text = LocalizationManager.Instance.GetString("your_friend") + " " +
                                 LocalizationManager.Instance.GetString("mes_overtake_you") + " " + m_levelNumber;
            // The Overtake text uses the singular "your_friend" key and names only the first
            // item's sender.
            m_fromField.text = MainManager.Inst.SocialManager.GetUserName(list[0].From);
            m_levelNumberField.text = m_levelNumber.ToString();
        }
        else if (m_list[0].Type == SocialItemType.Egg) {
            m_description.text =
                LocalizationManager.Instance.GetString("your_friend") + " " +
                LocalizationManager.Instance.GetString("mes_sent_egg") + ":";
            // Egg names the last item's sender and adds no "others" suffix, even when several eggs
            // are grouped.
            string temp = MainManager.Inst.SocialManager.GetUserName(m_list.Last().From);
            m_fromField.text = temp;
            m_levelNumberField.text = string.Empty;
        }
        else {
            string type = string.Empty;
            // Life, LifeThank and Thanks share one description key. Types not listed here leave
            // the key unset.
            switch (m_list[0].Type) {
                case SocialItemType.AddMoves:
                    type = "mes_sent_moves";
                    break;
                case SocialItemType.InviteGift:
                    type = "invited_friend_play";
                    break;
                case SocialItemType.Life:
                case SocialItemType.LifeThank:
                case SocialItemType.Thanks:
                    type = "mes_sent_life";
                    break;
                case SocialItemType.LifeRequest:
                    type = "mes_ask_lives";
                    break;
            }

            m_description.text = LocalizationManager.Instance.GetString("your_friends") + " " + LocalizationManager.Instance.GetString(type) + ":"; 
            // The shown name is the last item's sender. With four items, the fourth sender is
            // named and the "and_other_senders" template is formatted with 3.
            string temp = MainManager.Inst.SocialManager.GetUserName(m_list.Last().From);
            if (list.Count > 1) {
                temp += " " + string.Format(LocalizationManager.Instance.GetString("and_other_senders"), list.Count - 1);
            }

            m_fromField.text = temp;
            m_levelNumberField.text = string.Empty;
        }
        
        
        // Hides every slot first, so avatars shown by an earlier Init do not stay visible.
        for (int i = 0; i < m_friendAvatars.Count; i++) {
            m_friendAvatars[i].gameObject.SetActive(false);
        }
        
        // At most three avatars are shown, taken from the first three items. One sender uses slot
        // 0, two use slots 1 and 3, and three or more use slots 1, 2 and 4. So five images must be
        // assigned when three or more items are given.
        for (int i = 0; (i < 3) && (i < list.Count); i++ ) {
            int id = 0;
            switch (list.Count) {
                case 1:
                    id = 0;
                    break;
                case 2:
                    id = i == 0 ? 1 : 3;
                    break;
                default:
                    id = i == 0 ? 1 : (i == 1 ? 2 : 4);
                    break;
            }

            Image newAvatar = m_friendAvatars[id];
            newAvatar.gameObject.SetActive(true);
            // The sender may be missing from the friends list; then no avatar is requested.
            User friend = MainManager.Inst.SocialManager.Network.Friends.FirstOrDefault(a => a.Id == list[i].From);
            // The avatar arrives later through the callback. newAvatar is a fresh local in each
            // iteration, so each callback fills its own slot.
            if (friend != null)
            friend.AvatarRequest(
                (tex) => {
                    // The sprite covers the whole texture, with its pivot at the centre.
                    newAvatar.sprite = Sprite.Create(tex, new Rect(0.0f, 0.0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)); ;
                });
            
            m_friendAvatars.Add(newAvatar);
        }

        // Only Overtake shows the cancel button and uses "restart". LifeRequest uses "send", and
        // the other listed types use "get". The default case hides the cancel button but leaves
        // the icon and button text from before.
        switch (list[0].Type) {
            case SocialItemType.AddMoves:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_addBonusSprite;
                break;
            case SocialItemType.LifeRequest:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("send");
                m_icon.sprite = m_lifeRequestSprite;
                break;
            case SocialItemType.Life:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_lifeSprite;
                break;
            case SocialItemType.Egg:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_eggSprite;
                break;
            case SocialItemType.InviteGift:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_inviteGiftSprite;
                break;
            case SocialItemType.LifeThank:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_lifeThankSprite;
                break;
            case SocialItemType.Thanks:
                m_cancelButton.SetActive(false);
                m_buttonText.text = LocalizationManager.Instance.GetString("get");
                m_icon.sprite = m_thanksSprite;
                break;
            case SocialItemType.Overtake:
                m_cancelButton.SetActive(true);
                m_buttonText.text = LocalizationManager.Instance.GetString("restart");
                m_icon.sprite = m_overtakeSprite;
                break;
            default:
                m_cancelButton.SetActive(false);
                break;

        }
    }
    
    /// <summary>
    /// метод нажатия кнопки "OK"
    /// </summary>
    public void OkButtonClick() {

        // Amounts scale with the number of grouped items; for example, three Life items add three
        // lives.
        switch (m_list[0].Type) {
            case SocialItemType.Life:
            case SocialItemType.LifeThank:
                ProfileWrapper.Inst.Lives.AddLives(LiveType.FromFriend, m_list.Count);
                Interface.Inst.ReceiveLifeWindow.Init(m_list);
                break;
            case SocialItemType.LifeRequest:
                // Answers every requester at once with a Life item, using each item's From as a
                // recipient.
                MainManager.Inst.SocialManager.SendItem(SocialItemType.Life, "Life", string.Empty, m_list.Select(a => a.From).ToArray());
                break;
            case SocialItemType.AddMoves:
                // Grants one DestroyRandomJewels bonus per grouped item.
                ProfileWrapper.Inst.Bonuses.AddBonus(BonusType.DestroyRandomJewels, m_list.Count);
                break;
            case SocialItemType.Egg:
                // Egg grants nothing here. It opens the random box info window and then fills it
                // with the current config.
                RandomBoxConfig randomBoxConfig = RandomBoxHelper.GetConfig();
                Interface.Inst.AboutRandomBoxWindow.Show();
                Interface.Inst.AboutRandomBoxWindow.SetValues(randomBoxConfig);
                break;
            case SocialItemType.Thanks:
                ProfileWrapper.Inst.Lives.AddLives(LiveType.FromFriend, m_list.Count);
                break;
            case SocialItemType.Overtake:
                // First requires a level whose number equals the one parsed in Init, and throws if
                // there is none.
                Level level = ProfileWrapper.Inst.Levels.All.First(a => a.Config.Number == m_levelNumber);
                List<string> friendIds = m_list.Select(a => a.From).ToList();
                // Sends the senders' ids to the client manager before opening the start window for
                // that level and hiding the postbox.
                ClientManager.Inst.UpdateFriends(MainManager.Inst.SocialManager.Network.PlatformType, friendIds );
                Interface.Inst.CafeHud.ShowStartChuzzlesWindow(level, "postbox");
                Interface.Inst.PostboxWindow.Hide();
                break;
            case SocialItemType.InviteGift:
                // Credits the configured gift type with count times items; for example, count 5
                // and 2 items gives 10. Without a config, nothing is credited. The early return
                // skips GenerateReceiveItemEvent for this type.
                RealFriendConfig giftConfig = BalanceWrapper.Inst.GetConfigs<RealFriendConfig>().FirstOrDefault();
                if (giftConfig != null) {
                    ProfileWrapper.Inst.Wallet[giftConfig.InviteGiftType] += giftConfig.InviteGiftCount*m_list.Count;
                }
                OnAction.SafeInvoke(m_list);
                return;
        }
        
        
        // Reached by every other type, including types with no case above, so each of them raises
        // the receive event before OnAction.
        Interface.Inst.GenerateReceiveItemEvent(m_list);
        
        OnAction.SafeInvoke(m_list);
    }

    /// <summary>
    /// метод нажатия кнопки "Cancel"
    /// </summary>
    public void CancelButtonClick() {
        // Grants nothing; listeners get the same list as on OK.
        OnAction.SafeInvoke(m_list);
    }
}
