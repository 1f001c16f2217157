/*
 * Water render modes as flags, so Reflective | Refractive gives 3 and turns on both.
 */
using UnityEngine;
namespace LPWAsset {
    [System.Flags]
public enum WaterMode
{
	Simple = 0,
	Reflective = 1,
	Refractive = 2,	
}
}
