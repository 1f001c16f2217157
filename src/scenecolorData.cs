/*
 * Scene color row with a texture name and integer R, G, B values, keyed by id. DebugInfo logs them
 * joined with '-'.
 */
using UnityEngine;
using System;

[Serializable]
public class scenecolorData : BaseData {
public int id;
public string texture;
public int R;
public int G;
public int B;

public int UID
{
	get{ return id;}
}

public void PostLoad()
{
}

public void DebugInfo()
{
	Debug.Log(string.Format("{0}-{1}-{2}-{3}-{4}",id,texture,R,G,B));
}

}
