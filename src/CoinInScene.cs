/*
 * Collection effect for a coin. Eat spins it, lifts it, enlarges it and then shrinks it away
 * before destroying it.
 */
using DG.Tweening;
using UnityEngine;

public class CoinInScene : MonoBehaviour {

    /// <summary>
    /// Disabling the collider stops repeat pickups, and stopping RotateSelf leaves rotation to the
    /// tween. The first 0.2s scale to 6x (OutBack) chains a 0.1s shrink, then destroy.
    /// </summary>
    public void Eat()
    {
        this.GetComponent<BoxCollider>().enabled = false;
        this.GetComponent<RotateSelf>().enabled = false;
        this.transform.DORotate(this.transform.eulerAngles + new Vector3(0, 360, 0),0.2f,RotateMode.FastBeyond360);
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
