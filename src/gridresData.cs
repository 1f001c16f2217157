/*
 * Serializable grid resource row with name, length and width, keyed by id.
 */
using UnityEngine;
using System;

[Serializable]
public class gridresData : BaseData {
public int id;
public string name;
public int length;
public int width;

public int UID
{
	get{ return id;}
}

public void PostLoad()
{
}

}
