/*
 * Serializable Table2 subclass over gridresData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class gridresDataObj : Table2<gridresData> {

}
