/*
 * ScriptableObject asset holding a serialized array of car data strings.
 */
using UnityEngine;

public class CheDataAsset : ScriptableObject
{
	public string[] carData;
}
