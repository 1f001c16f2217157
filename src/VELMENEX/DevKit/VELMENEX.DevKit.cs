/*
 * KitBehaviour runs OnInit at most once per instance through DoInit; KBI<T> is a self-typed
 * subclass that adds no members.
 */
using UnityEngine;

namespace VELMENEX.DevKit
{
    public class KBI<T> : KitBehaviour where T : KBI<T>
    {
    }

    public class KitBehaviour : MonoBehaviour
    {
        private bool isInit;

        // 只初始化一次
        public void DoInit()
        {
            if (!isInit) {
                isInit = true;
                OnInit();
            }
        }

        public virtual void OnInit()
        {
        }
    }
}
