/*
 * Fills and animates one leaderboard row: Display sets the rank text, the name and a yellow
 * highlight for the player, shows a diamond reward only for ranks 1 to 3 (5, 3 and 1 diamonds),
 * then slides the row in from x = -1100 to 0 over half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RankItem : MonoBehaviour
{
    public Text rankTxt;
    public Text nameTxt;
    public Image img;
    public RectTransform recttrans;

    public GameObject diamondObj;
    public Text diamondTxt;

    public void Display(int rank, string name, bool isplayer = false)
    {
        rankTxt.text = "第" + rank + "名";
        nameTxt.text = name;
        img.color = isplayer ? Color.yellow : Color.white;
        diamondObj.SetActive(rank <= 3);
        switch (rank)
        {
            case 1:
                diamondTxt.text = "x" + 5;
                break;
            case 2:
                diamondTxt.text = "x" + 3;
                break;
            case 3:
                diamondTxt.text = "x" + 1;
                break;
        }
        // Any running tween is killed first, so a repeated Display restarts the slide instead of
        // stacking tweens.
        recttrans.DOKill();
        recttrans.anchoredPosition = new Vector2(-1100, recttrans.anchoredPosition.y);
        gameObject.SetActive(true);
        recttrans.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutBack);
    }

    public void InDisplay()
    {
        gameObject.SetActive(false);
    }
}
