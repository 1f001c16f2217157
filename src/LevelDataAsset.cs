/*
 * ScriptableObject asset holding a serialized array of level data strings.
 */
using UnityEngine;

public class LevelDataAsset : ScriptableObject
{
	public string[] levelData;
}
