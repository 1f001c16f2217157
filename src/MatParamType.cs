/*
 * Lists the kinds of value a material parameter can hold: int, float, color and Vector4.
 */
using UnityEngine;
using UnityEngine.Networking;

public enum MatParamType {
    Type_Int,
    Type_Float,
    Type_Color,
    Type_Vector4,
}
