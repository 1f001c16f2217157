/*
 * Keeps a list of spawned point transforms and removes them on request: ClearAll stops each one's
 * DOTween animations before destroying its game object, then empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class BuildCreater : MonoBehaviour
{
   public List<GameObject> Trees;
    public int treedis;
    public List<Transform> PointList = new List<Transform>();
    void Awake()
    {
    }

    
    public void AddPointLeftDir0(Vector3 start, Vector3 end)
    {
     
    }
    public void AddPointLeftDir1(Vector3 start, Vector3 end)
    {
       
    }
    public void AddPointRightDir0(Vector3 start, Vector3 end)
    {
     
    }
    public void AddPointRightDir1(Vector3 start, Vector3 end)
    {
        
    }
    public void ClearAll()
    {
        foreach(var h in PointList)
        {
            // Unity makes destroyed objects compare equal to null, so entries already destroyed
            // elsewhere are skipped here instead of throwing.
            if (h != null)
            {
                h.transform.DOKill();
                Destroy(h.gameObject);
            }
        }
        PointList.Clear();
    }
}
