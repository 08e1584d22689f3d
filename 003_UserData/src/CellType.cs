/*
 * Lists the kinds of board cell, marked serializable so they can be saved.
 */
using System;

[Serializable]
public enum CellType
{
    Common,
    Box,
    Chocolade,
    Empty,
    Ice,
    Jelly,
    DownJewel,
    DownJewelTarget,
    UnderJellyObject
}
