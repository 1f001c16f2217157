/*
 * Serializable Table2 subclass over FreeCarsData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class FreeCarsDataObj : Table2<FreeCarsData> {

}
