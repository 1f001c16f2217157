/*
 * Serializable Table2 subclass over roadData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class roadDataObj : Table2<roadData> {

}
