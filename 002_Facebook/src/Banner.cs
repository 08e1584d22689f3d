/// <summary>
/// Shows an offer banner and logs its type; clicking hides it and opens the game shop.
/// </summary>
public class Banner : Interface.Part
   {
       public void Show( string type )
       {
           this.Show();
           PuzzleAnalyticsManager.Inst.BannerShow( "Offer", type );
       }

       public void Click()
       {
           this.Hide();
           Interface.Inst.GameShop.Show();
       }
   }
