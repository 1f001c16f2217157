/*
 * Serializable item row. BuyCarManager overwrites active with saved flags and reads type 1 as
 * speed and type 2 as discount.
 */
using UnityEngine;
using System;

[Serializable]
public class itemData : BaseData {
public int id;
public string name;
public int level;
public string desc;
public int type;
public int value;
public float price;
public string icon;
public string active;

public int UID
{
	get{ return id;}
}

public void PostLoad()
{
}

}
