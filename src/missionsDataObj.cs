/*
 * Serializable Table2 subclass over missionsData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class missionsDataObj : Table2<missionsData> {

}
