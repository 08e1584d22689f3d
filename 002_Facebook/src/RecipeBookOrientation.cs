/// <summary>
/// Switches a recipe book between its portrait and landscape layouts by toggling child objects
/// found by path. CheckOrientation compares screen width and height and feeds the result to the
/// SetOrientation setter. The setter does nothing when the orientation is unchanged; otherwise it
/// records Portrait and applies the matching layout. Show and Hide of the prev/next buttons use
/// Portrait to pick which pair to toggle, so they follow the last applied orientation. A path that
/// no longer matches a child throws when .gameObject is read.
/// </summary>
public class RecipeBookOrientation
   {
       private RecipeBook recipeBook;
       /// <summary>
       /// Starts at the enum's default value (0), which is neither value CheckOrientation passes,
       /// so the first check always applies a layout.
       /// </summary>
       private UnityEngine.ScreenOrientation orientation;
       private UnityEngine.GameObject allContent;
       private UnityEngine.GameObject title;

       /// <summary>
       /// Stays false until a portrait layout has been applied.
       /// </summary>
       public bool Portrait { get; private set; }

       private UnityEngine.ScreenOrientation SetOrientation
       {
           set
           {
               // This guard lets CheckOrientation run repeatedly without toggling objects again.
               if (value == this.orientation)
                   return;
               this.orientation = value;
               switch(this.orientation)
               {
                   case UnityEngine.ScreenOrientation.LandscapeLeft:
                       this.Portrait = false;
                       this.OnLanscape();
                       break;
                   case UnityEngine.ScreenOrientation.Portrait:
                       this.Portrait = true;
                       this.OnPortrait();
                       break;
                   // Any other value is stored and logged, but Portrait and the layout are left
                   // unchanged.
                   default:
                       UnityEngine.Debug.LogWarning((object) ("Unknown Orientation - " + (object) this.orientation));
                       break;
               }
           }
       }

       public RecipeBookOrientation(RecipeBook recipeBook, UnityEngine.GameObject allContent, UnityEngine.GameObject title)
       {
           this.title = title;
           this.allContent = allContent;
           this.recipeBook = recipeBook;
       }

       public void CheckOrientation()
       {
           // A 1080x1920 screen gives Portrait; equal width and height counts as landscape.
           this.SetOrientation = UnityEngine.Screen.width < UnityEngine.Screen.height ? UnityEngine.ScreenOrientation.Portrait : UnityEngine.ScreenOrientation.LandscapeLeft;
       }

       public void ShowPrevNextButtons()
       {
           // In landscape the buttons sit under the background; in portrait they are direct
           // children of content.
           if (!this.Portrait)
           {
               UnityEngine.GameObject gameObject1 = this.recipeBook.transform.FindChild("content/ContentAll/background/nexBtutton").gameObject;
               gameObject1.SetActive(true);
               UnityEngine.GameObject gameObject2 = this.recipeBook.transform.FindChild("content/ContentAll/background/prevButton").gameObject;
               gameObject2.SetActive(true);
           }
           else
           {
               UnityEngine.GameObject gameObject1 = this.recipeBook.transform.FindChild("content/nexBtutton").gameObject;
               gameObject1.SetActive(true);
               UnityEngine.GameObject gameObject2 = this.recipeBook.transform.FindChild("content/prevButton").gameObject;
               gameObject2.SetActive(true);
           }
       }

       public void HidePrevNextButtons()
       {
           if (!this.Portrait)
           {
               UnityEngine.GameObject gameObject1 = this.recipeBook.transform.FindChild("content/ContentAll/background/nexBtutton").gameObject;
               gameObject1.SetActive(false);
               UnityEngine.GameObject gameObject2 = this.recipeBook.transform.FindChild("content/ContentAll/background/prevButton").gameObject;
               gameObject2.SetActive(false);
           }
           else
           {
               UnityEngine.GameObject gameObject1 = this.recipeBook.transform.FindChild("content/nexBtutton").gameObject;
               gameObject1.SetActive(false);
               UnityEngine.GameObject gameObject2 = this.recipeBook.transform.FindChild("content/prevButton").gameObject;
               gameObject2.SetActive(false);
           }
       }

       private void OnLanscape()
       {
           // Only the landscape layout resets the content's anchored position to the origin; the
           // portrait layout leaves it as it is.
           this.allContent.GetComponent<UnityEngine.RectTransform>().anchoredPosition = new UnityEngine.Vector2(0.0f, 0.0f);
           UnityEngine.GameObject gameObject1 = this.allContent.transform.FindChild("background_Port").gameObject;
           gameObject1.SetActive(false);
           UnityEngine.GameObject gameObject2 = this.allContent.transform.FindChild("background").gameObject;
           gameObject2.SetActive(true);
           this.title.SetActive(true);
           UnityEngine.GameObject gameObject3 = this.recipeBook.transform.FindChild("content/TXT").gameObject;
           gameObject3.SetActive(false);
           UnityEngine.GameObject gameObject4 = this.recipeBook.transform.FindChild("content/closeBtn").gameObject;
           gameObject4.SetActive(false);
           // These portrait-only buttons are hidden here and shown again by OnPortrait.
           UnityEngine.GameObject gameObject5 = this.recipeBook.transform.FindChild("content/nexBtutton").gameObject;
           gameObject5.SetActive(false);
           UnityEngine.GameObject gameObject6 = this.recipeBook.transform.FindChild("content/prevButton").gameObject;
           gameObject6.SetActive(false);
       }

       private void OnPortrait()
       {
           UnityEngine.GameObject gameObject1 = this.allContent.transform.FindChild("background_Port").gameObject;
           gameObject1.SetActive(true);
           UnityEngine.GameObject gameObject2 = this.allContent.transform.FindChild("background").gameObject;
           gameObject2.SetActive(false);
           // Portrait drops the title and shows its own text block and close button in its place.
           this.title.SetActive(false);
           UnityEngine.GameObject gameObject3 = this.recipeBook.transform.FindChild("content/TXT").gameObject;
           gameObject3.SetActive(true);
           UnityEngine.GameObject gameObject4 = this.recipeBook.transform.FindChild("content/closeBtn").gameObject;
           gameObject4.SetActive(true);
           UnityEngine.GameObject gameObject5 = this.recipeBook.transform.FindChild("content/nexBtutton").gameObject;
           gameObject5.SetActive(true);
           UnityEngine.GameObject gameObject6 = this.recipeBook.transform.FindChild("content/prevButton").gameObject;
           gameObject6.SetActive(true);
       }
   }
