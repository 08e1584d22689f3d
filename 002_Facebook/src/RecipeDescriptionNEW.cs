/*
 * Shows a recipe's description panel. ShowAllStaff picks or instantiates the recipe's description
 * bundle, shows the panel off-screen and then moves it into place. It also sets the like buttons
 * and may queue the recipe-book tutorial. Every frame, Update pins the panel to the origin, makes
 * its collider follow the canvas, and reapplies the layout when the screen orientation changes.
 * Share logs in to the social network and posts the recipe link, then slides a share table down
 * and back up. Hide stops all coroutines. In the standalone recipe_description scene, Hide also
 * starts the cafe with the current recipe.
 */
using System.Collections;
using System.Collections.Generic;
using GameData.Progress;
using UnityEngine;
using Core.Utility;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

    public class RecipeDescriptionNew : Interface.Part {
       /// <summary>
       /// Cache of instantiated description bundles keyed by description guid; each bundle is
       /// instantiated once and later reactivated.
       /// </summary>
       private Dictionary<string, GameObject> m_recipes = new Dictionary<string, GameObject>();
       /// <summary>
       /// Starts at the enum default, so the first Update always applies one of the two layouts.
       /// </summary>
       private ScreenOrientation curOrientation;


       public GameObject panelScroll;
       public GameObject frame;
       public GameObject frame_mask;
       public GameObject scrollbar;
       public GameObject leftPart;
       public GameObject bg;
       public GameObject big_bg;
       public GameObject close;
       public GameObject share;

       [SerializeField]
       private Transform m_descriptionsParent;
       [SerializeField]
       private GameObject m_closeButton;
       [SerializeField]
       private GameObject m_shareButton;
       [SerializeField]
       private RecipeBookItem m_recipeItem;
       [SerializeField]
       private GameObject m_likedButton;
       [SerializeField]
       private GameObject m_notLikedButton;
       [SerializeField]
       private Text m_heartCountLiked;
       [SerializeField]
       private Text m_heartCountNotLiked;
       [SerializeField]
       private ScrollRect m_scroll;
       [SerializeField]
       private Transform m_shareTable;
       [SerializeField]
       private Vector3 m_shareTableStartPos = Vector3.up;
       [SerializeField]
       private Vector3 m_shareTableEndPos = Vector3.up;

       private GameObject m_dish;
       private Recipe m_recipe;
       /// <summary>
       /// Checked before the guid cache. A recipe found here reuses its object and skips the bundle
       /// setup, the show coroutines and the recipe item refresh.
       /// </summary>
       private Dictionary<Recipe, GameObject> m_recipeDescriptions;
       /// <summary>
       /// While true, Hide keeps the panel open, and the close and share buttons stay hidden.
       /// </summary>
       private bool m_tutorialMode;

       protected void Start() {
           // Once a hide finishes, the shown dish bundle is deactivated and forgotten.
           base.OnHideFinish += HideFinishedHandler;
       }

       private void HideFinishedHandler() {
           if( m_dish != null ) {
               m_dish.SetActive( false );
               m_dish = null;
           }
       }

       ScreenOrientation SetOrientation {
           set {
               // Values other than the two handled ones are stored but change no layout.
               if( value == curOrientation )
                   return;
               curOrientation = value;
               switch( curOrientation ) {
                   case ScreenOrientation.LandscapeLeft:
                       OnLanscape();
                       break;
                   case ScreenOrientation.Portrait:
                       OnPortrait();
                       break;
               }
           }
       }

       void CheckOrientation() {
           SetOrientation = Screen.width < Screen.height
               ? ScreenOrientation.Portrait
               : ScreenOrientation.LandscapeLeft;
       }

       void Update() {
           // The panel is forced back to the world origin every frame.
           transform.position = new Vector3( 0f, 0f, 0 );
           BoxCollider2D box = transform.GetComponent<BoxCollider2D>();
           Canvas img = transform.GetComponent<Canvas>();
           // The collider is enabled only while the canvas is, so it catches input only while the
           // panel is drawn.
           if( img.enabled ) {
               box.enabled = true;
           } else {
               box.enabled = false;
           }
           CheckOrientation();
       }

       void OnLanscape() {
           // Landscape uses the full-size framed scroll panel with scrollbar and left part, and
           // hides the share button.
           panelScroll.transform.localScale = new Vector3( 1f, 1f, 1f );
           close.GetComponent<RectTransform>().anchoredPosition = new Vector3( 1167f, 724f );
           panelScroll.GetComponent<RectTransform>().anchoredPosition = new Vector3( 73f, 18f );
           panelScroll.GetComponent<RectTransform>().sizeDelta = new Vector3( 1355f, 1491f );
           frame.SetActive( true );
           frame_mask.SetActive( false );
           scrollbar.SetActive( true );
           leftPart.SetActive( true );
           bg.SetActive( false );
           big_bg.SetActive( true );
           share.SetActive( false );
       }

       void OnPortrait() {
           close.GetComponent<RectTransform>().anchoredPosition = new Vector3( 595f, 724f );
           // Portrait shrinks and moves the scroll panel, swaps the frame for its mask, drops the
           // scrollbar and left part, and shows the share button.
           panelScroll.transform.localScale = new Vector3( 0.64f, 0.64f, 0.64f );
           panelScroll.GetComponent<RectTransform>().anchoredPosition = new Vector3( -245f, 149f );
           panelScroll.GetComponent<RectTransform>().sizeDelta = new Vector3( 1175f, 1821f );
           frame.SetActive( false );
           frame_mask.SetActive(  true );
           scrollbar.SetActive( false );
           leftPart.SetActive( false );
           bg.SetActive( true );
           big_bg.SetActive( false );
           share.SetActive( true );
       }

       public void ScrollSetPos( float pos ) {
           // Unity's normalized vertical position runs from 0 at the bottom to 1 at the top.
           m_scroll.verticalNormalizedPosition = pos;
       }

       public void ShowAllStaff( Recipe recipe, bool tutorialMode = false ) {
           m_tutorialMode = tutorialMode;
           Interface.Inst.GenerateRecipeDescriptionShowEvent( recipe.Config );
           m_recipe = recipe;

           // The previous recipe's bundle is hidden before the new one is chosen.
           if( m_dish != null ) {
               m_dish.SetActive( false );
               m_dish = null;
           }

           if( m_recipeDescriptions == null ) {
               m_recipeDescriptions = new Dictionary<Recipe, GameObject>();
           }

           if( !m_recipeDescriptions.ContainsKey( recipe ) ) {
               // On the first show of a guid, the bundle is cloned under the descriptions parent
               // at zero local position and unit scale. Later shows reactivate the cached clone.
               RecipeDescriptionBundle rdb = DataManager.GetBundleByGuid<RecipeDescriptionBundle>( recipe.Config.RecipeDescriptionGuid );
               if( !m_recipes.ContainsKey( recipe.Config.RecipeDescriptionGuid ) ) {
                   GameObject bundle = Instantiate( rdb.gameObject );
                   m_recipes.Add( recipe.Config.RecipeDescriptionGuid, bundle );
                   Transform trs = bundle.transform;
                   trs.SetParent( m_descriptionsParent );
                   trs.localPosition = Vector3.zero;
                   trs.localScale = Vector3.one;
                   m_dish = bundle;
               } else {
                   m_dish = m_recipes[recipe.Config.RecipeDescriptionGuid];
                   m_dish.SetActive( true );
               }
               // ShowWithDelay shows the panel, and ActivateContentCoroutine switches on the
               // content and the bundle once the recipe book has finished hiding.
               StartCoroutine( ShowWithDelay() );
               StartCoroutine( ActivateContentCoroutine() );
               m_recipeItem.ShowRecipe( recipe, true, false, string.Empty, false, true );
           } else {
               m_dish = m_recipeDescriptions[recipe];
               m_dish.SetActive( true );
           }
           m_closeButton.SetActive( !tutorialMode );
           m_shareButton.SetActive( !tutorialMode );

           // The tutorial popup is queued only while the recipe-book tutorial flag is unset.
           if( !ProfileWrapper.Inst.Tutorial[TutorialType .RecipeBook] ) {
               StartCoroutine( ShowTutorialCoroutine() );
           }

           m_likedButton.SetActive( m_recipe.Liked );
           m_notLikedButton.SetActive( !m_recipe.Liked );
           if( m_recipe.Liked ) {
               // One heart is added for a liked recipe: LikesCount 12 gives "13" when liked and
               // "12" when not. Only the label of the visible button is updated.
               m_heartCountLiked.text = ( m_recipe.LikesCount + ( m_recipe.Liked ? 1 : 0 ) ).ToString();
           } else {
               m_heartCountNotLiked.text = ( m_recipe.LikesCount + ( m_recipe.Liked ? 1 : 0 ) ).ToString();
           }
       }

       IEnumerator ActivateContentCoroutine() {
           // Outside the standalone scene, content waits until the recipe book has finished its
           // hide animation.
           if( SceneManager.GetActiveScene().name != "recipe_description" ) {
               while( Interface.Inst.RecipeBook.IsHideProcess ) {
                   yield return null;
               }
           }
           m_content.gameObject.SetActive( true );
           // Reads the guid cache for the current recipe, which the first-show path has just
           // filled.
           m_recipes[m_recipe.Config.RecipeDescriptionGuid].SetActive( true );
           m_recipes[m_recipe.Config.RecipeDescriptionGuid].GetComponent<RecipeDescriptionBundle>().ActivateContent();
       }

       IEnumerator ShowWithDelay() {
           // Content is parked far off-screen while Show runs, then moved back to the origin after
           // one frame plus 0.15 s.
           m_content.position = new Vector3( 4000f, -4000f );
           Show();
           yield return null;
           // While the tutorial is still pending, the scroll jumps to the bottom one frame after
           // showing.
           if( !ProfileWrapper.Inst.Tutorial[TutorialType .RecipeBook] ) {
               ScrollSetPos( 0f );
           }
           yield return new WaitForSeconds( 0.15f );
           m_content.position = Vector3.zero;
       }

       void TutorialSetScroll() {
           ScrollSetPos( 0f );
       }

       IEnumerator ShowTutorialCoroutine() {
           yield return null;
           // After one frame it waits until the panel has stopped moving, finished showing and has
           // its content active.
           while( IsMoved || IsShowProcess || !m_content.gameObject.activeInHierarchy ) {
               yield return null;
           }
           PopupManager.Inst.ShowPopup<TutorialPopup>( BalanceWrapper.Inst.Settings.General.PopupSettings.RecipeDescriptionTutorial,
                                                       TutorialType.RecipeBook );
       }

       public void Share() {
           InternetConnection.CheckAndDo( () =>
                                          MainManager.Inst.SocialManager.Login( true,
                                                                                res => {
                                                                                    // Nothing below runs unless the login reports
                                                                                    // Success.
                                                                                    if( res == SocialLoginResult .Success ) {
                                                                                        var
                                                                                            url =
                                                                                                BalanceWrapper.Inst.Settings.Platforms[MainManager.Inst.SocialManager.Network.PlatformType].RecipesUrls[m_recipe.Config];
                                                                                        // Posts a story where the network supports it;
                                                                                        // otherwise it posts a message with localized text
                                                                                        // and the same link.
                                                                                        if( MainManager.Inst.SocialManager.Network.Can( SocialNetwork .SocialPossibility .PostStory ) ) {
                                                                                            MainManager.Inst.SocialManager.PostStory( "open", "recipe", url, true );
                                                                                        } else {
                                                                                            MainManager.Inst.SocialManager.PostMessage( LocalizationManager.Instance.GetString( "fb_recipe_description" ),
                                                                                                                                        url,
                                                                                                                                        "recipe" );
                                                                                        }

                                                                                        // Analytics, the share achievement and the
                                                                                        // share-table animation all follow a successful
                                                                                        // login only.
                                                                                        PuzzleAnalyticsManager.Inst.ShareRecipe( m_recipe.Config );
                                                                                        ProfileWrapper.Inst.AchievementsData.Increment( AchievementType
                                                                                                                                            .ShareRecipe );
                                                                                        StartCoroutine( ShareTableCoroutine() );
                                                                                    }
                                                                                }));
       }

       public void PlayButtonClick() {
           // Clearing tutorial mode first makes the following Hide really close the panel.
           m_tutorialMode = false;
           Hide();
       }

       public void LikeButtonClick() {
           // Toggles the like and swaps the buttons; analytics is logged only when a like is
           // added.
           m_recipe.Liked = !m_recipe.Liked;
           m_likedButton.SetActive( m_recipe.Liked );
           m_notLikedButton.SetActive( !m_recipe.Liked );
           if( m_recipe.Liked ) {
               m_heartCountLiked.text = ( m_recipe.LikesCount + ( m_recipe.Liked ? 1 : 0 ) ).ToString();
               PuzzleAnalyticsManager.Inst.RecipeLike( m_recipe.Config.Name );
           } else {
               m_heartCountNotLiked.text = ( m_recipe.LikesCount + ( m_recipe.Liked ? 1 : 0 ) ).ToString();
           }
       }

       public override void Hide() {
           // Stopping the coroutines also interrupts a running share-table slide, so the table is
           // hidden here as well.
           StopAllCoroutines();
           m_shareTable.gameObject.SetActive( false );
           if( !m_tutorialMode ) {
               base.Hide();
               m_content.gameObject.SetActive( false );
           }

           var scene = SceneManager.GetActiveScene();
           // The cafe is started in the standalone scene even in tutorial mode, when the panel
           // itself stays open.
           if( scene.name == "recipe_description" ) {
               SingleBehaviour<GameManager>.Inst.StartCafe( null, false, m_recipe );
           }
       }

       IEnumerator ShareTableCoroutine() {
           m_shareTable.gameObject.SetActive( true );
           m_shareTable.localPosition = m_shareTableStartPos;
           // Moves 100 units per second. At 60 fps that is about 1.67 per frame, and the step that
           // would pass the end snaps onto it.
           float speed = 100f;
           while( true ) {
               float delta = speed * Time.deltaTime;
               if( m_shareTable.localPosition.y - delta < m_shareTableEndPos.y ) {
                   m_shareTable.localPosition = m_shareTableEndPos;
                   break;
               }
               m_shareTable.Translate( 0f, -delta, 0f );
               yield return null;
           }
           // The table rests at its end position for one second.
           float timer = 1f;
           while( timer > 0f ) {
               timer -= Time.deltaTime;
               yield return null;
           }
           // Rises back to its start position, snapping there on the last step, and is then
           // hidden.
           while( true ) {
               float delta = speed * Time.deltaTime;
               if( m_shareTable.localPosition.y + delta > m_shareTableStartPos.y ) {
                   m_shareTable.localPosition = m_shareTableStartPos;
                   break;
               }
               m_shareTable.Translate( 0f, delta, 0f );
               yield return null;
           }
           m_shareTable.gameObject.SetActive( false );
       }
   }
