using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI.Extensions;
using UnityEngine;
using UserData.Settings;

public partial class StartWindow
{
    private Coroutine m_fillFriendsBestResults;

    /// <summary>
    /// Fills the best-score rows, landscape and portrait, with the real friends who have the game
    /// and a record on this level, best first; rows left over are hidden and the block shows only
    /// with a friend in it. As on the result screen, each row is shifted left by half the width its
    /// back grew.
    /// </summary>
    IEnumerator FillFriendsBestResultsCoroutine()
    {
        List<FriendConfig> friends = FriendsManager.Inst.Friends
            .Where(c => c.AppInstalled && c.Levels.Any(l => l.LevelId == m_level.ConfigId))
            .OrderByDescending(c => c.GetScoreForLevel(m_level.Config))
            .Take(Mathf.Min(m_friendBestScoreInfos.Count, m_friendBestScoreInfosP.Count))
            .ToList();

        m_friendBestScoresBlock.SetActive(friends.Count > 0);

        for (int i = friends.Count; i < m_friendBestScoreObject.transform.childCount; i++)
        {
            m_friendBestScoreObject.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = friends.Count; i < m_friendBestScoreObjectPort.transform.childCount; i++)
        {
            m_friendBestScoreObjectPort.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int index = 0; index < friends.Count; index++)
        {
            m_friendBestScoreInfos[index].Init(friends[index], m_level);
            yield return StartCoroutine(ShowBestScoreRow(m_friendBestScoreInfos[index], m_friendBestScoreObject.transform.GetChild(index).gameObject));

            m_friendBestScoreInfosP[index].Init(friends[index], m_level);
            yield return StartCoroutine(ShowBestScoreRow(m_friendBestScoreInfosP[index], m_friendBestScoreObjectPort.transform.GetChild(index).gameObject));
        }

        m_fillFriendsBestResults = null;
    }

    IEnumerator ShowBestScoreRow(FriendBestScoreInfo info, GameObject row)
    {
        Vector3 startPosition = row.transform.position;
        row.SetActive(true);

        // The layout gets a frame to place the row and another to size its back.
        yield return null;
        row.transform.position = startPosition;
        yield return null;

        row.transform.position = startPosition - Vector3.right * (info.BackSizePerc.x - 1f) * row.GetComponent<RectTransform>().sizeDelta.x * 0.5f;
    }
}
