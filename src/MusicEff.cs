/*
 * Makes roadside markers near the car pulse to the music playing through the AudioListener.
 * AddPointLeft and AddPointRight spawn marker prefabs under this object and add them to PointList.
 * Each frame, Update picks a random run of consecutive markers, wrapping past the end of the list,
 * and tweens their Y scale up to a spectrum-driven height before shrinking them back. ClearAll
 * destroys every marker and empties the list, which makes Update idle.
 */
using System.Collections.Generic;
using DG.Tweening;

using UnityEngine;

public class MusicEff : MonoBehaviour {

    public Camera camera;
    private int StartPoint;
    public Transform carTransform;
    private int EFLength;
    public int PointNum = 128;
    public int ShowLength = 10;
    public float radius = 1;
    public float power = 1;
    private float cd;
    public GameObject musicPrefabLeft;
    public GameObject musicPrefabRight;
    private float tempScale;
    private Transform tempTransform;
    public List<Transform> PointList = new List<Transform>();
    void Awake()
    {
    }

    void Update() {
        if (PointList.Count == 0)
        {
            return;
        }
        // The list count overrides any inspector value, so indices wrap over the markers that
        // actually exist.
        PointNum = PointList.Count;
        // Random.Range with ints excludes the max, so the run half-length is ShowLength plus 0 to
        // 9.
        EFLength = ShowLength + Random.Range(0,10);
        StartPoint = Random.Range(0, PointNum);
        float[] spectrum = AudioListener.GetSpectrumData(64, 0, FFTWindow.BlackmanHarris);
        // Visits 2*EFLength markers. The spectrum bin is |EFLength - offset|, so it falls to bin 0
        // mid-run and rises again. For example, with EFLength 12: offset 0 gives bin 12, offset 12
        // gives bin 0, and offset 23 gives bin 11.
        for (var i = StartPoint; i < StartPoint + EFLength * 2; i++)
        {

            // Stops earlier tweens on this marker so they don't fight the new ones.
            PointList[(int)Mathf.Repeat(i, PointNum)].DOKill();
            if (Vector3.Distance(PointList[(int)Mathf.Repeat(i, PointNum)].transform.position, carTransform.position) < 50)
            {
                PointList[(int)Mathf.Repeat(i, PointNum)].transform.DOScaleY(Mathf.Clamp(spectrum[Mathf.Abs(EFLength - i + StartPoint)] * 100 * power, 0, 1.2f), 0.2f);
                // After the 0.2s rise, the marker shrinks to 0.01 over 0.5s.
                PointList[(int)Mathf.Repeat(i, PointNum)].transform.DOScaleY(0.01f, 0.5f).SetDelay(0.2f);
                
            }

        }
    }

    public void AddPointLeft(Vector3 point)
    {
        var tempGo = GameObject.Instantiate(musicPrefabLeft);
        tempGo.transform.position = point + Vector3.forward * 5;
        // With worldPositionStays false, the position set above becomes the local position under
        // this object.
        tempGo.transform.SetParent(transform, false);
        tempGo.SetActive(true);
        PointList.Add(tempGo.transform);
    }

    public void AddPointLeftDir0(Vector3 start, Vector3 end)
    {
    }

    public void AddPointLeftDir1(Vector3 start, Vector3 end)
    {
    }

    public void AddPointRight(Vector3 point)
    {
        var tempGo = GameObject.Instantiate(musicPrefabRight);
        tempGo.transform.position = point;
        tempGo.transform.SetParent(transform, false);
        tempGo.SetActive(true);
        PointList.Add(tempGo.transform);
    }

    public void AddPointRightDir0(Vector3 start, Vector3 end)
    {
       
    }

    public void AddPointRightDir1(Vector3 start, Vector3 end)
    {
      
    }



    public void ClearAll()
    {
        foreach (Transform t in PointList)
        {
            if (t != null)
            {
                t.transform.DOKill();
                Destroy(t.gameObject);
            }
        }
        PointList.Clear();
    }


}
