/*
 * Shows a VIP level's win and fail collection goals. It reads the master level at the given index,
 * writes each goal's count to a text label, then fills one goal cell per jewel index. Both lists
 * work as growable pools: cells are cloned from the first entry when more are needed, each used
 * cell is activated and initialised, and leftover cells are hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UserData.Settings;

namespace CafeHudItems
{
    public class StartVipGoalItem : StartGoalItem
    {
        /// <summary>
        /// Goal cells for the win and fail goals. Cells cloned at runtime are added to these lists,
        /// so each pool only grows across calls.
        /// </summary>
        [SerializeField]List<StartGoalItem> m_goodGoalItems;
        [SerializeField]List<StartGoalItem> m_badGoalItems;
        [SerializeField]Text m_goodGoalCount;
        [SerializeField]Text m_badGoalCount;

        public List<StartGoalItem> GoodGoalItems
        {
            get
            {
                return this.m_goodGoalItems;
            }
        }

        public List<StartGoalItem> BadGoalItems 
        {
            get
            {
                return this.m_badGoalItems;
            }
        }

        public void InitVipGoal(LevelConfig levelConfig, int mLvl)
        {
            MasterLevel masterLvl = levelConfig.MLevels[mLvl];
            m_goodGoalCount.text = masterLvl.VipWinCollectGoal.count.ToString();
            m_badGoalCount.text = masterLvl.VipFailCollectGoal.count.ToString();
            int index = 0;
            for (int i = 0; i < masterLvl.VipWinCollectGoal.indexesInRecipeJewels.Count; i++)
            {
                // index always equals i here, so a clone is made only once the loop passes the
                // pool's end. For example, three jewel indexes with a pool of two clone once, on
                // the third pass.
                if (this.m_goodGoalItems.Count <= index)
                {
                    // The first entry is the template, so the list must hold at least one cell
                    // whenever growth happens.
                    GameObject newGo = GameObject.Instantiate(this.m_goodGoalItems[0].gameObject) as GameObject;
                    newGo.transform.SetParent(this.m_goodGoalItems[0].transform.parent);
                    newGo.transform.localScale = this.m_goodGoalItems[0].transform.localScale;
                    (newGo.transform as RectTransform).SetSiblingIndex(index + 2);
                    newGo.name = this.m_goodGoalItems[0].gameObject.name + index;
                    StartGoalItem cell = newGo.GetComponent<StartGoalItem>();
                    this.m_goodGoalItems.Add(cell);
                }
                this.m_goodGoalItems[index].gameObject.SetActive(true);
                // Passing i lets the cell show the i-th jewel index of the win goal.
                this.m_goodGoalItems[index].InitVipGoal(levelConfig, masterLvl.VipWinCollectGoal, i);
                index++;
            }
            // Hides cells left over from an earlier call with more goals. With two goals and a
            // pool of five, cells 2 to 4 are deactivated.
            for (; index < this.m_goodGoalItems.Count; index++)
            {
                this.m_goodGoalItems[index].gameObject.SetActive(false);
            }
            index = 0;
            for (int i = 0; i < masterLvl.VipFailCollectGoal.indexesInRecipeJewels.Count; i++)
            {
                if (this.m_badGoalItems.Count <= index)
                {
                    GameObject newGo = GameObject.Instantiate(this.m_badGoalItems[0].gameObject) as GameObject;
                    newGo.transform.SetParent(this.m_badGoalItems[0].transform.parent);
                    newGo.transform.localScale = this.m_badGoalItems[0].transform.localScale;
                    (newGo.transform as RectTransform).SetSiblingIndex(index + 2);
                    newGo.name = this.m_badGoalItems[0].gameObject.name + index;
                    StartGoalItem cell = newGo.GetComponent<StartGoalItem>();
                    this.m_badGoalItems.Add(cell);
                }
                this.m_badGoalItems[index].gameObject.SetActive(true);
                this.m_badGoalItems[index].InitVipGoal(levelConfig, masterLvl.VipFailCollectGoal, i);
                index++;
            }
            for (; index < this.m_badGoalItems.Count; index++)
            {
                this.m_badGoalItems[index].gameObject.SetActive(false);
            } 

        }
    }
}
