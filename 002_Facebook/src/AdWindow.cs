/*
 * Offers a rewarded video in a window. A click plays the video, and a successful view credits
 * coins, logs the reward and closes the window. Every close, whether after a video or not, passes
 * m_wasViewed to OnResult. Show resets the flag, so a later close without a successful video
 * reports false.
 */
using System;
using Core.Utility;
using UserData.Settings;

public class AdWindow : Interface.Part
   {
       public System.Action<bool> OnResult;
       /// <summary>
       /// Set only in the successful-video callback, and before Hide, so OnResult receives true for
       /// that close.
       /// </summary>
       private bool m_wasViewed;

       public override void Show()
       {
           base.Show();
           m_wasViewed = false;
       }

       public void ShowAdClick()
       {
           Interface.Inst.GenerateActionEvent("Show", "Click", "Button", "AdWindow");
           // The callback acts only when val is true; a failed or skipped video leaves the window
           // open and the flag false.
           AdWrapper.ShowVideo("visitor", (Action<bool>) (val =>
                                          {
                                              if( val ) {
                                                  ProfileWrapper.Inst.Wallet[Currency.Coins] +=
                                                      BalanceWrapper.Inst.Settings.General.VisitorVideoPrize;
                                                  PuzzleAnalyticsManager.Inst
                                                                        .RewardGain( "Coins",
                                                                                     "Currency",
                                                                                     BalanceWrapper.Inst
                                                                                                   .Settings.General
                                                                                                   .VisitorVideoPrize,
                                                                                     "AdWindow" );
                                                  m_wasViewed = true;
                                                  Hide();
                                              }
                                          }));
           // Recorded once per click, right after the video request and whatever the video's
           // result.
           ProfileWrapper.Inst.AdViewsData.NewVisitorView();
       }

       public override void Hide()
       {
           base.Hide();
           // Runs for every close, including the one triggered from the video callback.
           Core.Utility.ActionUtility.SafeInvoke(OnResult, m_wasViewed);
       }
   }
