using System;
using System.Collections.Generic;
using BoardModules;
using Core;
using Core.Collections;
using Puzzle;
using UserData.Progress;

/// <summary>
/// What a Board and its modules share: the level being played, the board's cells and the
/// renderers in them, the statistics of the games played on it, the scene parts set in the
/// Inspector (cell pitch, grid anchor, modules) and the engine settings of the level.
/// </summary>
[Serializable]
public class BoardData
{
    [UnityEngine.SerializeField]
    private float m_size = 80f;
    [UnityEngine.SerializeField]
    private Bundle m_grid;
    [UnityEngine.SerializeField]
    private Handler m_handler;
    [UnityEngine.SerializeField]
    private Spawner m_spawner;
    [UnityEngine.SerializeField]
    private Input m_input;
    [UnityEngine.SerializeField]
    private Mask m_mask;
    [UnityEngine.SerializeField]
    private FieldGenerator m_fieldGenerator;

    private LevelSettings m_settings = new LevelSettings();

    public Level Level { get; set; }
    public Recipe Recipe { get; set; }
    public Visitor Visitor { get; set; }

    public int TurnBalance { get; set; }
    public int BestScore { get; set; }

    /// <summary>
    /// Distance between the centres of two neighbouring cells.
    /// </summary>
    public float Size
    {
        get { return m_size; }
        set { m_size = value; }
    }

    public Grid<BoardCell> Cells { get; set; }
    public Grid<BoardCell> ChocoCells { get; set; }
    public Grid<UnityEngine.GameObject> Chocolates { get; set; }
    public Grid<JewelRenderer> Jewels { get; set; }
    public Grid<JewelRenderer> JellyJewels { get; set; }

    /// <summary>
    /// Under-jelly objects by their upper-left cell.
    /// </summary>
    public Dictionary<Index2D, JewelRenderer> UnderJellyJewels { get; set; }

    /// <summary>
    /// The statistics up to the steps being played, and those of the games before this one.
    /// </summary>
    public Progress CurrStatistics { get; set; }
    public Progress PrevStatistics { get; set; }

    /// <summary>
    /// The anchor the cells are laid out around.
    /// </summary>
    public Bundle Grid
    {
        get { return m_grid; }
        set { m_grid = value; }
    }

    public Handler Handler
    {
        get { return m_handler; }
        set { m_handler = value; }
    }

    public Spawner Spawner
    {
        get { return m_spawner; }
        set { m_spawner = value; }
    }

    public Input Input
    {
        get { return m_input; }
        set { m_input = value; }
    }

    public Mask Mask
    {
        get { return m_mask; }
        set { m_mask = value; }
    }

    public FieldGenerator FieldGenerator
    {
        get { return m_fieldGenerator; }
        set { m_fieldGenerator = value; }
    }

    public LevelSettings Settings
    {
        get { return m_settings; }
    }
}
