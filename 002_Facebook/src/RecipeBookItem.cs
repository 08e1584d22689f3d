/*
 * Shows one recipe as a name, an icon and a learned or available marker, and passes clicks to
 * OnNeedShowInfo with the last recipe shown. ShowRecipe sets that state, then asks GetIcon for the
 * sprite, which picks the in-game bubble, the real photo or the book icon from data bundles. For
 * big icons it also takes the bundle's position and scale.
 */
using System;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

public class RecipeBookItem : MonoBehaviour
{
    [SerializeField] 
    private Text m_name;
    [SerializeField]
    private Image m_icon;
    [SerializeField] 
    private GameObject m_availableStatusObject;
    [SerializeField]
    private GameObject m_learnedStatusObject;
    [SerializeField] 
    private Sprite m_emptyDish;
    [SerializeField]
    private Button m_button;

    [SerializeField] 
    private Vector3 m_emptyDishPos = Vector3.zero;
    [SerializeField] 
    private Vector3 m_emptyDishScale = Vector3.one;

    /// <summary>
    /// Set by ShowRecipe and handed out by ShowInfo; null until the first ShowRecipe call.
    /// </summary>
    private Recipe m_recipe;

    public event Action<Recipe> OnNeedShowInfo;

    public void ShowRecipe(Recipe recipe, bool bigIcon = true, bool inGame = false, string prevPostNameString = "", bool realPhoto = false, bool setHalfAlphaNotLearnedIcon = true)
    {
        // Device recipes first go through RecipeUnlockHelper.UnlockIfNeed, ahead of the status
        // checks below.
        if (recipe.Config.IsDeviceRecipe) 
        {
            RecipeUnlockHelper.UnlockIfNeed(recipe.ConfigId, ProfileWrapper.Inst);
        }
        this.m_recipe = recipe;

        this.gameObject.SetActive(true);
        this.m_availableStatusObject.SetActive(false);
        this.m_learnedStatusObject.SetActive(false);
        if (this.m_button != null)
        {
            this.m_button.enabled = false;
        }
        if (this.m_name != null)
        {
            // prevPostNameString wraps the localized name on both sides: "*" around Soup gives
            // *Soup*. The name is shown only for available or learned recipes.
            this.m_name.text = prevPostNameString + LocalizationManager.Instance.GetString(recipe.Config.Name) + prevPostNameString;
            this.m_name.gameObject.SetActive(recipe.Avaliable || recipe.Learned);
        }
        Level currLevel = ProfileWrapper.Inst.Levels.Current;
        if (currLevel == null)
        {
            // Without a current level, the last entry of Levels.All stands in for it.
            currLevel = ProfileWrapper.Inst.Levels.All[ProfileWrapper.Inst.Levels.All.Count - 1];
        }
        // A learned recipe, or the current level's recipe, gets the learned marker, an enabled
        // button and full alpha. Any other recipe gets the available marker and half alpha unless
        // setHalfAlphaNotLearnedIcon is false.
        if (this.m_recipe.Learned || currLevel == null || this.m_recipe == ProfileWrapper.Inst.Recipes[currLevel])
        {
            this.m_learnedStatusObject.SetActive(true);
            if (this.m_button != null)
            {
                this.m_button.enabled = true;
            }
            this.m_icon.color = new Color(this.m_icon.color.r, this.m_icon.color.g, this.m_icon.color.b, 1f);
        }
        else
        {
            this.m_availableStatusObject.SetActive(true);
            this.m_icon.color = new Color(this.m_icon.color.r, this.m_icon.color.g, this.m_icon.color.b, setHalfAlphaNotLearnedIcon ? 0.5f : 1f);
        }

        var localPos = Vector3.zero;
        var localScale = Vector3.one;
        // localPos and localScale stay at zero and one unless GetIcon fills them, and they are
        // applied only for big icons.
        this.m_icon.sprite = this.GetIcon(recipe, bigIcon, inGame, ref localPos,ref localScale, realPhoto);
        if (bigIcon)
        {
            this.m_icon.transform.localPosition = localPos;
            this.m_icon.transform.localScale = localScale;
        }
    }

    public void ShowInfo()
    {
        // Sends the recipe from the last ShowRecipe call to listeners and plays the button click
        // sound.
        this.OnNeedShowInfo.SafeInvoke(this.m_recipe);
        MusicManager.Inst.ButtonClick();
    }

    private Sprite GetIcon(Recipe recipe, bool bigIcon, bool inGame, ref Vector3 localPos, ref Vector3 localScale, bool realPhoto)
    {
        // The in-game bubble icon wins, then the real photo, then the book icon. Only the book
        // icon path with bigIcon writes position and scale, and the rotation reset is skipped for
        // in-game icons.
        if (inGame)
        {
            var gameBundle = DataManager.GetBundleByGuid<RecipeGameBundle>(recipe.Config.GameGuid);
            return gameBundle.BubbleIcon;
        }

        var bundle = DataManager.GetBundleByGuid<RecipeBundle>(recipe.Config.Guid);
        m_icon.transform.rotation = Quaternion.identity;
        if (realPhoto)
        {
            var icon = DataManager.GetBundleByGuid<RecipePhotoBundle>(recipe.Config.PhotoGuid);
            return icon.Photo;
        }

        if (!bigIcon)
        {
            return bundle.Icon;
        }
        localPos = bundle.LocalPos;
        localScale = bundle.LocalScale;
        return bundle.Icon;
    }
}
