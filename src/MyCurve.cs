/*
 * Holds two public animation curves that Unity serializes for tuning.
 */
using UnityEngine;




public class MyCurve : MonoBehaviour
{
    public AnimationCurve curve1;
    public AnimationCurve curve2;      
    
}
