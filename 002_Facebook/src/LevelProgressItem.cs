/*
 * Sets up one level marker by enabling the child objects that match the level's status and whether
 * it is first or last. The cleared-first case and the last-but-not-available case only toggle the
 * end markers. The other cases show one state object chosen by status. For an available level, a
 * coroutine waits a frame and then places a copy of the available marker under the book button at
 * this item's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameData.Progress;
using UI.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UserData.Progress;
using Random = UnityEngine.Random;

public class LevelProgressItem : MonoBehaviour
{
    
    [SerializeField] private GameObject m_levelCleared;
    [SerializeField] private GameObject m_levelFirst;
    [SerializeField] private GameObject m_levelAvaliable;
    [SerializeField] private GameObject m_levelAvaliableTube;
    [SerializeField] private GameObject m_levelNotAvaliable;
    [SerializeField] private GameObject m_levelLast;
    [SerializeField] private Text m_levelNumber;
    [SerializeField] private GameObject m_bookButton;

    public void Init(Level l, bool isFirst,bool isLast)
    {
        // These three are reset on every Init. The first, last and tube markers are set only in
        // some branches and otherwise keep their earlier state.
        m_levelAvaliable.SetActive(false);
        m_levelCleared.SetActive(false);
        m_levelNotAvaliable.SetActive(false);
        if (isFirst && l.Status == LevelStatus.Cleard)
        {
            m_levelFirst.SetActive(isFirst || !(l.Status == LevelStatus.Cleard));
            m_levelLast.SetActive(isLast);
        }
        else if (isLast && l.Status != LevelStatus.Available) {
            m_levelLast.SetActive(isLast);
            m_levelFirst.SetActive(isFirst || !(l.Status == LevelStatus.Cleard));
        }
        else
        {
            switch (l.Status)
            {
                case LevelStatus.NotAvailable:
                case LevelStatus.Visible:
                    m_levelNotAvaliable.SetActive(true);
                    break;
                case LevelStatus.Available:
                    m_levelAvaliable.SetActive(true);
                    m_levelNumber.text = l.Config.GetLevelNumber();
                    m_levelAvaliableTube.SetActive(!isFirst);
                    StartCoroutine(PlaceAvaliable(l));
                    break;
                case LevelStatus.Cleard:
                    m_levelCleared.SetActive(true);
                        break;
                default:
                    throw new ArgumentOutOfRangeException("Strange  LevelStatus  " + l.Status);
            }
        }
    }

    IEnumerator PlaceAvaliable(Level l)
    {
        // Runs one frame after Init. The copy is reparented, then moved to this item's world
        // position and given unit local scale.
        yield return null;
        m_levelNumber.text = l.Config.GetLevelNumber();
        var o = Instantiate(m_levelAvaliable);
        o.transform.SetParent(m_bookButton.transform);
        o.transform.position = transform.position;
        o.transform.localScale = Vector3.one; 
    }

   
}
