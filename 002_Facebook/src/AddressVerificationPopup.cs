/*
 * Collects a shipping address for a real gift and sends it on. Show picks one of two windows from
 * the profile's current address: a read-only check window when IsValide passes, otherwise an input
 * window whose seven fields are checked as the user edits them. Each field's EndChangeValue method
 * marks that field good or bad and recomputes whether the confirm button can be pressed.
 * OkButtonPressed stores the typed address in the profile and switches to the check window.
 * SendButtonPressed joins the stored address with the current gift item and reports the result to
 * analytics and to every waiting purchase with a positive id.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class AddressVerificationPopup : Popup
{
    [SerializeField]
    private InputField m_nameField;
    [SerializeField]
    private Image m_nameImage;
    [SerializeField]
    private InputField m_countryField;
    [SerializeField]
    private Image m_countryImage;
    [SerializeField]
    private InputField m_addressField;
    [SerializeField]
    private Image m_addressImage;
    [SerializeField]
    private InputField m_cityField;
    [SerializeField]
    private Image m_cityImage;
    [SerializeField]
    private InputField m_stateField;
    [SerializeField]
    private Image m_stateImage;
    [SerializeField]
    private InputField m_zipField;
    [SerializeField]
    private Image m_zipImage;
    [SerializeField]
    private InputField m_telField;
    [SerializeField]
    private Image m_telImage;
    [SerializeField]
    private Sprite m_goodSprite;
    [SerializeField]
    private Sprite m_badSprite;
    [SerializeField]
    private Sprite m_goodFieldSprite;
    [SerializeField]
    private Sprite m_badFieldSprite;
    [SerializeField]
    private Sprite m_regularFieldSprite;
    [SerializeField]
    private List<Text> m_checkTexts = new List<Text>();

    [SerializeField]
    private Button m_confirmButton;
    [SerializeField]
    private Button m_sendButton;

    [SerializeField]
    private GameObject m_haveNoInternetObject;
    [SerializeField]
    private GameObject m_haveInternetObject;

    [SerializeField]
    private GameObject m_inputWindow;
    [SerializeField]
    private GameObject m_checkWindow;

    /// <summary>
    /// Awake fills both lists once. They are used only for bulk enabling and for the All checks
    /// that gate the confirm button, so their order does not matter and need not match each other
    /// or m_checkTexts.
    /// </summary>
    private List<InputField> m_inputFields = new List<InputField>();
    private List<Image> m_images = new List<Image>();

    /// <summary>
    /// Only Show sets this connection flag. The confirm and send buttons both depend on it, and it
    /// keeps its value for as long as the popup stays open.
    /// </summary>
    private bool m_haveInternet;

    protected override void Awake()
    {
        base.Awake();
        // Every later bulk operation and every confirm check relies on all seven fields and all
        // seven mark images being added here.
        m_inputFields.Add(m_addressField);
        m_inputFields.Add(m_nameField);
        m_inputFields.Add(m_cityField);
        m_inputFields.Add(m_countryField);
        m_inputFields.Add(m_stateField);
        m_inputFields.Add(m_zipField);
        m_inputFields.Add(m_telField);

        m_images.Add(m_nameImage);
        m_images.Add(m_cityImage);
        m_images.Add(m_countryImage);
        m_images.Add(m_addressImage);
        m_images.Add(m_stateImage);
        m_images.Add(m_telImage);
        m_images.Add(m_zipImage);
    }

    public override void Show()
    {
        base.Show();
        // A stored address that passes IsValide skips straight to the read-only summary; otherwise
        // the user must type one.
        if (ProfileWrapper.Inst.Addresses.CurrentAddress.IsValide())
        {
            ShowCheck();
        }
        else
        {
            ShowInput();
        }

        m_haveInternet = InternetConnection.IsAvailable;

        m_haveNoInternetObject.SetActive(!m_haveInternet);
        m_haveInternetObject.SetActive(m_haveInternet);

        // Without a connection the fields are disabled, so nothing can be typed, confirmed or
        // sent.
        if (m_haveInternet)
        {
            m_inputFields.ForEach(c => c.enabled = true);
        }
        else
        {
            m_inputFields.ForEach(c => c.enabled = false);
        }

        // This hides every mark image, including any that ShowInput just switched on, so marks
        // reappear only after a field's end-edit event.
        m_images.ForEach(c => c.enabled = false);
        m_sendButton.interactable = m_haveInternet;
    }

    /// <summary>
    /// Fills the summary texts by position from a seven-entry list ordered name, country, address
    /// line, city, state, zip, email. m_checkTexts must hold no more than seven entries, in that
    /// same order, or indexing infos throws or shows values under the wrong labels.
    /// </summary>
    private void ShowCheck()
    {
        var address = ProfileWrapper.Inst.Addresses.CurrentAddress;
        m_inputWindow.SetActive(false);
        m_checkWindow.SetActive(true);
        List<string> infos = new List<string>()
        {
            address.FullName,
            address.Country,
            address.AddressLine,
            address.City,
            address.State,
            address.ZipCode,
            address.Email,
        };

        for (int i = 0; i < m_checkTexts.Count; i++)
        {
            m_checkTexts[i].text = infos[i];
        }
    }

    private void ShowInput()
    {
        m_inputWindow.SetActive(true);
        m_checkWindow.SetActive(false);

        // Every mark starts out bad and the confirm button starts off, so nothing can be confirmed
        // until the end-edit checks below pass.
        m_images.ForEach(c => c.sprite = m_badSprite);
        m_confirmButton.interactable = false;
        var address = ProfileWrapper.Inst.Addresses.CurrentAddress;

        // The fields stay inactive while their text is filled and checked, and they are
        // reactivated only after every check has run.
        m_inputFields.ForEach(c => c.gameObject.SetActive(false));

        if (address.IsValide())
        {
            // Both text and textComponent.text are set because the checks below and the confirm
            // gate read textComponent.text.
            m_nameField.text = address.FullName;
            m_nameField.textComponent.text = address.FullName;
            m_addressField.text = address.AddressLine;
            m_addressField.textComponent.text = address.AddressLine;
            m_countryField.text = address.Country;
            m_countryField.textComponent.text = address.Country;
            m_cityField.text = address.City;
            m_cityField.textComponent.text = address.City;
            m_stateField.text = address.State;
            m_stateField.textComponent.text = address.State;
            m_zipField.text = address.ZipCode;
            m_zipField.textComponent.text = address.ZipCode;
            m_telField.text = address.Email;
            m_telField.textComponent.text = address.Email;
        }

        // These run the same checks as a finished edit, so an address prefilled through
        // ChangeButtonPressed comes up already marked, and the confirm button reflects it.
        NameEndChangeValue();
        AddressEndChangeValue();
        CountryEndChangeValue();
        CityEndChangeValue();
        StateEndChangeValue();
        ZipEndChangeValue();
        TelephoneEndChangeValue();

        m_inputFields.ForEach(c => c.gameObject.SetActive(true));
    }

    public void OkButtonPressed()
    {
        // The constructor arguments are in the order name, country, city, address line, state,
        // zip, telephone field, which differs from the on-screen order.
        var address = new Address(m_nameField.text, m_countryField.text, m_cityField.text, m_addressField.text, m_stateField.text, m_zipField.text, m_telField.text); 
        ProfileWrapper.Inst.Addresses.AddAddress(address);
        // ShowCheck then reads CurrentAddress back from the profile rather than using the local
        // address object.
        ShowCheck();
    }

    public void ChangeButtonPressed()
    {
        ShowInput();
    }

    public void SendButtonPressed()
    {
        var address = ProfileWrapper.Inst.Addresses.CurrentAddress.ToString();
        Debug.Log(ProfileWrapper.Inst.Addresses.CurrentAddress);
        // The report string is the address's ToString, then ", ", then the current gift item; an
        // address string A and item G give "A, G".
        string gift =  address + ", " + ProfileWrapper.Inst.RealGiftsData.CurrentRealGiftItem;
        PuzzleAnalyticsManager.Inst.SetUserAddress(gift);
        // The same string is attached to each waiting gift whose PurchaseId is above zero; entries
        // with an id of zero or below are skipped.
        foreach (var real in ProfileWrapper.Inst.RealGiftsData.GiftsWaitingList)
        {
            if (real.PurchaseId > 0)
            {
                ClientManager.Inst.UpdatePurchase(real.PurchaseId, gift);
            }
        }

        HideOk();
    }

    /// <summary>
    /// Each ChangeValue method runs while its field is being edited: it resets the field tint to
    /// white and hides that field's mark until editing ends.
    /// </summary>
    public void NameChangeValue()
    {
        m_nameField.image.color = Color.white;
        m_nameImage.enabled = false;
    }

    public void CountryChangeValue()
    {
        m_countryField.image.color = Color.white;
        m_countryImage.enabled = false;
    }

    public void AddressChangeValue()
    {
        m_addressField.image.color = Color.white;
        m_addressImage.enabled = false;
    }

    public void CityChangeValue()
    {
        m_cityField.image.color = Color.white;
        m_cityImage.enabled = false;
    }

    public void StateChangeValue()
    {
        m_stateField.image.color = Color.white;
        m_stateImage.enabled = false;
    }

    public void ZipChangeValue()
    {
        m_zipField.image.color = Color.white;
        m_zipImage.enabled = false;
    }

    public void TelephoneChangeValue()
    {
        m_telField.image.color = Color.white;
        m_telImage.enabled = false;
    }

    /// <summary>
    /// Each EndChangeValue method grades one field when editing ends. More than two characters of
    /// displayed text counts as good, so "Ann" gets the good mark and frame while "Al" gets the bad
    /// ones. An empty field instead returns to the regular frame with its mark hidden.
    /// </summary>
    public void NameEndChangeValue()
    {
        m_nameImage.sprite = m_nameField.textComponent.text.Length>2 ? m_goodSprite : m_badSprite;
        m_nameImage.enabled = true;
        m_nameField.image.sprite = m_nameField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_nameField.text == string.Empty)
        {
            m_nameField.image.sprite = m_regularFieldSprite;
            m_nameImage.enabled = false;
        }

        // The confirm button needs all seven displayed texts non-empty, all seven mark sprites
        // good and a connection. A hidden mark keeps its last sprite, so any single short field
        // keeps the button off.
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void CountryEndChangeValue()
    {
       // Same length rule and confirm gate as NameEndChangeValue, applied to the country field.
       m_countryImage.sprite = m_countryField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
       m_countryImage.enabled = true;
       m_countryField.image.sprite = m_countryField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
       if (m_countryField.text == string.Empty)
       {
           m_countryField.image.sprite = m_regularFieldSprite;
           m_countryImage.enabled = false;
       }

       m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                      m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void AddressEndChangeValue()
    {
        m_addressImage.sprite = m_addressField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
        m_addressImage.enabled = true;
        m_addressField.image.sprite = m_addressField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_addressField.text == string.Empty)
        {
            m_addressField.image.sprite = m_regularFieldSprite;
            m_addressImage.enabled = false;
        }
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void CityEndChangeValue()
    {        
        m_cityImage.sprite = m_cityField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
        m_cityImage.enabled = true;
        m_cityField.image.sprite = m_cityField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_cityField.text == string.Empty)
        {
            m_cityField.image.sprite = m_regularFieldSprite;
            m_cityImage.enabled = false;
        }
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void StateEndChangeValue()
    {       
        m_stateImage.sprite = m_stateField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
        m_stateImage.enabled = true;
        m_stateField.image.sprite = m_stateField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_stateField.text == string.Empty)
        {
            m_stateField.image.sprite = m_regularFieldSprite;
            m_stateImage.enabled = false;
        }
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void ZipEndChangeValue()
    {
        m_zipImage.sprite = m_zipField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
        m_zipImage.enabled = true;
        m_zipField.image.sprite = m_zipField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_zipField.text == string.Empty)
        {
            m_zipField.image.sprite = m_regularFieldSprite;
            m_zipImage.enabled = false;
        }
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    public void TelephoneEndChangeValue()
    {
        m_telImage.sprite = m_telField.textComponent.text.Length > 2 ? m_goodSprite : m_badSprite;
        m_telImage.enabled = true;
        m_telField.image.sprite = m_telField.textComponent.text.Length > 2 ? m_goodFieldSprite : m_badFieldSprite;
        if (m_telField.text == string.Empty)
        {
            m_telField.image.sprite = m_regularFieldSprite;
            m_telImage.enabled = false;
        }
        m_confirmButton.interactable = m_inputFields.All(c => c.textComponent.text != string.Empty) &&
                                       m_images.All(i => i.sprite == m_goodSprite) && m_haveInternet;
    }

    /// <summary>
    /// Clears both the stored and the displayed text of every field, so the next ShowInput without
    /// a valid address starts empty.
    /// </summary>
    public override void Hide()
    {
        base.Hide();
        m_inputFields.ForEach(c => c.textComponent.text = string.Empty);
        m_inputFields.ForEach(c => c.text = string.Empty);
    }

    /// <summary>
    /// Turns a field's placeholder back on once the field has lost focus and shows no text;
    /// placeholders that are already enabled are left alone.
    /// </summary>
    void Update()
    {
        foreach (var field in m_inputFields)
        {
            if (!field.placeholder.enabled)
            {
                if (!field.isFocused && string.IsNullOrEmpty(field.textComponent.text))
                {
                    field.placeholder.enabled = true;
                }
            }
        }
    }
}
