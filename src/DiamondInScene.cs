/*
 * Collection effect for a diamond. Eat spins it, lifts it, enlarges it and then shrinks it away
 * before destroying it.
 */
using DG.Tweening;
using UnityEngine;

public class DiamondInScene : MonoBehaviour {

    /// <summary>
    /// Disabling the collider prevents double collection, and disabling RotateSelf avoids a
    /// conflicting spin. It grows 6x over 0.2s with OutBack, then shrinks in 0.1s and is destroyed.
    /// </summary>
    public void Eat()
    {
        this.GetComponent<BoxCollider>().enabled = false;
        this.GetComponent<RotateSelf>().enabled = false;
        this.transform.DORotate(this.transform.eulerAngles + new Vector3(0, 360, 0), 0.2f, RotateMode.FastBeyond360);
        this.transform.DOMove(this.transform.position + new Vector3(0, 2, 0), 0.2f);
        this.transform.DOScale(Vector3.one * 6, 0.2f).OnComplete(() =>
        {
            this.transform.DOScale(Vector3.zero, 0.1f).OnComplete(() =>
            {
                GameObject.Destroy(this.gameObject);
            });
        }).SetEase(Ease.OutBack);
    }
}
