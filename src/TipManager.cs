/*
 * Shows short floating messages: each call clones the tip template under this object, sets its
 * text, moves it up and destroys it when the move ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TipManager : MonoBehaviour
{

    public static TipManager ins;
    public GameObject tipManeger;


    // Use this for initialization
    void Start()
    {
        // Calls made before this Start runs find ins null.
        ins = this;
    }

    public void ShowText(string text)
    {
        GameObject tipObj = Instantiate(tipManeger);
        tipObj.GetComponentInChildren<Text>().text = text;
        tipObj.transform.SetParent(transform, false);
        tipObj.transform.DOLocalMoveY(100, 1).OnComplete(() =>
        {
            Destroy(tipObj);
        });
        tipObj.SetActive(true);

    }

    // Update is called once per frame
    void Update()
    {

    }
}
