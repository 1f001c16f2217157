/*
 * Serializable Table2 subclass over gridgroupData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class gridgroupDataObj : Table2<gridgroupData> {

}
