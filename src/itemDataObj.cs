/*
 * Serializable Table2 subclass over itemData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class itemDataObj : Table2<itemData> {

}
