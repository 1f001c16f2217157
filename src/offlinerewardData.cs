/*
 * Offline reward row keyed by min_time, holding max_time and a revenue multiple.
 */
using UnityEngine;
using System;

[Serializable]
public class offlinerewardData : BaseData {
public int min_time;
public int max_time;
public float revenue_multiple;

public int UID
{
	get{ return min_time;}
}

public void PostLoad()
{
}

}
