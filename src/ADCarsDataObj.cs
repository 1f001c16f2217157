/*
 * Serializable Table2 subclass over ADCarsData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class ADCarsDataObj : Table2<ADCarsData> {

}
