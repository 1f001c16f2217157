/*
 * Serializable Table2 subclass over scenecolorData rows; it declares no members.
 */
using UnityEngine;
using System;

[Serializable]
public class scenecolorDataObj : Table2<scenecolorData> {

}
