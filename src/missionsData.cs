/*
 * Serializable mission table row, keyed by ID through UID. DebugInfo logs every field.
 */
using UnityEngine;
using System;

[Serializable]
public class missionsData : BaseData {
public int ID;
public int task_id;
public int task_type;
public int task_subtype;
public int task_logic;
public string task_name;
public string task_desc;
public string accept_level;
public string complete_condition;
public string comm_award;
public string mission_icon;
public string task_name_eng;
public string task_desc_eng;

public int UID
{
	get{ return ID;}
}

public void PostLoad()
{
}

public void DebugInfo()
{
	// The thirteen placeholders match the thirteen fields in declaration order, joined with '-',
	// with ID first.
	Debug.Log(string.Format("{0}-{1}-{2}-{3}-{4}-{5}-{6}-{7}-{8}-{9}-{10}-{11}-{12}",ID.ToString(),task_id,task_type.ToString(),task_subtype,task_logic,task_name,task_desc,accept_level,
		complete_condition,comm_award,mission_icon,task_name_eng,task_desc_eng));
}

}
