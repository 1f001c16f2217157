/*
 * Serializable Table2 subclass over FreeCarsLevelUpData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class FreeCarsLevelUpDataObj : Table2<FreeCarsLevelUpData> {

}
