/*
 * Drives a visitor's order bubble. Show fills in the dish icon and marks the bubble busy until
 * Hide. A click is gated by DeviceCtrl.I.Check and then raises OnVisitorClicked with the owning
 * visitor. FlyCoinsCakeBubble runs a coroutine that flies a coin from the bubble to the HUD coin
 * counter. Only after the flight does it pay the cake reward and ask the device to remove the
 * bubble. If the object is destroyed while that coroutine is still tracked, OnDestroy pays the
 * coins and logs them instead.
 */
using System;
using System.Collections;
using Core.Utility;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using UserData.Settings;

namespace CafeHudItems
   {
       public class BubbleItem : MonoBehaviour
       {
           /// <summary>
           /// Flight duration, passed on as an absolute deadline of Time.time plus this value; the
           /// 0.7 s pause before the flight is fixed separately.
           /// </summary>
           [SerializeField]
           private float m_timeToFly = 0.7f;
           [SerializeField]
           private Image m_dishIcon;
           [SerializeField]
           private GameObject m_emotion;
           [SerializeField]
           private RectTransform m_arrow;
           [SerializeField]
           private FlyingRewardItem m_reward;
           [SerializeField]
           private Canvas m_canvas;
           private VisitorRenderer m_parent;
           /// <summary>
           /// True from Show until Hide; read through Busy.
           /// </summary>
           private bool m_busy;

           /// <summary>
           /// Non-null while the coin coroutine runs, and cleared at its end; OnDestroy uses it to
           /// tell an interrupted flight from a finished one.
           /// </summary>
           private Coroutine m_rewardFly;
           private CakeDevice m_item;

           public event System.Action<VisitorRenderer> OnVisitorClicked;

           public bool Busy {
               get {
                   return this.m_busy;
               }
           }

           public VisitorRenderer Parent {
               get {
                   return this.m_parent;
               }
           }

           public void Show( UnityEngine.Sprite recipeIcon, VisitorRenderer parent, Recipe recipe, int goalImage )
           {
               this.m_busy = true;
               if( m_canvas != null ) {
                   m_canvas.enabled = true;
               }
               this.gameObject.SetActive( true );
               this.m_emotion.SetActive( false );
               if( recipeIcon != null ) {
                   this.m_dishIcon.sprite = recipeIcon;
               }
               if( m_reward != null ) {
                   m_reward.gameObject.SetActive( false );
               }
               // Converts the sprite's pixel pivot to a normalized pivot. For example, pivot (64,
               // 32) on a 128x128 sprite gives (0.5, 0.25). With a null recipeIcon the sprite
               // already on the image is used, so that sprite must be set.
               Vector2 pivot = new Vector2( m_dishIcon.sprite.pivot.x / m_dishIcon.sprite.rect.width,
                                            m_dishIcon.sprite.pivot.y /
                                            m_dishIcon.sprite.rect.height );

               this.m_dishIcon.rectTransform.pivot = pivot;
               this.m_parent = parent;
               Vector3 localScale = this.transform.lossyScale;
               // A mirrored parent (negative world x scale) would flip the icon, so the icon's
               // local x scale is set negative to undo it. Repeated shows keep the same icon
               // orientation.
               if( ( double ) localScale.x < 0.0 ) {
                   localScale = this.m_dishIcon.transform.localScale;
                   localScale.x = -Mathf.Abs( localScale.x );
                   this.m_dishIcon.transform.localScale = localScale;
               }
           }

           public void Hide()
           {
               // Re-enables the canvas that FlyAwayCoins turns off, before the whole object is
               // deactivated.
               if( m_canvas != null ) {
                   m_canvas.enabled = true;
               }
               this.gameObject.SetActive( false );
               this.m_busy = false;
           }

           public void Click()
           {
               // When Check returns false the click stops here; ForceStart is also handed to
               // Check.
               int level = Parent.Visitor.Level.Config.Number;
               if( !DeviceCtrl.I.Check( level, ForceStart ) ) {
                   return;
               }
               ForceStart();
           }

           private void ForceStart()
           {
               ActionUtility.SafeInvoke(this.OnVisitorClicked, this.m_parent);
           }

           public void ShowEmotion()
           {
               this.m_dishIcon.gameObject.SetActive( false );
               this.m_emotion.SetActive( true );
               // After 4 seconds ChangeMind, called by name, hides the emotion and brings back the
               // dish icon.
               this.Invoke( "ChangeMind", 4f );
           }

           public void ShowArrow()
           {
               this.m_arrow.gameObject.SetActive( true );
           }

           private void ChangeMind()
           {
               this.m_emotion.SetActive( false );
               this.m_dishIcon.gameObject.SetActive( true );
           }

           private void Awake()
           {
               // Expects a Canvas on the same object and points it at the main camera.
               this.GetComponent<Canvas>().worldCamera = Camera.main;
           }

           public void FlyCoinsCakeBubble(CakeDevice item, VisitorRenderer visitorRenderer, CakeDeviceRenderer device)
           {
               m_item = item;
               // The item is kept for OnDestroy, and the handle marks the flight as in progress.
               m_rewardFly = StartCoroutine(FlyAwayCoins(visitorRenderer, item, device));
           }


           public IEnumerator FlyAwayCoins(VisitorRenderer visitor, CakeDevice item, CakeDeviceRenderer device)
           {
               // The bubble's canvas is hidden while the coin flies; Hide turns it back on.
               m_canvas.enabled = false;
               MusicManager.Inst.PlayOneShot( CafeSoundType.GetCoins );

               // Shows a single coin and plays its press animation for one frame before stopping
               // it.
               m_reward.SetCoins( 1 );
               m_reward.Pressed();
               yield return null;
               m_reward.StopAnimation();

               var endPos = Interface.Inst.CafeHud.CoinsAnim.transform.position;
               var startPos = transform.position;
               // The target takes the bubble's z, so the coin stays in the bubble's depth plane.
               endPos.z = transform.position.z;
               var timeToMove = m_timeToFly;
               m_reward.gameObject.SetActive( true );
               m_reward.transform.position = startPos;
               yield return new WaitForSeconds( 0.7f );

               // Each flight step is yielded in turn. The deadline is absolute: a start at 10.0 s
               // with 0.7 s gives 10.7 s.
               foreach( var item2 in m_reward.StartCoinsFlyCoroutines( endPos, Time.time + timeToMove ) ) {
                   yield return item2;
               }
               // The reward reaches the visitor, the wallet and analytics only once the flight has
               // finished.
               visitor.GetCake( item.Config.Reward );
               ProfileWrapper.Inst.Wallet[Currency.Coins] += item.Config.Reward;
               PuzzleAnalyticsManager.Inst.RewardGain( "Coins", "Currency", item.Config.Reward, "Cake" );
               m_reward.gameObject.SetActive( false );
               // Cleared before RemoveBubble, so a destroy that follows doesn't pay the reward a
               // second time in OnDestroy.
               m_rewardFly = null;

               device.RemoveBubble(visitor);
               m_rewardFly = null;
           }

           private void OnDestroy()
           {
               
               // Only an interrupted flight gets here. It pays the coins and logs them, but the
               // visitor's GetCake is skipped on this path.
               if (m_rewardFly != null && m_item != null)
               {
                   StopAllCoroutines();
                   ProfileWrapper.Inst.Wallet[Currency.Coins] += m_item.Config.Reward;
                   PuzzleAnalyticsManager.Inst.RewardGain("Coins", "Currency", m_item.Config.Reward, "Cake");
               }
           }
       }
   }
