/*
 * Serializable Table2 subclass over offlinerewardData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class offlinerewardDataObj : Table2<offlinerewardData> {

}
