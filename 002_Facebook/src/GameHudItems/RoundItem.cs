/*
 * Drives the moves-left HUD counter's effects: the pulsation Animator through its pulsing, addTurn
 * and stop triggers, and dots that fly from the counter to board cells to turn jewels into
 * boosters. m_pulsing and m_canPlaySound make the pulse trigger and the warning sound fire once
 * until FalseAlarm resets them. Awake creates the dot and burst pools that StartConvertation draws
 * from.
 */
using Core;
using Puzzle;
using Puzzle.Steps;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameHudItems
{
    public class RoundItem : MonoBehaviour
    {
        [SerializeField]
        Animator m_pulsationEffect;

        [SerializeField]
        Transform m_turnConvertDot;
        [SerializeField]
        Transform m_turnConvertBoom;
        

        bool m_pulsing;
        [SerializeField]
        Color m_endColor = Color.white;
        [SerializeField]
        float m_time = 2f;
        
        [SerializeField]
        float m_speed = 1000f;

        bool m_canPlaySound = true;
        
        void Awake()
        {
            ObjectPoolManager.Inst.InitPool(m_turnConvertBoom, 3);
            ObjectPoolManager.Inst.InitPool(m_turnConvertDot, 3);
        }

        public bool Pulsing
        {
            get
            {
                return m_pulsing;
            }
        }

        public void FiveTurnsLeft()
        {
            // The warning sound needs an active effect object and plays once per FalseAlarm cycle.
            if(m_pulsationEffect != null && m_pulsationEffect.gameObject.activeInHierarchy && m_canPlaySound)
            {
                m_canPlaySound = false;
                MusicManager.Inst.PlayOneShot(ChuzzleSoundType.FiveStepLeft);
            }

            if(!m_pulsing)
            {
                m_pulsing = true;
                m_pulsationEffect.SetTrigger("pulsing");
            }
        }

        public void AddTurn()
        {
            m_pulsationEffect.SetTrigger("addTurn");        
        }

        public void FalseAlarm()
        {
            m_pulsing = false;
            m_canPlaySound = true;
            m_pulsationEffect.SetTrigger("stop");      
        }

        /// <summary>
        /// Flies a pooled dot from the counter to the jewel at index and bursts there. After 0.45 s
        /// it adds the booster taken from step.EndGrid at index; that cell must implement
        /// IBoosterCell or the cast throws.
        /// </summary>
        public IEnumerator StartConvertation(Index2D index, ConvertToBoosterStep step)
        {
            Vector3 startPos = Camera.main.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(transform.position));
            Vector3 endPos = SingleBehaviour<GameManager>.Inst.Board.Data.Cells[index].Jewel.transform.position;

            Transform dot = ObjectPoolManager.Inst.Get(m_turnConvertDot, startPos, m_turnConvertDot.rotation);
            Vector3 offset = Vector3.up * UnityEngine.Random.Range(-400, 400);
            float numberOfSpine = UnityEngine.Random.Range(1f, 1.5f);


            dot.gameObject.SetActive(true);

            float distToTarget = Vector3.Distance(startPos, endPos);
            // Fly time grows with distance and is divided by a random 1.5 to 2.5. For example, 600
            // units at speed 1000 with a divisor of 2 gives 0.3 s.
            float timeToMove = distToTarget/ m_speed / UnityEngine.Random.Range(1.5f, 2.5f);
            float timer = 0f;
            while (distToTarget > 5f)
            {
                yield return null;
                timer += Time.deltaTime;
                float perc = timer / timeToMove;
                dot.position = Vector3.Lerp(startPos, endPos, perc);
                // Vector3.Lerp clamps perc, and the sine is zero once timer reaches timeToMove, so
                // the dot lands and the loop ends.
                dot.position += offset * Mathf.Sin(Mathf.Clamp01((timeToMove - timer) / timeToMove) * Mathf.PI * numberOfSpine);
                distToTarget = Vector3.Distance(dot.position, endPos);
            }

            GameObject boom = ObjectPoolManager.Inst.Get(m_turnConvertBoom.gameObject, endPos, m_turnConvertBoom.rotation);
            ObjectPoolManager.Inst.Release(dot);
            boom.SetActive(true);
            MusicManager.Inst.PlayOneShot(ChuzzleSoundType.AppearBooster);

            yield return new WaitForSeconds(0.45f);

            JewelRenderer jewel = SingleBehaviour<GameManager>.Inst.Board.Data.Jewels[index];
            SingleBehaviour<GameManager>.Inst.Board.Data.Spawner.AddBoosterToJewel(jewel, (IBoosterCell)step.EndGrid[index]);

            ObjectPoolManager.Inst.Release(boom);
        }
    }
}
