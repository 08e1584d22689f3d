/*
 * Shows floating score labels. For each scored cell, SpawnScore takes a pooled clone of the
 * source, writes the points, tints the text like the jewel there and moves the clone to the cell's
 * x and y while keeping its z. Play runs on each clone, plays its animation and returns the clone
 * to the pool 0.1 s after the clip length. The static SkipNextSpawn flag suppresses one whole call
 * of the step-based overload and then clears itself.
 */
using Core;
using Puzzle.Steps;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class ScoreTextItemSpawner : MonoBehaviour
{
    [SerializeField]
    private Text m_scoreText;
    [SerializeField]
    private Animation m_animation;

    private static bool m_skipNextSpawn = false;
    public static bool SkipNextSpawn
    {
        get { return m_skipNextSpawn; }
        set { m_skipNextSpawn = value; }
    }

    public static void SpawnScore(ScoreTextItemSpawner source, GameStep gameStep, Board board)
    {
        if (SkipNextSpawn)
        {
            SkipNextSpawn = false;
            return;
        }

        foreach (KeyValuePair<Index2D, int> points in gameStep.Scores)
        {
            Index2D index = points.Key;
            int score = points.Value;

            ScoreTextItemSpawner spawner = ObjectPoolManager.Inst.Get(source);
            spawner.StartCoroutine(spawner.Play());
            BoardCell cell = board.Data.Cells[index];

            spawner.m_scoreText.text = score.ToString();
            // The colour lookup falls back from the cell's jewel to the jelly jewel, then the
            // under-jelly jewel, then the renderer for the id the cell had in the step's start
            // grid. That last case needs gameStep to be a ChangeGridStep. If no config is found,
            // the colour stays as the pooled clone last had it.
            if (cell.Jewel == null)
            {
                JewelRenderer jewel = board.Data.JellyJewels[index];
                if (jewel == null)
                {
                    if (board.Data.UnderJellyJewels.ContainsKey(index))
                    {
                        spawner.m_scoreText.color = board.Data.UnderJellyJewels[index].Color;
                    }
                    else
                    {
                        UserData.Settings.JewelConfig config = BalanceWrapper.Inst.GetConfig<UserData.Settings.JewelConfig>(((ChangeGridStep)gameStep).StartGrid[index].Id);
                        if (config != null)
                        {
                            JewelRenderer jewelRenderer = DataManager.GetBundleByGuid<JewelRenderer>(config.Guid);
                            spawner.m_scoreText.color = jewelRenderer.Color;
                        }
                    }
                }
                else
                {
                    spawner.m_scoreText.color = jewel.Color;
                }
            }
            else
            {
                spawner.m_scoreText.color = cell.Jewel.Color;
            }

            Vector3 pos = spawner.transform.position;
            pos.x = cell.Position.x;
            pos.y = cell.Position.y;
            spawner.transform.position = pos;
        }
    }

    /// <summary>
    /// Single-score overload; the cell at index must hold a jewel, since its colour is read
    /// directly.
    /// </summary>
    public static void SpawnScore(ScoreTextItemSpawner source, Board board, Index2D index, int score)
    {
        ScoreTextItemSpawner spawner = ObjectPoolManager.Inst.Get(source);
        spawner.StartCoroutine(spawner.Play());
        BoardCell cell = board.Data.Cells[index];

        spawner.m_scoreText.text = score.ToString();
        spawner.m_scoreText.color = cell.Jewel.Color;

        Vector3 pos = spawner.transform.position;
        pos.x = cell.Position.x;
        pos.y = cell.Position.y;
        spawner.transform.position = pos;
    }

    private IEnumerator Play()
    {
        m_animation.Play();
        yield return new WaitForSeconds(m_animation.clip.length + 0.1f);
        ObjectPoolManager.Inst.Release(this);
    }
}
