/*
 * Declares an empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;

namespace VELMENEX.SDK.redsystem
{
    public class ChannelPromo : MonoBehaviour
    {
    }
}
