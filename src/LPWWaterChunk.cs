/*
 * Empty MonoBehaviour: adding it gives an object no behaviour or data.
 */
using UnityEngine;

public class LPWWaterChunk : MonoBehaviour {
  
}
