/*
 * Serializable Table2 subclass over gridData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class gridDataObj : Table2<gridData> {

}
