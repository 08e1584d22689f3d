/*
 * Announces a newly unlocked recipe. Init plays the sounds and fills the recipe item, Show(delay)
 * shows the window after a wait, and the OK button opens the recipe's description in the recipe
 * book before hiding.
 */
using UnityEngine;

public class NewRecipeWindow : Interface.Part {
	[SerializeField] private RecipeBookItem m_recipeItem;
	private UserData.Progress.Recipe m_recipe;

    public void Show(float delay)
    {
        // The delay runs as a coroutine on this object, so the GameObject must be active.
        StartCoroutine(ShowWithDelay(delay));
    }

    private System.Collections.IEnumerator ShowWithDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        Show();
    }

    public void Init(UserData.Progress.Recipe recipe)
    {
        MusicManager.Inst.PlayOneShot(CafeSoundType.SomethingNew);
        MusicManager.Inst.PlayOneShot(CafeSoundType.NewRecipeVoice, CafeSoundType.NewRecipeVoice1);

        m_recipe = recipe;
        m_recipeItem.ShowRecipe(recipe, false, false, string.Empty, true, true);
		
	}

    public void OkButtonClick()
    {
        SingleBehaviour<Interface>.Inst.RecipeBook.ShowRecipeDescription(m_recipe);
        Hide();
    }

    private void RecipeDescriptionOnOnHideFinish()
    {
        SingleBehaviour<Interface>.Inst.RecipeBook.Show();
    }
}
