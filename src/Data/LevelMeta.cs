/*
 * Serializable data holder for one level's array of tile type values.
 */
using System;

[Serializable]
public class LevelMeta {
	public int[] tileTypes;
}
