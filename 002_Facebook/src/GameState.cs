/*
 * Top-level game modes: none, loading, puzzle, cafe, result, and global.
 */
using UnityEngine;

public enum GameState
{
	None,
	Loading,
	Chuzzles,
	Cafe,
	Result,
	Global
}
